// Stand-in for the Reviso API (web signup/login, API grant and REST service) on 127.0.0.1.
// Each agreement created through signupdemo keeps its own data: what is posted is stored, numbers
// are handed out, drafts are booked; code tables are seeded from tables.json.
// Usage: RevisoStub [port (18181)]
// The X-AppSecretToken/appPublicToken expected are read from
// 002_LorbemexTSConvertToReviso/src/Properties/Resources.resx.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Xml;

namespace RevisoStub
{
    /// <summary>
    /// Serves the imitated endpoints over HttpListener: Main loads the seed tables and the app
    /// tokens, then hands each request to Serve on a worker task. Serve reads the body and, under
    /// one shared lock, sends internal/ and api1/ paths to Web and every other path to Rest. An
    /// Agreement is made by signup with its own copies of the seeded code tables, receives a grant
    /// token from requestaccess, and that token, together with the app secret header, selects it in
    /// Rest, where its Data maps each lower-cased path to the objects posted there. Draft vouchers
    /// get ids from Next, and Book moves them to vouchers/booked once their date falls in a stored
    /// accounting year. An ApiError becomes a JSON message carrying its own status, and any other
    /// exception becomes one with status 400.
    /// </summary>
    public class Agreement
    {
        public string Number { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string Token { get; set; }
        public JsonObject Company { get; set; } = new JsonObject();
        public Dictionary<string, List<JsonObject>> Data { get; set; } = new Dictionary<string, List<JsonObject>>();
    }

    public class ApiError : Exception
    {
        public int Status;
        public ApiError(int status, string message) : base(message) { Status = status; }
    }

    public static class Program
    {
        static readonly JsonSerializerOptions relaxed = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        static string Json(this JsonNode node)
        {
            return node.ToJsonString(relaxed);
        }

        static readonly object gate = new object();
        static readonly List<Agreement> agreements = new List<Agreement>();
        static string appSecret, appPublicId;
        static JsonObject seed;

