// Stand-in for the Reviso API (web signup/login, API grant and REST service) on 127.0.0.1.
// Each agreement created through signupdemo keeps its own data: what is posted is stored, numbers
// are handed out, drafts are booked; code tables are seeded from tables.json.
// Usage: RevisoStub [port (18181)] [dataFolder (state kept in dataFolder/state.json)]
// The X-AppSecretToken/appPublicToken expected are read from env REVISO_APP_SECRET_TOKEN /
// REVISO_APP_PUBLIC_ID, or from 002_LorbemexTSConvertToReviso/src/Properties/Resources.resx.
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
    public class Agreement
    {
        public string Number { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string Token { get; set; }
        public JsonObject Company { get; set; } = new JsonObject();
        public Dictionary<string, List<JsonObject>> Data { get; set; } = new Dictionary<string, List<JsonObject>>();
        public Dictionary<string, int> Counters { get; set; } = new Dictionary<string, int>();
    }

    public class State
    {
        public int NextAgreement { get; set; } = 100001;
        public List<Agreement> Agreements { get; set; } = new List<Agreement>();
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
        static State state = new State();
        static string statePath;
        static string appSecret, appPublicId;
        static JsonObject seed;

        static readonly string[] draftTypes = { "customer-invoices", "customer-payments", "supplier-payments", "supplier-invoices", "finance-vouchers" };
        static readonly string[] codeTables = { "payment-types", "payment-terms", "provinces/it", "product-groups", "vat-types", "vat-accounts" };
        static readonly Regex collectionRoute = new Regex(@"^(accounting-years|products|customers|suppliers|units|accounts|number-series|payment-management/bank-accounts|opening-balances/drafts|vouchers/booked|vouchers/drafts/(" + string.Join("|", draftTypes) + @")|customers/\d+/(delivery-locations|tender-contracts)|payment-types|payment-terms|provinces/it|product-groups|vat-types|vat-accounts)$");

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 18181;
            if (args.Length > 1)
            {
                Directory.CreateDirectory(args[1]);
                statePath = Path.Combine(args[1], "state.json");
                if (File.Exists(statePath))
                    state = JsonSerializer.Deserialize<State>(File.ReadAllText(statePath));
            }
            seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "tables.json"))).AsObject();
            ReadAppTokens();
            if (appSecret == null)
                Console.Error.WriteLine("RevisoStub: no RevisoAppSecretToken known; every REST call will be refused.");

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
            appSecret = Environment.GetEnvironmentVariable("REVISO_APP_SECRET_TOKEN");
            appPublicId = Environment.GetEnvironmentVariable("REVISO_APP_PUBLIC_ID");
            const string rel = "002_LorbemexTSConvertToReviso/src/Properties/Resources.resx";
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string resx = Path.Combine(d.FullName, rel);
                    if (!File.Exists(resx))
                        continue;
                    XmlDocument doc = new XmlDocument();
                    doc.Load(resx);
                    appSecret ??= doc.SelectSingleNode("/root/data[@name='RevisoAppSecretToken']/value")?.InnerText;
                    appPublicId ??= doc.SelectSingleNode("/root/data[@name='RevisoAppPublicID']/value")?.InnerText;
                    return;
                }
            }
        }

        static void Serve(HttpListenerContext ctx)
        {
            int status = 500;
            string body, contentType = "application/json; charset=utf-8";
            string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).Trim('/').ToLowerInvariant();
            try
            {
                string text;
                using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    text = reader.ReadToEnd();
                lock (gate)
                {
                    if (path.StartsWith("internal/") || path.StartsWith("api1/"))
                    {
                        contentType = "text/html; charset=utf-8";
                        body = Web(ctx.Request, path, text, out status);
                    }
                    else
                    {
                        body = Rest(ctx.Request, path, text, out status);
                    }
                    if (statePath != null && status < 300 && ctx.Request.HttpMethod != "GET")
                        File.WriteAllText(statePath, JsonSerializer.Serialize(state));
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
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        #region Web: signup, login, API grant

        static string Web(HttpListenerRequest req, string path, string text, out int status)
        {
            var form = HttpUtility.ParseQueryString(text);
            status = 200;
            if (req.HttpMethod != "POST")
                throw new ApiError(405, "Metodo non ammesso.");
            switch (path)
            {
                case "internal/pressiteapi.asp":
                    if (req.QueryString["command"] != "signupdemo")
                        throw new ApiError(400, "Comando sconosciuto.");
                    return SignupDemo(form["xml"]);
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
            return state.Agreements.FirstOrDefault(a => a.Number == number && a.User == user && a.Password == password);
        }

        static string SignupDemo(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                throw new ApiError(400, "Parametro xml mancante.");
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(xml);
            string company = doc.SelectSingleNode("/root/firmanavn")?.InnerText;
            string email = doc.SelectSingleNode("/root/email")?.InnerText;
            if (string.IsNullOrWhiteSpace(company) || string.IsNullOrWhiteSpace(email))
                throw new ApiError(400, "Ragione sociale ed email sono obbligatorie.");

            Agreement a = new Agreement
            {
                Number = (state.NextAgreement++).ToString(CultureInfo.InvariantCulture),
                Password = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).Substring(0, 10).Replace('+', 'x').Replace('/', 'y')
            };
            a.User = "U" + a.Number;
            a.Company["name"] = company;
            foreach (string table in codeTables)
                a.Data[table] = seed[table].AsArray().Select(n => n.DeepClone().AsObject()).ToList();
            state.Agreements.Add(a);
            return "<signupdemo><aftalenr>" + a.Number + "</aftalenr><brugerid>" + a.User + "</brugerid><password>" + a.Password + "</password></signupdemo>";
        }

        #endregion

        #region REST

        static string Rest(HttpListenerRequest req, string path, string text, out int status)
        {
            if (appSecret == null || req.Headers["X-AppSecretToken"] != appSecret)
                throw new ApiError(401, "Unknown or missing X-AppSecretToken.");
            string token = req.Headers["X-AgreementGrantToken"];
            Agreement a = state.Agreements.FirstOrDefault(x => x.Token != null && x.Token == token);
            if (a == null)
                throw new ApiError(401, "Unknown or missing X-AgreementGrantToken.");

            status = 200;
            Match m;
            if (req.HttpMethod == "GET")
            {
                if (path == "self/company")
                    return a.Company.Json();
                if ((m = Regex.Match(path, @"^customers/(\d+)(/.*)?$")).Success)
                    Customer(a, m.Groups[1].Value);
                if ((m = Regex.Match(path, @"^(customers|suppliers)/(\d+)$")).Success)
                    return Held(a, m.Groups[1].Value, m.Groups[1].Value.TrimEnd('s') + "Number", m.Groups[2].Value).Json();
                if (!collectionRoute.IsMatch(path))
                    throw new ApiError(404, "Route not found: /" + path);
                return Page(a, req, path);
            }

            JsonNode input = JsonNode.Parse(text);
            if (req.HttpMethod == "PUT")
            {
                if (path == "self/company")
                {
                    JsonObject company = input.AsObject();
                    Require(company, "name");
                    a.Company = company;
                    return company.Json();
                }
                if ((m = Regex.Match(path, @"^customers/(\d+)$")).Success)
                {
                    JsonObject old = Customer(a, m.Groups[1].Value);
                    JsonObject customer = input.AsObject();
                    Require(customer, "name");
                    int location = Int(Get(customer, "defaultDeliveryLocation"), "deliveryLocationNumber");
                    if (location > 0 && !List(a, "customers/" + m.Groups[1].Value + "/delivery-locations").Any(l => Int(l, "deliveryLocationNumber") == location))
                        throw new ApiError(400, "Delivery location " + location + " does not belong to customer " + m.Groups[1].Value + ".");
                    customer["customerNumber"] = int.Parse(m.Groups[1].Value);
                    List(a, "customers")[List(a, "customers").IndexOf(old)] = customer;
                    return customer.Json();
                }
                throw new ApiError(404, "Route not found: /" + path);
            }
            if (req.HttpMethod != "POST")
                throw new ApiError(405, "Method not allowed.");

            status = 201;
            if (path == "vouchers/booked")
                return Book(a, input);
            if ((m = Regex.Match(path, @"^vouchers/drafts/(.+)$")).Success && draftTypes.Contains(m.Groups[1].Value))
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
            switch (path)
            {
                case "accounting-years":
                    Require(o, "year");
                    Unique(a, path, o, "year");
                    YearRange(o);
                    return Store(a, path, o, "year");
                case "products":
                    Require(o, "productNumber");
                    Require(o, "name");
                    Unique(a, path, o, "productNumber");
                    return Store(a, path, o, "productNumber");
                case "customers":
                case "suppliers":
                    string key = path.TrimEnd('s') + "Number";
                    Require(o, "name");
                    if (Int(o, key) <= 0)
                        o[key] = Next(a, path, key);
                    Unique(a, path, o, key);
                    return Store(a, path, o, key);
                case "units":
                    Require(o, "name");
                    o["unitNumber"] = Next(a, path, "unitNumber");
                    return Store(a, path, o, "unitNumber");
                case "accounts":
                    Require(o, "name");
                    if (Int(o, "accountNumber") <= 0)
                        throw new ApiError(400, "accountNumber must be greater than 0.");
                    Unique(a, path, o, "accountNumber");
                    return Store(a, path, o, "accountNumber");
                case "vat-accounts":
                    Require(o, "name");
                    Require(o, "vatCode");
                    Unique(a, path, o, "vatCode");
                    int vatType = Int(Get(o, "vatType"), "vatTypeNumber");
                    if (!List(a, "vat-types").Any(t => Int(t, "vatTypeNumber") == vatType))
                        throw new ApiError(400, "Unknown vatType " + vatType + ".");
                    return Store(a, path, o, "vatCode");
                case "payment-management/bank-accounts":
                    if (Int(o, "paymentBankAccountNumber") <= 0)
                        throw new ApiError(400, "paymentBankAccountNumber must be greater than 0.");
                    Unique(a, path, o, "paymentBankAccountNumber");
                    return Store(a, path, o, "paymentBankAccountNumber");
                case "number-series":
                    Require(o, "name");
                    Require(o, "entryType");
                    o["numberSeriesNumber"] = Next(a, path, "numberSeriesNumber");
                    return Store(a, path, o, "numberSeriesNumber");
                case "opening-balances/drafts":
                    CheckVoucher(a, o);
                    return Store(a, path, o, "date");
            }
            if ((m = Regex.Match(path, @"^customers/(\d+)/(delivery-locations|tender-contracts)$")).Success)
            {
                Customer(a, m.Groups[1].Value);
                o["customerNumber"] = int.Parse(m.Groups[1].Value);
                if (m.Groups[2].Value == "tender-contracts")
                    return Store(a, path, o, "customerNumber");
                o["deliveryLocationNumber"] = Next(a, "delivery-locations", "deliveryLocationNumber");
                return Store(a, path, o, "deliveryLocationNumber");
            }
            throw new ApiError(404, "Route not found: /" + path);
        }

        static string Page(Agreement a, HttpListenerRequest req, string path)
        {
            List<JsonObject> all = List(a, path);
            int size = Math.Min(1000, int.TryParse(req.QueryString["pagesize"], out int s) && s > 0 ? s : 20);
            int skip = int.TryParse(req.QueryString["skippages"], out int k) && k > 0 ? k : 0;
            string self = "http://" + req.Url.Authority + "/" + path;
            JsonObject pagination = new JsonObject
            {
                ["maxPageSizeAllowed"] = 1000,
                ["skipPages"] = skip,
                ["pageSize"] = size,
                ["results"] = all.Count,
                ["resultsWithoutFilter"] = all.Count,
                ["firstPage"] = self + "?skippages=0&pagesize=" + size,
                ["lastPage"] = self + "?skippages=" + Math.Max(0, (all.Count - 1) / size) + "&pagesize=" + size
            };
            if ((skip + 1) * size < all.Count)
                pagination["nextPage"] = self + "?skippages=" + (skip + 1) + "&pagesize=" + size;
            return new JsonObject
            {
                ["collection"] = new JsonArray(all.Skip(skip * size).Take(size).Select(n => n.DeepClone()).ToArray()),
                ["pagination"] = pagination,
                ["self"] = self
            }.Json();
        }

        static List<JsonObject> List(Agreement a, string path)
        {
            if (!a.Data.TryGetValue(path, out List<JsonObject> list))
                a.Data[path] = list = new List<JsonObject>();
            return list;
        }

        static string Store(Agreement a, string path, JsonObject o, params string[] answer)
        {
            List(a, path).Add(o);
            JsonObject result = new JsonObject();
            foreach (string name in answer.Append("name"))
                if (Get(o, name) != null)
                    result[name] = Get(o, name).DeepClone();
            return result.Json();
        }

        static int Next(Agreement a, string counter, string key)
        {
            a.Counters.TryGetValue(counter, out int n);
            foreach (JsonObject o in a.Data.Where(d => d.Key == counter || d.Key.EndsWith("/" + counter)).SelectMany(d => d.Value))
                n = Math.Max(n, Int(o, key));
            return a.Counters[counter] = n + 1;
        }

        static JsonObject Customer(Agreement a, string number)
        {
            return Held(a, "customers", "customerNumber", number);
        }

        static JsonObject Held(Agreement a, string path, string key, string number)
        {
            JsonObject o = List(a, path).FirstOrDefault(c => Int(c, key).ToString(CultureInfo.InvariantCulture) == number);
            if (o == null)
                throw new ApiError(404, path.TrimEnd('s') + " " + number + " not found.");
            return o;
        }

        /// <summary>Case-insensitive member lookup (the client sends both voucherId and VoucherId).</summary>
        static JsonNode Get(JsonNode node, string name)
        {
            return node is JsonObject o ? o.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value : null;
        }

        static int Int(JsonNode node, string name)
        {
            JsonNode v = Get(node, name);
            if (v is JsonValue value && value.TryGetValue(out double d))
                return (int)d;
            return v != null && int.TryParse(v.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : 0;
        }

        static void Require(JsonObject o, string name)
        {
            if (Get(o, name) == null || string.IsNullOrWhiteSpace(Get(o, name).ToString()))
                throw new ApiError(400, "Property '" + name + "' is required and cannot be empty.");
        }

        static void Unique(Agreement a, string path, JsonObject o, string key)
        {
            string value = Get(o, key).ToString();
            if (List(a, path).Any(x => Get(x, key)?.ToString() == value))
                throw new ApiError(400, key + " " + value + " already exists.");
        }

        static DateTime Date(JsonNode node, string name)
        {
            JsonNode v = Get(node, name);
            if (v == null || !DateTime.TryParse(v.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime d))
                throw new ApiError(400, "Property '" + name + "' must be a date.");
            return d.Date;
        }

        /// <summary>The year's period: fromDate/toDate when given, else the calendar year named by year.</summary>
        static (DateTime, DateTime) YearRange(JsonObject year)
        {
            if (Get(year, "fromDate") != null && Get(year, "toDate") != null)
                return (Date(year, "fromDate"), Date(year, "toDate"));
            if (!int.TryParse(Get(year, "year").ToString().Substring(0, Math.Min(4, Get(year, "year").ToString().Length)), out int y) || y < 1900)
                throw new ApiError(400, "Accounting year '" + Get(year, "year") + "' is not valid.");
            return (new DateTime(y, 1, 1), new DateTime(y, 12, 31));
        }

        /// <summary>A voucher needs a date and lines; the customers and suppliers it names must exist.</summary>
        static void CheckVoucher(Agreement a, JsonObject v)
        {
            Date(v, "date");
            if (!(Get(v, "lines") is JsonArray lines) || lines.Count == 0)
                throw new ApiError(400, "The voucher has no lines.");
            foreach (JsonNode line in lines)
            {
                foreach (string kind in new[] { "customer", "supplier" })
                {
                    JsonNode reference = Get(line, kind);
                    if (reference == null)
                        continue;
                    int number = Int(reference, kind + "Number");
                    if (!List(a, kind + "s").Any(c => Int(c, kind + "Number") == number))
                        throw new ApiError(400, kind + " " + number + " not found.");
                }
            }
        }

        static int AddDraft(Agreement a, string path, JsonObject v)
        {
            int id = Next(a, "vouchers", "voucherId");
            v["voucherId"] = id;
            v["voucherType"] = path.Substring("vouchers/drafts/".Length);
            List(a, path).Add(v);
            return id;
        }

        /// <summary>Books drafts it holds: each must be a draft dated within an accounting year.</summary>
        static string Book(Agreement a, JsonNode input)
        {
            List<JsonNode> requests = input is JsonArray array ? array.ToList() : new List<JsonNode> { input };
            var found = new List<(string, JsonObject)>();
            foreach (JsonNode r in requests)
            {
                int id = Int(r, "voucherId");
                var draft = draftTypes.Select(t => "vouchers/drafts/" + t).SelectMany(p => List(a, p).Select(v => (p, v))).FirstOrDefault(x => Int(x.v, "voucherId") == id);
                if (draft.v == null || found.Contains(draft))
                    throw new ApiError(400, "Voucher " + id + " is not a draft.");
                DateTime date = Date(draft.v, "date");
                if (!List(a, "accounting-years").Select(YearRange).Any(y => y.Item1 <= date && date <= y.Item2))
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
