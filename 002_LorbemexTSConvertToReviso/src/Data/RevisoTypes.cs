/*
 * Plain property classes: master data (accounting years, products, customers, delivery locations,
 * tender contracts, suppliers), bookings (invoices, payments, finance vouchers, opening balances)
 * with their line arrays, wrappers for bulk responses, and settings and lookup tables. Lines point
 * to master data by embedding whole objects such as CustomerType, SupplierType or AccountType, not
 * just their numbers. The six master-data classes implement the matching interfaces; no other
 * class here implements one. Every member is an auto-property with no checks, so nothing links
 * related values: for example, a DeliveryLocationType's customerNumber and the CustomerType it
 * belongs to are set independently.
 */
using System;
using Lorbemex.TS.ComConvertToReviso.Data.Interface;

namespace Lorbemex.TS.ComConvertToReviso.Data
{
    // I nomi dei membri sono quelli del JSON di Reviso: gli oggetti vengono inviati così come sono.
    // I membri "internal*" e "*ForCOM" servono solo al chiamante COM.

    #region Anagrafiche

    public class AccountingYearType : IAccountingYearType
    {
        /// <summary>
        /// The year is a string, so whatever text the caller supplies is kept with no parsing or
        /// range check.
        /// </summary>
        public string year { get; set; }
    }

    /// <summary>
    /// IProductType declares no members, so code that holds only the interface must cast back to
    /// ProductType to read any of these fields; the same holds for the other five master-data
    /// classes.
    /// </summary>
    public class ProductType : IProductType
    {
        public string productNumber { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Prices are doubles and hold decimal amounts only approximately: 0.1 + 0.2 evaluates to
        /// 0.30000000000000004.
        /// </summary>
        public double salesPrice { get; set; }
        public double recommendedPrice { get; set; }
    }

    public class CustomerType : ICustomerType
    {
        /// <summary>
        /// internalID and customerNumber are separate ints, and each defaults to 0 when the caller
        /// leaves it unset.
        /// </summary>
        public int internalID { get; set; }
        public int customerNumber { get; set; }
        public string name { get; set; }
        public string iban { get; set; }
        /// <summary>
        /// The default location is a whole nested DeliveryLocationType, so its own customerNumber
        /// can differ from this customer's; nothing in the class keeps them equal.
        /// </summary>
        public DeliveryLocationType defaultDeliveryLocation { get; set; }
    }

    public class DeliveryLocationType : IDeliveryLocationType
    {
        public int internalID { get; set; }
        /// <summary>
        /// This is a plain flag: several locations can carry true, because no type here groups the
        /// locations of one customer.
        /// </summary>
        public bool internalDefault { get; set; }
        public int customerNumber { get; set; }
        public int deliveryLocationNumber { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public string country { get; set; }
    }

    public class TenderContractType : ITenderContractType
    {
        public int internalID { get; set; }
        public int customerNumber { get; set; }
        public string description { get; set; }
        public string cig { get; set; }
        public string cup { get; set; }
    }

    public class SupplierType : ISupplierType
    {
        public int internalID { get; set; }
        public int supplierNumber { get; set; }
        public string name { get; set; }
    }

    #endregion

    #region Registrazioni

    /// <summary>
    /// ManualDebtorInvoiceType, CustomerPaymentType, SupplierPaymentType and SupplierInvoiceType
    /// share one header shape. The lines array is null until it is assigned, since array properties
    /// default to null.
    /// </summary>
    public class ManualDebtorInvoiceType
    {
        public int internalID { get; set; }
        public int voucherId { get; set; }
        public DateTime date { get; set; }
        public string description { get; set; }
        /// <summary>
        /// remainder is a double, so it carries the same binary rounding as the line amounts.
        /// </summary>
        public double remainder { get; set; }
        public ManualDebtorInvoiceLineType[] lines { get; set; }
    }

    public class ManualDebtorInvoiceLineType
    {
        public CustomerType customer { get; set; }
        public double amount { get; set; }
        /// <summary>
        /// A DateTime? is a generic Nullable, which COM interop cannot expose, so a COM caller can
        /// set only dueDateForCOM. The two properties are independent, and setting one does not
        /// change the other.
        /// </summary>
        public DateTime? dueDate { get; set; }
        /// <summary>
        /// When the caller leaves it unset, it holds DateTime.MinValue and never null.
        /// </summary>
        public DateTime dueDateForCOM { get; set; }
    }

    public class CustomerPaymentType
    {
        public int internalID { get; set; }
        public int voucherId { get; set; }
        public DateTime date { get; set; }
        public string description { get; set; }
        public double remainder { get; set; }
        public CustomerPaymentLineType[] lines { get; set; }
    }

    public class CustomerPaymentLineType
    {
        /// <summary>
        /// Each payment line embeds the whole CustomerType rather than only its number.
        /// </summary>
        public CustomerType customer { get; set; }
        public double amount { get; set; }
    }

    public class SupplierPaymentType
    {
        public int internalID { get; set; }
        public int voucherId { get; set; }
        public DateTime date { get; set; }
        public string description { get; set; }
        public double remainder { get; set; }
        public SupplierPaymentLineType[] lines { get; set; }
    }

    public class SupplierPaymentLineType
    {
        public SupplierType supplier { get; set; }
        public double amount { get; set; }
    }

