// Stand-in for the storage platform's PdI generator (Lorbemex.DMT.DMTStorage.CCTPDIGenerator): it
// writes the document and its metadata into an XML package (PdI) ready for conservation, with the
// file content in base64 and its hash.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Lorbemex.DMT.DMTStorage.CCTPDIGenerator
{
    /// <summary>
    /// Writes a contract and its counterparty into one indented UTF-8 XML file. Serialize hashes
    /// the bytes given to SetFileContent with SHA-256 as lowercase hex, so SetFileContent must be
    /// called first. It then writes the fields as elements and the content as base64 inside a File
    /// element. That element's attributes carry the name, the declared size, the hash type and the
    /// hash.
    /// </summary>
    public enum PdIFileType
    {
        PDI2075DC
    }

    public enum HashType
    {
        SHA256
    }

    /// <summary>
    /// Pacchetto di versamento di un contratto (documento informatico con i suoi metadati)
    /// </summary>
    public class PdI2075DC
    {
        private byte[] fileContent;

        public string CodiceContratto { get; set; }
        public string CodiceFiscaleControparte { get; set; }
        public DateTime DataContratto { get; set; }
        public string DenominazioneControparte { get; set; }
        public string DescrizioneTipologiaContratto { get; set; }
        public string FileName { get; set; }
        public long FileSize { get; set; }
        public PdIFileType FileType { get; set; }
        public HashType HashType { get; set; }
        public string PartitaIvaControparte { get; set; }
        public int PeriodoRiferimento { get; set; }
        public string RiferimentoContratto { get; set; }

        public void SetFileContent(byte[] content)
        {
            fileContent = content;
        }

        /// <summary>
        /// Scrive il pacchetto XML nel percorso indicato. Il contenuto del file deve essere già impostato.
        /// </summary>
        public void Serialize(string path)
        {
            string hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = BitConverter.ToString(sha.ComputeHash(fileContent)).Replace("-", "").ToLowerInvariant();
            }

            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                writer.WriteStartElement("PdI");
                writer.WriteAttributeString("Tipo", FileType.ToString());
                writer.WriteElementString("CodiceContratto", CodiceContratto);
                writer.WriteElementString("DataContratto", DataContratto.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
                writer.WriteElementString("DescrizioneTipologiaContratto", DescrizioneTipologiaContratto);
                writer.WriteElementString("RiferimentoContratto", RiferimentoContratto);
                writer.WriteElementString("PeriodoRiferimento", PeriodoRiferimento.ToString(CultureInfo.InvariantCulture));
                writer.WriteStartElement("Controparte");
                writer.WriteElementString("Denominazione", DenominazioneControparte);
                writer.WriteElementString("CodiceFiscale", CodiceFiscaleControparte);
                writer.WriteElementString("PartitaIva", PartitaIvaControparte);
                writer.WriteEndElement();
                writer.WriteStartElement("File");
                writer.WriteAttributeString("Nome", FileName);
                writer.WriteAttributeString("Dimensione", FileSize.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("TipoHash", HashType.ToString());
                writer.WriteAttributeString("Hash", hash);
                writer.WriteBase64(fileContent, 0, fileContent.Length);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
