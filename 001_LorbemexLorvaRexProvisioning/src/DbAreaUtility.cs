/*
 * Loads SQL scripts embedded as manifest resources in this assembly.
 */
using System.IO;
using System.Reflection;
using System.Text;

namespace Lorbemex.LorvaRex.Provisioning
{
    internal static class DbAreaUtility
    {
        public const string CommandTextSimpleSelectAllColumns = "SELECT * FROM {0}";

        #region Internal Methods

        /// <summary>
        /// Returns the whole resource decoded as code page 65001 (UTF-8). The name must match the
        /// full manifest name; an unknown name gives a null stream, which the StreamReader
        /// constructor rejects.
        /// </summary>
        public static string GetScript(string name)
		{
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
			using (StreamReader reader = new StreamReader(stream, Encoding.GetEncoding(65001)))
				return reader.ReadToEnd();
		}

        #endregion
    }
}
