// Stand-in for the ADO COM library (ADODB interop assembly): Recordset/RecordsetClass, whose Open
// reads a recordset persisted by ADO in XML (Recordset.Save with adPersistXML): the columns from the
// s:Schema row element type, the rows from the z:row elements under rs:data.
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ADODB
{
    public interface Recordset
    {
        void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options);
    }

    public class RecordsetClass : Recordset
    {
        private static readonly XNamespace s = "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882";
        private static readonly XNamespace dt = "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882";
        private static readonly XNamespace rs = "urn:schemas-microsoft-com:rowset";
        private static readonly XNamespace z = "#RowsetSchema";

        private DataTable rows;

        /// <summary>
        /// The rows read by Open: what OleDbDataAdapter.Fill(DataSet, recordset, srcTable) copies.
        /// </summary>
        internal DataTable Rows
        {
            get { return rows; }
        }

        /// <summary>
        /// Opens the persisted recordset file named by Source (ActiveConnection, cursor, lock and
        /// options have no effect on a file).
        /// </summary>
        public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options)
        {
            XDocument document = XDocument.Load((string)Source);
            XElement rowType = document.Descendants(s + "ElementType").First(e => (string)e.Attribute("name") == "row");

            DataTable table = new DataTable("row");
            table.Locale = CultureInfo.InvariantCulture;
            foreach (XElement attributeType in rowType.Elements(s + "AttributeType"))
            {
                table.Columns.Add((string)attributeType.Attribute("name"), GetType(GetFieldType(attributeType.Element(s + "datatype"))));
            }

            foreach (XElement row in document.Descendants(rs + "data").Descendants(z + "row"))
            {
                DataRow dataRow = table.NewRow();
                foreach (XAttribute value in row.Attributes())
                {
                    DataColumn column = table.Columns[value.Name.LocalName];
                    dataRow[column] = column.DataType == typeof(string) ? value.Value : Convert.ChangeType(XmlValue(value.Value, column.DataType), column.DataType, CultureInfo.InvariantCulture);
                }
                table.Rows.Add(dataRow);
            }

            table.AcceptChanges();
            rows = table;
        }

        private static FieldTypeEnum GetFieldType(XElement datatype)
        {
            string type = datatype == null ? null : (string)datatype.Attribute(dt + "type");
            string dbtype = datatype == null ? null : (string)datatype.Attribute(rs + "dbtype");
            switch (type)
            {
                case "i2": return FieldTypeEnum.adSmallInt;
                case "int":
                case "i4": return FieldTypeEnum.adInteger;
                case "i8": return FieldTypeEnum.adBigInt;
                case "ui1": return FieldTypeEnum.adUnsignedTinyInt;
                case "boolean": return FieldTypeEnum.adBoolean;
                case "float":
                case "r8": return FieldTypeEnum.adDouble;
                case "number": return dbtype == "currency" ? FieldTypeEnum.adCurrency : FieldTypeEnum.adDouble;
                case "dateTime": return FieldTypeEnum.adDBTimeStamp;
                case "uuid": return FieldTypeEnum.adGUID;
                default: return FieldTypeEnum.adVarWChar;
            }
        }

        private static Type GetType(FieldTypeEnum fieldType)
        {
            switch (fieldType)
            {
                case FieldTypeEnum.adSmallInt: return typeof(short);
                case FieldTypeEnum.adInteger: return typeof(int);
                case FieldTypeEnum.adBigInt: return typeof(long);
                case FieldTypeEnum.adUnsignedTinyInt: return typeof(byte);
                case FieldTypeEnum.adBoolean: return typeof(bool);
                case FieldTypeEnum.adDouble: return typeof(double);
                case FieldTypeEnum.adCurrency: return typeof(decimal);
                case FieldTypeEnum.adDBTimeStamp: return typeof(DateTime);
                case FieldTypeEnum.adGUID: return typeof(Guid);
                default: return typeof(string);
            }
        }

        /// <summary>
        /// Values are written in XML Schema form (booleans 0/1 or true/false, ISO dates).
        /// </summary>
        private static object XmlValue(string value, Type type)
        {
            if (type == typeof(bool)) return XmlConvert.ToBoolean(value);
            if (type == typeof(DateTime)) return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Unspecified);
            if (type == typeof(Guid)) return new Guid(value);
            return value;
        }
    }
}
