/*
 * Builds a one-page A4 PDF contract log from a SignupType. BindData stores the reference;
 * ExportToPdf then draws the title, the parties, the signup data, a declaration and a signature
 * line, and saves the file. BindData must be called first, because ExportToPdf dereferences firm
 * and a null there throws NullReferenceException. Fonts come from the nested resolver, which is
 * installed process-wide on the first export, and Dispose releases the document that is kept after
 * saving.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lorbemex.TS.ComConvertToReviso.Data;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Lorbemex.TS.ConvertToReviso.Reports
{
    /// <summary>
    /// Contratto Reviso: log di accettazione delle condizioni contrattuali con i dati di registrazione
    /// </summary>
    public class RevisoContract : IDisposable
    {
        private SignupType firm;
        private PdfDocument document;

        /// <summary>
        /// Associa i dati del contraente al contratto
        /// </summary>
        public void BindData(SignupType firm)
        {
            // Only the reference is kept, so changes the caller makes to the SignupType before
            // ExportToPdf appear in the PDF.
            this.firm = firm;
        }

        /// <summary>
        /// Scrive il contratto in formato pdf nel percorso indicato
        /// </summary>
        public void ExportToPdf(string path)
        {
            // PDFsharp non legge i font di sistema: li fornisce il resolver
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new ContractFontResolver();

            // Each call creates a new PdfDocument and stores it in the field that Dispose
            // releases.
            document = new PdfDocument();
            document.Info.Title = "Contratto Reviso";
            PdfPage page = document.AddPage();
            page.Size = PdfSharp.PageSize.A4;

            // All three fonts ask for DejaVu Sans, but the resolver ignores the family and chooses
            // only by bold, so the title and header share the bold file and the text uses the
            // regular one.
            XFont titleFont = new XFont("DejaVu Sans", 16, XFontStyleEx.Bold);
            XFont headerFont = new XFont("DejaVu Sans", 11, XFontStyleEx.Bold);
            XFont textFont = new XFont("DejaVu Sans", 10, XFontStyleEx.Regular);

            List<string> parties = new List<string>
            {
                "Ragione sociale: " + firm.CompanyName,
                "Partita Iva: " + firm.VATNumber,
                "Codice fiscale: " + firm.FiscalId,
                "Contraente: " + firm.Contractor
            };
            // The delegate line is added only when ContractorDelegate has non-whitespace text; the
            // fiscal id is appended after a space even when it is empty.
            if (!string.IsNullOrWhiteSpace(firm.ContractorDelegate))
                parties.Add("In rappresentanza di: " + firm.ContractorDelegate + " " + firm.ContractorDelegateFiscalId);

            string[] signup =
            {
                "Utente: " + firm.User,
                "Email: " + firm.Email,
                "Telefono: " + firm.Telephone,
                "Rivenditore: " + firm.Reseller,
                "Giorni di prova: " + firm.DemoDays
            };

            using (XGraphics gfx = XGraphics.FromPdfPage(page))
            {
                // y is the baseline of the next string and only grows. With four party lines, the
                // last one lands at 70+22+16+34+18+4×16 = 224, and the signature caption at 456.
                double x = 60, y = 70;
                gfx.DrawString("Contratto Reviso", titleFont, XBrushes.Black, x, y);
                y += 22;
                gfx.DrawString("Log di accettazione delle condizioni contrattuali di Reviso", textFont, XBrushes.Black, x, y);
                y += 16;
                // The contract date is the local time at which the PDF is generated.
                gfx.DrawString("Data contratto: " + DateTime.Now.ToString("dd/MM/yyyy HH:mm"), textFont, XBrushes.Black, x, y);

                y += 34;
                gfx.DrawString("Le parti", headerFont, XBrushes.Black, x, y);
                y += 18;
                gfx.DrawString("Fornitore del servizio: Reviso", textFont, XBrushes.Black, x, y);
                foreach (string line in parties)
                {
                    y += 16;
                    gfx.DrawString(line, textFont, XBrushes.Black, x, y);
                }

                y += 34;
                gfx.DrawString("Dati di registrazione", headerFont, XBrushes.Black, x, y);
                foreach (string line in signup)
                {
                    y += 16;
                    gfx.DrawString(line, textFont, XBrushes.Black, x, y);
                }

                y += 34;
                gfx.DrawString("Il contraente dichiara di aver letto e accettato le condizioni contrattuali del servizio Reviso.", textFont, XBrushes.Black, x, y);

                y += 70;
                // The signature rule runs 220 points from the left margin x = 60.
                gfx.DrawLine(XPens.Black, x, y, x + 220, y);
                y += 14;
                gfx.DrawString("Firma del contraente", textFont, XBrushes.Black, x, y);
            }

            // The document stays in the field after saving until Dispose is called.
            document.Save(path);
        }

        public void Dispose()
        {
            // Setting the field to null makes a second Dispose call do nothing.
            if (document != null)
            {
                document.Dispose();
                document = null;
            }
        }

        /// <summary>
        /// Fornisce a PDFsharp il font DejaVu Sans (Linux) o Arial (cartella dei font di Windows)
        /// </summary>
        private class ContractFontResolver : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
            {
                // Every family maps to one of two face names, and the italic flag is ignored, so
                // italic requests get the upright face.
                return new FontResolverInfo(bold ? "Bold" : "Regular");
            }

            public byte[] GetFont(string faceName)
            {
                // Any face name other than "Bold" loads the regular file.
                bool bold = faceName == "Bold";
                // Candidates are tried in order and the first existing file wins. Where the Fonts
                // folder is unknown, GetFolderPath returns an empty string, and the second
                // candidate becomes a bare file name resolved against the current directory.
                string[] candidates =
                {
                    Path.Combine("/usr/share/fonts/truetype/dejavu", bold ? "DejaVuSans-Bold.ttf" : "DejaVuSans.ttf"),
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), bold ? "arialbd.ttf" : "arial.ttf")
                };
                foreach (string candidate in candidates)
                {
                    if (File.Exists(candidate))
                        return File.ReadAllBytes(candidate);
                }
                // Null comes back when neither candidate file exists.
                return null;
            }
        }
    }
}
