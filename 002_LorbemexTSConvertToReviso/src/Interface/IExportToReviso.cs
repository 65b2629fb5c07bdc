/*
 * Describes the exporter as COM sees it: settings properties, the ExportData to send, Signup and
 * UpdateCompany for the two single objects, one bool-returning Create method for each ExportData
 * array, Add methods that take scalar arguments mirroring one settings type, and GetLog.
 */
using Lorbemex.TS.ComConvertToReviso.Data;

namespace Lorbemex.TS.ConvertToReviso.Interface
{
    /// <summary>
    /// Interfaccia COM del convertitore in Reviso
    /// </summary>
    public interface IExportToReviso
    {
        int Block { get; set; }
        bool Test { get; set; }
        /// <summary>
        /// Agreement, UserName and Password are read-only here, and Login takes the same three
        /// values as arguments.
        /// </summary>
        string Agreement { get; }
        string UserName { get; }
        string Password { get; }
        int IdPdI { get; }
        string ContractPath { get; }
        string Url { get; }
        bool SendContractToReviso { get; set; }
        ExportData Data { get; set; }

        bool Signup();
        bool UpdateCompany();
        bool Login(string agreement, string username, string password);
        bool CreateAccountingYears();
        bool CreateProducts();
        bool CreateCustomers();
        bool CreateDeliveryLocations();
        bool CreateTenderContracts();
        bool CreateSuppliers();
        bool CreateManualDebtorInvoices();
        bool CreateCustomerPayments();
        bool CreateSupplierPayments();
        bool CreateSupplierInvoices();
        bool CreateFinanceVouchers();
        bool CreateOpeningBalances();
        /// <summary>
        /// AddUnitType is the only method that returns an int instead of a bool, and it takes only
        /// a name, not a unit number.
        /// </summary>
        int AddUnitType(string name);
        /// <summary>
        /// The category number is passed flat instead of as an AccountCategory object.
        /// </summary>
        bool AddAccount(string name, int accountNumber, string accountType, string debitCredit, int accountCategoryNumber);
        bool AddVatAccount(string name, string vatCode, int vatTypeNumber, double ratePercentage, int vatReportSetupNumber, int accountNumber, int contraAccountNumber);
        bool AddBankAccount(int paymentBankAccountNumber, int accountNumber, string bankName, int paymentBankNumber, string bankAgreementNumber, string iban, string siaCode, string swiftCode);
        bool AddNumberSeries(string name, string prefix, bool isOrdered, string entryType, int entrySubtypeNumber);
        string GetLog();
    }
}
