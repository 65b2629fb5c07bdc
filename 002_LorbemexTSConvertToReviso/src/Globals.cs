/*
 * Static helpers shared across the converter: a character filter for XML text, a reversible XOR
 * string transform, a product name and a per-user folder read from a resource library, a static
 * SignupType in Firm, and an enum-to-description extension. ProductName caches its value in a
 * static field. UserFolder queries the resource library and may create a directory on every
 * access. Firm is plain static state that other classes read, so it must be assigned before they
 * use it.
 */
using Lorbemex.TS.ComConvertToReviso.Data;
using DMTRESOURCELIBLib;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Web;

namespace Lorbemex.TS.ConvertToReviso
{
    public static class Globals
    {

        private static String productName = null;

        /// <summary>
        /// Builds a new string one char at a time. '&amp;' (code 38) becomes the letter e, codes
        /// 60–63 ('&lt;', '=', '&gt;', '?') become spaces, and every other char is copied. Null
        /// input throws on ToCharArray, and empty input returns empty. Example: "a&lt;b&amp;c"
        /// gives "a b ec".
        /// </summary>
        public static String XMLParse(String s)
        {
            String s1 = String.Empty;
            char[] ch = s.ToCharArray();
            for (int i = 0; i < ch.Length; i++)
            {
                switch (Convert.ToInt32(ch[i]))
                {
                    case 38:
                        s1 = s1 + "e";
                        continue;
                    case 60:
                    case 61:
                    case 62:
                    case 63:
                        s1 = s1 + " ";
                        continue;
                    default:
                        s1 = s1 + ch[i].ToString();
                        break;
                }
            }
            return s1;
        }

        /// <summary>
        /// XORs each char code with 150, so running the result through again restores the input:
        /// 'A' (65) becomes 215, and 215 goes back to 65. Null or empty input returns null, because
        /// Buffer starts null and the loop never runs.
        /// </summary>
        public static String CryptString(String strInput)
        {
            String Buffer = null;

            if (strInput != null)
            {
                for (int i = 0; i < strInput.Length; i++)
                {
                    Buffer += System.Convert.ToChar(System.Convert.ToInt32(strInput.Substring(i, 1).ToCharArray(0, 1)[0]) ^ 150).ToString();
                }
            }

            return Buffer;
        }


        public static String ProductName
        {
            get
            {
                // The value is cached after the first non-empty read. A null or empty result is
                // fetched again on the next access.
                if (productName == null || productName.Length == 0)
                {
                    DMTRESOURCELIBLib.Resource getResource = new DMTRESOURCELIBLib.Resource();
                    productName = getResource.GetMessage(1261);
                }

                return productName;
            }
        }

        public static String UserFolder
        {
            get
            {
                DMTRESOURCELIBLib.Resource getResource = new DMTRESOURCELIBLib.Resource();
                String sCompany = getResource.GetMessage(1368);
                String sProduct = getResource.GetMessage(1316);

                if (sCompany != null && sProduct != null)
                {
                    // The path is ApplicationData, then the product message, then the company
                    // message. The directory is created if it does not exist yet.
                    String strRetorno = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), System.IO.Path.Combine(sProduct, sCompany));

                    if (!System.IO.Directory.Exists(strRetorno))
                    {
                        System.IO.Directory.CreateDirectory(strRetorno);
                    }

                    return strRetorno;
                }

                return null;
            }
        }
        public static SignupType Firm { get; set; }

        public static String ToDescription<T>(this T value) where T : struct
        {
            //Tests whether T is an enum
            if (!typeof(T).IsEnum)
                return value.ToString();

            // Enum.GetName returns null for a value with no single named member, such as an
            // undefined number or combined flags, so such values give an empty string.
            var enumValue = Enum.GetName(typeof(T), value);
            if (enumValue == null)
                return string.Empty;

            var fi = typeof(T).GetField(enumValue, BindingFlags.Static | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (fi == null)    // This should never happen
                return string.Empty;

            var attr = (DescriptionAttribute)fi.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault();
            if (attr == null)
                return fi.Name;

            return attr.Description;
        }
    }
}
