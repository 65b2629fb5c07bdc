using System;
using System.IO;
using System.Linq;
using Lorbemex.TS.ComConvertToReviso.Data;
using Lorbemex.TS.ConvertToReviso;
using Newtonsoft.Json;

namespace RevisoExport
{
    /// <summary>
    /// Impostazioni create con i metodi Add*: nel file dei dati accanto ai membri di ExportData
    /// </summary>
    public class Settings
    {
        public string[] Units { get; set; } = new string[0];
        public AccountType[] Accounts { get; set; } = new AccountType[0];
        public VatAccountType[] VatAccounts { get; set; } = new VatAccountType[0];
        public BankAccountsType[] BankAccounts { get; set; } = new BankAccountsType[0];
        public NumberSeriesType[] NumberSeries { get; set; } = new NumberSeriesType[0];
    }

    /// <summary>
    /// La parte del programma ospite: compila ExportData e chiama i metodi di ExportToReviso
    /// </summary>
    public static class Program
    {
        private const string Usage = "RevisoExport.exe export <data.json> [test|live] [signup | login <agreement> <user> <password>] [block] [mail]\n" +
                                     "RevisoExport.exe tables [test|live]";

        public static int Main(string[] args)
        {
            if (args.Length >= 1 && args[0] == "tables")
                return Tables(args.Length < 2 || args[1] != "live");
            if (args.Length < 2 || args[0] != "export")
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            string json = File.ReadAllText(args[1]);
            bool login = args.Length > 3 && args[3] == "login";
            int next = login ? 7 : 4;
            ExportToReviso export = new ExportToReviso
            {
                Test = args.Length < 3 || args[2] != "live",
                Block = args.Length > next && int.TryParse(args[next], out int block) ? block : 20,
                SendContractToReviso = args.Contains("mail"),
                Data = JsonConvert.DeserializeObject<ExportData>(json)
            };
            Settings settings = Newtonsoft.Json.Linq.JObject.Parse(json)["Settings"]?.ToObject<Settings>() ?? new Settings();

            if (!(login ? Run("Login", () => export.Login(args[4], args[5], args[6])) : Run("Signup", export.Signup)))
                return 1;
            Console.WriteLine("Agreement {0}, user {1}, Url {2}", export.Agreement, export.UserName, export.Url);

            Run("UpdateCompany", export.UpdateCompany);
            Run("CreateAccountingYears", export.CreateAccountingYears);
            foreach (string unit in settings.Units)
                Run("AddUnitType " + unit, () => export.AddUnitType(unit));
            foreach (AccountType a in settings.Accounts)
                Run("AddAccount " + a.accountNumber, () => export.AddAccount(a.name, a.accountNumber, a.accountType, a.debitCredit, a.accountCategory.accountCategoryNumber));
            foreach (VatAccountType v in settings.VatAccounts)
                Run("AddVatAccount " + v.vatCode, () => export.AddVatAccount(v.name, v.vatCode, v.vatType.vatTypeNumber, v.ratePercentage, v.vatReportSetup.vatReportSetupNumber,
                    v.account.accountNumber, v.contraAccount?.accountNumber ?? 0));
            foreach (BankAccountsType b in settings.BankAccounts)
                Run("AddBankAccount " + b.paymentBankAccountNumber, () => export.AddBankAccount(b.paymentBankAccountNumber, b.account.accountNumber, b.bank.name, b.bank.paymentBankNumber,
                    b.bankAgreementNumber ?? "", b.iban ?? "", b.siaCode ?? "", b.swiftCode ?? ""));
            foreach (NumberSeriesType n in settings.NumberSeries)
                Run("AddNumberSeries " + n.name, () => export.AddNumberSeries(n.name, n.prefix, n.isOrdered, n.entryType, n.entrySubType?.entrySubtypeNumber ?? 0));
            Run("CreateProducts", export.CreateProducts);
            Run("CreateCustomers", export.CreateCustomers);
            Run("CreateDeliveryLocations", export.CreateDeliveryLocations);
            Run("CreateTenderContracts", export.CreateTenderContracts);
            Run("CreateSuppliers", export.CreateSuppliers);
            Run("CreateManualDebtorInvoices", export.CreateManualDebtorInvoices);
            Run("CreateCustomerPayments", export.CreateCustomerPayments);
            Run("CreateSupplierPayments", export.CreateSupplierPayments);
            Run("CreateSupplierInvoices", export.CreateSupplierInvoices);
            Run("CreateFinanceVouchers", export.CreateFinanceVouchers);
            Run("CreateOpeningBalances", export.CreateOpeningBalances);

            DateTime before = DateTime.Now.AddSeconds(-1);
            string log = export.GetLog();
            Console.WriteLine("GetLog: \"{0}\"", log);
            if (log == "")
            {
                // Under Mono GetLog writes the file but cannot open it (Process.Start), so it returns "".
                log = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal)).GetFiles("Log migrazione Reviso *.txt")
                    .Where(f => f.LastWriteTime >= before).OrderBy(f => f.LastWriteTime).Select(f => f.FullName).LastOrDefault();
                Console.WriteLine("Log file: {0}", log ?? "(none)");
            }
            if (log != null)
                Console.WriteLine(File.ReadAllText(log));
            return 0;
        }

        private static T Run<T>(string job, Func<T> call)
        {
            try
            {
                T result = call();
                Console.WriteLine("{0}: {1}", job, result == null ? "null" : result is Array rows ? rows.Length + " rows" : (object)result);
                return result;
            }
            catch (Exception e)
            {
                Console.WriteLine("{0}: {1}", job, e.Message);
                return default(T);
            }
        }

        private static int Tables(bool test)
        {
            TablesReader reader = new TablesReader(test);
            Print("GetPayments", () => reader.GetPayments());
            Print("GetPaymentTerms", () => reader.GetPaymentTerms());
            Print("GetProvinces", () => reader.GetProvinces());
            Print("GetProductGroups", () => reader.GetProductGroups());
            Print("GetVatTypes", () => reader.GetVatTypes());
            Print("GetVatAccountTypes", () => reader.GetVatAccountTypes());
            return 0;
        }

        private static void Print(string getter, Func<object[]> call)
        {
            object[] rows = Run(getter, call);
            if (rows != null)
                foreach (object row in rows)
                    Console.WriteLine("  " + JsonConvert.SerializeObject(row));
        }
    }
}
