/*
 * Drives ExportToReviso against the local Reviso service that the RevisoStandIn collection fixture
 * starts. It checks what the service then holds for the export's agreement through Held, and what
 * the export logged through Log. Most tests call Export with compact JSON to get a fresh signed-up
 * agreement, run one Create or Add method, then compare held fields through Names. Order matters
 * where records point at each other: customers and suppliers come before their delivery locations,
 * tender contracts and vouchers, and accounting years before vouchers can be booked. Log deletes
 * the file it reads, so each test takes the log through Log once, after all its calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Lorbemex.TS.ConvertToReviso;
using Newtonsoft.Json.Linq;
using Xunit;
using static Lorbemex.Tests.Reviso;

namespace Lorbemex.Tests
{
    [Collection("Reviso")]
    public class RevisoExportTests
    {
        /// <summary>
        /// Party members for a voucher line that names customer number 1. CreateTenderContracts
        /// likewise expects its one new customer to be held as customers/1.
        /// </summary>
        private const string C1 = "customer:{customerNumber:1}";
        /// <summary>
        /// Kept only for its MailDir, where mails sent during Signup are written as .eml files.
        /// </summary>
        private readonly RevisoStandIn standIn;

        /// <summary>
        /// xUnit passes the one RevisoStandIn shared by the Reviso collection, so its processes
        /// start once for every class in that collection.
        /// </summary>
        public RevisoExportTests(RevisoStandIn standIn)
        {
            this.standIn = standIn;
        }

        private static string Item(string date, string party)
        {
            // One voucher with a date, an empty description and a single line of amount 100. party
            // is spliced in as raw JSON members, so it must be a member list such as C1. Doubled
            // braces are literal braces of the interpolated string.
            return $"{{date:'{date}',description:'',lines:[{{{party},amount:100,text:'Riga'}}]}}";
        }

        /// <summary>An export holding year 2021, customer 1, supplier 1 and the given vouchers.</summary>
        private static ExportToReviso Vouchers(string member, int block, params string[] items)
        {
            // block becomes the export's Block, and the vouchers go under member, for example
            // FinanceVouchers. Year 2021, customer and supplier are created first so the vouchers'
            // parties and dates have something to refer to. The voucher job itself is left to the
            // caller.
            ExportToReviso x = Export($"{{AccountingYears:[{{year:'2021'}}],Customers:[{{name:'Rossi',iban:''}}],Suppliers:[{{name:'Verdi'}}],{member}:[{string.Join(",", items)}]}}", block);
            x.CreateAccountingYears();
            x.CreateCustomers();
            x.CreateSuppliers();
            return x;
        }

        [Fact]
        public void Signup_and_Login()
        {
            // Export signs up a fresh agreement in test mode; its UserName, Agreement and Password
            // are reused below.
            ExportToReviso signed = Export();
            // The signup Url must begin with the test login page, carrying the user name as
            // brugernavn and the agreement as aftalenr.
            Assert.StartsWith("https://test.reviso.com/internal/login.asp?brugernavn=" + signed.UserName + "&aftalenr=" + signed.Agreement, signed.Url);
            ExportToReviso x = new ExportToReviso { Test = true };
            Assert.True(x.Login(signed.Agreement, signed.UserName, signed.Password));
            // A login on a new export reaches the same private token that the signup received.
            Assert.Equal(Field(signed, "token"), Field(x, "token"));
            // A wrong password returns false, while an empty user name is expected to throw
            // instead.
            Assert.False(x.Login(signed.Agreement, signed.UserName, "wrong"));
            Assert.Throws<Exception>(() => x.Login(signed.Agreement, "", signed.Password));
        }

        [Fact]
        public void UpdateCompany()
        {
            ExportToReviso x = Export("{Company:{name:'Prova Srl unipersonale'}}");
            Assert.True(x.UpdateCompany());
            // self/company must carry the name sent from Data.Company. The single log line pairs
            // OK with the section label Azienda.
            Assert.Equal("Prova Srl unipersonale", (string)Held(x, "self/company")["name"]);
            Assert.Matches("^OK - .+ - Azienda - Prova Srl unipersonale$", Log(x).Single());
        }

        [Fact]
        public void CreateAccountingYears()
        {
            ExportToReviso x = Export("{AccountingYears:[{year:'2020'},{year:'2021'}]}");
            x.CreateAccountingYears();
            Assert.Equal(new[] { "2020", "2021" }, Names(Held(x, "accounting-years"), "year"));
        }

        [Fact]
        public void CreateProducts()
        {
            ExportToReviso x = Export("{Products:[{productNumber:'VITE-INOX-M8X40-ZINCATA-CF100',name:'Vite',salesPrice:0,recommendedPrice:1.5},{productNumber:'D8',name:'Dado',salesPrice:2,recommendedPrice:3}]}");
            x.CreateProducts();
            JToken held = Held(x, "products");
            // The 29-character product number is expected cut to its first 25 characters, while D8
            // passes unchanged.
            Assert.Equal(new[] { "VITE-INOX-M8X40-ZINCATA-C", "D8" }, Names(held, "productNumber"));
            // A zero salesPrice is expected to be replaced by recommendedPrice (0 gives 1.5), and
            // a non-zero one kept (2 stays 2).
            Assert.Equal(new[] { 1.5, 2 }, held.Select(p => (double)p["salesPrice"]));
        }

        [Fact]
        public void CreateCustomers_logs_a_refused_customer()
        {
            ExportToReviso x = Export("{Customers:[{internalID:1,name:'Rossi',iban:''},{internalID:2,name:'',iban:'IT60X0542811101000000123456'}]}");
            x.CreateCustomers();
            JToken held = Held(x, "customers");
            // The customer with an empty name is refused, so only Rossi is held, yet both
            // customers are logged.
            Assert.Equal(new[] { "Rossi" }, Names(held));
            // An empty iban is sent as null, not as an empty string.
            Assert.Equal(JTokenType.Null, held[0]["iban"].Type);
            string[] log = Log(x);
            Assert.Matches("^OK - .+ - Cliente - Rossi$", log[0]);
            // The refused customer logs ERRORE with the service's validation message after its
            // empty name.
            Assert.Matches("^ERRORE - .+ - Cliente - : .*'name' is required", log[1]);
        }

        [Fact]
        public void CreateDeliveryLocations_sets_the_default_location()
        {
            ExportToReviso x = Export("{Customers:[{internalID:1,customerNumber:10,name:'Rossi',iban:''},{internalID:2,name:'Bianchi',iban:''}]," +
                "DeliveryLocations:[{internalID:1,internalDefault:true,address:'Via Roma 1',city:'Milano',country:'Italia'},{internalID:2,address:'Via Po 2',city:'Torino',country:'Italia'}]}");
            // Customers come first, since delivery locations are matched to customers by
            // internalID and need their customer numbers.
            x.CreateCustomers();
            x.CreateDeliveryLocations();
            // Customer 10 gets only the location whose internalID, 1, is its own.
            JToken location = Held(x, "customers/10/delivery-locations").Single();
            Assert.Equal("Via Roma 1", (string)location["address"]);
            // internalDefault makes that location the customer's defaultDeliveryLocation, so the
            // two numbers must agree.
            Assert.Equal((int)location["deliveryLocationNumber"], (int)Held(x, "customers").Single(c => (int)c["customerNumber"] == 10)["defaultDeliveryLocation"]["deliveryLocationNumber"]);
            // The second customer, given no number, is expected as 11, one after 10, holding the
            // Torino location.
            Assert.Equal(new[] { "Via Po 2" }, Names(Held(x, "customers/11/delivery-locations"), "address"));
        }

        [Fact]
        public void CreateTenderContracts()
        {
            ExportToReviso x = Export("{Customers:[{internalID:5,name:'Comune di Milano',iban:''}],TenderContracts:[{internalID:5,description:'Manutenzione',cig:'Z1234567AB',cup:''},{internalID:5,description:'Pulizie',cig:'Z7654321CD',cup:''}]}");
            x.CreateCustomers();
            x.CreateTenderContracts();
            // Both contracts share internalID 5, so both land on that one customer, held as number
            // 1 since none was given.
            Assert.Equal(new[] { "Z1234567AB", "Z7654321CD" }, Names(Held(x, "customers/1/tender-contracts"), "cig"));
        }

        [Fact]
        public void CreateSuppliers_does_not_lend_numbers_to_customers()
        {
            // Customer 1 is refused; supplier 1 shares its internal ID and must not take its place.
            ExportToReviso x = Export("{Customers:[{internalID:1,name:'',iban:''},{internalID:2,name:'Bianchi',iban:''}],Suppliers:[{internalID:1,name:'Verdi Spa'},{internalID:3,name:'Neri Srl'}]," +
                "DeliveryLocations:[{internalID:1,address:'Via Roma 1',city:'Milano',country:'Italia'}]}");
            x.CreateCustomers();
            x.CreateSuppliers();
            x.CreateDeliveryLocations();
            Assert.Equal(new[] { "Verdi Spa", "Neri Srl" }, Names(Held(x, "suppliers")));
            // Customer internalID 1 was refused and has no number, so its location must not be
            // attached to customer number 1.
            Assert.Empty(Held(x, "customers/1/delivery-locations"));
        }

        [Theory]
        [InlineData("CreateManualDebtorInvoices", "ManualDebtorInvoices", "customer-invoices", C1)]
        [InlineData("CreateCustomerPayments", "CustomerPayments", "customer-payments", C1)]
        [InlineData("CreateSupplierPayments", "SupplierPayments", "supplier-payments", "supplier:{supplierNumber:1}")]
        [InlineData("CreateSupplierInvoices", "SupplierInvoices", "supplier-invoices", "supplier:{supplierNumber:1}")]
        [InlineData("CreateFinanceVouchers", "FinanceVouchers", "finance-vouchers", "account:{accountNumber:1010}")]
        public void CreateVouchers_posts_and_books_drafts(string job, string member, string type, string party)
        {
            // Two vouchers, one dated with a time of day and one with a date alone; with Block 20
            // both go in one send.
            ExportToReviso x = Vouchers(member, 20, Item("2021-03-04T15:30:00", party), Item("2021-05-06", party));
            // Runs the Create method that the data row names, through reflection.
            typeof(ExportToReviso).GetMethod(job).Invoke(x, null);
            JToken booked = Held(x, "vouchers/booked");
            Assert.Equal(new[] { type, type }, Names(booked, "voucherType"));
            // The 15:30 time of day is expected dropped from the booked date.
            Assert.Equal(new DateTime(2021, 3, 4), (DateTime)booked[0]["date"]);
            // Only invoice types get a due date, expected equal to the voucher date.
            if (type.EndsWith("invoices"))
                Assert.Equal(new DateTime(2021, 3, 4), (DateTime)booked[0]["lines"][0]["dueDate"]);
            // Booking is expected to leave no drafts of that voucher type.
            Assert.Empty(Held(x, "vouchers/drafts/" + type));
        }

        [Theory]
        [InlineData(1, 1)]
        [InlineData(20, 0)]
        public void Block_one_sends_each_voucher_alone(int block, int booked)
        {
            // The second voucher names customer 9, which was never created.
            ExportToReviso x = Vouchers("ManualDebtorInvoices", block, Item("2021-03-04", C1), Item("2021-03-05", "customer:{customerNumber:9}"));
            x.CreateManualDebtorInvoices();
            // With block 1 each voucher goes alone, so the good one is booked (1). With block 20
            // both travel together and the failure sinks both (0).
            Assert.Equal(booked, Held(x, "vouchers/booked").Count());
            // Either way, the missing customer is logged as ERRORE.
            Assert.Contains(Log(x), l => l.StartsWith("ERRORE") && l.Contains("customer 9 not found"));
        }

        [Fact]
        public void Block_one_logs_a_refused_booking()
        {
            // A 2019 date falls outside the only accounting year, 2021.
            ExportToReviso x = Vouchers("ManualDebtorInvoices", 1, Item("2019-12-31", C1));
            x.CreateManualDebtorInvoices();
            // The voucher is posted as a draft but stays one, since booking fails.
            Assert.Single(Held(x, "vouchers/drafts/customer-invoices"));
            // The last log line is the booking refusal, under Contabilizzazione, with the
            // service's message.
            Assert.Matches("^ERRORE - .+ - Contabilizzazione - .*2019-12-31 is not within an accounting year", Log(x).Last());
        }

        [Fact]
        public void CreateOpeningBalances()
        {
            ExportToReviso x = Export("{OpeningBalances:[{date:'2021-01-01',lines:[{account:{accountNumber:1010},amount:500,documentNumber:'',dueDateForCOM:'2021-01-31'}," +
                "{account:{accountNumber:2010},amount:-500,documentNumber:'F12',documentDateForCOM:'2020-12-15'}]}]}");
            x.CreateOpeningBalances();
            JToken lines = Held(x, "opening-balances/drafts").Single()["lines"];
            // dueDateForCOM becomes the line's dueDate and documentDateForCOM its documentDate. An
            // empty documentNumber and an absent date are sent as null.
            Assert.Equal(new DateTime(2021, 1, 31), (DateTime)lines[0]["dueDate"]);
            Assert.Equal(JTokenType.Null, lines[0]["documentNumber"].Type);
            Assert.Equal(JTokenType.Null, lines[1]["dueDate"].Type);
            Assert.Equal(new DateTime(2020, 12, 15), (DateTime)lines[1]["documentDate"]);
        }

        [Fact]
        public void AddUnitType_reuses_a_unit_by_name()
        {
            ExportToReviso x = Export();
            int unit = x.AddUnitType("pz");
            Assert.True(unit > 0);
            // The same name again returns the same number and adds no second unit.
            Assert.Equal(unit, x.AddUnitType("pz"));
            Assert.Equal(new[] { "pz" }, Names(Held(x, "units")));
        }

        [Fact]
        public void AddAccount_and_GetLog()
        {
            ExportToReviso x = Export();
            // Before anything is logged, GetLog returns the empty string.
            Assert.Equal("", x.GetLog());
            Assert.True(x.AddAccount("Cassa", 1010, "status", "debit", 1));
            // A second account numbered 1010 still returns true. The refusal shows only in the
            // log, and the held accounts keep the first.
            Assert.True(x.AddAccount("Cassa bis", 1010, "status", "debit", 1));
            Assert.Equal(new[] { "Cassa" }, Names(Held(x, "accounts")));
            string[] log = Log(x);
            Assert.Matches("^OK - .+ - Conto - Cassa n. 1010$", log[0]);
            Assert.Matches("^ERRORE - .+ - Conto - Cassa bis n. 1010: .*already exists", log[1]);
        }

        [Fact]
        public void AddVatAccount()
        {
            ExportToReviso x = Export();
            // A zero contra account is expected to be sent as null.
            Assert.True(x.AddVatAccount("IVA 10%", "V10", 1, 10, 1, 1010, 0));
            // vatType 7 is refused, yet the call returns true; the error appears only as the
            // second log line.
            Assert.True(x.AddVatAccount("IVA 4%", "A04", 7, 4, 1, 1010, 2010));
            JToken held = Held(x, "vat-accounts");
            // V22 and A22 are already held by a new agreement, so V10 comes third.
            Assert.Equal(new[] { "V22", "A22", "V10" }, Names(held, "vatCode"));
            Assert.Equal(JTokenType.Null, held[2]["contraAccount"].Type);
            Assert.Matches("^ERRORE - .+ - Conto IVA - IVA 4% cod. A04: .*vatType 7", Log(x)[1]);
        }

        [Fact]
        public void AddBankAccount_posts_a_number_once()
        {
            ExportToReviso x = Export();
            // Creates bank account 1020 with an iban; empty strings such as the SIA code are sent
            // as null.
            Assert.True(x.AddBankAccount(1, 1020, "Banca Alfa", 3069, "", "IT60X0542811101000000123456", "", ""));
            // The same number again posts nothing, so the first iban stays, and the call still
            // logs OK.
            Assert.True(x.AddBankAccount(1, 1020, "Banca Alfa", 3069, "", "", "", ""));
            JToken held = Held(x, "payment-management/bank-accounts").Single();
            Assert.Equal("IT60X0542811101000000123456", (string)held["iban"]);
            Assert.Equal(JTokenType.Null, held["siaCode"].Type);
            Assert.All(Log(x), l => Assert.StartsWith("OK", l));
        }

        [Fact]
        public void AddNumberSeries()
        {
            ExportToReviso x = Export();
            Assert.True(x.AddNumberSeries("Fatture", "FT", true, "customerInvoice", 0));
            Assert.True(x.AddNumberSeries("Note di credito", "NC", true, "customerInvoice", 2));
            JToken held = Held(x, "number-series");
            // An entry subtype of 0 is sent as null, and 2 as an object holding entrySubtypeNumber
            // 2.
            Assert.Equal(JTokenType.Null, held[0]["entrySubType"].Type);
            Assert.Equal(2, (int)held[1]["entrySubType"]["entrySubtypeNumber"]);
        }

        [Fact]
        public void Signup_mails_the_contract_when_SendContractToReviso()
        {
            // One second back, so mails written by this Signup pass the LastWriteTime filter while
            // older mails in MailDir are left out.
            DateTime before = DateTime.Now.AddSeconds(-1);
            ExportToReviso x = new ExportToReviso { Test = true, SendContractToReviso = true, Data = Data("{}") };
            Assert.True(x.Signup());
            // Ordering by file name fixes which mail is checked first.
            string[] mails = new DirectoryInfo(standIn.MailDir).GetFiles("*.eml").Where(f => f.LastWriteTime >= before)
                .OrderBy(f => f.Name).Select(f => File.ReadAllText(f.FullName)).ToArray();
            // One mail goes to the agreement's bilag mailbox and one to a fixed contracts address,
            // both with the same subject.
            Assert.Equal(2, mails.Length);
            Assert.Matches(@"^X-Envelope-To: <\d{3}bilag" + x.Agreement + "@reviso.me>", mails[0]);
            Assert.StartsWith("X-Envelope-To: <contratti.reviso@example.com>", mails[1]);
            Assert.All(mails, m => Assert.Contains("Subject: Log di accettazione delle condizioni contrattuali di Reviso", m));
        }

        [Fact]
        public void Signup_out_of_test_first_signs_and_uploads_the_contract()
        {
            // The live service is not reachable here, so only Signup's first step (SendContract) runs.
            string store = Path.Combine(Path.GetTempPath(), "cct-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(store);
            // The transfer store is handed over through CCT_TRANSFER_STORE, and the uploaded file
            // is then looked for in that folder.
            Environment.SetEnvironmentVariable("CCT_TRANSFER_STORE", store);
            Type resources = typeof(ExportToReviso).Assembly.GetType("Lorbemex.TS.ConvertToReviso.Properties.Resources");
            Func<string, string> res = n => (string)resources.GetProperty(n, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // users.txt holds the resources' CCT user name, a tab, and the password encrypted by
            // Globals.CryptString.
            File.WriteAllText(Path.Combine(store, "users.txt"), res("CCTUserName") + "\t" + Globals.CryptString(res("CCTPassword")));
            ExportToReviso x = new ExportToReviso { Data = Data("{}") };
            // Globals.Firm is set to the signup data before SendContract runs.
            Globals.Firm = x.Data.Signup;
            // SendContract is private, so it is invoked through reflection and must return true.
            Assert.True((bool)typeof(ExportToReviso).GetMethod("SendContract", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(x, null));
            // The variable is cleared so that later tests do not use this store.
            Environment.SetEnvironmentVariable("CCT_TRANSFER_STORE", null);
            // The first upload into an empty store is expected to get IdPdI 1.
            Assert.Equal(1, x.IdPdI);
            // The file stored under that id must equal, byte for byte, the XML beside the contract
            // PDF.
            Assert.Equal(File.ReadAllBytes(x.ContractPath.Replace(".pdf", ".xml")), File.ReadAllBytes(Path.Combine(store, "1_Contratto Reviso.xml")));
        }
    }
}