        static readonly string[] draftTypes = { "customer-invoices", "customer-payments", "supplier-payments", "supplier-invoices", "finance-vouchers" };
        static readonly string[] codeTables = { "payment-types", "payment-terms", "provinces/it", "product-groups", "vat-types", "vat-accounts" };

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 18181;
            seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "tables.json"))).AsObject();
            ReadAppTokens();

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("RevisoStub listening on http://127.0.0.1:" + port + "/");
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                Task.Run(() => Serve(ctx));
            }
        }

        static void ReadAppTokens()
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                string resx = Path.Combine(d.FullName, "002_LorbemexTSConvertToReviso/src/Properties/Resources.resx");
                if (!File.Exists(resx))
                    continue;
                XmlDocument doc = new XmlDocument();
                doc.Load(resx);
                appSecret = doc.SelectSingleNode("/root/data[@name='RevisoAppSecretToken']/value")?.InnerText;
                appPublicId = doc.SelectSingleNode("/root/data[@name='RevisoAppPublicID']/value")?.InnerText;
                return;
            }
        }

        static void Serve(HttpListenerContext ctx)
        {
            int status = 500;
            string body;
            string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).Trim('/').ToLowerInvariant();
            try
            {
                string text;
                using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    text = reader.ReadToEnd();
                lock (gate)
                {
                    if (path.StartsWith("internal/") || path.StartsWith("api1/"))
                        body = Web(ctx.Request, path, text, out status);
                    else
                        body = Rest(ctx.Request, path, text, out status);
                }
            }
            catch (ApiError e)
            {
                status = e.Status;
                body = new JsonObject { ["message"] = e.Message, ["httpStatusCode"] = e.Status }.Json();
            }
            catch (Exception e)
            {
                status = 400;
                body = new JsonObject { ["message"] = "Invalid request: " + e.Message, ["httpStatusCode"] = 400 }.Json();
            }
            Console.WriteLine("{0} {1} -> {2}", ctx.Request.HttpMethod, ctx.Request.Url.PathAndQuery, status);
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        #region Web: signup, login, API grant

        static string Web(HttpListenerRequest req, string path, string text, out int status)
        {
            var form = HttpUtility.ParseQueryString(text);
            status = 200;
            switch (path)
            {
                case "internal/pressiteapi.asp":
                    return SignupDemo();
                case "internal/login.asp":
                    return Find(form["aftalenr"], form["brugernavn"], form["Password"]) != null
                        ? "<html><body>Accesso eseguito.</body></html>"
                        : "<html><body>Accesso negato: dati di accesso errati.</body></html>";
                case "api1/requestaccess.ashx":
                    if (appPublicId == null || req.QueryString["appPublicToken"] != appPublicId)
                        throw new ApiError(400, "Applicazione sconosciuta.");
                    Agreement a = Find(form["inputAgreement"], form["inputUsername"], form["inputPassword"]);
                    if (a == null)
                        return "<html><body>Accesso negato: dati di accesso errati.</body></html>";
                    a.Token ??= Guid.NewGuid().ToString("N");
                    return new JsonObject { ["token"] = a.Token }.Json();
            }
            throw new ApiError(404, "Pagina non trovata.");
        }

        static Agreement Find(string number, string user, string password)
        {
            return agreements.FirstOrDefault(a => a.Number == number && a.User == user && a.Password == password);
        }

        static string SignupDemo()
        {
            Agreement a = new Agreement
            {
                Number = (100001 + agreements.Count).ToString(CultureInfo.InvariantCulture),
                Password = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).Substring(0, 10).Replace('+', 'x').Replace('/', 'y')
            };
            a.User = "U" + a.Number;
            foreach (string table in codeTables)
                a.Data[table] = seed[table].AsArray().Select(n => n.DeepClone().AsObject()).ToList();
            agreements.Add(a);
            return "<signupdemo><aftalenr>" + a.Number + "</aftalenr><brugerid>" + a.User + "</brugerid><password>" + a.Password + "</password></signupdemo>";
        }

        #endregion

        #region REST

        static string Rest(HttpListenerRequest req, string path, string text, out int status)
        {
            if (appSecret == null || req.Headers["X-AppSecretToken"] != appSecret)
                throw new ApiError(401, "Unknown or missing X-AppSecretToken.");
            string token = req.Headers["X-AgreementGrantToken"];
            Agreement a = agreements.FirstOrDefault(x => x.Token != null && x.Token == token);
            if (a == null)
                throw new ApiError(401, "Unknown or missing X-AgreementGrantToken.");

            status = 200;
            if (req.HttpMethod == "GET")
                return path == "self/company" ? a.Company.Json() : new JsonObject { ["collection"] = new JsonArray(List(a, path).Select(n => n.DeepClone()).ToArray()) }.Json();

            JsonNode input = JsonNode.Parse(text);
            if (req.HttpMethod == "PUT")
            {
                if (path == "self/company")
                    return (a.Company = input.AsObject()).Json();
                List<JsonObject> customers = List(a, "customers");
                customers[customers.IndexOf(Customer(a, path.Substring("customers/".Length)))] = input.AsObject();
                return input.Json();
            }

            status = 201;
            if (path == "vouchers/booked")
                return Book(a, input);
            if (path.StartsWith("vouchers/drafts/"))
            {
                // A batch is an array: all items are checked first, then stored; the answer keeps
                // the order of the request.
                if (input is JsonArray array)
                {
                    List<JsonObject> items = array.Select(n => n.AsObject()).ToList();
                    items.ForEach(v => CheckVoucher(a, v));
                    JsonArray collection = new JsonArray();
                    foreach (JsonObject v in items)
                        collection.Add(new JsonObject { ["voucherId"] = AddDraft(a, path, v) });
                    return new JsonObject { ["collection"] = collection }.Json();
                }
                CheckVoucher(a, input.AsObject());
                return new JsonObject { ["voucherId"] = AddDraft(a, path, input.AsObject()) }.Json();
            }

            JsonObject o = input.AsObject();
            Match m = Regex.Match(path, @"^customers/(\d+)/(delivery-locations|tender-contracts)$");
            switch (path)
            {
                case "customers":
                case "suppliers":
                    string key = path.TrimEnd('s') + "Number";
                    if (string.IsNullOrWhiteSpace((string)Get(o, "name")))
                        throw new ApiError(400, "Property 'name' is required and cannot be empty.");
                    if (Int(o, key) <= 0)
                        o[key] = Next(a, key);
                    break;
                case "units":
                    o["unitNumber"] = Next(a, "unitNumber");
                    break;
                case "accounts":
                    if (List(a, path).Any(x => Int(x, "accountNumber") == Int(o, "accountNumber")))
                        throw new ApiError(400, "accountNumber " + Int(o, "accountNumber") + " already exists.");
                    break;
                case "vat-accounts":
                    int vatType = Int(Get(o, "vatType"), "vatTypeNumber");
                    if (!List(a, "vat-types").Any(t => Int(t, "vatTypeNumber") == vatType))
                        throw new ApiError(400, "Unknown vatType " + vatType + ".");
                    break;
            }
            if (m.Success)
            {
                Customer(a, m.Groups[1].Value);
                o["customerNumber"] = int.Parse(m.Groups[1].Value);
                if (m.Groups[2].Value == "delivery-locations")
                    o["deliveryLocationNumber"] = Next(a, "deliveryLocationNumber");
            }
            List(a, path).Add(o);
            return o.Json();
        }

        static List<JsonObject> List(Agreement a, string path)
        {
            if (!a.Data.TryGetValue(path, out List<JsonObject> list))
                a.Data[path] = list = new List<JsonObject>();
            return list;
        }

        /// <summary>One more than the highest value of key held anywhere in the agreement.</summary>
        static int Next(Agreement a, string key)
        {
            return a.Data.Values.SelectMany(l => l).Select(o => Int(o, key)).DefaultIfEmpty().Max() + 1;
        }

        static JsonObject Customer(Agreement a, string number)
        {
            JsonObject o = List(a, "customers").FirstOrDefault(c => Int(c, "customerNumber").ToString(CultureInfo.InvariantCulture) == number);
            if (o == null)
                throw new ApiError(404, "customer " + number + " not found.");
            return o;
        }

        /// <summary>Case-insensitive member lookup (the client sends both voucherId and VoucherId).</summary>
        static JsonNode Get(JsonNode node, string name)
        {
            return node is JsonObject o ? o.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value : null;
        }

        static int Int(JsonNode node, string name)
        {
            return Get(node, name) is JsonValue v && double.TryParse(v.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;
        }

        /// <summary>The customers and suppliers a voucher's lines name must exist.</summary>
        static void CheckVoucher(Agreement a, JsonObject v)
        {
            foreach (JsonNode line in Get(v, "lines").AsArray())
            {
                foreach (string kind in new[] { "customer", "supplier" })
                {
                    JsonNode reference = Get(line, kind);
                    int number = Int(reference, kind + "Number");
                    if (reference != null && !List(a, kind + "s").Any(c => Int(c, kind + "Number") == number))
                        throw new ApiError(400, kind + " " + number + " not found.");
                }
            }
        }

        static int AddDraft(Agreement a, string path, JsonObject v)
        {
            int id = Next(a, "voucherId");
            v["voucherId"] = id;
            v["voucherType"] = path.Substring("vouchers/drafts/".Length);
            List(a, path).Add(v);
            return id;
        }

        /// <summary>Books drafts it holds: each must be dated within an accounting year.</summary>
        static string Book(Agreement a, JsonNode input)
        {
            List<JsonNode> requests = input is JsonArray array ? array.ToList() : new List<JsonNode> { input };
            var found = new List<(string, JsonObject)>();
            foreach (JsonNode r in requests)
            {
                int id = Int(r, "voucherId");
                var draft = draftTypes.Select(t => "vouchers/drafts/" + t).SelectMany(p => List(a, p).Select(v => (p, v))).FirstOrDefault(x => Int(x.v, "voucherId") == id);
                if (draft.v == null)
                    throw new ApiError(400, "Voucher " + id + " is not a draft.");
                DateTime date = DateTime.Parse((string)Get(draft.v, "date"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                if (!List(a, "accounting-years").Any(y => ((string)Get(y, "year")).StartsWith(date.Year.ToString(CultureInfo.InvariantCulture))))
                    throw new ApiError(400, "Voucher " + id + ": the date " + date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " is not within an accounting year.");
                found.Add(draft);
            }
            JsonArray booked = new JsonArray();
            foreach ((string p, JsonObject v) in found)
            {
                List(a, p).Remove(v);
                List(a, "vouchers/booked").Add(v);
                booked.Add(new JsonObject { ["voucherId"] = Int(v, "voucherId") });
            }
            return input is JsonArray ? booked.Json() : booked[0].Json();
        }

        #endregion
    }
}