    public class SupplierInvoiceType
    {
        public int internalID { get; set; }
        public int voucherId { get; set; }
        public DateTime date { get; set; }
        public string description { get; set; }
        public double remainder { get; set; }
        public SupplierInvoiceLineType[] lines { get; set; }
    }

    public class SupplierInvoiceLineType
    {
        public SupplierType supplier { get; set; }
        public double amount { get; set; }
        public DateTime? dueDate { get; set; }
        public DateTime dueDateForCOM { get; set; }
    }

    /// <summary>
    /// Unlike the four booking headers above, a finance voucher has no remainder.
    /// </summary>
    public class FinanceVoucherType
    {
        public int internalID { get; set; }
        public int voucherId { get; set; }
        public DateTime date { get; set; }
        public string description { get; set; }
        public FinanceVoucherLineType[] lines { get; set; }
    }

    public class FinanceVoucherLineType
    {
        /// <summary>
        /// The account is a full AccountType, including its nested AccountCategory.
        /// </summary>
        public AccountType account { get; set; }
        public double amount { get; set; }
        public string text { get; set; }
    }

    /// <summary>
    /// Opening balances carry neither internalID nor voucherId, only a date and their lines.
    /// </summary>
    public class OpeningBalanceType
    {
        public DateTime date { get; set; }
        public OpeningBalanceLineType[] lines { get; set; }
    }

    public class OpeningBalanceLineType
    {
        public AccountType account { get; set; }
        public double amount { get; set; }
        public string documentNumber { get; set; }
        /// <summary>
        /// documentDate and dueDate each come in the same nullable/ForCOM pair as the invoice
        /// lines' due date, and an unset ForCOM value is DateTime.MinValue.
        /// </summary>
        public DateTime? documentDate { get; set; }
        public DateTime documentDateForCOM { get; set; }
        public DateTime? dueDate { get; set; }
        public DateTime dueDateForCOM { get; set; }
    }

    #endregion

    #region Risposte a blocchi

    /// <summary>
    /// Risposta di un invio a blocchi: le registrazioni create, nell'ordine di invio
    /// </summary>
    public class ManualDebtorInvoices
    {
        public ManualDebtorInvoiceType[] collection { get; set; }
    }

    /// <summary>
    /// Each wrapper has the same shape as ManualDebtorInvoices: a single array in collection, which
    /// is null when nothing fills it.
    /// </summary>
    public class CustomerPayments
    {
        public CustomerPaymentType[] collection { get; set; }
    }

    public class SupplierPayments
    {
        public SupplierPaymentType[] collection { get; set; }
    }

    public class SupplierInvoices
    {
        public SupplierInvoiceType[] collection { get; set; }
    }

    public class FinanceVouchers
    {
        public FinanceVoucherType[] collection { get; set; }
    }

    #endregion

    #region Impostazioni e tabelle

    public class UnitType
    {
        public int unitNumber { get; set; }
        public string name { get; set; }
    }

    public class AccountType
    {
        public int accountNumber { get; set; }
        public string name { get; set; }
        public string accountType { get; set; }
        public string debitCredit { get; set; }
        /// <summary>
        /// The category is a nested object that holds only its number.
        /// </summary>
        public AccountCategory accountCategory { get; set; }
    }

    public class AccountCategory
    {
        public int accountCategoryNumber { get; set; }
    }

    public class VatAccountType
    {
        public string vatCode { get; set; }
        public string name { get; set; }
        public double ratePercentage { get; set; }
        public AccountType account { get; set; }
        /// <summary>
        /// account and contraAccount are both complete AccountType objects, each with its own
        /// category.
        /// </summary>
        public AccountType contraAccount { get; set; }
        public VatType vatType { get; set; }
        public VatReportSetupType vatReportSetup { get; set; }
    }

    public class VatType
    {
        public int vatTypeNumber { get; set; }
        public string name { get; set; }
    }

    public class VatReportSetupType
    {
        public int vatReportSetupNumber { get; set; }
    }

    public class BankAccountsType
    {
        public int paymentBankAccountNumber { get; set; }
        public AccountType account { get; set; }
        public BankType bank { get; set; }
        public string bankAgreementNumber { get; set; }
        public string iban { get; set; }
        public string siaCode { get; set; }
        public string swiftCode { get; set; }
    }

    public class BankType
    {
        public int paymentBankNumber { get; set; }
        public string name { get; set; }
    }

    public class NumberSeriesType
    {
        public string name { get; set; }
        public string prefix { get; set; }
        public bool isOrdered { get; set; }
        /// <summary>
        /// entryType is a plain string, while the subtype is a nested object that holds a number.
        /// </summary>
        public string entryType { get; set; }
        public EntrySubType entrySubType { get; set; }
    }

    public class EntrySubType
    {
        public int entrySubtypeNumber { get; set; }
    }

    /// <summary>
    /// PaymentType, PaymentTermsType, ProvinceType and ProductGroupType each hold only a name, and
    /// they are the element types that ITablesReader's Get methods return.
    /// </summary>
    public class PaymentType
    {
        public string name { get; set; }
    }

    public class PaymentTermsType
    {
        public string name { get; set; }
    }

    public class ProvinceType
    {
        public string name { get; set; }
    }

    public class ProductGroupType
    {
        public string name { get; set; }
    }

    #endregion
}
