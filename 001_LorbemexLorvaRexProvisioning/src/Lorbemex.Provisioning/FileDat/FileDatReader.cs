/*
 * Turns tab-separated table files embedded as assembly resources into typed DataTables. The
 * multi-resource overload finds the matching resources, reads each through ReadResource and
 * ReadTable, and passes each table, with the constructor's arguments object, to TableRead
 * subscribers. The single-resource overload returns the table directly. ReadTable builds the
 * columns from the header line through GetColumnType, then converts each field with ParseValue,
 * which calls Unescape for strings.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;

namespace Lorbemex.Provisioning.FileDat
{
    /// <summary>
    /// Legge le tabelle dei file .dat incorporati come risorse di un assembly.
    /// Formato (UTF-8, una tabella per file):
    ///   riga 1: nome della tabella di destinazione;
    ///   riga 2: colonne separate da TAB, ognuna Nome:Tipo (Int16, Int32, Int64, Byte, Boolean,
    ///           Decimal, Double, DateTime, String, Guid, Byte[]);
    ///   righe seguenti non vuote: valori separati da TAB nell'ordine delle colonne.
    /// \N da solo è NULL; nelle stringhe \t, \n, \r, \\ valgono TAB, LF, CR e backslash;
    /// Boolean 1/0; DateTime yyyy-MM-dd o yyyy-MM-ddTHH:mm:ss; numeri con il punto decimale;
    /// Byte[] in base64.
    /// </summary>
    public class FileDatReader
    {
        private const string DatExtension = ".dat";
        /// <summary>
        /// Compared with the whole field before any conversion, so a string column holding the
        /// literal text \N must write it as \\N.
        /// </summary>
        private const string NullValue = @"\N";

        private readonly Assembly assembly;
        private readonly object arguments;

        /// <summary>
        /// Sollevato da ReadFromManifestStream(string) per ogni tabella letta.
        /// </summary>
        public event EventHandler<TableReadEventArgs> TableRead;

        /// <param name="assembly">l'assembly che contiene le risorse .dat</param>
        /// <param name="arguments">passato in TableReadEventArgs.Arguments</param>
        public FileDatReader(Assembly assembly, object arguments)
        {
            this.assembly = assembly;
            this.arguments = arguments;
        }

        /// <summary>
        /// Legge, in ordine di nome, tutte le risorse resourcePrefix.*.dat e solleva TableRead per
        /// ognuna.
        /// </summary>
        public void ReadFromManifestStream(string resourcePrefix)
        {
            // The trailing dot keeps the prefix Data from matching resources named DataOld.x.dat.
            string prefix = resourcePrefix + ".";
            // The ordinal sort fixes the order in which TableRead fires, so P.01_a.dat comes
            // before P.02_b.dat.
            foreach (string resourceName in assembly.GetManifestResourceNames()
                .Where(n => n.StartsWith(prefix, StringComparison.Ordinal) && n.EndsWith(DatExtension, StringComparison.Ordinal))
                .OrderBy(n => n, StringComparer.Ordinal))
            {
                DataTable table = ReadResource(resourceName);
                // Copied to a local before the null check. With no subscribers the tables are
                // still read, then discarded.
                EventHandler<TableReadEventArgs> handler = TableRead;
                if (handler != null)
                    handler(this, new TableReadEventArgs(arguments, table));
            }
        }

        /// <summary>
        /// Legge la sola risorsa resourcePrefix.fileName.
        /// </summary>
        public void ReadFromManifestStream(string resourcePrefix, string fileName, out DataTable table)
        {
            // The name is used as given, with no .dat appended, so fileName must carry its
            // extension.
            table = ReadResource(resourcePrefix + "." + fileName);
        }

        private DataTable ReadResource(string resourceName)
        {
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                // A missing resource yields a null stream, reported as
                // MissingManifestResourceException with the resource name.
                if (stream == null)
                    throw new MissingManifestResourceException(resourceName);

                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    return ReadTable(reader);
            }
        }

        private static DataTable ReadTable(TextReader reader)
        {
            // Line one is the table name, trimmed. If the resource has fewer than two lines,
            // ReadLine returns null and the call fails. The invariant locale keeps the table's
            // string comparisons independent of the machine.
            DataTable table = new DataTable(reader.ReadLine().Trim());
            table.Locale = CultureInfo.InvariantCulture;

            foreach (string column in reader.ReadLine().Split('\t'))
            {
                // The last colon splits the name from the type, so names may contain colons:
                // A:B:Int32 gives column A:B of type Int32. A field without a colon makes
                // Substring throw.
                int separator = column.LastIndexOf(':');
                table.Columns.Add(column.Substring(0, separator), GetColumnType(column.Substring(separator + 1).Trim()));
            }

            // Load mode suspends notifications, index upkeep and constraints until EndLoadData,
            // which checks them once.
            table.BeginLoadData();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Only truly empty lines are skipped; a line of spaces is parsed as a row.
                if (line.Length == 0)
                    continue;

                string[] values = line.Split('\t');
                object[] row = new object[table.Columns.Count];
                // Fields beyond the column count are ignored, and a line with fewer fields throws
                // IndexOutOfRangeException.
                for (int i = 0; i < row.Length; i++)
                    row[i] = ParseValue(values[i], table.Columns[i].DataType);
                // Passing false leaves the rows in the Added state rather than accepting them.
                table.LoadDataRow(row, false);
            }
            table.EndLoadData();

            return table;
        }

        private static Type GetColumnType(string typeName)
        {
            switch (typeName)
            {
                case "Int16": return typeof(short);
                case "Int32": return typeof(int);
                case "Int64": return typeof(long);
                case "Byte": return typeof(byte);
                case "Boolean": return typeof(bool);
                case "Decimal": return typeof(decimal);
                case "Double": return typeof(double);
                case "DateTime": return typeof(DateTime);
                case "String": return typeof(string);
                case "Guid": return typeof(Guid);
                case "Byte[]": return typeof(byte[]);
                default: throw new FormatException("Tipo di colonna non supportato: " + typeName);
            }
        }

        private static object ParseValue(string value, Type type)
        {
            if (value == NullValue)
                return DBNull.Value;

            CultureInfo invariant = CultureInfo.InvariantCulture;
            if (type == typeof(string)) return Unescape(value);
            if (type == typeof(short)) return short.Parse(value, NumberStyles.Integer, invariant);
            if (type == typeof(int)) return int.Parse(value, NumberStyles.Integer, invariant);
            if (type == typeof(long)) return long.Parse(value, NumberStyles.Integer, invariant);
            if (type == typeof(byte)) return byte.Parse(value, NumberStyles.Integer, invariant);
            // Only exactly 1 is true; 0, true or any other text is false.
            if (type == typeof(bool)) return value == "1";
            if (type == typeof(decimal)) return decimal.Parse(value, NumberStyles.Float, invariant);
            if (type == typeof(double)) return double.Parse(value, NumberStyles.Float, invariant);
            if (type == typeof(DateTime)) return DateTime.ParseExact(value, new[] { "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss" }, invariant, DateTimeStyles.None);
            if (type == typeof(Guid)) return new Guid(value);
            // Reached only for Byte[], the last type GetColumnType can return.
            return Convert.FromBase64String(value);
        }

        private static string Unescape(string value)
        {
            if (value.IndexOf('\\') < 0)
                return value;

            StringBuilder result = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                // A backslash at the end of the field has no following character, so it is kept
                // literally.
                if (c == '\\' && i + 1 < value.Length)
                {
                    i++;
                    switch (value[i])
                    {
                        case 't': c = '\t'; break;
                        case 'n': c = '\n'; break;
                        case 'r': c = '\r'; break;
                        // \\ becomes one backslash, and any other escaped character stands for
                        // itself, so \x gives x.
                        default: c = value[i]; break;
                    }
                }
                result.Append(c);
            }
            return result.ToString();
        }
    }
}
