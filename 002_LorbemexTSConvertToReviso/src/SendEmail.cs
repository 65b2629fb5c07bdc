/*
 * Sends plain-text mail over SMTP using the settings held in its properties. Send builds a new
 * client and message from those properties on each call. SendRevisoContract first fills the
 * properties with fixed server settings and a contract summary built from Globals.Firm, then calls
 * Send twice, once per recipient. Because all state lives in the properties, values set by one
 * call, including Attachments, stay in place for later calls on the same instance.
 */
using Lorbemex.TS.ConvertToReviso.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Web;

namespace Lorbemex.TS.ConvertToReviso
{
    public class SendEmail
    {
        public String ServerSmtp { get; set; }
        public String ServerSmtpUser { get; set; }
        public String ServerSmtpPassword { get; set; }
        public int ServerSmtpPort { get; set; }
        public Boolean ServerSmtpSsl { get; set; }
        public String MailFrom { get; set; }
        public String MailTo { get; set; }
        public String MailCc { get; set; }
        public String MailCcn { get; set; }
        public String MailSubject { get; set; }
        public String MailBody { get; set; }
        public List<String> Attachments { get; set; }

        public void Send()
        {
            // Only ServerSmtp is checked here. A null MailFrom or MailTo fails later, inside
            // MailAddress or To.Add.
            if (ServerSmtp != null)
            {
                using (var client = new SmtpClient(ServerSmtp, ServerSmtpPort))
                {
                    client.DeliveryMethod = SmtpDeliveryMethod.Network;
                    client.UseDefaultCredentials = false;
                    client.EnableSsl = ServerSmtpSsl;
                    client.Credentials = new NetworkCredential(ServerSmtpUser, ServerSmtpPassword);

                    using (var message = new MailMessage())
                    {
                        message.IsBodyHtml = false;
                        message.DeliveryNotificationOptions = DeliveryNotificationOptions.None;

                        message.Subject = this.MailSubject;
                        message.Body = this.MailBody;
                        // The sender is HTML-decoded first, so an entity such as &amp; in the
                        // stored address becomes a literal character.
                        message.From = new MailAddress(System.Web.HttpUtility.HtmlDecode(this.MailFrom));
                        // MailAddressCollection.Add parses a comma-separated list, so MailTo,
                        // MailCc and MailCcn may each hold several addresses.
                        message.To.Add(this.MailTo);
                        if (!String.IsNullOrWhiteSpace(this.MailCc) && this.MailCc.Length > 0)
                        {
                            message.CC.Add(this.MailCc);
                        }

                        if (!String.IsNullOrWhiteSpace(this.MailCcn) && this.MailCcn.Length > 0)
                        {
                            message.Bcc.Add(this.MailCcn);
                        }

                        if (Attachments != null && Attachments.Count() > 0)
                        {
                            foreach (String file in Attachments)
                            {
                                // Each entry is a file path. The Attachment opens the file, and
                                // disposing the message at the end of the using block releases it.
                                Attachment a = new Attachment(file);
                                message.Attachments.Add(a);
                            }
                        }

                        // Sends synchronously. SMTP or address errors reach the caller as
                        // exceptions.
                        client.Send(message);
                    }
                }
            }
            else
            {
                throw new InvalidOperationException("Nessuna configurazione del server SMTP trovata.");
            }
        }

        /// <summary>
        /// Globals.Firm must be set first, or reading its fields throws. Globals.UserFolder must
        /// not be null, or Path.Combine throws.
        /// </summary>
        public void SendRevisoContract(String destinationEmail)
        {
            ServerSmtp = "smtp.sendgrid.net";
            // The password text goes through the XOR in Globals.CryptString before use.
            ServerSmtpPassword = Globals.CryptString("<SMTP_PASSWORD>");
            ServerSmtpPort = 587;
            ServerSmtpSsl = false;
            ServerSmtpUser = "<SMTP_USER>";
            MailFrom = Resources.RevisoContractSenderEmail;
            MailTo = destinationEmail;
            MailSubject = "Log di accettazione delle condizioni contrattuali di Reviso";
            String body = "Salve,\r\nvi comunichiamo copia elettronica del contratto accettato dall'utente ed i suoi dati necessari per la conservazione documentale.\n";
            body += "\r\nData contratto: " + DateTime.Now.ToString();
            body += "\r\nTipologia contratto: " + "Log accettazione condizioni Reviso";
            body += "\r\nRiferimento contratto: " + Globals.ProductName;
            body += "\r\nPeriodo di riferimento: " + DateTime.Now.Year.ToString();
            body += "\r\nRagione sociale: " + Globals.Firm.CompanyName;
            body += "\r\nPartita Iva: " + Globals.Firm.VATNumber;
            body += "\r\nCodice fiscale: " + Globals.Firm.FiscalId;
            body += "\r\nEmail: " + Globals.Firm.Email;
            body += "\r\nTelefono: " + Globals.Firm.Telephone;
            body += "\r\nContraente: " + Globals.Firm.Contractor;
            if (!String.IsNullOrWhiteSpace(Globals.Firm.ContractorDelegate))
            {
                body += "\r\nIn rappresentanza di : " + Globals.Firm.ContractorDelegate + " " + Globals.Firm.ContractorDelegateFiscalId;
            }

            var file2send = Path.Combine(Globals.UserFolder, Resources.RevisoContractFileName);
            // When the contract file is missing, Attachments keeps whatever value it already held
            // on this instance.
            if (File.Exists(file2send))
            {
                var files = new List<String>() { file2send };
                this.Attachments = files;
            }

            this.MailBody = body;
            // The first send goes to destinationEmail. The second reuses the body, subject and
            // attachments and changes only the recipient, to the resource address.
            Send();

            this.MailTo = Resources.RevisoContractDestinationEmail;
            Send();
        }
    }
}
