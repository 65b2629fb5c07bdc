/*
 * Reads Reviso lookup tables over COM: the credentials are read-only, only Test can be set, and
 * each Get method returns an array of the matching data class.
 */
using System;
using Lorbemex.TS.ComConvertToReviso.Data;

namespace Lorbemex.TS.ConvertToReviso.Interface
{
    /// <summary>
    /// Interfaccia COM del lettore delle tabelle di Reviso
    /// </summary>
    public interface ITablesReader
    {
        String Agreement { get; }
        String UserName { get; }
        String Password { get; }
        Boolean Test { get; set; }

        PaymentType[] GetPayments();
        PaymentTermsType[] GetPaymentTerms();
        ProvinceType[] GetProvinces();
        ProductGroupType[] GetProductGroups();
        VatType[] GetVatTypes();
        VatAccountType[] GetVatAccountTypes();
    }
}
