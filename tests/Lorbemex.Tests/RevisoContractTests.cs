using System;
using System.IO;
using Lorbemex.TS.ComConvertToReviso.Data;
using Lorbemex.TS.ConvertToReviso.Reports;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Lorbemex.Tests
{
    public class RevisoContractTests
    {
        [Fact]
        public void ExportToPdf_WritesTheContractAsAOnePagePdf()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            using (RevisoContract contract = new RevisoContract())
            {
                contract.BindData(new SignupType { CompanyName = "Rossi & Figli S.r.l.", VATNumber = "01234567890", Contractor = "Mario Rossi", ContractorDelegate = "Anna Bianchi" });
                contract.ExportToPdf(path);
            }
            using (PdfDocument pdf = PdfReader.Open(path, PdfDocumentOpenMode.ReadOnly))
            {
                Assert.Equal(1, pdf.PageCount);
                Assert.Equal("Contratto Reviso", pdf.Info.Title);
            }
            File.Delete(path);
        }
    }
}
