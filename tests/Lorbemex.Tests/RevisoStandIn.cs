using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using Lorbemex.TS.ComConvertToReviso.Data;
using Lorbemex.TS.ConvertToReviso;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lorbemex.Tests
{
    /// <summary>
    /// The Reviso stand-in (127.0.0.1:18181) and the SMTP stand-in (127.0.0.1:587), whose mails are
    /// in MailDir.
    /// </summary>
    public class RevisoStandIn : StandIn
    {
        public const string Url = "http://127.0.0.1:18181";
        public readonly string MailDir = Environment.GetEnvironmentVariable("LORBEMEX_MAIL_DIR");

        public RevisoStandIn()
        {
            Start("Reviso", 18181, "");
            string mail = Path.Combine(Path.GetTempPath(), "mail-" + Guid.NewGuid().ToString("N"));
            if (Start("Smtp", 587, "\"" + mail + "\""))
                MailDir = mail;
        }
    }

    [CollectionDefinition("Reviso")]
    public class RevisoCollection : ICollectionFixture<RevisoStandIn>
    {
    }

    /// <summary>Helpers: export data from compact JSON, the stand-in's holdings over HTTP, the log file.</summary>
    public static class Reviso
    {
        public static ExportData Data(string json)
        {
            ExportData data = JsonConvert.DeserializeObject<ExportData>(json);
            data.Signup = new SignupType { CompanyName = "Prova Srl", User = "Mario Rossi", Email = "mario@example.com", Telephone = "0212345", Reseller = "", DemoDays = 30, VATNumber = "01234567890", FiscalId = "01234567890", Contractor = "Mario Rossi" };
            return data;
        }

        /// <summary>A test-mode export signed up to a fresh agreement of the stand-in.</summary>
        public static ExportToReviso Export(string json = "{}", int block = 20)
        {
            ExportToReviso export = new ExportToReviso { Test = true, Block = block, Data = Data(json) };
            Assert.True(export.Signup());
            return export;
        }

        public static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static string AppSecret => (string)typeof(ExportToReviso).Assembly.GetType("Lorbemex.TS.ConvertToReviso.Properties.Resources")
            .GetProperty("RevisoAppSecretToken", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>What the stand-in holds for the export's agreement at path (a collection or an object).</summary>
        public static JToken Held(ExportToReviso export, string path)
        {
            using (WebClient web = new WebClient { Encoding = Encoding.UTF8 })
            {
                web.Headers["X-AppSecretToken"] = AppSecret;
                web.Headers["X-AgreementGrantToken"] = (string)Field(export, "token");
                JToken answer = JToken.Parse(web.DownloadString(RevisoStandIn.Url + "/" + path + "?pagesize=1000"));
                return answer["collection"] ?? answer;
            }
        }

        public static string[] Names(JToken held, string member = "name")
        {
            return held.Select(t => (string)t[member]).ToArray();
        }

        /// <summary>
        /// GetLog, then the log file's lines. Under Mono GetLog returns "" after writing the file
        /// (Process.Start cannot open a .txt there), so the newest log in the Personal folder is read.
        /// </summary>
        public static string[] Log(ExportToReviso export)
        {
            DateTime before = DateTime.Now.AddSeconds(-1);
            string path = export.GetLog();
            if (path == "")
                path = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal)).GetFiles("Log migrazione Reviso *.txt")
                    .Where(f => f.LastWriteTime >= before).OrderBy(f => f.LastWriteTime).Select(f => f.FullName).LastOrDefault();
            Assert.True(path != null, "GetLog wrote no log file");
            string[] lines = File.ReadAllLines(path);
            File.Delete(path);
            return lines;
        }
    }
}
