// Stand-in for the conservation transfer service client (Lorbemex.DMT.DmtStorage.CctTransfer). Instead
// of calling the service at the given URL it keeps the uploads in a local store folder: the
// CCT_TRANSFER_STORE environment variable, or %LocalAppData%\CctTransfer. The accepted accounts are
// the lines "user<TAB>password" of users.txt in that folder; any other user is refused.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;

namespace Lorbemex.DMT.DmtStorage.CctTransfer
{
    /// <summary>
    /// Authenticate checks the user against users.txt and issues a fresh random credential, which
    /// it records in a map shared by the whole process. Upload accepts a file only when its
    /// credential was issued to the same user. It then copies the file into the store folder with a
    /// running number as prefix and returns that number as IdPdI. The counter is kept in IdPdI.txt,
    /// and every upload reads and writes it under one lock.
    /// </summary>
    public class ServiceProvider
    {
        public IAuthentication GetAuthenticationService(string url)
        {
            return new Authentication();
        }

        public IFileTransfer GetFileTransferService(string url)
        {
            return new FileTransfer();
        }
    }

    public interface IAuthentication : IDisposable
    {
        /// <summary>
        /// Restituisce la credenziale da usare negli invii; credenziali errate sollevano un'eccezione.
        /// </summary>
        string Authenticate(string userName, string password);
    }

    public interface IFileTransfer : IDisposable
    {
        IUploadResult Upload(string userName, string credential, Soggetto soggetto, string filePath);
    }

    public interface IUploadResult
    {
        bool IsFault { get; }
        string FaultCode { get; }
        string FaultMessage { get; }
        int IdPdI { get; }
    }

    /// <summary>
    /// Soggetto che effettua il versamento
    /// </summary>
    public class Soggetto
    {
        public string PartitaIVA { get; set; }
        public string CodiceFiscale { get; set; }
        public string Denominazione { get; set; }
        public string IdPaese { get; set; }
    }

    internal class UploadResult : IUploadResult
    {
        public bool IsFault { get; set; }
        public string FaultCode { get; set; }
        public string FaultMessage { get; set; }
        public int IdPdI { get; set; }
    }

    internal static class Store
    {
        // Credenziali rilasciate in questo processo: credenziale -> utente
        internal static readonly ConcurrentDictionary<string, string> Credentials = new ConcurrentDictionary<string, string>();
        internal static readonly object Lock = new object();

        internal static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("CCT_TRANSFER_STORE");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CctTransfer");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }
    }

    internal class Authentication : IAuthentication
    {
        public string Authenticate(string userName, string password)
        {
            string usersPath = Path.Combine(Store.Folder, "users.txt");
            bool known = File.Exists(usersPath) && File.ReadAllLines(usersPath)
                .Select(l => l.Split('\t'))
                .Any(f => f.Length == 2 && f[0] == userName && f[1] == password);
            if (!known)
                throw new UnauthorizedAccessException("Autenticazione fallita per l'utente " + userName);

            string credential = Guid.NewGuid().ToString("N");
            Store.Credentials[credential] = userName;
            return credential;
        }

        public void Dispose()
        {
        }
    }

    internal class FileTransfer : IFileTransfer
    {
        public IUploadResult Upload(string userName, string credential, Soggetto soggetto, string filePath)
        {
            string owner;
            if (credential == null || !Store.Credentials.TryGetValue(credential, out owner) || owner != userName)
                return new UploadResult { IsFault = true, FaultCode = "401", FaultMessage = "Credenziale non valida" };

            lock (Store.Lock)
            {
                // IdPdI progressivo, conservato nella cartella dell'archivio
                string folder = Store.Folder;
                string counterPath = Path.Combine(folder, "IdPdI.txt");
                int idPdI = File.Exists(counterPath) ? int.Parse(File.ReadAllText(counterPath).Trim()) + 1 : 1;
                File.Copy(filePath, Path.Combine(folder, idPdI + "_" + Path.GetFileName(filePath)), true);
                File.WriteAllText(counterPath, idPdI.ToString());
                return new UploadResult { IdPdI = idPdI };
            }
        }

        public void Dispose()
        {
        }
    }
}
