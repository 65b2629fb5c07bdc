// Stand-in for the host program's COM resource library (coclass DMTRESOURCELIBLib.Resource):
// it returns the host's messages by id from a small table, as the registered COM server would.
using System.Collections.Generic;

namespace DMTRESOURCELIBLib
{
    public class Resource
    {
        private static readonly Dictionary<int, string> messages = new Dictionary<int, string>
        {
            { 1261, "Contabilità" },        // nome del prodotto
            { 1316, "Contabilita" },        // cartella del prodotto
            { 1368, "Azienda" }             // cartella dell'azienda
        };

        /// <summary>
        /// Returns the message with the given id, or an empty string when the id is unknown.
        /// </summary>
        public string GetMessage(int id)
        {
            string message;
            return messages.TryGetValue(id, out message) ? message : string.Empty;
        }
    }
}
