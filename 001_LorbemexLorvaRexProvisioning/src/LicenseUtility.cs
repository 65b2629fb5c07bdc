/*
 * Builds a tab-separated list of licensed modules from a DataTable and passes it to the native
 * CheckSWConf routine. ValidateLicense reports whether that routine returned a nonzero result.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Runtime.InteropServices;

namespace Lorbemex.LorvaRex.Provisioning
{
    public static class LicenseUtility
    {
        [DllImport("dmtNETprchk.dll")]
        private static extern uint CheckSWConf(string psSWConf);

        [DllImport("dmtNETprchk.dll")]
        private static extern uint GetPCHWID(System.Text.StringBuilder idHW);

        /// <summary>
        /// Returns true for any nonzero result from CheckSWConf and false only when it returns
        /// zero.
        /// </summary>
        public static bool ValidateLicense(DataTable modulesTable)
        {
            uint licResult = CheckSWConf(CreateCheckString(modulesTable));

            if (licResult != 0)
                return true;
            else
                return false;
        }

        private static string CreateCheckString(DataTable modulesTable)
        {
            // A null filter selects every row, and sorting on NomeCompSW keeps the entries in a
            // stable order.
            DataRow[] rows = modulesTable.Select(null, "NomeCompSW");

            StringBuilder sb = new StringBuilder();
            // rows[0] is read without a length check, so an empty table throws
            // IndexOutOfRangeException.
            DataRow row = rows[0];
            // Only rows with a positive NumeroLicenze are written. Later entries start with a tab,
            // so if this first row is skipped the string begins with a tab.
            if (Convert.ToInt32(row["NumeroLicenze"]) > 0)
                sb.AppendFormat("{0}\t{1}\t{2}", row["NomeCompSW"].ToString(), row["Descrizione"].ToString(), row["NumeroLicenze"].ToString());

            for (int i = 1; i < rows.Length; i++)
            {
                row = rows[i];
                // The *IDHW___ row is always written whatever its count, with the literal XYZ
                // joined directly after its description.
                if (row["NomeCompSW"].ToString() == "*IDHW___")
                    sb.AppendFormat("\t{0}\t{1}{2}\t{3}", new object[] { row["NomeCompSW"].ToString(), row["Descrizione"].ToString(), "XYZ", row["NumeroLicenze"].ToString() });
                else if (Convert.ToInt32(row["NumeroLicenze"]) > 0)
                    sb.AppendFormat("\t{0}\t{1}\t{2}", row["NomeCompSW"].ToString(), row["Descrizione"].ToString(), row["NumeroLicenze"].ToString());
            }
            return sb.ToString();
        }

    }

}
