using System;
using System.ComponentModel;

namespace Lorbemex.TS.ComConvertToReviso.Data
{
    /// <summary>
    /// Dati di esportazione: il chiamante COM li compila prima di invocare i metodi di ExportToReviso.
    /// Gli array sono dichiarati con le classi concrete, che si convertono negli array di interfacce
    /// letti dal convertitore.
    /// </summary>
    public class ExportData
    {
        public SignupType Signup { get; set; }
        public CompanyType Company { get; set; }
        public AccountingYearType[] AccountingYears { get; set; }
        public ProductType[] Products { get; set; }
        public CustomerType[] Customers { get; set; }
        public DeliveryLocationType[] DeliveryLocations { get; set; }
        public TenderContractType[] TenderContracts { get; set; }
        public SupplierType[] Suppliers { get; set; }
        public ManualDebtorInvoiceType[] ManualDebtorInvoices { get; set; }
        public CustomerPaymentType[] CustomerPayments { get; set; }
        public SupplierPaymentType[] SupplierPayments { get; set; }
        public SupplierInvoiceType[] SupplierInvoices { get; set; }
        public FinanceVoucherType[] FinanceVouchers { get; set; }
        public OpeningBalanceType[] OpeningBalances { get; set; }
    }

    /// <summary>
    /// Dati di registrazione della demo Reviso e del contratto
    /// </summary>
    public class SignupType
    {
        public string CompanyName { get; set; }
        public string User { get; set; }
        public string Email { get; set; }
        public string Telephone { get; set; }
        public string Reseller { get; set; }
        public int DemoDays { get; set; }
        public string FiscalId { get; set; }
        public string VATNumber { get; set; }
        public string Contractor { get; set; }
        public string ContractorDelegate { get; set; }
        public string ContractorDelegateFiscalId { get; set; }
    }

    /// <summary>
    /// Dati dell'azienda inviati a /self/company
    /// </summary>
    public class CompanyType
    {
        public string name { get; set; }
    }

    /// <summary>
    /// Tipo di elemento del log di migrazione; la descrizione è l'etichetta scritta nel log
    /// </summary>
    public enum LogEntryEnum
    {
        [Description("Azienda")]
        Company,
        [Description("Esercizio contabile")]
        AccountingYear,
        [Description("Prodotto")]
        Product,
        [Description("Cliente")]
        Customer,
        [Description("Luogo di consegna")]
        DeliveryLocation,
        [Description("Contratto di appalto")]
        TenderContract,
        [Description("Fornitore")]
        Supplier,
        [Description("Fattura manuale cliente")]
        ManualDebtorInvoice,
        [Description("Contabilizzazione")]
        Booking,
        [Description("Incasso cliente")]
        CustomerPayment,
        [Description("Pagamento fornitore")]
        SupplierPayment,
        [Description("Fattura fornitore")]
        SupplierInvoice,
        [Description("Registrazione contabile")]
        FinanceVoucher,
        [Description("Apertura saldi")]
        OpeningBalance,
        [Description("Unità di misura")]
        Unit,
        [Description("Conto")]
        Account,
        [Description("Conto IVA")]
        VatAccount,
        [Description("Conto corrente")]
        BankAccount,
        [Description("Serie di numerazione")]
        NumberSeries
    }

    public static class RevisoData
    {
        /// <summary>
        /// Riga del log di migrazione
        /// </summary>
        public class LogEntry
        {
            public LogEntryEnum EntryType { get; set; }
            public bool Completed { get; set; }
            public string Element { get; set; }
            public string Description { get; set; }
            public string ShortDescription { get; set; }
            public DateTime Date { get; set; }
        }
    }
}
