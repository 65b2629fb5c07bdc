/*
 * Keeps seven independent lists pairing local Obrazo IDs with Reviso numbers or voucher IDs:
 * customers, suppliers, customer and supplier payments, manual debtor invoices, supplier invoices
 * and finance vouchers. Each Add method appends a MapRecord to its own list. The matching Get
 * method scans that list linearly with List.Find, so a lookup takes time in proportion to the
 * list's length. A Get only sees entries added earlier, so a mapping must be added before it is
 * looked up. A missing ID returns 0, which cannot be told apart from a stored Reviso value of 0.
 */
using System;
using System.Collections.Generic;

namespace Lorbemex.TS.ConvertToReviso
{
    public class MapTable
    {
        /// <summary>
        /// The lists are private and nothing here removes entries, so mappings last for the life of
        /// the instance.
        /// </summary>
        private List<MapRecord> Customers = new List<MapRecord>();
        private List<MapRecord> Suppliers = new List<MapRecord>();
        private List<MapRecord> CustomerPayments = new List<MapRecord>();
        private List<MapRecord> SupplierPayments = new List<MapRecord>();
        private List<MapRecord> ManualDebtorInvoices = new List<MapRecord>();
        private List<MapRecord> SupplierInvoices = new List<MapRecord>();
        private List<MapRecord> FinanceVouchers = new List<MapRecord>();

        /// <summary>
        /// Adding the same ObrazoId twice keeps both entries, and the lookups return the first
        /// one added.
        /// </summary>
        public void AddCustomer(int ObrazoId, Int32 RevisoNumber)
        {
            Customers.Add(new MapRecord() { Obrazo = ObrazoId, Reviso = RevisoNumber });
        }

        public void AddSupplier(int ObrazoId, Int32 RevisoNumber)
        {
            Suppliers.Add(new MapRecord() { Obrazo = ObrazoId, Reviso = RevisoNumber });
        }

        /// <summary>
        /// The voucher ID is stored in the Reviso field. The other payment, invoice and voucher Add
        /// methods work the same way.
        /// </summary>
        public void AddCustomerPayment(int ObrazoId, int voucherID)
        {
            CustomerPayments.Add(new MapRecord() { Obrazo = ObrazoId, Reviso = voucherID });
        }

        public void AddSupplierPayment(int ObrazoId, int voucherID)
        {
            SupplierPayments.Add(new MapRecord() { Obrazo = ObrazoId, Reviso = voucherID });
        }

        public void AddManualDebtorInvoice(int ObrazoId, int voucherID)
        {
            ManualDebtorInvoices.Add(new MapRecord() { Obrazo = ObrazoId, Reviso = voucherID });
        }

        public void AddSupplierInvoice(int ObrazoId, int voucherID)
        {
            SupplierInvoices.Add(new MapRecord() { Obrazo = ObrazoId, Reviso = voucherID });
        }

        public void AddFinanceVoucher(int ObrazoId, int voucherID)
        {
            FinanceVouchers.Add(new MapRecord() { Obrazo = ObrazoId, Reviso = voucherID });
        }

        /// <summary>
        /// Returns the Reviso number of the first customer with this ObrazoId, or 0 when none
        /// matches. For example, after AddCustomer(5, 1001), GetCustomer(5) is 1001 and
        /// GetCustomer(6) is 0.
        /// </summary>
        public int GetCustomer(int ObrazoId)
        {
            MapRecord record = Customers.Find(x => x.Obrazo == ObrazoId);
            if (record != null)
            {
                return record.Reviso;
            }
            else
            {
                return 0;
            }
        }

        public int GetSupplier(int ObrazoId)
        {
            MapRecord record = Suppliers.Find(x => x.Obrazo == ObrazoId);
            if (record != null)
            {
                return record.Reviso;
            }
            else
            {
                return 0;
            }
        }

        public int GetCustomerPayment(int ObrazoId)
        {
            MapRecord record = CustomerPayments.Find(x => x.Obrazo == ObrazoId);
            if (record != null)
            {
                return record.Reviso;
            }
            else
            {
                return 0;
            }
        }

        public int GetSupplierPayment(int ObrazoId)
        {
            MapRecord record = SupplierPayments.Find(x => x.Obrazo == ObrazoId);
            if (record != null)
            {
                return record.Reviso;
            }
            else
            {
                return 0;
            }
        }

        public int GetManualDebtorInvoice(int ObrazoId)
        {
            MapRecord record = ManualDebtorInvoices.Find(x => x.Obrazo == ObrazoId);
            if (record != null)
            {
                return record.Reviso;
            }
            else
            {
                return 0;
            }
        }

        public int GetSupplierInvoice(int ObrazoId)
        {
            MapRecord record = SupplierInvoices.Find(x => x.Obrazo == ObrazoId);
            if (record != null)
            {
                return record.Reviso;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads the FinanceVouchers list that AddFinanceVoucher fills.
        /// </summary>
        public int GetFinanceInvoice(int ObrazoId)
        {
            MapRecord record = FinanceVouchers.Find(x => x.Obrazo == ObrazoId);
            if (record != null)
            {
                return record.Reviso;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// A single pair: the local ID in Obrazo and its remote counterpart in Reviso.
    /// </summary>
    class MapRecord
    {
        /// <summary>
        /// Local-side ID that every Get method matches on.
        /// </summary>
        public int Obrazo;
        /// <summary>
        /// Value a Get method returns when its Obrazo matches.
        /// </summary>
        public int Reviso;
    }
}
