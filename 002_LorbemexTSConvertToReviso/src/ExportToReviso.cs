/*
 * Pushes a company's accounting data into a remote accounting service over its REST API, after
 * first getting access either by signing up a new company or by logging in with existing
 * credentials. Outside test mode, signup first renders a contract PDF, wraps it in a PdI XML
 * package and uploads it through a file-transfer service, then reads the new agreement number,
 * user and password from the signup XML reply. Signup and Login both choose the two base URLs and
 * obtain the grant token that every later Create or Add call sends, so one of them must run first.
 * The Create methods read arrays from Data, post them one by one or in blocks of Block items, book
 * the vouchers they create, and record customer, supplier and voucher numbers in mapTable for
 * later steps. Outcomes are appended to LogEntries, which GetLog writes to a text file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Lorbemex.TS.ComConvertToReviso.Data;
using Lorbemex.TS.ComConvertToReviso.Data.Interface;
using Lorbemex.TS.ConvertToReviso.Interface;
using Lorbemex.TS.ConvertToReviso.Properties;
using Lorbemex.TS.ConvertToReviso.Reports;
using Newtonsoft.Json;
using RestSharp;
using DMTPDIGenerator = Lorbemex.DMT.DMTStorage.CCTPDIGenerator;
using Lorbemex.DMT.DmtStorage.CctTransfer;

namespace Lorbemex.TS.ConvertToReviso
{
    /// <summary>
    /// Convertitore in Reviso
    /// </summary>
    [Guid("86911535-2B22-439A-9E1E-F1400641A98F")]
    public class ExportToReviso : IExportToReviso
    {
        #region Attributi di istanza
        /// <summary>
        /// Grant token from the request-access call in Signup or Login. It is cleared to empty at
        /// the start of each token parse and sent as the X-AgreementGrantToken header on every REST
        /// request, so calls made before a successful login send an empty or null header value.
        /// </summary>
        private string token;
        /// <summary>
        /// Base address for the form-based signup and login pages and the request-access endpoint.
        /// It is chosen from the test or production resource only inside Signup or Login.
        /// </summary>
        private string urlReviso;
        /// <summary>
        /// Base address for every REST resource call (company, customers, vouchers, units, accounts
        /// and so on). It stays null until Signup or Login has run, so every Create and Add method
        /// depends on one of those being called first.
        /// </summary>
        private string urlRevisoRest;
        /// <summary>
        /// Maps internal IDs from the source data to numbers the service assigns: customer numbers
        /// from CreateCustomers, supplier numbers from CreateSuppliers, and voucher IDs for
        /// invoices, payments and finance vouchers. Delivery locations and tender contracts read
        /// the customer entries back, so customers must be exported before them.
        /// </summary>
        private readonly MapTable mapTable = new MapTable();
        /// <summary>
        /// Created on the first AddEntry call, so it stays null until something is logged; GetLog
        /// treats a null list and an empty list the same way.
        /// </summary>
        private List<RevisoData.LogEntry> LogEntries;
        #endregion

        #region Attributi costanti
        /// <summary>
        /// Short outcome texts stored in ShortDescription: ESITO_OK marks a created, updated or
        /// booked item and ESITO_KO a rejected one. GetLog puts this text at the start of each row
        /// of the log file.
        /// </summary>
        private const string ESITO_OK = "OK";
        private const string ESITO_KO = "ERRORE";
        #endregion

        #region Proprietà pubbliche

        /// <summary>
        /// Number of items sent per request by the manual invoice, payment, supplier invoice and
        /// finance voucher exports. Any value above 1 selects the block path; 1, 0 or a negative
        /// value sends items one at a time, which also keeps the block loop from ever computing a
        /// modulo by zero.
        /// </summary>
        public int Block { get; set; } = 20;

        /// <summary>
        ///  Per test 
        /// </summary>
        public bool Test { get; set; }

        /// <summary>
        ///  Numero utente per il login
        /// </summary>
        public string Agreement { get; private set; }

        /// <summary>
        /// Utenza
        /// </summary>
        public string UserName { get; private set; }

        /// <summary>
        /// Password
        /// </summary>
        public string Password { get; private set; }

        /// <summary>
        /// Recupero IdPDI dal contratto
        /// </summary>
        public int IdPdI { get; private set; }

        /// <summary>
        /// Percorso contrato invio
        /// </summary>
        public string ContractPath { get; private set; }

        /// <summary>
        /// Url in caso sia già stato fatto il login
        /// </summary>
        public string Url { get; private set; }

        /// <summary>
        /// Abilita logica di invio del pdf a reviso
        /// </summary>
        public bool SendContractToReviso { get; set; }

        /// <summary>
        /// Dati di esportazione
        /// </summary>
        public ExportData Data { get; set; }

        #endregion

        #region Metodi di convertione pubblici

        /// <summary>
        /// Effettuo l'invio del contratto e recupero le credenziali e la url del software
        /// </summary>
        /// <returns>Lo stato di ritorno del servizio</returns>
        public bool Signup()
        {
            // Signs up a new company and leaves the instance logged in: on success Agreement,
            // UserName, Password, token and Url are all set and true is returned, while false
            // means the request-access reply carried no token. Globals.Firm is set before
            // SendContract because that method reads it to fill the contract PDF and the PdI
            // descriptor. In test mode the whole contract step is skipped.
            Globals.Firm = Data.Signup;

            if (!Test)
            {
                if (!SendContract())
                    return false;
            }

            // The base URLs are chosen only after the contract step, which uses its own transfer
            // service address instead. Test selects the test pair for both the form-based
            // endpoints and the REST API, so later Create calls go to the same environment as the
            // signup.
            if (Test)
            {
                urlReviso = Resources.UrlRevisoTest;
                urlRevisoRest = Resources.UrlRevisoRestTest;
            }
            else
            {
                urlReviso = Resources.UrlReviso;
                urlRevisoRest = Resources.UrlRevisoRest;
            }

            // The command and edition are fixed in the query string; all the company details
            // travel in the form body built below.
            string url = urlReviso + "/internal/pressiteapi.asp?edition=12&command=signupdemo";

            // Builds the form body as one field named xml holding company name, user, e-mail,
            // telephone, reseller and DemoDays. The first element is always written empty, and so
            // is the source element. Email, telephone and reseller pass through Globals.XMLParse
            // before insertion; company name and user are inserted as they are.
            string xmlSource = $"xml=<root><eksaftalenr>{""}</eksaftalenr><firmanavn>{Data.Signup.CompanyName}</firmanavn><navn>{Data.Signup.User}</navn><email>{Globals.XMLParse(Data.Signup.Email)}</email><telefon>{Globals.XMLParse(Data.Signup.Telephone)}</telefon><reseller>{Globals.XMLParse(Data.Signup.Reseller)}</reseller><days>{Data.Signup.DemoDays}</days><source></source></root>";

            HttpClient httpClient = new HttpClient { BaseAddress = new Uri(urlReviso) };
            // Uri.EscapeUriString percent-encodes the angle brackets and spaces of the XML while
            // leaving the equals sign after xml intact, so the server receives the whole document
            // as the value of a single form field.
            HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Post, new Uri(url))
            {
                Content = new StringContent(Uri.EscapeUriString(xmlSource), System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")
            };
            // Both async calls are blocked on with Wait and Result, so Signup runs synchronously
            // on the calling thread and returns only after the full reply has been read.
            Task<HttpResponseMessage> sendAssyncTask = httpClient.SendAsync(requestMessage);
            sendAssyncTask.Wait();
            HttpResponseMessage responseMessage = sendAssyncTask.Result;

            Task<string> readAssyncTask = responseMessage.Content.ReadAsStringAsync();
            readAssyncTask.Wait();
            string responseContent = readAssyncTask.Result;
            // A status other than 200 throws with the server's reply text in the message, so the
            // caller can show why the company was not created; the reply is parsed as XML only
            // after this check passes.
            if (responseMessage == null || responseMessage.StatusCode != HttpStatusCode.OK)
                throw new Exception("Risposta del server in fase di creazione dell'azienda: " + responseContent);

            // Setting XmlResolver to null keeps the parser from resolving external DTDs or
            // entities while it loads the reply; LoadXml throws if the reply is not well-formed
            // XML.
            XmlDocument xmlDoc = new XmlDocument { XmlResolver = null };
            xmlDoc.LoadXml(responseContent);
            httpClient.Dispose();

            // Walks the children of every top-level node that has children and copies three
            // credential elements by name. For a reply shaped as a root element holding aftalenr,
            // brugerid and password children, the root is the only node with children and its
            // three children set Agreement, UserName and Password; any other element is ignored,
            // and a repeated element overwrites the earlier value.
            foreach (XmlNode node in xmlDoc.ChildNodes)
            {
                if (node.ChildNodes.Count <= 0)
                    continue;

                foreach (XmlNode childNode in node.ChildNodes)
                {
                    string name = childNode.Name;

                    switch (name)
                    {
                        case "aftalenr":
                            Agreement = childNode.InnerText;
                            break;
                        case "brugerid":
                            UserName = childNode.InnerText;
                            break;
                        case "password":
                            Password = childNode.InnerText;
                            break;
                        default:
                            // Inside the switch, continue just moves on to the next child element,
                            // which has the same effect a break would have here.
                            continue;
                    }
                }
            }

            // The login and request-access calls below need all three credentials; if the reply
            // lacked any of them, Signup throws instead of returning false.
            if (string.IsNullOrEmpty(Agreement) || string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(Password))
                throw new Exception("Non è stato possibile reperire i dati di accesso a Reviso.");

            // Posts the new credentials to the form login page before asking for the API token;
            // only the request-access step further down decides whether Signup returns true, false
            // or throws.
            url = urlReviso + "/internal/login.asp";
            HttpClient newHttpClient = new HttpClient { BaseAddress = new Uri(urlReviso) };
            // Joins the aftalenr, brugernavn and Password form fields from the credentials parsed
            // out of the signup reply.
            string loginString = "aftalenr=" + Agreement + "&brugernavn=" + UserName + "&Password=" + Password;
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, new Uri(url))
            {
                Content = new StringContent(loginString, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")
            };
            Task<HttpResponseMessage> sendTask = newHttpClient.SendAsync(request);
            sendTask.Wait();
            HttpResponseMessage response = sendTask.Result;
            // When SendContractToReviso is set, the contract e-mail goes out right after the login
            // post, using the agreement number just received to build its recipient. An exception
            // from sending propagates and stops Signup before the token is requested.
            if (SendContractToReviso)
                SendRevisoContract(Agreement);
            newHttpClient.Dispose();

            // Exchanges the credentials for an API grant token: the app's public ID goes in the
            // query string and the agreement, user name and password are added as parameters of
            // the POST, which RestSharp sends as form fields.
            RestClient client = new RestClient(urlReviso);
            RestRequest apiReq = new RestRequest("api1/requestaccess.ashx", Method.POST);
            apiReq.AddQueryParameter("appPublicToken", Resources.RevisoAppPublicID);

            apiReq.AddParameter("inputAgreement", Agreement);
            apiReq.AddParameter("inputUsername", UserName);
            apiReq.AddParameter("inputPassword", Password);

            IRestResponse apiResp = client.Execute(apiReq);

            // A transport error or any status other than 200 throws; a 200 reply without a token
            // makes Signup return false instead.
            if (apiResp == null || apiResp.StatusCode != HttpStatusCode.OK || apiResp.ErrorException != null)
                throw new Exception("Non è stato possibile accedere a Reviso.");

            else
            {
                // token is cleared before parsing, so a false return never leaves a grant from an
                // earlier login in place for the Create methods to send.
                token = string.Empty;
                // The reply counts as a grant only when its text contains the word token; it is
                // then deserialized into Token and the token field kept for every later REST call.
                if (apiResp.Content.Length > 0 && apiResp.Content.Contains("token"))
                {
                    Token tokenObject = (Token)JsonConvert.DeserializeObject(apiResp.Content, typeof(Token));
                    token = tokenObject.token;

                    // Url becomes a direct login link to the web application on the test or
                    // production host, with user name, agreement number and password placed in its
                    // query string.
                    if (Test)
                        Url = "https://test";
                    else
                        Url = "https://app";

                    Url = string.Format(Url + ".reviso.com/internal/login.asp?brugernavn={0}&aftalenr={1}&password={2}", UserName, Agreement, Password);

                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Invio a Reviso un mailto per l'invio del contratto firmato
        /// </summary>
        /// <param name="agreementNumber"></param>
        private void SendRevisoContract(string agreementNumber)
        {

            // Pads the agreement number with two leading zeros and keeps the last three
            // characters, so short numbers still give three digits: 7 becomes 007 and 12345
            // becomes 345.
            string agreementLenght = "00" + agreementNumber;
            agreementLenght = agreementLenght.Substring(agreementLenght.Length - 3, 3);

            // Each of the three digits is raised by 2 modulo 10: 345 gives 5, 6 and 7, and 089
            // gives 2, 0 and 1. A non-digit among those three characters makes Convert.ToInt32
            // throw. The shifted digits, a fixed word and the full agreement number form the local
            // part of the recipient address.
            string strFirstNumber = ((Convert.ToInt32(agreementLenght[0].ToString()) + 2) % 10).ToString();
            string strSecondNumber = ((Convert.ToInt32(agreementLenght[1].ToString()) + 2) % 10).ToString();
            string strThirdNumber = ((Convert.ToInt32(agreementLenght[2].ToString()) + 2) % 10).ToString();
            string destAddress = strFirstNumber + strSecondNumber + strThirdNumber + "bilag" + agreementNumber + "@reviso.me";

            // Sending is delegated to SendEmail, which receives only the computed recipient
            // address.
            SendEmail mail = new SendEmail();
            mail.SendRevisoContract(destAddress);
        }

        /// <summary>
        /// Aggiungo una entry alla lista dei log
        /// </summary>
        /// <param name="entryType">Tipo di entry</param>
        /// <param name="completed">Specifica se l'esportazione è stata conclusa</param>
        /// <param name="element">Elemento</param>
        /// <param name="shortDescription">Descrizione esito</param>
        /// <param name="description">Descrizione estesa dell'esito da file log</param>
        private void AddEntry(LogEntryEnum entryType, bool completed, string element, string shortDescription, string description)
        {
            // Each entry is stamped with the local time of the call, which GetLog prints. Element
            // names the item, and description carries the error text, empty on success, which
            // GetLog uses to decide whether to append a detail.
            RevisoData.LogEntry entry = new RevisoData.LogEntry
            {
                EntryType = entryType,
                Completed = completed,
                Element = element,
                Description = description,
                ShortDescription = shortDescription,
                Date = DateTime.Now
            };

            // The list is created lazily here, which is why LogEntries can still be null when
            // GetLog runs.
            if (LogEntries == null)
                LogEntries = new List<RevisoData.LogEntry>();

            LogEntries.Add(entry);
        }

        /// <summary>
        /// Firmo il contratto
        /// </summary>
        /// <returns></returns>
        private bool SendContract()
        {
            // Resets IdPdI and ContractPath first so a failed run does not leave values from an
            // earlier one. The steps run in a fixed order, PDF, then PdI XML, then authentication,
            // then upload, and each needs the output of the one before; the method either returns
            // true after a clean upload or throws.
            IdPdI = 0;
            ContractPath = "";
            try
            {
                //Pdf
                ContractPath = Path.Combine(Globals.UserFolder, Resources.RevisoContractFileName);
                // Renders the contract PDF into the user folder from the firm data that Signup put
                // in Globals.Firm, replacing any earlier file at that path.
                ExportToPdf(ContractPath, Globals.Firm);

                //Converto il Pdf in XML
                string pathPdI = Serialize(ContractPath, Globals.Firm);
                // Serialize returns an empty path when the PDF is missing or the XML was not
                // written, and that case ends in the exception at the else branch.
                if (pathPdI.Length > 0)
                {
                    string userName, password, urlTransfer, partitaIva, denominazione;

                    // Test selects the debug account, service URL, VAT number and company name; in
                    // both branches the password passes through Globals.CryptString before it
                    // reaches the authentication call.
                    if (Test)
                    {
                        userName = Resources.CCTUserName_Debug;
                        password = Globals.CryptString(Resources.CCTPassword_Debug);
                        urlTransfer = Resources.CCTServicesUrl_Debug;

                        partitaIva = Resources.CCTPartitaIva_Debug;
                        denominazione = Resources.CCTDenominazione_Debug;
                    }
                    else
                    {
                        userName = Resources.CCTUserName;
                        password = Globals.CryptString(Resources.CCTPassword);
                        urlTransfer = Resources.CCTServicesUrl;

                        partitaIva = Resources.CCTPartitaIva;
                        denominazione = Resources.CCTDenominazione;
                    }

                    //Credenziale
                    string credential = null;

                    //Autenticazione
                    ServiceProvider serviceProvider = new ServiceProvider();
                    // Authentication and upload each get their own service object from the same
                    // provider and URL. The credential returned here is what the upload presents,
                    // and both service objects are disposed when their using blocks end, even when
                    // an exception leaves them.
                    using (IAuthentication authenticationService = serviceProvider.GetAuthenticationService(urlTransfer))
                    {
                        credential = authenticationService.Authenticate(userName, password);
                    }

                    //Invio il contratto
                    using (IFileTransfer fileTransferService = serviceProvider.GetFileTransferService(urlTransfer))
                    {
                        try
                        {
                            // The sending party is built from the configured VAT number, used for
                            // both the VAT and the fiscal code fields, with the country code fixed
                            // to IT.
                            Soggetto soggetto = new Soggetto
                            {
                                PartitaIVA = partitaIva,
                                CodiceFiscale = partitaIva,
                                Denominazione = denominazione,
                                IdPaese = "IT"
                            };

                            IUploadResult uploadResult = fileTransferService.Upload(userName, credential, soggetto, pathPdI);
                            // On a service fault the user first sees a message box with the fault
                            // code and text, then the same text is thrown, so Signup stops before
                            // any company is created.
                            if (uploadResult.IsFault)
                            {
                                MessageBox.Show(string.Format("ERROR:{0} {1}", uploadResult.FaultCode,
                                    uploadResult.FaultMessage), Globals.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                throw new Exception(string.Format("ERROR:{0} {1}", uploadResult.FaultCode, uploadResult.FaultMessage));
                            }

                            // IdPdI keeps the identifier the transfer service assigned to the
                            // uploaded package, readable through the public property after Signup.
                            IdPdI = uploadResult.IdPdI;
                            return true;
                        }
                        catch (Exception e)
                        {
                            // Rethrows just the message as a plain Exception; the outer handler
                            // below does the same, so Signup's caller sees a plain Exception
                            // carrying the innermost message.
                            throw new Exception(e.Message);
                        }
                    }
                }
                else
                    throw new Exception("Serializzazione contratto fallita");
            }
            catch (Exception e)
            {

                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Esporto il pdf
        /// </summary>
        private void ExportToPdf(string pathPdf, SignupType firm)
        {
            // Any old PDF is removed first so a failed export cannot leave the previous contract
            // in place for Serialize to pick up, since Serialize only checks that the file exists.
            if (File.Exists(pathPdf))
                File.Delete(pathPdf);

            // The report object binds the firm data, writes the PDF to the given path and is then
            // disposed.
            RevisoContract contract = new RevisoContract();
            contract.BindData(firm);
            contract.ExportToPdf(pathPdf);
            contract.Dispose();
        }

        /// <summary>
        ///  Serializzo il file pdf 
        /// </summary>
        /// <param name="pathPdf">Percorso del file pdf</param>
        /// <param name="firm">Dati di firma digitale</param>
        /// <returns>Percorso del file xml generato dalla procedura</returns>
        private string Serialize(string pathPdf, SignupType firm)
        {

            // A missing PDF yields an empty string, which SendContract treats as a failed
            // serialization.
            if (!File.Exists(pathPdf))
                return string.Empty;

            // The whole PDF is read into memory; its byte count fills FileSize and the same bytes
            // are handed to the generator as the package content.
            byte[] byteArray = File.ReadAllBytes(pathPdf);

            // Describes the contract for the PdI 2075 DC package: counterparty fiscal ID, VAT
            // number and name come from the firm, the contract date and reference year from the
            // current clock, the reference from the product name, and the hash type is SHA-256.
            DMTPDIGenerator.PdI2075DC pdi = new DMTPDIGenerator.PdI2075DC
            {
                CodiceContratto = "Contratto Reviso".Trim(),
                CodiceFiscaleControparte = firm.FiscalId,
                DataContratto = DateTime.Now,
                DenominazioneControparte = firm.CompanyName,
                DescrizioneTipologiaContratto = "Log accettazione condizioni Reviso",
                FileName = Resources.RevisoContractFileName,
                FileSize = byteArray.Length,
                FileType = DMTPDIGenerator.PdIFileType.PDI2075DC,
                HashType = DMTPDIGenerator.HashType.SHA256,
                PartitaIvaControparte = firm.VATNumber,
                PeriodoRiferimento = DateTime.Now.Year,
                RiferimentoContratto = Globals.ProductName
            };
            // The XML path is the PDF path with .pdf replaced by .xml. Any earlier XML there is
            // deleted so the existence check at the end reflects only this run.
            string pathXml = pathPdf.Replace(".pdf", ".xml");
            if (File.Exists(pathXml))
                File.Delete(pathXml);
            // The PDF bytes are given to the generator before it writes the XML file, since the
            // file is produced from the descriptor and its content together.
            pdi.SetFileContent(byteArray);
            pdi.Serialize(pathXml);


            // Success is judged only by the XML file existing after Serialize; the path is then
            // returned for the upload.
            if (File.Exists(pathXml))
                return pathXml;
            else
                return string.Empty;
        }

        /// <summary>
        /// Aggiorna le informazioni dell'azienda in Reviso
        /// </summary>
        /// <returns>Esito convertione</returns>
        public bool UpdateCompany()
        {
            try
            {
                // Sends Data.Company as the JSON body of a PUT to the company resource with the
                // app secret and grant token headers, so token and urlRevisoRest must already come
                // from Signup or Login. A rejected request is only logged, so the method returns
                // true unless an exception is thrown.
                RestClient client = new RestClient(urlRevisoRest);
                // RestSharp timeouts are in milliseconds: 5 * 60 * 1000 = 300000, five minutes;
                // every REST client in this class uses the same value.
                client.Timeout = 5 * 60 * 1000;

                RestRequest request = new RestRequest("/self/company", Method.PUT);

                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                request.AddHeader("X-AgreementGrantToken", token);

                request.AddJsonBody(Data.Company);

                IRestResponse response = client.Execute(request);

                // Both 200 and 201 count as success. On failure the log gets the transport
                // exception text when there is one, otherwise the reply body with newlines
                // replaced by spaces so it fits on one log row; all Create and Add methods log
                // failures the same way.
                if (response == null || !(response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created))
                {
                    if (response != null && response.ErrorException != null)
                        AddEntry(LogEntryEnum.Company, false, Data.Company.name, ESITO_KO, response.ErrorException.ToString());
                    else
                        AddEntry(LogEntryEnum.Company, false, Data.Company.name, ESITO_KO, response.Content.Replace(Environment.NewLine, " "));
                }
                else
                    AddEntry(LogEntryEnum.Company, true, Data.Company.name, ESITO_OK, "");
            }
            catch (Exception e)
            {
                // Any exception, including one from a null response body, reaches the caller as a
                // plain Exception carrying only the message.
                throw new Exception(e.Message);
            }
            return true;
        }

        /// <summary>
        /// Effettua login
        /// </summary>
        /// <param name="agreement">Numero aza</param>
        /// <param name="username">Utente</param>
        /// <param name="password">Password</param>
        /// <returns>true/false</returns>
        public bool Login(string agreement, string username, string password)
        {
            // Logs in with existing credentials, doing the same URL choice and token exchange as
            // Signup but with caller-supplied values and no contract or signup step. The
            // credentials are stored in the properties before they are checked, so even a failed
            // call leaves them there.
            if (Test)
            {
                urlReviso = Resources.UrlRevisoTest;
                urlRevisoRest = Resources.UrlRevisoRestTest;
            }
            else
            {
                urlReviso = Resources.UrlReviso;
                urlRevisoRest = Resources.UrlRevisoRest;
            }

            Agreement = agreement;
            UserName = username;
            Password = password;

            // A missing agreement, user name or password throws before any request is made.
            if (string.IsNullOrEmpty(Agreement) || string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(Password))
                throw new Exception("Non tutti i dati di accesso a Reviso sono stati forniti correttamente.");

            // The form login post comes first and its reply is not inspected; only the
            // request-access step below decides the outcome.
            string url = urlReviso + "/internal/login.asp";
            HttpClient httpClient = new HttpClient { BaseAddress = new Uri(urlReviso) };
            string loginString = "aftalenr=" + Agreement + "&brugernavn=" + UserName + "&Password=" + Password;
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, new Uri(url))
            {
                Content = new StringContent(loginString, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")
            };
            Task<HttpResponseMessage> sendTask = httpClient.SendAsync(request);
            sendTask.Wait();
            HttpResponseMessage response = sendTask.Result;
            httpClient.Dispose();

            // Same token exchange as in Signup: public app ID in the query string, the three
            // credentials as form parameters of the POST.
            RestClient client = new RestClient(urlReviso);
            RestRequest apiReq = new RestRequest("api1/requestaccess.ashx", Method.POST);
            apiReq.AddQueryParameter("appPublicToken", Resources.RevisoAppPublicID);

            apiReq.AddParameter("inputAgreement", Agreement);
            apiReq.AddParameter("inputUsername", UserName);
            apiReq.AddParameter("inputPassword", Password);

            IRestResponse apiResp = client.Execute(apiReq);

            // Throws on a transport error or non-200 status; a 200 reply without a token returns
            // false after token has been cleared.
            if (apiResp == null || apiResp.StatusCode != HttpStatusCode.OK || apiResp.ErrorException != null)
                throw new Exception("Non è stato possibile accedere a Reviso.");
            else
            {
                token = string.Empty;
                if (apiResp.Content.Length > 0 && apiResp.Content.Contains("token"))
                {
                    Token tokenObject = (Token)JsonConvert.DeserializeObject(apiResp.Content, typeof(Token));
                    token = tokenObject.token;

                    // The login link is rebuilt from the supplied credentials on every successful
                    // call, pointing at the test or production host according to Test.
                    if (Test)
                        Url = "https://test";
                    else
                        Url = "https://app";

                    Url = string.Format(Url + ".reviso.com/internal/login.asp?brugernavn={0}&aftalenr={1}&password={2}", UserName, Agreement, Password);

                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Crea esercizi contabili
        /// </summary>
        /// <returns></returns>
        public bool CreateAccountingYears()
        {
            try
            {
                // Every public Create method has this shape: the worker runs on a thread-pool task
                // and the caller blocks on Wait, so the call stays synchronous for its caller. An
                // exception from the worker arrives wrapped in an AggregateException, and only
                // that wrapper's message is rethrown.
                Task tsk = Task.Run(() =>
                {
                    IAccountingYearType[] p = Data.AccountingYears;
                    CreateAccountingYears(p);
                });
                tsk.Wait();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            // true is returned whenever no exception escapes; rejected years show up only as log
            // entries.
            return true;
        }

        /// <summary>
        /// Creo esercizi contabili
        /// </summary>
        /// <param name="accountingYears">Esercizi contabili da creare</param>
        private void CreateAccountingYears(IAccountingYearType[] accountingYears)
        {
            try
            {
                // One client is shared by all requests, and each accounting year gets its own
                // POST; every element must be an AccountingYearType, since the foreach casts from
                // the interface.
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };

                foreach (AccountingYearType accountingYear in accountingYears)
                {
                    RestRequest request = new RestRequest("accounting-years", Method.POST);

                    request.AddHeader("Content-Type", "application/json");
                    request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                    request.AddHeader("X-AgreementGrantToken", token);

                    request.AddJsonBody(accountingYear);

                    // ExecuteTaskAsync followed by Wait keeps the requests strictly sequential,
                    // one finished before the next starts.
                    Task<IRestResponse> task = client.ExecuteTaskAsync(request);
                    task.Wait();
                    IRestResponse response = task.Result;

                    // The year labels the log entry; a rejected year does not stop the loop, so
                    // later years are still sent.
                    if (response == null || !(response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK))
                    {
                        if (response != null && response.ErrorException != null)
                            AddEntry(LogEntryEnum.AccountingYear, false, accountingYear.year, ESITO_KO, response.ErrorException.ToString());
                        else
                            AddEntry(LogEntryEnum.AccountingYear, false, accountingYear.year, ESITO_KO, response.Content.Replace(Environment.NewLine, " "));
                    }
                    else
                        AddEntry(LogEntryEnum.AccountingYear, true, accountingYear.year, ESITO_OK, "");
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Creo prodotti
        /// </summary>
        /// <returns>Esito conversione</returns>
        public bool CreateProducts()
        {
            try
            {
                // Data.Products is read inside the task, so the array exported is whatever Data
                // holds when the task runs.
                Task tsk = Task.Run(() =>
                {
                    IProductType[] p = Data.Products;
                    CreateProducts(p);
                });
                tsk.Wait();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            return true;
        }

        /// <summary>
        /// Creo prodotti
        /// </summary>
        /// <param name="products">Prodotti da creare</param>
        private void CreateProducts(IProductType[] products)
        {
            try
            {
                // A null product array is treated as nothing to export; each element must be a
                // ProductType.
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };
                if (products != null)
                {
                    foreach (ProductType product in products)
                    {
                        // Product numbers longer than 25 characters keep only their first 25, so a
                        // 30-character number loses its last 5. The shortened value is written
                        // back into the product object, so Data.Products changes too and the log
                        // label shows the shortened number.
                        if (product.productNumber.Length > 25)
                            product.productNumber = product.productNumber.Substring(0, 25);

                        //Se è 0 metto il valore del prezzo base
                        if (product.salesPrice == 0)
                            product.salesPrice = product.recommendedPrice;

                        // The product's sales price may already have been replaced by its
                        // recommended price when it was 0, so a zero price is never sent as long
                        // as a recommended price exists.
                        RestRequest request = new RestRequest("products", Method.POST);
                        request.AddHeader("Content-Type", "application/json");
                        request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                        request.AddHeader("X-AgreementGrantToken", token);

                        // The body is serialized here instead of with AddJsonBody so
                        // NullValueHandling.Ignore can drop null properties from the JSON
                        // entirely; AddParameter then sends that string unchanged as the request
                        // body.
                        var jsonBody = JsonConvert.SerializeObject(product, Newtonsoft.Json.Formatting.Indented,
                            new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore
                            });

                        request.AddParameter("application/json", jsonBody, ParameterType.RequestBody);

                        Task<IRestResponse> task = client.ExecuteTaskAsync(request);
                        task.Wait();
                        IRestResponse response = task.Result;

                        // The log label is number and name separated by a slash, using the number
                        // after any truncation.
                        string element = product.productNumber + "/" + product.name;

                        if (response == null || !(response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK))
                        {
                            if (response != null && response.ErrorException != null)
                                AddEntry(LogEntryEnum.Product, false, element, ESITO_KO, response.ErrorException.ToString());
                            else
                                AddEntry(LogEntryEnum.Product, false, element, ESITO_KO, response.Content.Replace(Environment.NewLine, " "));
                        }
                        else
                            AddEntry(LogEntryEnum.Product, true, element, ESITO_OK, "");
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Esporta i clienti
        /// </summary>
        /// <returns>Esito conversione</returns>
        public bool CreateCustomers()
        {
            try
            {
                // Customers must be exported before delivery locations and tender contracts,
                // because those steps look up the customer numbers recorded here.
                Task tsk = Task.Run(() =>
                {
                    ICustomerType[] p = Data.Customers;
                    CreateCustomers(p);
                });
                tsk.Wait();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }

            return true;
        }

        /// <summary>
        /// Creo clienti
        /// </summary>
        /// <param name="customers">Clienti da creare</param>
        private void CreateCustomers(ICustomerType[] customers)
        {
            try
            {
                // Each customer gets its own POST; a null array is treated as nothing to export,
                // and every element must be a CustomerType.
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };
                if (customers != null)
                {
                    foreach (CustomerType customer in customers)
                    {
                        // An empty IBAN is sent as null rather than an empty string; the change is
                        // written back into the customer object held in Data.Customers.
                        customer.iban = customer.iban.Length > 0 ? customer.iban : null;

                        RestRequest request = new RestRequest("customers", Method.POST);

                        request.AddHeader("Content-Type", "application/json");
                        request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                        request.AddHeader("X-AgreementGrantToken", token);

                        request.AddJsonBody(customer);

                        // Requests run one at a time; the customer's reply is needed before the
                        // next one is sent, because its number goes into the map.
                        Task<IRestResponse> task = client.ExecuteTaskAsync(request);
                        task.Wait();
                        IRestResponse response = task.Result;

                        if (response == null || !(response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK))
                        {
                            if (response != null && response.ErrorException != null)
                                AddEntry(LogEntryEnum.Customer, false, customer.name, ESITO_KO, response.ErrorException.ToString());
                            else
                                AddEntry(LogEntryEnum.Customer, false, customer.name, ESITO_KO, response.Content.Replace(Environment.NewLine, " "));
                        }
                        else
                        {
                            // On success the reply is read back as a customer and the number the
                            // service assigned is stored against internalID. A missing or zero
                            // number leaves no mapping, so delivery locations and tender contracts
                            // for that customer keep whatever customerNumber they already carry.
                            AddEntry(LogEntryEnum.Customer, true, customer.name, ESITO_OK, "");

                            CustomerType outCustomer = (CustomerType)JsonConvert.DeserializeObject(response.Content, typeof(CustomerType));
                            if (outCustomer != null && outCustomer.customerNumber > 0)
                                mapTable.AddCustomer(customer.internalID, outCustomer.customerNumber);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Esporta le location
        /// </summary>
        /// <returns>Esito conversione</returns>
        public bool CreateDeliveryLocations()
        {
            try
            {
                // Needs the customer map filled by CreateCustomers, and may update customers whose
                // location is marked as default.
                Task tsk = Task.Run(() =>
                {
                    IDeliveryLocationType[] d = Data.DeliveryLocations;
                    CreateDeliveryLocations(d);
                });
                tsk.Wait();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }

            return true;
        }

        /// <summary>
        /// Creo location
        /// </summary>
        /// <param name="deliveryLocations">Location da creare</param>
        private void CreateDeliveryLocations(IDeliveryLocationType[] deliveryLocations)
        {
            try
            {
                // A null array is treated as nothing to export; every element must be a
                // DeliveryLocationType.
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };
                if (deliveryLocations != null)
                {
                    foreach (DeliveryLocationType deliveryLocation in deliveryLocations)
                    {
                        // The location's own internalID is looked up in the customer map, so it
                        // must equal the internalID of the customer it belongs to. A result above
                        // 0 replaces customerNumber; otherwise the customerNumber already in the
                        // data is kept.
                        int iCustomer = mapTable.GetCustomer(deliveryLocation.internalID);
                        if (iCustomer > 0)
                            deliveryLocation.customerNumber = iCustomer;

                        // customerNumber is part of the resource path, so the location is posted
                        // under its customer rather than on its own.
                        RestRequest request =
                            new RestRequest(string.Format("/customers/{0}/delivery-locations", deliveryLocation.customerNumber),
                                Method.POST);

                        request.AddHeader("Content-Type", "application/json");
                        request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                        request.AddHeader("X-AgreementGrantToken", token);

                        request.AddJsonBody(deliveryLocation);

                        Task<IRestResponse> task = client.ExecuteTaskAsync(request);
                        task.Wait();
                        IRestResponse response = task.Result;

                        // The log label joins address, city and country with spaces.
                        string element = deliveryLocation.address + " " + deliveryLocation.city + " " + deliveryLocation.country;

                        if (response == null || !(response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK))
                        {
                            if (response != null && response.ErrorException != null)
                                AddEntry(LogEntryEnum.DeliveryLocation, false, element, ESITO_KO, response.ErrorException.ToString());
                            else
                                AddEntry(LogEntryEnum.DeliveryLocation, false, element, ESITO_KO, response.Content.Replace(Environment.NewLine, " "));
                        }
                        else
                        {
                            // A default location is only applied when its customer was found in
                            // the map, since the update below needs both the new location number
                            // and the customer number.
                            AddEntry(LogEntryEnum.DeliveryLocation, true, element, ESITO_OK, "");
                            // For a location marked as default, the service's location number is
                            // read back from the reply. The customer is then searched in
                            // Data.Customers by the customerNumber it already holds, and the whole
                            // customer object is sent back with a PUT.
                            if (deliveryLocation.internalDefault && iCustomer > 0)
                            {
                                //Imposto la delivery location di default se è così configurata
                                DeliveryLocationType outLocation = JsonConvert.DeserializeObject<DeliveryLocationType>(response.Content);
                                ICustomerType[] customers = Data.Customers;
                                foreach (CustomerType customer in customers)
                                {
                                    if (customer.customerNumber == iCustomer)
                                    {
                                        try
                                        {
                                            // The new default location object carries only
                                            // deliveryLocationNumber; the rest of the PUT body is
                                            // the customer as held in Data.Customers.
                                            customer.defaultDeliveryLocation = new DeliveryLocationType();
                                            customer.defaultDeliveryLocation.deliveryLocationNumber =
                                                outLocation.deliveryLocationNumber;
                                            RestRequest updateRequest =
                                                new RestRequest(string.Format("/customers/{0}", deliveryLocation.customerNumber),
                                                    Method.PUT);

                                            updateRequest.AddHeader("Content-Type", "application/json");
                                            updateRequest.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                                            updateRequest.AddHeader("X-AgreementGrantToken", token);

                                            updateRequest.AddJsonBody(customer);

                                            // The update reply is not logged, and any exception
                                            // here is swallowed by the catch below, so a failed
                                            // default assignment never stops the export.
                                            Task<IRestResponse> updateTask = client.ExecuteTaskAsync(updateRequest);
                                            updateTask.Wait();
                                            IRestResponse updateResponse = updateTask.Result;
                                        }
                                        catch (Exception)
                                        {
                                            //Non è un errore critico non blocco la convertione
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Esporto i contratti di appalto
        /// </summary>
        /// <returns>Esito esportazione</returns>
        public bool CreateTenderContracts()
        {
            try
            {
                // Tender contracts use the customer numbers recorded by CreateCustomers, so that
                // step has to run first.
                Task tsk = Task.Run(() =>
                {
                    ITenderContractType[] t = Data.TenderContracts;
                    CreateTenderContracts(t);
                });
                tsk.Wait();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            return true;
        }

        /// <summary>
        /// Creo i contratti di appalto
        /// </summary>
        /// <param name="tenderContracts">Contratti di appalto da creare</param>
        private void CreateTenderContracts(ITenderContractType[] tenderContracts)
        {
            try
            {
                // A null array is treated as nothing to export; every element must be a
                // TenderContractType.
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };
                if (tenderContracts != null)
                {
                    foreach (TenderContractType tenderContract in tenderContracts)
                    {
                        // Uses the same customer-map lookup as delivery locations: internalID must
                        // match the owning customer's internalID, and a mapped number above 0
                        // replaces customerNumber before it goes into the path.
                        int icustomer = mapTable.GetCustomer(tenderContract.internalID);
                        if (icustomer > 0)
                            tenderContract.customerNumber = icustomer;

                        RestRequest request =
                            new RestRequest(string.Format("/customers/{0}/tender-contracts", tenderContract.customerNumber),
                                Method.POST);

                        request.AddHeader("Content-Type", "application/json");
                        request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                        request.AddHeader("X-AgreementGrantToken", token);

                        request.AddJsonBody(tenderContract);

                        Task<IRestResponse> task = client.ExecuteTaskAsync(request);
                        task.Wait();
                        IRestResponse response = task.Result;

                        // The log label joins description, cig and cup with spaces.
                        string element = tenderContract.description + " " + tenderContract.cig + " " + tenderContract.cup;

                        if (response == null || !(response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK))
                        {
                            if (response != null && response.ErrorException != null)
                                AddEntry(LogEntryEnum.TenderContract, false, element, ESITO_KO, response.ErrorException.ToString());
                            else
                                AddEntry(LogEntryEnum.TenderContract, false, element, ESITO_KO, response.Content.Replace(Environment.NewLine, " "));
                        }
                        else
                            AddEntry(LogEntryEnum.TenderContract, true, element, ESITO_OK, "");
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        ///  Creo fornitori
        /// </summary>
        /// <returns>Esito esportazione</returns>
        public bool CreateSuppliers()
        {
            try
            {
                // Suppliers are exported with the same single-item flow as customers, but nothing
                // shown here reads the supplier map afterwards.
                Task tsk = Task.Run(() =>
                {
                    ISupplierType[] s = Data.Suppliers;
                    CreateSuppliers(s);
                });
                tsk.Wait();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            return true;
        }

        /// <summary>
        /// Creo fornitori
        /// </summary>
        /// <param name="suppliers">Fornitori da creare</param>
        private void CreateSuppliers(ISupplierType[] suppliers)
        {
            try
            {
                // A null array is treated as nothing to export; every element must be a
                // SupplierType.
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };
                if (suppliers != null)
                {
                    foreach (SupplierType supplier in suppliers)
                    {
                        RestRequest request = new RestRequest("suppliers", Method.POST);

                        request.AddHeader("Content-Type", "application/json");
                        request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                        request.AddHeader("X-AgreementGrantToken", token);

                        request.AddJsonBody(supplier);

                        Task<IRestResponse> task = client.ExecuteTaskAsync(request);
                        task.Wait();
                        IRestResponse response = task.Result;

                        if (response == null || !(response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK))
                        {
                            if (response != null && response.ErrorException != null)
                                AddEntry(LogEntryEnum.Supplier, false, supplier.name, ESITO_KO, response.ErrorException.ToString());
                            else
                                AddEntry(LogEntryEnum.Supplier, false, supplier.name, ESITO_KO, response.Content.Replace(Environment.NewLine, " "));
                        }
                        else
                        {
                            AddEntry(LogEntryEnum.Supplier, true, supplier.name, ESITO_OK, "");

                            // On success the number the service assigned is read back and stored
                            // against internalID; a missing or zero number leaves no mapping.
                            SupplierType outSupplier = (SupplierType)JsonConvert.DeserializeObject(response.Content, typeof(SupplierType));
                            if (outSupplier != null && outSupplier.supplierNumber > 0)
                                mapTable.AddSupplier(supplier.internalID, outSupplier.supplierNumber);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        ///  Creo fatture manuali clienti
        /// </summary>
        /// <returns>Esito esportazione</returns>
        public bool CreateManualDebtorInvoices()
        {
            try
            {
                Task tsk;
                // Block above 1 picks the block path, otherwise each invoice goes in its own
                // request. Data.ManualDebtorInvoices is read inside the task, so the array current
                // at run time is exported.
                if (Block > 1)
                {
                    tsk = Task.Run(() =>
                    {
                        ManualDebtorInvoiceType[] md = Data.ManualDebtorInvoices;
                        CreateManualDebtorInvoicesArray(md, Block);
                    });
                }
                else
                {
                    tsk = Task.Run(() =>
                    {
                        ManualDebtorInvoiceType[] md = Data.ManualDebtorInvoices;
                        CreateManualDebtorInvoices(md);
                    });
                }
                tsk.Wait();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            return true;
        }

        /// <summary>
        /// Creo le fatture manuali
        /// </summary>
        /// <param name="manualDebtorInvoices">Fatture da esportare</param>
        private void CreateManualDebtorInvoices(ManualDebtorInvoiceType[] manualDebtorInvoices)
        {
            try
            {
                // A null array is treated as nothing to export; invoices are sent one per request,
                // in array order.
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };
                if (manualDebtorInvoices != null)
                {
                    foreach (ManualDebtorInvoiceType manualDebtorInvoice in manualDebtorInvoices)
                    {
                        // The invoice date is rebuilt at 00:00:00 of its own calendar day with
                        // Kind set to Utc, so a value holding 14:35 becomes 00:00 on that same
                        // day; the normalized value is written back into the invoice.
                        var dateKind = DateTimeKind.Unspecified;
                        dateKind = DateTimeKind.Utc;
                        manualDebtorInvoice.date = new DateTime(manualDebtorInvoice.date.Year,
                            manualDebtorInvoice.date.Month, manualDebtorInvoice.date.Day, 0, 0, 0, dateKind);
                        // Only lines with a customer get a due date. An existing due date that is
                        // not DateTime.MinValue is kept; otherwise dueDateForCOM is used, cut to
                        // midnight UTC, when set; failing that, the invoice date itself. A line
                        // with neither value therefore gets the normalized invoice date.
                        foreach (ManualDebtorInvoiceLineType line in manualDebtorInvoice.lines)
                        {
                            if (line.customer != null)
                            {
                                if (line.dueDate != null && line.dueDate != DateTime.MinValue)
                                {
                                    continue;
                                }
                                if (line.dueDateForCOM != DateTime.MinValue)
                                {
                                    line.dueDate = new DateTime(line.dueDateForCOM.Year, line.dueDateForCOM.Month,
                                        line.dueDateForCOM.Day, 0, 0, 0, dateKind);
                                }
                                else
                                {
                                    line.dueDate = manualDebtorInvoice.date;
                                }
                            }
                        }

                        // The invoice is posted as a draft voucher; it becomes a booked entry only
                        // through BookVoucher below.
                        RestRequest request = new RestRequest("/VOUCHERS/DRAFTS/CUSTOMER-INVOICES", Method.POST);

                        request.AddHeader("Content-Type", "application/json");
                        request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                        request.AddHeader("X-AgreementGrantToken", token);

                        request.AddJsonBody(manualDebtorInvoice);

                        Task<IRestResponse> task = client.ExecuteTaskAsync(request);
                        task.Wait();
                        IRestResponse response = task.Result;

                        // The label prefers the description; when that is empty it falls back to
                        // the first line's amount and the invoice date, which needs at least one
                        // line to exist.
                        string element = "Fattura manuale cliente: ";
                        if (manualDebtorInvoice.description.Length > 0)
                        {
                            element += manualDebtorInvoice.description;
                        }
                        else
                        {
                            element += "Tot. " + manualDebtorInvoice.lines[0].amount + " del " + manualDebtorInvoice.date.ToShortDateString();
                        }

                        if (response == null || !(response.StatusCode == HttpStatusCode.Created ||
                                                  response.StatusCode == HttpStatusCode.OK))
                        {
                            if (response != null && response.ErrorException != null)
                                AddEntry(LogEntryEnum.ManualDebtorInvoice, false, element, ESITO_KO,
                                    response.ErrorException.ToString());
                            else
                                AddEntry(LogEntryEnum.ManualDebtorInvoice, false, element, ESITO_KO,
                                    response.Content.Replace(Environment.NewLine, " "));
                        }
                        else
                        {
                            // The draft is logged before booking, so a booked invoice leaves two
                            // entries: one for the draft and one Booking entry. The voucherId from
                            // the reply is mapped to internalID and booked; a reply without a
                            // positive voucherId is neither mapped nor booked.
                            AddEntry(LogEntryEnum.ManualDebtorInvoice, true, element, ESITO_OK, "");
                            ManualDebtorInvoiceType outMDI =
                                (ManualDebtorInvoiceType)
                                JsonConvert.DeserializeObject(response.Content, typeof(ManualDebtorInvoiceType));
                            if (outMDI != null && outMDI.voucherId > 0)
                            {
                                mapTable.AddManualDebtorInvoice(manualDebtorInvoice.internalID, outMDI.voucherId);

                                string bookError = string.Empty;
                                if (BookVoucher(outMDI.voucherId, out bookError))
                                {
                                    AddEntry(LogEntryEnum.Booking, true, element, ESITO_OK, "");
                                }
                                else
                                {
                                    AddEntry(LogEntryEnum.Booking, false, element, ESITO_KO, bookError);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Creo le fatture manuali con invio blocchi
        /// </summary>
        /// <param name="manualDebtorInvoices">Fatture da esportare</param>
        private void CreateManualDebtorInvoicesArray(ManualDebtorInvoiceType[] manualDebtorInvoices, int block)
        {
            try
            {
                // A null array is treated as nothing to export.
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };
                if (manualDebtorInvoices != null)
                {
                    // A first pass normalizes every invoice date and line due date with the same
                    // rules as the single-item path, before any block is sent.
                    foreach (ManualDebtorInvoiceType manualDebtorInvoice in manualDebtorInvoices)
                    {
                        var dateKind = DateTimeKind.Unspecified;
                        dateKind = DateTimeKind.Utc;
                        manualDebtorInvoice.date = new DateTime(manualDebtorInvoice.date.Year,
                            manualDebtorInvoice.date.Month, manualDebtorInvoice.date.Day, 0, 0, 0, dateKind);
                        foreach (ManualDebtorInvoiceLineType line in manualDebtorInvoice.lines)
                        {
                            if (line.customer != null)
                            {
                                if (line.dueDate != null && line.dueDate != DateTime.MinValue)
                                {
                                    continue;
                                }
                                if (line.dueDateForCOM != DateTime.MinValue)
                                {
                                    line.dueDate = new DateTime(line.dueDateForCOM.Year, line.dueDateForCOM.Month,
                                        line.dueDateForCOM.Day, 0, 0, 0, dateKind);
                                }
                                else
                                {
                                    line.dueDate = manualDebtorInvoice.date;
                                }
                            }
                        }
                    }

                    // index is the start of the next block. The loop counts items from 1 and sends
                    // whenever p reaches a multiple of block or the last item: with 45 invoices
                    // and block 20 it sends at p = 20, 40 and 45, carrying items 0–19, 20–39 and
                    // 40–44.
                    int index = 0;

                    for (int p = 1; p <= manualDebtorInvoices.Count(); p++)
                    {
                        if (p % block != 0 && p != manualDebtorInvoices.Count()) continue;

                        RestRequest request = new RestRequest("/VOUCHERS/DRAFTS/CUSTOMER-INVOICES", Method.POST);
                        request.AddHeader("Content-Type", "application/json");
                        request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                        request.AddHeader("X-AgreementGrantToken", token);
                        // Skip and Take copy the current block into its own array, which is
                        // serialized with nulls omitted and sent as one JSON array; index then
                        // moves past it.
                        ManualDebtorInvoiceType[] mdiArray = manualDebtorInvoices.Skip(index).Take(block).ToArray();
                        index += block;
                        var jsonBody = JsonConvert.SerializeObject(mdiArray, Newtonsoft.Json.Formatting.Indented,
                            new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore
                            });

                        request.AddParameter("application/json", jsonBody, ParameterType.RequestBody);

                        Task<IRestResponse> task = client.ExecuteTaskAsync(request);
                        task.Wait();
                        IRestResponse response = task.Result;
                        // The label lists every invoice of the block, using remainder instead of
                        // the first line's amount when a description is empty.
                        string element = "Fatture manuali cliente:";
                        for (int s = 0; s < mdiArray.Count(); s++)
                        {
                            if (mdiArray[s].description.Length > 0)
                            {
                                element += " - " + mdiArray[s].description;
                            }
                            else
                            {
                                element += " - " + "Tot. " + mdiArray[s].remainder + " del " +
                                           mdiArray[s].date.ToShortDateString();
                            }
                        }
                        // A failed request is logged as one entry for the whole block; its
                        // invoices are not retried one by one.
                        if (response == null || !(response.StatusCode == HttpStatusCode.Created ||
                                                  response.StatusCode == HttpStatusCode.OK))
                        {
                            if (response != null && response.ErrorException != null)
                                AddEntry(LogEntryEnum.ManualDebtorInvoice, false, element, ESITO_KO,
                                    response.ErrorException.ToString());
                            else
                                AddEntry(LogEntryEnum.ManualDebtorInvoice, false, element, ESITO_KO,
                                    response.Content.Replace(Environment.NewLine, " "));
                        }
                        else
                        {
                            AddEntry(LogEntryEnum.ManualDebtorInvoice, true, element, ESITO_OK, "");
                            // The reply is read as a collection, and the n-th returned voucher is
                            // mapped to the n-th invoice of the block, so the pairing relies on
                            // the reply keeping request order. All returned IDs are then booked in
                            // one call, with one Booking entry covering the block.
                            ManualDebtorInvoices outMDI =
                                JsonConvert.DeserializeObject<ManualDebtorInvoices>(response.Content);
                            if (outMDI != null && outMDI.collection.Count() > 0)
                            {
                                int[] vouchers = new int[outMDI.collection.Count()];
                                int ic = 0;
                                foreach (ManualDebtorInvoiceType voucher in outMDI.collection)
                                {
                                    vouchers[ic] = voucher.voucherId;
                                    mapTable.AddManualDebtorInvoice(mdiArray[ic].internalID, voucher.voucherId);
                                    ic += 1;
                                }

                                if (vouchers.Count() > 0)
                                {
                                    string bookError = string.Empty;
                                    if (BookVoucher(vouchers, out bookError))
                                    {
                                        AddEntry(LogEntryEnum.Booking, true, element, ESITO_OK, "");
                                    }
                                    else
                                    {
                                        AddEntry(LogEntryEnum.Booking, false, element, ESITO_KO, bookError);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Effettuo i pagamenti clienti
        /// </summary>
        /// <returns>Esito esportazione</returns>
        public bool CreateCustomerPayments()
        {
            try
            {
                Task tsk;
                // Same dispatch as for manual invoices: Block above 1 sends payments in blocks,
                // otherwise one per request.
                if (Block > 1)
                {
                    tsk = Task.Run(() =>
                    {
                        CustomerPaymentType[] md = Data.CustomerPayments;
                        CreateCustomerPaymentsArray(md, Block);
                    });
                }
                else
                {
                    tsk = Task.Run(() =>
                    {
                        CustomerPaymentType[] md = Data.CustomerPayments;
                        CreateCustomerPayments(md);
                    });
                }
                tsk.Wait();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            return true;
        }

        /// <summary>
        /// Creo i pagamenti clienti
        /// </summary>
        /// <param name="customerPayments">Pagamenti da esportare</param>
        private void CreateCustomerPayments(CustomerPaymentType[] customerPayments)
        {
            try
            {
                // A null array is treated as nothing to export; payments are sent one per request,
                // in array order.
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };
                if (customerPayments != null)
                {
                    foreach (CustomerPaymentType customerPayment in customerPayments)
                    {
                        // Only the payment date is normalized to midnight UTC of its own day;
                        // payments have no per-line due-date handling here.
                        var dateKind = DateTimeKind.Unspecified;
                        dateKind = DateTimeKind.Utc;
                        customerPayment.date = new DateTime(customerPayment.date.Year,
                            customerPayment.date.Month, customerPayment.date.Day, 0, 0, 0, dateKind);

                        // The payment is posted as a draft voucher and booked afterwards on
                        // success.
                        RestRequest request = new RestRequest("/VOUCHERS/DRAFTS/customer-payments", Method.POST);

                        request.AddHeader("Content-Type", "application/json");
                        request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                        request.AddHeader("X-AgreementGrantToken", token);

                        request.AddJsonBody(customerPayment);

                        Task<IRestResponse> task = client.ExecuteTaskAsync(request);
                        task.Wait();
                        IRestResponse response = task.Result;

                        // The label prefers the description and otherwise uses the first line's
                        // amount and the payment date, which needs at least one line.
                        string element = "Incasso cliente: ";
                        if (customerPayment.description.Length > 0)
                        {
                            element += customerPayment.description;
                        }
                        else
                        {
                            element += "Tot. " + customerPayment.lines[0].amount + " del " +
                                       customerPayment.date.ToShortDateString();
                        }

                        if (response == null || !(response.StatusCode == HttpStatusCode.Created ||
                                                  response.StatusCode == HttpStatusCode.OK))
                        {
                            if (response != null && response.ErrorException != null)
                                AddEntry(LogEntryEnum.CustomerPayment, false, element, ESITO_KO,
                                    response.ErrorException.ToString());
                            else
                                AddEntry(LogEntryEnum.CustomerPayment, false, element, ESITO_KO,
                                    response.Content.Replace(Environment.NewLine, " "));
                        }
                        else
                        {
                            // On success the voucherId is mapped as a customer payment and then
                            // booked, each step with its own log entry; a reply without a positive
                            // voucherId is neither mapped nor booked.
                            AddEntry(LogEntryEnum.CustomerPayment, true, element, ESITO_OK, "");
                            CustomerPaymentType outCustomerPayment =
                                (CustomerPaymentType)
                                JsonConvert.DeserializeObject(response.Content, typeof(CustomerPaymentType));
                            if (outCustomerPayment != null && outCustomerPayment.voucherId > 0)
                            {
                                mapTable.AddCustomerPayment(customerPayment.internalID, outCustomerPayment.voucherId);

                                string bookError = string.Empty;
                                if (BookVoucher(outCustomerPayment.voucherId, out bookError))
                                {
                                    AddEntry(LogEntryEnum.Booking, true, element, ESITO_OK, "");
                                }
                                else
                                {
                                    AddEntry(LogEntryEnum.Booking, false, element, ESITO_KO, bookError);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Creo i pagamenti clienti con invio a blocchi
        /// </summary>
        /// <param name="customerPayments">Pagamenti da esportare</param>
        private void CreateCustomerPaymentsArray(CustomerPaymentType[] customerPayments, int block)
        {
            try
            {
                // A null array is treated as nothing to export.
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };
                if (customerPayments != null)
                {
                    // A first pass normalizes every payment date before the first block is sent.
                    foreach (CustomerPaymentType customerPayment in customerPayments)
                    {
                        var dateKind = DateTimeKind.Unspecified;
                        dateKind = DateTimeKind.Utc;
                        customerPayment.date = new DateTime(customerPayment.date.Year,
                            customerPayment.date.Month, customerPayment.date.Day, 0, 0, 0, dateKind);
                    }

                    // Same block cut as the invoice path: with 7 payments and block 3 the requests
                    // carry items 0–2, 3–5 and 6.
                    int index = 0;

                    for (int p = 1; p <= customerPayments.Count(); p++)
                    {
                        if (p % block != 0 && p != customerPayments.Count()) continue;

                        RestRequest request = new RestRequest("/VOUCHERS/DRAFTS/customer-payments", Method.POST);

                        request.AddHeader("Content-Type", "application/json");
                        request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                        request.AddHeader("X-AgreementGrantToken", token);

                        CustomerPaymentType[] cpArray = customerPayments.Skip(index).Take(block).ToArray();
                        index += block;

                        var jsonBody = JsonConvert.SerializeObject(cpArray, Newtonsoft.Json.Formatting.Indented,
                            new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore
                            });

                        request.AddParameter("application/json", jsonBody, ParameterType.RequestBody);

                        Task<IRestResponse> task = client.ExecuteTaskAsync(request);
                        task.Wait();
                        IRestResponse response = task.Result;

                        // The label joins every payment of the block, falling back to remainder
                        // and date when a description is empty.
                        string element = "Incassi cliente:";
                        for (int s = 0; s < cpArray.Count(); s++)
                        {
                            if (cpArray[s].description.Length > 0)
                            {
                                element += " - " + cpArray[s].description;
                            }
                            else
                            {
                                element += " - " + "Tot. " + cpArray[s].remainder + " del " +
                                           cpArray[s].date.ToShortDateString();
                            }
                        }

                        if (response == null || !(response.StatusCode == HttpStatusCode.Created ||
                                                  response.StatusCode == HttpStatusCode.OK))
                        {
                            if (response != null && response.ErrorException != null)
                                AddEntry(LogEntryEnum.CustomerPayment, false, element.ToString(), ESITO_KO,
                                    response.ErrorException.ToString());
                            else
                                AddEntry(LogEntryEnum.CustomerPayment, false, element.ToString(), ESITO_KO,
                                    response.Content.Replace(Environment.NewLine, " "));
                        }
                        else
                        {
                            AddEntry(LogEntryEnum.CustomerPayment, true, element, ESITO_OK, "");
                            // Returned vouchers are paired with the block's payments by position,
                            // mapped, and booked together in a single BookVoucher call.
                            CustomerPayments outCP =
                                JsonConvert.DeserializeObject<CustomerPayments>(response.Content);
                            if (outCP != null && outCP.collection.Count() > 0)
                            {
                                int[] vouchers = new int[outCP.collection.Count()];
                                int ic = 0;
                                foreach (CustomerPaymentType voucher in outCP.collection)
                                {
                                    vouchers[ic] = voucher.voucherId;
                                    mapTable.AddCustomerPayment(cpArray[ic].internalID, voucher.voucherId);
                                    ic += 1;
                                }

                                if (vouchers.Count() > 0)
                                {
                                    string bookError = string.Empty;
                                    if (BookVoucher(vouchers, out bookError))
                                    {
                                        AddEntry(LogEntryEnum.Booking, true, element, ESITO_OK, "");
                                    }
                                    else
                                    {
                                        AddEntry(LogEntryEnum.Booking, false, element, ESITO_KO, bookError);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Effettuo i pagamenti fornitori
        /// </summary>
        /// <returns>Esito esportazione</returns>
        public bool CreateSupplierPayments()
        {
            try
            {
                Task tsk;
                // Same dispatch by Block as the other voucher exports.
                if (Block > 1)
                {
                    tsk = Task.Run(() =>
                    {
                        SupplierPaymentType[] md = Data.SupplierPayments;
                        CreateSupplierPaymentsArray(md, Block);
                    });
                }
                else
                {
                    tsk = Task.Run(() =>
                    {
                        SupplierPaymentType[] md = Data.SupplierPayments;
                        CreateSupplierPayments(md);
                    });
                }
                tsk.Wait();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            return true;
        }

        /// <summary>
        /// Creo i pagamenti fornitori
        /// </summary>
        /// <param name="supplierPayments">Pagamenti da esportare</param>
        private void CreateSupplierPayments(SupplierPaymentType[] supplierPayments)
        {
            try
            {
                // A null array is treated as nothing to export; supplier payments are sent one per
                // request, in array order.
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };
                if (supplierPayments != null)
                {
                    foreach (SupplierPaymentType supplierPayment in supplierPayments)
                    {
                        // Only the payment date is normalized to midnight UTC of its own day
                        // before sending.
                        var dateKind = DateTimeKind.Unspecified;
                        dateKind = DateTimeKind.Utc;
                        supplierPayment.date = new DateTime(supplierPayment.date.Year,
                            supplierPayment.date.Month, supplierPayment.date.Day, 0, 0, 0, dateKind);

                        // Posted as a draft supplier payment voucher, then booked on success.
                        RestRequest request = new RestRequest("/VOUCHERS/DRAFTS/supplier-payments", Method.POST);

                        request.AddHeader("Content-Type", "application/json");
                        request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                        request.AddHeader("X-AgreementGrantToken", token);

                        request.AddJsonBody(supplierPayment);

                        Task<IRestResponse> task = client.ExecuteTaskAsync(request);
                        task.Wait();
                        IRestResponse response = task.Result;

                        // The label prefers the description and otherwise uses the first line's
                        // amount and the date, which needs at least one line.
                        string element = "Pagamento fornitore: ";
                        if (supplierPayment.description.Length > 0)
                        {
                            element += supplierPayment.description;
                        }
                        else
                        {
                            element += "Tot. " + supplierPayment.lines[0].amount + " del " +
                                       supplierPayment.date.ToShortDateString();
                        }

                        if (response == null || !(response.StatusCode == HttpStatusCode.Created ||
                                                  response.StatusCode == HttpStatusCode.OK))
                        {
                            if (response != null && response.ErrorException != null)
                                AddEntry(LogEntryEnum.SupplierPayment, false, element, ESITO_KO,
                                    response.ErrorException.ToString());
                            else
                                AddEntry(LogEntryEnum.SupplierPayment, false, element, ESITO_KO,
                                    response.Content.Replace(Environment.NewLine, " "));
                        }
                        else
                        {
                            // On success the voucherId is mapped as a supplier payment and then
                            // booked; a reply without a positive voucherId is neither mapped nor
                            // booked.
                            AddEntry(LogEntryEnum.SupplierPayment, true, element, ESITO_OK, "");
                            SupplierPaymentType outSupplierPayment =
                                (SupplierPaymentType)
                                JsonConvert.DeserializeObject(response.Content, typeof(SupplierPaymentType));
                            if (outSupplierPayment != null && outSupplierPayment.voucherId > 0)
                            {
                                mapTable.AddSupplierPayment(supplierPayment.internalID, outSupplierPayment.voucherId);

                                string bookError = string.Empty;
                                if (BookVoucher(outSupplierPayment.voucherId, out bookError))
                                {
                                    AddEntry(LogEntryEnum.Booking, true, element, ESITO_OK, "");
                                }
                                else
                                {
                                    AddEntry(LogEntryEnum.Booking, false, element, ESITO_KO, bookError);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Creo i pagamenti fornitori con invio a blocchi
        /// </summary>
        /// <param name="supplierPayments">Pagamenti da esportare</param>
        private void CreateSupplierPaymentsArray(SupplierPaymentType[] supplierPayments, int block)
        {
            try
            {
                // A null array is treated as nothing to export.
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };
                if (supplierPayments != null)
                {
                    // A first pass normalizes every payment date before any block is sent.
                    foreach (SupplierPaymentType supplierPayment in supplierPayments)
                    {
                        var dateKind = DateTimeKind.Unspecified;
                        dateKind = DateTimeKind.Utc;
                        supplierPayment.date = new DateTime(supplierPayment.date.Year,
                            supplierPayment.date.Month, supplierPayment.date.Day, 0, 0, 0, dateKind);
                    }

                    // With 40 payments and block 20 the loop sends at p = 20 and 40, so no
                    // trailing partial block is left over when the count is an exact multiple.
                    int index = 0;

                    for (int p = 1; p <= supplierPayments.Count(); p++)
                    {
                        if (p % block != 0 && p != supplierPayments.Count()) continue;

                        RestRequest request = new RestRequest("/VOUCHERS/DRAFTS/supplier-payments", Method.POST);

                        request.AddHeader("Content-Type", "application/json");
                        request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                        request.AddHeader("X-AgreementGrantToken", token);

                        SupplierPaymentType[] spArray = supplierPayments.Skip(index).Take(block).ToArray();
                        index += block;

                        var jsonBody = JsonConvert.SerializeObject(spArray, Newtonsoft.Json.Formatting.Indented,
                            new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore
                            });

                        request.AddParameter("application/json", jsonBody, ParameterType.RequestBody);

                        Task<IRestResponse> task = client.ExecuteTaskAsync(request);
                        task.Wait();
                        IRestResponse response = task.Result;

                        // The label joins every payment of the block, falling back to remainder
                        // and date when a description is empty.
                        string element = "Pagamenti fornitori:";
                        for (int s = 0; s < spArray.Count(); s++)
                        {
                            if (spArray[s].description.Length > 0)
                            {
                                element += " - " + spArray[s].description;
                            }
                            else
                            {
                                element += " - " + "Tot. " + spArray[s].remainder + " del " +
                                           spArray[s].date.ToShortDateString();
                            }
                        }

                        if (response == null || !(response.StatusCode == HttpStatusCode.Created ||
                                                  response.StatusCode == HttpStatusCode.OK))
                        {
                            if (response != null && response.ErrorException != null)
                                AddEntry(LogEntryEnum.SupplierPayment, false, element.ToString(), ESITO_KO,
                                    response.ErrorException.ToString());
                            else
                                AddEntry(LogEntryEnum.SupplierPayment, false, element.ToString(), ESITO_KO,
                                    response.Content.Replace(Environment.NewLine, " "));
                        }
                        else
                        {
                            AddEntry(LogEntryEnum.SupplierPayment, true, element, ESITO_OK, "");
                            // Returned vouchers are paired with the block's payments by position,
                            // mapped, and booked in one call.
                            SupplierPayments outSP =
                                JsonConvert.DeserializeObject<SupplierPayments>(response.Content);
                            if (outSP != null && outSP.collection.Count() > 0)
                            {
                                int[] vouchers = new int[outSP.collection.Count()];
                                int ic = 0;
                                foreach (SupplierPaymentType voucher in outSP.collection)
                                {
                                    vouchers[ic] = voucher.voucherId;
                                    mapTable.AddSupplierPayment(spArray[ic].internalID, voucher.voucherId);
                                    ic += 1;
                                }

                                if (vouchers.Count() > 0)
                                {
                                    string bookError = string.Empty;
                                    if (BookVoucher(vouchers, out bookError))
                                    {
                                        AddEntry(LogEntryEnum.Booking, true, element, ESITO_OK, "");
                                    }
                                    else
                                    {
                                        AddEntry(LogEntryEnum.Booking, false, element, ESITO_KO, bookError);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Creo le fatture fornitori
        /// </summary>
        /// <returns>Esito esportazione</returns>
        public bool CreateSupplierInvoices()
        {
            try
            {
                Task tsk;
                // Same dispatch by Block as the other voucher exports.
                if (Block > 1)
                {
                    tsk = Task.Run(() =>
                    {
                        SupplierInvoiceType[] si = Data.SupplierInvoices;
                        CreateSupplierInvoicesArray(si, Block);
                    });
                }
                else
                {
                    tsk = Task.Run(() =>
                    {
                        SupplierInvoiceType[] si = Data.SupplierInvoices;
                        CreateSupplierInvoices(si);
                    });
                }
                tsk.Wait();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            return true;
        }

        /// <summary>
        /// Creo le fatture fornitori
        /// </summary>
        /// <param name="supplierInvoices">Fatture fornitori da esportare</param>
        private void CreateSupplierInvoices(SupplierInvoiceType[] supplierInvoices)
        {
            try
            {
                // A null array is treated as nothing to export; supplier invoices are sent one per
                // request, in array order.
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };
                if (supplierInvoices != null)
                {
                    foreach (SupplierInvoiceType supplierInvoice in supplierInvoices)
                    {
                        var dateKind = DateTimeKind.Unspecified;
                        dateKind = DateTimeKind.Utc;
                        // The invoice date is cut to midnight UTC of its own day and written back
                        // into the invoice.
                        supplierInvoice.date = new DateTime(supplierInvoice.date.Year,
                            supplierInvoice.date.Month, supplierInvoice.date.Day,
                            0, 0, 0, dateKind);
                        // Only lines with a supplier get due-date handling, with the same three
                        // rules as customer invoices: keep an existing due date, else use
                        // dueDateForCOM at midnight UTC, else use the invoice date.
                        foreach (SupplierInvoiceLineType line in supplierInvoice.lines)
                        {
                            if (line.supplier != null)
                            {
                                if (line.dueDate != null && line.dueDate != DateTime.MinValue)
                                {
                                    continue;
                                }

                                if (line.dueDateForCOM != DateTime.MinValue)
                                {
                                    line.dueDate = new DateTime(line.dueDateForCOM.Year, line.dueDateForCOM.Month,
                                        line.dueDateForCOM.Day, 0, 0, 0, dateKind);
                                }
                                else
                                {
                                    line.dueDate = supplierInvoice.date;
                                }
                            }
                        }

                        // Posted as a draft supplier invoice voucher, then booked on success.
                        RestRequest request = new RestRequest("/VOUCHERS/DRAFTS/SUPPLIER-INVOICES", Method.POST);

                        request.AddHeader("Content-Type", "application/json");
                        request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                        request.AddHeader("X-AgreementGrantToken", token);

                        request.AddJsonBody(supplierInvoice);

                        Task<IRestResponse> task = client.ExecuteTaskAsync(request);
                        task.Wait();
                        IRestResponse response = task.Result;

                        // The label prefers the description and otherwise uses the first line's
                        // amount and the invoice date, which needs at least one line.
                        string element = "Fattura fornitore: ";
                        if (supplierInvoice.description.Length > 0)
                        {
                            element += supplierInvoice.description;
                        }
                        else
                        {
                            element += "Tot. " + supplierInvoice.lines[0].amount + " del " +
                                       supplierInvoice.date.ToShortDateString();
                        }

                        if (response == null || !(response.StatusCode == HttpStatusCode.Created ||
                                                  response.StatusCode == HttpStatusCode.OK))
                        {
                            if (response != null && response.ErrorException != null)
                                AddEntry(LogEntryEnum.SupplierInvoice, false, element, ESITO_KO,
                                    response.ErrorException.ToString());
                            else
                                AddEntry(LogEntryEnum.SupplierInvoice, false, element, ESITO_KO,
                                    response.Content.Replace(Environment.NewLine, " "));
                        }
                        else
                        {
                            // On success the voucherId is mapped as a supplier invoice and then
                            // booked; a reply without a positive voucherId is neither mapped nor
                            // booked.
                            AddEntry(LogEntryEnum.SupplierInvoice, true, element, ESITO_OK, "");
                            SupplierInvoiceType outSupplierInvoice =
                                (SupplierInvoiceType)
                                JsonConvert.DeserializeObject(response.Content, typeof(SupplierInvoiceType));
                            if (outSupplierInvoice != null && outSupplierInvoice.voucherId > 0)
                            {
                                mapTable.AddSupplierInvoice(supplierInvoice.internalID, outSupplierInvoice.voucherId);

                                string bookError = string.Empty;
                                if (BookVoucher(outSupplierInvoice.voucherId, out bookError))
                                {
                                    AddEntry(LogEntryEnum.Booking, true, element, ESITO_OK, "");
                                }
                                else
                                {
                                    AddEntry(LogEntryEnum.Booking, false, element, ESITO_KO, bookError);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Creo le fatture fornitori con invio a blocchi
        /// </summary>
        /// <param name="supplierInvoices">Fatture fornitori da esportare</param>
        private void CreateSupplierInvoicesArray(SupplierInvoiceType[] supplierInvoices, int block)
        {
            try
            {
                // A null array is treated as nothing to export.
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };
                if (supplierInvoices != null)
                {
                    // A first pass normalizes every invoice date and supplier line due date before
                    // any block is sent.
                    foreach (SupplierInvoiceType supplierInvoice in supplierInvoices)
                    {
                        var dateKind = DateTimeKind.Unspecified;
                        dateKind = DateTimeKind.Utc;
                        supplierInvoice.date = new DateTime(supplierInvoice.date.Year,
                            supplierInvoice.date.Month, supplierInvoice.date.Day,
                            0, 0, 0, dateKind);
                        foreach (SupplierInvoiceLineType line in supplierInvoice.lines)
                        {
                            if (line.supplier != null)
                            {
                                if (line.dueDate != null && line.dueDate != DateTime.MinValue)
                                {
                                    continue;
                                }

                                if (line.dueDateForCOM != DateTime.MinValue)
                                {
                                    line.dueDate = new DateTime(line.dueDateForCOM.Year, line.dueDateForCOM.Month,
                                        line.dueDateForCOM.Day, 0, 0, 0, dateKind);
                                }
                                else
                                {
                                    line.dueDate = supplierInvoice.date;
                                }
                            }
                        }
                    }

                    int index = 0;

                    // When the count is smaller than block, only the p equal to the count check
                    // fires: a single invoice with block 20 is sent at p = 1 as a one-item array.
                    for (int p = 1; p <= supplierInvoices.Count(); p++)
                    {
                        if (p % block != 0 && p != supplierInvoices.Count()) continue;

                        RestRequest request = new RestRequest("/VOUCHERS/DRAFTS/SUPPLIER-INVOICES", Method.POST);
                        request.AddHeader("Content-Type", "application/json");
                        request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                        request.AddHeader("X-AgreementGrantToken", token);
                        SupplierInvoiceType[] sitArray = supplierInvoices.Skip(index).Take(block).ToArray();
                        index += block;
                        var jsonBody = JsonConvert.SerializeObject(sitArray, Newtonsoft.Json.Formatting.Indented,
                            new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore
                            });

                        request.AddParameter("application/json", jsonBody, ParameterType.RequestBody);

                        Task<IRestResponse> task = client.ExecuteTaskAsync(request);
                        task.Wait();
                        IRestResponse response = task.Result;

                        // The label joins every invoice of the block, falling back to remainder
                        // and date when a description is empty.
                        string element = "Fatture fornitore:";
                        for (int s = 0; s < sitArray.Count(); s++)
                        {
                            if (sitArray[s].description.Length > 0)
                            {
                                element += " - " + sitArray[s].description;
                            }
                            else
                            {
                                element += " - " + "Tot. " + sitArray[s].remainder + " del " +
                                           sitArray[s].date.ToShortDateString();
                            }
                        }


                        if (response == null || !(response.StatusCode == HttpStatusCode.Created ||
                                                  response.StatusCode == HttpStatusCode.OK))
                        {
                            if (response != null && response.ErrorException != null)
                                AddEntry(LogEntryEnum.SupplierInvoice, false, element.ToString(), ESITO_KO,
                                    response.ErrorException.ToString());
                            else
                                AddEntry(LogEntryEnum.SupplierInvoice, false, element.ToString(), ESITO_KO,
                                    response.Content.Replace(Environment.NewLine, " "));
                        }
                        else
                        {
                            AddEntry(LogEntryEnum.SupplierInvoice, true, element, ESITO_OK, "");
                            // Returned vouchers are paired with the block's invoices by position,
                            // mapped, and booked in one call.
                            SupplierInvoices outSi =
                                JsonConvert.DeserializeObject<SupplierInvoices>(response.Content);
                            if (outSi != null && outSi.collection.Count() > 0)
                            {
                                int[] vouchers = new int[outSi.collection.Count()];
                                int ic = 0;
                                foreach (SupplierInvoiceType voucher in outSi.collection)
                                {
                                    vouchers[ic] = voucher.voucherId;
                                    mapTable.AddSupplierInvoice(sitArray[ic].internalID, voucher.voucherId);
                                    ic += 1;
                                }

                                if (vouchers.Count() > 0)
                                {
                                    string bookError = string.Empty;
                                    if (BookVoucher(vouchers, out bookError))
                                    {
                                        AddEntry(LogEntryEnum.Booking, true, element, ESITO_OK, "");
                                    }
                                    else
                                    {
                                        AddEntry(LogEntryEnum.Booking, false, element, ESITO_KO, bookError);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Creo le registrazioni contabili
        /// </summary>
        /// <returns>Esito esportazione</returns>
        public bool CreateFinanceVouchers()
        {
            try
            {
                Task tsk;
                // Same dispatch by Block as the other voucher exports.
                if (Block > 1)
                {
                    tsk = Task.Run(() =>
                    {
                        FinanceVoucherType[] fv = Data.FinanceVouchers;
                        CreateFinanceVouchersArray(fv, Block);
                    });
                }
                else
                {
                    tsk = Task.Run(() =>
                    {
                        FinanceVoucherType[] fv = Data.FinanceVouchers;
                        CreateFinanceVouchers(fv);
                    });
                }
                tsk.Wait();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            return true;
        }

        /// <summary>
        /// Creo le registrazioni contabili
        /// </summary>
        /// <param name="financeVouchers">Registrazioni contabili da esportare</param>
        private void CreateFinanceVouchers(FinanceVoucherType[] financeVouchers)
        {
            try
            {
                // A null array is treated as nothing to export; finance vouchers are sent one per
                // request, in array order.
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };
                if (financeVouchers != null)
                {
                    foreach (FinanceVoucherType financeVoucher in financeVouchers)
                    {
                        // Only the voucher date is normalized to midnight UTC of its own day;
                        // lines are sent as they are.
                        var dateKind = DateTimeKind.Unspecified;
                        dateKind = DateTimeKind.Utc;
                        financeVoucher.date = new DateTime(financeVoucher.date.Year,
                            financeVoucher.date.Month, financeVoucher.date.Day, 0, 0, 0, dateKind);

                        // Posted as a draft finance voucher, then booked on success.
                        RestRequest request = new RestRequest("/VOUCHERS/DRAFTS/FINANCE-VOUCHERS", Method.POST);

                        request.AddHeader("Content-Type", "application/json");
                        request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                        request.AddHeader("X-AgreementGrantToken", token);

                        request.AddJsonBody(financeVoucher);

                        Task<IRestResponse> task = client.ExecuteTaskAsync(request);
                        task.Wait();
                        IRestResponse response = task.Result;

                        // When the description is empty, the label falls back to the first line's
                        // text and the date, not to an amount.
                        string element = "Registrazione contabile: ";
                        if (financeVoucher.description.Length > 0)
                        {
                            element += financeVoucher.description;
                        }
                        else
                        {
                            element += financeVoucher.lines[0].text + " del " + financeVoucher.date.ToShortDateString();
                        }


                        if (response == null || !(response.StatusCode == HttpStatusCode.Created ||
                                                  response.StatusCode == HttpStatusCode.OK))
                        {
                            if (response != null && response.ErrorException != null)
                                AddEntry(LogEntryEnum.FinanceVoucher, false, element, ESITO_KO,
                                    response.ErrorException.ToString());
                            else
                                AddEntry(LogEntryEnum.FinanceVoucher, false, element, ESITO_KO,
                                    response.Content.Replace(Environment.NewLine, " "));
                        }
                        else
                        {
                            // On success the voucherId is mapped as a finance voucher and then
                            // booked; a reply without a positive voucherId is neither mapped nor
                            // booked.
                            AddEntry(LogEntryEnum.FinanceVoucher, true, element, ESITO_OK, "");
                            FinanceVoucherType outFinanceVoucher =
                                (FinanceVoucherType)
                                JsonConvert.DeserializeObject(response.Content, typeof(FinanceVoucherType));
                            if (outFinanceVoucher != null && outFinanceVoucher.voucherId > 0)
                            {
                                mapTable.AddFinanceVoucher(financeVoucher.internalID, outFinanceVoucher.voucherId);

                                string bookError = string.Empty;
                                if (BookVoucher(outFinanceVoucher.voucherId, out bookError))
                                {
                                    AddEntry(LogEntryEnum.Booking, true, element, ESITO_OK, "");
                                }
                                else
                                {
                                    AddEntry(LogEntryEnum.Booking, false, element, ESITO_KO, bookError);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Creo le registrazioni contabili con invio a blocchi
        /// </summary>
        /// <param name="financeVouchers">Registrazioni contabili da esportare</param>
        private void CreateFinanceVouchersArray(FinanceVoucherType[] financeVouchers, int block)
        {
            try
            {
                // A null array is treated as nothing to export.
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };
                if (financeVouchers != null)
                {
                    // A first pass normalizes every voucher date before any block is sent.
                    foreach (FinanceVoucherType financeVoucher in financeVouchers)
                    {
                        var dateKind = DateTimeKind.Unspecified;
                        dateKind = DateTimeKind.Utc;
                        financeVoucher.date = new DateTime(financeVoucher.date.Year,
                            financeVoucher.date.Month, financeVoucher.date.Day, 0, 0, 0, dateKind);
                    }

                    int index = 0;

                    // Blocks are cut the same way as the other block paths: with 25 vouchers and
                    // block 10 the requests carry items 0–9, 10–19 and 20–24.
                    for (int p = 1; p <= financeVouchers.Count(); p++)
                    {
                        if (p % block != 0 && p != financeVouchers.Count()) continue;

                        RestRequest request = new RestRequest("/VOUCHERS/DRAFTS/FINANCE-VOUCHERS", Method.POST);
                        request.AddHeader("Content-Type", "application/json");
                        request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                        request.AddHeader("X-AgreementGrantToken", token);
                        FinanceVoucherType[] fvArray = financeVouchers.Skip(index).Take(block).ToArray();
                        index += block;
                        var jsonBody = JsonConvert.SerializeObject(fvArray, Newtonsoft.Json.Formatting.Indented,
                            new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore
                            });

                        request.AddParameter("application/json", jsonBody, ParameterType.RequestBody);

                        Task<IRestResponse> task = client.ExecuteTaskAsync(request);
                        task.Wait();
                        IRestResponse response = task.Result;

                        // The label joins every voucher of the block, falling back to the first
                        // line's text and the date when a description is empty.
                        string element = "Registrazioni contabili:";
                        for (int s = 0; s < fvArray.Count(); s++)
                        {
                            if (fvArray[s].description.Length > 0)
                            {
                                element += " - " + fvArray[s].description;
                            }
                            else
                            {
                                element += " - " + fvArray[s].lines[0].text + " del " +
                                           fvArray[s].date.ToShortDateString();
                            }
                        }

                        if (response == null || !(response.StatusCode == HttpStatusCode.Created ||
                                                  response.StatusCode == HttpStatusCode.OK))
                        {
                            if (response != null && response.ErrorException != null)
                                AddEntry(LogEntryEnum.FinanceVoucher, false, element, ESITO_KO,
                                    response.ErrorException.ToString());
                            else
                                AddEntry(LogEntryEnum.FinanceVoucher, false, element, ESITO_KO,
                                    response.Content.Replace(Environment.NewLine, " "));
                        }
                        else
                        {
                            AddEntry(LogEntryEnum.FinanceVoucher, true, element, ESITO_OK, "");
                            // Returned vouchers are paired with the block's finance vouchers by
                            // position, mapped, and booked in one call.
                            FinanceVouchers outFV =
                                JsonConvert.DeserializeObject<FinanceVouchers>(response.Content);
                            if (outFV != null && outFV.collection.Count() > 0)
                            {
                                int[] vouchers = new int[outFV.collection.Count()];
                                int ic = 0;
                                foreach (FinanceVoucherType voucher in outFV.collection)
                                {
                                    vouchers[ic] = voucher.voucherId;
                                    mapTable.AddFinanceVoucher(fvArray[ic].internalID, voucher.voucherId);
                                    ic += 1;
                                }

                                if (vouchers.Count() > 0)
                                {
                                    string bookError = string.Empty;
                                    if (BookVoucher(vouchers, out bookError))
                                    {
                                        AddEntry(LogEntryEnum.Booking, true, element, ESITO_OK, "");
                                    }
                                    else
                                    {
                                        AddEntry(LogEntryEnum.Booking, false, element, ESITO_KO, bookError);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Creo apertura saldi
        /// </summary>
        /// <returns>Esito esportazione</returns>
        public bool CreateOpeningBalances()
        {
            try
            {
                // Opening balances are always sent one per request; Block is not consulted.
                Task tsk = Task.Run(() =>
                {
                    OpeningBalanceType[] ob = Data.OpeningBalances;
                    CreateOpeningBalances(ob);
                });
                tsk.Wait();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            return true;
        }

        /// <summary>
        /// Creo apertura saldi
        /// </summary>
        /// <param name="openingBalances">Apertura saldi da esportare</param>
        private void CreateOpeningBalances(OpeningBalanceType[] openingBalances)
        {
            try
            {
                // A null array is treated as nothing to export.
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };
                if (openingBalances != null)
                {
                    foreach (OpeningBalanceType openingBalance in openingBalances)
                    {
                        // The balance date is cut to midnight UTC of its own day before its lines
                        // are processed.
                        var dateKind = DateTimeKind.Unspecified;
                        dateKind = DateTimeKind.Utc;
                        openingBalance.date = new DateTime(openingBalance.date.Year,
                            openingBalance.date.Month, openingBalance.date.Day, 0, 0, 0, dateKind);
                        // Every line is processed, whatever its party. The due date is kept when
                        // present; otherwise dueDateForCOM at midnight UTC is used, and failing
                        // that the due date is set to null so it is sent empty rather than as a
                        // minimum date.
                        foreach (OpeningBalanceLineType line in openingBalance.lines)
                        {
                            if (line.dueDate != null && line.dueDate != DateTime.MinValue)
                            {
                                //Non modifico la data di scadenza
                            }
                            else
                            {
                                if (line.dueDateForCOM != DateTime.MinValue)
                                {
                                    line.dueDate = new DateTime(line.dueDateForCOM.Year, line.dueDateForCOM.Month,
                                        line.dueDateForCOM.Day, 0, 0, 0, dateKind);
                                }
                                else
                                {
                                    line.dueDate = null;
                                }
                            }

                            // The document date follows the same three rules: keep a real value,
                            // else use documentDateForCOM at midnight UTC, else null.
                            if (line.documentDate != null && line.documentDate != DateTime.MinValue)
                            {
                                //Non modifico la data del documento
                            }
                            else
                            {
                                if (line.documentDateForCOM != DateTime.MinValue)
                                {
                                    line.documentDate = new DateTime(line.documentDateForCOM.Year,
                                        line.documentDateForCOM.Month,
                                        line.documentDateForCOM.Day, 0, 0, 0, dateKind);
                                }
                                else
                                {
                                    line.documentDate = null;
                                }
                            }

                            // An empty document number becomes null, while a null one stays null,
                            // so no empty string is sent for it.
                            if (line.documentNumber != null && line.documentNumber == string.Empty)
                            {
                                line.documentNumber = null;
                            }
                        }

                        // Each opening balance goes to the drafts resource in its own request;
                        // unlike the voucher exports it is neither mapped nor booked here.
                        RestRequest request = new RestRequest("/OPENING-BALANCES/DRAFTS", Method.POST);

                        request.AddHeader("Content-Type", "application/json");
                        request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                        request.AddHeader("X-AgreementGrantToken", token);

                        request.AddJsonBody(openingBalance);

                        Task<IRestResponse> task = client.ExecuteTaskAsync(request);
                        task.Wait();
                        IRestResponse response = task.Result;

                        // All opening balance entries share the same fixed label, so log rows for
                        // them differ only in outcome and time.
                        string element = "Apertura saldi";

                        if (response == null || !(response.StatusCode == HttpStatusCode.Created ||
                                                  response.StatusCode == HttpStatusCode.OK))
                        {
                            if (response != null && response.ErrorException != null)
                                AddEntry(LogEntryEnum.OpeningBalance, false, element, ESITO_KO,
                                    response.ErrorException.ToString());
                            else
                                AddEntry(LogEntryEnum.OpeningBalance, false, element, ESITO_KO,
                                    response.Content.Replace(Environment.NewLine, " "));
                        }
                        else
                            AddEntry(LogEntryEnum.OpeningBalance, true, element, ESITO_OK, "");
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Creo unità di misura
        /// </summary>
        /// <param name="name">Nome unità di misura</param>
        /// <returns>Codice unità di misura aggiunto</returns>
        public int AddUnitType(string name)
        {
            // Returns the number of the unit with this name: an existing unit whose name matches
            // exactly, case-sensitively, is reused and nothing is created. 0 means creation failed
            // or the reply held no number.
            int unitNumber = 0;

            try
            {
                RestClient exportedClient = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };

                RestRequest exportedRequest = new RestRequest("/units", Method.GET);

                exportedRequest.AddHeader("Content-Type", "application/json");
                exportedRequest.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                exportedRequest.AddHeader("X-AgreementGrantToken", token);
                // Asks for a page of up to 1000 units and searches only that one reply.
                exportedRequest.AddQueryParameter("pagesize", "1000");

                IRestResponse exportedResponse = exportedClient.Execute(exportedRequest);

                if (exportedResponse != null &&
                    (exportedResponse.StatusCode == HttpStatusCode.Created ||
                     exportedResponse.StatusCode == HttpStatusCode.OK))
                {
                    // An existing match returns at once without a log entry.
                    RevisoCollectionResponseMessage<UnitType> exportedUnits =
                        JsonConvert.DeserializeObject<RevisoCollectionResponseMessage<UnitType>>(exportedResponse.Content);

                    foreach (UnitType exportedUnit in exportedUnits.Collection)
                    {
                        if (exportedUnit.name == name)
                        {
                            //Esiste già non procedo con la creazione
                            //Ritorno il codice corretto
                            return exportedUnit.unitNumber;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure while listing units is shown to the user in a message box but does not
                // stop the creation attempt below.
                MessageBox.Show(e.Message);
            }

            try
            {
                // The new unit carries only its name; the number comes from the service's reply.
                UnitType unit = new UnitType() { name = name };

                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };

                RestRequest request = new RestRequest("/units", Method.POST);

                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                request.AddHeader("X-AgreementGrantToken", token);

                request.AddJsonBody(unit);

                IRestResponse response = client.Execute(request);

                string element = unit.name;

                if (response == null || !(response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK))
                {
                    if (response != null && response.ErrorException != null)
                        AddEntry(LogEntryEnum.Unit, false, element, ESITO_KO, response.ErrorException.ToString());
                    else
                        AddEntry(LogEntryEnum.Unit, false, element, ESITO_KO, response.Content.Replace(Environment.NewLine, " "));
                }
                else
                {
                    // On success the assigned unitNumber is read back from the reply; a missing or
                    // zero number leaves the result at 0.
                    AddEntry(LogEntryEnum.Unit, true, element, ESITO_OK, "");

                    UnitType outUnit = (UnitType)JsonConvert.DeserializeObject(response.Content, typeof(UnitType));
                    if (outUnit != null && outUnit.unitNumber > 0)
                        unitNumber = outUnit.unitNumber;
                }
            }
            catch (Exception)
            {
                // Any exception during creation returns 0; a rejected request also ends at 0, but
                // only after a log entry.
                return 0;
            }

            return unitNumber;
        }

        /// <summary>
        /// Creo un account
        /// </summary>
        /// <param name="name">Nome account</param>
        /// <param name="accountNumber">Numero account</param>
        /// <param name="accountType">Tipo account</param>
        /// <param name="debitCredit">Debit/Credit</param>
        /// <param name="accountCategoryNumber">Numero categoria account</param>
        /// <returns>Successo</returns>
        public bool AddAccount(string name, int accountNumber, string accountType, string debitCredit, int accountCategoryNumber)
        {
            // The account category is sent as an object holding just its number; the other fields
            // come straight from the arguments.
            AccountType account = new AccountType()
            {
                name = name,
                accountNumber = accountNumber,
                accountType = accountType,
                debitCredit = debitCredit,
                accountCategory = new AccountCategory() { accountCategoryNumber = accountCategoryNumber }
            };
            try
            {
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };

                RestRequest request = new RestRequest("/accounts", Method.POST);

                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                request.AddHeader("X-AgreementGrantToken", token);

                request.AddJsonBody(account);

                IRestResponse response = client.Execute(request);

                // The log label is the account name followed by its number.
                string element = account.name + " n. " + account.accountNumber;

                if (response == null || !(response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK))
                {
                    if (response != null && response.ErrorException != null)
                        AddEntry(LogEntryEnum.Account, false, element, ESITO_KO, response.ErrorException.ToString());
                    else
                        AddEntry(LogEntryEnum.Account, false, element, ESITO_KO, response.Content.Replace(Environment.NewLine, " "));
                }
                else
                    AddEntry(LogEntryEnum.Account, true, element, ESITO_OK, "");
            }
            catch (Exception)
            {
                // false only when an exception is thrown; a rejected request is logged and still
                // returns true.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creo un conto IVA
        /// </summary>
        /// <param name="name">Nome</param>
        /// <param name="vatCode">Codice Vat</param>
        /// <param name="vatTypeNumber">Numero Vat Type</param>
        /// <param name="ratePercentage">Aliquota</param>
        /// <param name="vatReportSetupNumber">Numero Vat Report</param>
        /// <param name="accountNumber">Numero conto principale</param>
        /// <param name="contraAccountNumber">Numero conto sezionale</param>
        /// <returns>Successo</returns>
        public bool AddVatAccount(
            string name,
            string vatCode,
            int vatTypeNumber,
            double ratePercentage,
            int vatReportSetupNumber,
            int accountNumber,
            int contraAccountNumber)
        {
            // The linked account, VAT type and report setup are sent as objects holding just their
            // numbers. contraAccount is left null when contraAccountNumber is 0 or negative, so no
            // contra account is sent.
            VatAccountType vatAccount = new VatAccountType()
            {
                name = name,
                account = new AccountType() { accountNumber = accountNumber },
                ratePercentage = ratePercentage,
                vatCode = vatCode,
                vatType = new VatType() { vatTypeNumber = vatTypeNumber },
                contraAccount = contraAccountNumber <= 0
                ? null
                : new AccountType() { accountNumber = contraAccountNumber },
                vatReportSetup = new VatReportSetupType() { vatReportSetupNumber = vatReportSetupNumber }
            };

            try
            {
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };

                RestRequest request = new RestRequest("/vat-accounts", Method.POST);

                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                request.AddHeader("X-AgreementGrantToken", token);

                request.AddJsonBody(vatAccount);

                IRestResponse response = client.Execute(request);

                // The log label is the VAT account name followed by its VAT code.
                string element = vatAccount.name + " cod. " + vatAccount.vatCode;

                if (response == null || !(response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK))
                {
                    if (response != null && response.ErrorException != null)
                        AddEntry(LogEntryEnum.VatAccount, false, element, ESITO_KO, response.ErrorException.ToString());
                    else
                        AddEntry(LogEntryEnum.VatAccount, false, element, ESITO_KO, response.Content.Replace(Environment.NewLine, " "));
                }
                else
                    AddEntry(LogEntryEnum.VatAccount, true, element, ESITO_OK, "");
            }
            catch (Exception)
            {
                // As with AddAccount, false comes only from an exception; a rejected request is
                // logged and returns true.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creo un conto corrente
        /// </summary>
        /// <param name="paymentBankAccountNumber">Codice conto corrente</param>
        /// <param name="accountNumber">Conto contabile corrispondente</param>
        /// <param name="bankName">Nome della banca</param>
        /// <param name="paymentBankNumber">Codice banca</param>
        /// <param name="bankAgreementNumber">Numero reletivo</param>
        /// <param name="iban">Iban conto</param>
        /// <param name="siaCode">Codice SIA, vuoto se italiano</param>
        /// <param name="swiftCode">Codice SWIFT, vuoto se italiano</param>
        /// <returns>Successo</returns>
        public bool AddBankAccount(
            int paymentBankAccountNumber,
            int accountNumber,
            string bankName,
            int paymentBankNumber,
            string bankAgreementNumber,
            string iban,
            string siaCode,
            string swiftCode)
        {
            try
            {
                // Before creating, the existing bank accounts are listed, up to 1000 in one page,
                // and searched by paymentBankAccountNumber.
                RestClient exportedClient = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };

                RestRequest exportedRequest = new RestRequest("/payment-management/bank-accounts", Method.GET);

                exportedRequest.AddHeader("Content-Type", "application/json");
                exportedRequest.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                exportedRequest.AddHeader("X-AgreementGrantToken", token);
                exportedRequest.AddQueryParameter("pagesize", "1000");

                IRestResponse exportedResponse = exportedClient.Execute(exportedRequest);

                if (exportedResponse != null &&
                    (exportedResponse.StatusCode == HttpStatusCode.Created ||
                     exportedResponse.StatusCode == HttpStatusCode.OK))
                {
                    RevisoCollectionResponseMessage<BankAccountsType> exportedBankAccounts =
                        JsonConvert.DeserializeObject<RevisoCollectionResponseMessage<BankAccountsType>>(exportedResponse.Content);

                    foreach (BankAccountsType exportedBankAccount in exportedBankAccounts.Collection)
                    {
                        // A matching number counts as success: an OK entry is logged and true
                        // returned without creating anything, even if the other details differ.
                        if (exportedBankAccount.paymentBankAccountNumber == paymentBankAccountNumber)
                        {
                            //Esiste già non procedo con la creazione
                            AddEntry(LogEntryEnum.BankAccount, true, bankName + " n. " + paymentBankAccountNumber, ESITO_OK, "");
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure while listing is shown in a message box and creation is still
                // attempted.
                MessageBox.Show(e.Message);
            }

            // Empty agreement number, IBAN, SIA and SWIFT values are sent as null. These four
            // arguments must not be null, because this object is built outside any try and a null
            // would throw straight to the caller.
            BankAccountsType bankAccount = new BankAccountsType()
            {
                account = new AccountType() { accountNumber = accountNumber },
                bank = new BankType() { name = bankName, paymentBankNumber = paymentBankNumber },
                paymentBankAccountNumber = paymentBankAccountNumber,
                bankAgreementNumber = bankAgreementNumber.Length > 0 ? bankAgreementNumber : null,
                iban = iban.Length > 0 ? iban : null,
                siaCode = siaCode.Length > 0 ? siaCode : null,
                swiftCode = swiftCode.Length > 0 ? swiftCode : null
            };

            try
            {
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };

                RestRequest request = new RestRequest("/payment-management/bank-accounts", Method.POST);

                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                request.AddHeader("X-AgreementGrantToken", token);

                request.AddJsonBody(bankAccount);

                IRestResponse response = client.Execute(request);

                // The log label is the bank name followed by the payment bank account number.
                string element = bankAccount.bank.name + " n. " + bankAccount.paymentBankAccountNumber;

                if (response == null || !(response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK))
                {
                    if (response != null && response.ErrorException != null)
                        AddEntry(LogEntryEnum.BankAccount, false, element, ESITO_KO, response.ErrorException.ToString());
                    else
                        AddEntry(LogEntryEnum.BankAccount, false, element, ESITO_KO, response.Content.Replace(Environment.NewLine, " "));
                }
                else
                    AddEntry(LogEntryEnum.BankAccount, true, element, ESITO_OK, "");
            }
            catch (Exception)
            {
                // false only when an exception is thrown; a rejected request is logged and returns
                // true.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creo una serie vouchernumber
        /// </summary>
        /// <param name="name">Nome</param>
        /// <param name="prefix">Prefisso</param>
        /// <param name="isOrdered">E' ordinato</param>
        /// <param name="entryType">Tipo di registrazione</param>
        /// <param name="entrySubtypeNumber">Numero sottotipo, se 0 nessun subtype</param>
        /// <returns>Successo</returns>
        public bool AddNumberSeries(string name, string prefix, bool isOrdered, string entryType, int entrySubtypeNumber)
        {
            // entrySubType is left null when entrySubtypeNumber is 0 or negative, so the series is
            // created without a subtype.
            NumberSeriesType numberSeries = new NumberSeriesType()
            {
                name = name,
                prefix = prefix,
                isOrdered = isOrdered,
                entryType = entryType,
                entrySubType = entrySubtypeNumber <= 0 ? null : new EntrySubType() { entrySubtypeNumber = entrySubtypeNumber }
            };

            try
            {
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };

                RestRequest request = new RestRequest("/number-series", Method.POST);

                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                request.AddHeader("X-AgreementGrantToken", token);

                request.AddJsonBody(numberSeries);

                IRestResponse response = client.Execute(request);

                // The log label is the series name followed by its entry type.
                string element = numberSeries.name + " tipo " + numberSeries.entryType;

                if (response == null || !(response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK))
                {
                    if (response != null && response.ErrorException != null)
                        AddEntry(LogEntryEnum.NumberSeries, false, element, ESITO_KO, response.ErrorException.ToString());
                    else
                        AddEntry(LogEntryEnum.NumberSeries, false, element, ESITO_KO, response.Content.Replace(Environment.NewLine, " "));
                }
                else
                    AddEntry(LogEntryEnum.NumberSeries, true, element, ESITO_OK, "");
            }
            catch (Exception)
            {
                // false only when an exception is thrown; a rejected request is logged and returns
                // true.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Ritorno la lista dei dati di esportazione
        /// </summary>
        /// <returns>Stringa con log errori</returns>
        public string GetLog()
        {
            try
            {
                // Builds one row per log entry in list order: short description, timestamp, entry
                // type description and element joined by spaced dashes, with a colon and the
                // detail appended only when Description is non-empty, as it is for failures.
                if (LogEntries != null && LogEntries.Count > 0)
                {
                    string[] logs = new string[LogEntries.Count];
                    string row = "";
                    int i = 0;
                    foreach (RevisoData.LogEntry entry in LogEntries)
                    {
                        row = entry.ShortDescription + " - " + entry.Date.ToString() + " - " + entry.EntryType.ToDescription() + " - " + entry.Element;
                        if (entry.Description.Length > 0)
                            row += ": " + entry.Description;
                        logs[i] = row;
                        i++;
                    }

                    // The file name comes from the current time's default string with colons,
                    // slashes and spaces removed, so its exact shape follows the current culture's
                    // date and time format.
                    string logName = DateTime.Now.ToString();
                    logName = logName.Replace(":", "");
                    logName = logName.Replace("/", "");
                    logName = logName.Replace(" ", "");

                    logName = "Log migrazione Reviso " + logName + ".txt";
                    // The file goes in the user's Personal folder; an existing file with the same
                    // name is replaced.
                    string logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), logName);
                    if (File.Exists(logPath))
                        File.Delete(logPath);

                    File.WriteAllLines(logPath, logs);
                    // Opens the written file with the program associated with .txt files before
                    // returning its path.
                    System.Diagnostics.Process.Start(logPath);
                    return logPath;
                }
                else
                {
                    // An empty or null log yields an empty string and writes no file.
                    return "";
                }
            }
            catch (Exception)
            {
                // Any failure, including file or process errors, also returns an empty string, the
                // same result as having nothing to log.
                return "";
            }
        }

        /// <summary>
        /// Contabilizzo i voucher
        /// </summary>
        /// <param name="voucherId">Codice voucher</param>
        /// <param name="error">Errore</param>
        /// <returns>Successo contabilizzazione</returns>
        private bool BookVoucher(int voucherId, out string error)
        {
            // Books one draft voucher by posting its ID to the booked-vouchers resource. error
            // starts empty, so a non-positive ID or a caught exception returns false with an empty
            // message.
            error = "";
            try
            {
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };
                // IDs of 0 or below are never sent; the caller already skips them, so this branch
                // returns false without a request.
                if (voucherId > 0)
                {
                    RestRequest request = new RestRequest("/vouchers/booked", Method.POST);

                    request.AddHeader("Content-Type", "application/json");
                    request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                    request.AddHeader("X-AgreementGrantToken", token);
                    // The body is a single Voucher object holding the ID.
                    Voucher voucher = new Voucher()
                    {
                        VoucherId = voucherId
                    };
                    request.AddJsonBody(voucher);
                    IRestResponse response = client.Execute(request);

                    // 200 or 201 means the voucher is booked; any other reply returns false.
                    if (response != null && (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK))
                    {
                        return true;
                    }
                    else
                    {
                        // The single-voucher form reports the response body, flattened to one
                        // line.
                        error = response.Content;
                        error = error.Replace(Environment.NewLine, " ");
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Contabilizzo i voucher
        /// </summary>
        /// <param name="voucherIds">Codice voucher da contabilizzare</param>
        /// <param name="error">Errore</param>
        /// <returns>Successo contabilizzazione</returns>
        private bool BookVoucher(int[] voucherIds, out string error)
        {
            // Books several drafts in one request whose body is a JSON array of Voucher objects,
            // one per ID in the same order. An empty array returns false without a request.
            error = "";
            try
            {
                RestClient client = new RestClient(urlRevisoRest) { Timeout = 5 * 60 * 1000 };
                if (voucherIds.Count() > 0)
                {
                    RestRequest request = new RestRequest("/vouchers/booked", Method.POST);

                    request.AddHeader("Content-Type", "application/json");
                    request.AddHeader("X-AppSecretToken", Resources.RevisoAppSecretToken);
                    request.AddHeader("X-AgreementGrantToken", token);
                    // Wraps each ID in its own Voucher object so the body is an array of objects
                    // rather than bare numbers.
                    Voucher[] vouchers = new Voucher[voucherIds.Count()];
                    for (int i = 0; i < voucherIds.Count(); i++)
                    {
                        Voucher voucher = new Voucher()
                        {
                            VoucherId = voucherIds[i]
                        };
                        vouchers[i] = voucher;
                    }
                    request.AddJsonBody(vouchers);
                    IRestResponse response = client.Execute(request);

                    // 200 or 201 books the whole set; any other reply returns false with the reply
                    // body flattened to one line in error, and that one result stands for every
                    // voucher of the block.
                    if (response != null && (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK))
                    {
                        return true;
                    }
                    else
                    {
                        error = response.Content;
                        error = error.Replace(Environment.NewLine, " ");
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
}
