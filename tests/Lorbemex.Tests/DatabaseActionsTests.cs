using System;
using System.Data;
using System.Data.SqlClient;
using Lorbemex.LorvaRex.Provisioning;
using Lorbemex.Provisioning;
using Xunit;
using static Lorbemex.Tests.SqlServerStandIn;

namespace Lorbemex.Tests
{
    /// <summary>
    /// The database jobs against the SQL Server stand-in, each action set up as
    /// WizardControl.SetProvisioningManagerData does and run with Execute(true); what they wrote is
    /// read back with SqlClient. Each test works on a database of its own.
    /// </summary>
    [Collection("SqlServer")]
    public class DatabaseActionsTests
    {
        /// <summary>
        /// A database made by CreateDatabaseAction, as on the create path (index 0) with an SQL login:
        /// a new one, or an empty one already on the server (the page offers both).
        /// </summary>
        internal static string CreateDatabase(string prefix, bool empty = false)
        {
            string name = NewName(prefix);
            if (empty)
                Scalar("master", "CREATE DATABASE [" + name + "]");
            var action = new CreateDatabaseAction(0) { MustExecute = true, DatabaseName = name };
            action.SysAdminConnectionStringBuilder.ConnectionString = Builder("master").ConnectionString;
            Succeeded<DatabaseCreatedState>(action.Execute(true));
            return name;
        }

        /// <summary>The state the action returned, with the error's exception as the message.</summary>
        private static void Succeeded<T>(State state)
        {
            Assert.True(state is T, (state as ErrorState)?.Exception?.ToString() ?? state?.ToString());
        }

        private static DataTable Rows(string database, string sql)
        {
            var table = new DataTable();
            using (var adapter = new SqlDataAdapter(sql, Builder(database).ConnectionString))
                adapter.Fill(table);
            return table;
        }

        [Fact]
        public void CreateDatabaseActionFillsAnEmptyDatabase()
        {
            string name = CreateDatabase("LorvaRexEmpty", true);

            Assert.Equal(64, Scalar(name, "SELECT MAX(IDRelease) FROM Release"));
        }

        [Fact]
        public void UpdateDatabaseActionBringsAnOlderDatabaseUpToTheReleaseWithEveryOptionalItem()
        {
            string name = CreateDatabase("LorvaRexUpdate");
            // Back to release 62 (3.9.7): every item pending, the 3.9.9 process 318 not there yet.
            Scalar(name, "DELETE FROM Release WHERE IDRelease > 62; DROP TABLE HUB_Servizi; UPDATE VoceDaAggiornare SET Stato = 0; DELETE FROM ProcessoPerFunzione WHERE IDProcesso = 318");
            // A personal menu entry under Movimenti; goods on approval (process 75): a load and the return linked to it.
            Scalar(name, "INSERT INTO VoceMenu VALUES (4, 2, 0, 10001, 'Personale', 1, 0, NULL); INSERT INTO Oggetto VALUES (1, 189, 'DDT 1'); " +
                "INSERT INTO Movimento (IDMovimento, IDMovimentoCollegato, IDOggetto, IDTipoOggetto, IDFunzione, IDProcessoPerFunzione, VirtualDelete) VALUES (1, NULL, 1, 189, 1, 3, 0), (2, 1, 1, 189, 1, 3, 0)");
            var action = new UpdateDatabaseAction(1) { MustExecute = true, IDUtenteAmministratore = 1, DatabaseName = name, ConnectionString = Builder(name).ConnectionString };
            // Every optional item of the configuration, as the user could tick them all.
            action.IDVoceList = new System.Collections.Generic.List<int> { 2, 3, 4, 8, 9, 11 };

            Succeeded<DatabaseUpdatedState>(action.Execute(true));

            Assert.Equal(3, Scalar(name, "SELECT COUNT(*) FROM Release WHERE IDRelease BETWEEN 62 AND 64 AND DBUPEseguito = 1"));
            Assert.Equal(1, Scalar(name, "SELECT COUNT(*) FROM HUB_Servizi"));
            Assert.Equal(0, Scalar(name, "SELECT COUNT(*) FROM VoceDaAggiornare WHERE Stato = 0"));
            // The menu was rebuilt with the personal entry carried over under the new Movimenti.
            Assert.Equal(1, Scalar(name, "SELECT COUNT(*) FROM VoceMenu v INNER JOIN VoceMenu p ON p.IDVoceMenu = v.IDVoceMenuPadre WHERE v.IDFunzione = 10001 AND p.VoceMenu = 'Movimenti' AND p.IDVoceMenu > 4"));
            // Both were copied onto process 318 (3 and 4), the copy of the return linked to the copy of the load.
            Assert.Equal(3, Scalar(name, "SELECT m.IDMovimentoCollegato FROM Movimento m INNER JOIN ProcessoPerFunzione p ON p.IDProcessoPerFunzione = m.IDProcessoPerFunzione WHERE m.IDMovimento = 4 AND p.IDProcesso = 318"));
        }

        private static DataTable Modules(params object[] rows)
        {
            var table = new DataTable();
            table.Columns.Add("NomeCompSW", typeof(string));
            table.Columns.Add("Descrizione", typeof(string));
            table.Columns.Add("NumeroLicenze", typeof(int));
            table.Columns.Add("Visibile", typeof(bool));
            for (int i = 0; i < rows.Length; i += 3)
                table.Rows.Add(rows[i], rows[i + 1], rows[i + 2], false);
            return table;
        }

        [Fact]
        public void ActivationActionWritesTheModulesByNameAndNoCheckKey()
        {
            string name = CreateDatabase("LorvaRexActivation");
            var action = new ActivationAction(0) { MustExecute = true, DelayActivation = false, ActivationLicenseValid = false };
            action.DatabaseConnectionStringBuilder.ConnectionString = Builder(name).ConnectionString;
            action.ActivationModules = Modules("**VERS__", "DMT 3.9.9", 1, "*IDSW___", "SERIALE1", 0, "*IDHW___", "0123456789ABCDEF", 0,
                "**CODKEY", "CHIAVE", 0, "MODCONTA", "Contabilita", 2, "MODMAGAZ", "Magazzino", 3, "MODGDPR_", "Registro trattamenti GDPR", 0);

            Succeeded<ActiveState>(action.Execute(true));

            DataTable written = Rows(name, "SELECT NomeCompSW, Descrizione, NumeroLicenze FROM ComponenteSwAbilitata");
            foreach (DataRow module in action.ActivationModules.Rows)
            {
                DataRow row = written.Select("NomeCompSW = '" + module["NomeCompSW"] + "'")[0];
                Assert.Equal(module["Descrizione"], row["Descrizione"]);
                Assert.Equal(module["NumeroLicenze"], row["NumeroLicenze"]);
            }
            // The licence library computes no check key (its stand-in refuses): the key rows are empty.
            Assert.Equal(3, Scalar(name, "SELECT COUNT(*) FROM ComponenteSwAttiva WHERE IdHWPC = ''"));
        }

    }
}
