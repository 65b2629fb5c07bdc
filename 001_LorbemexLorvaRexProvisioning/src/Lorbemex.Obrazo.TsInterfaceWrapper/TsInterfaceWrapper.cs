using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace Lorbemex.Obrazo.TsInterfaceWrapper
{
    /// <summary>
    /// Client del servizio web di verifica contratto e comunicazioni.
    /// </summary>
    public class TsInterfaceWrapper
    {
        private readonly string url;

        /// <param name="url">indirizzo del servizio (senza ?wsdl)</param>
        public TsInterfaceWrapper(string url)
        {
            this.url = url;
        }

        /// <summary>
        /// Invia al servizio, in POST come campi di form, intestazione e corpo cifrati e l'MD5
        /// di controllo; restituisce il testo della risposta (il messaggio cifrato di risposta).
        /// </summary>
        public string SendMessage(string header, string body, string md5)
        {
            NameValueCollection values = new NameValueCollection();
            values.Add("header", header);
            values.Add("body", body);
            values.Add("md5", md5);

            using (WebClient client = new WebClient())
                return Encoding.UTF8.GetString(client.UploadValues(url, "POST", values));
        }
    }
}
