using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Lorbemex.LorvaRex.Provisioning;
using Lorbemex.Provisioning;
using Xunit;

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
        private static string CreateDatabase(string prefix, bool empty = false)
        {
            string name = SqlServerStandIn.NewName(prefix);
            if (empty)
                Scalar("master", "CREATE DATABASE [" + name + "]");
            var action = new CreateDatabaseAction(0) { MustExecute = true, DatabaseName = name };
            action.SysAdminConnectionStringBuilder.DataSource = SqlServerStandIn.Server;
            action.SysAdminConnectionStringBuilder.InitialCatalog = "master";
            action.SysAdminConnectionStringBuilder.IntegratedSecurity = false;
            action.SysAdminConnectionStringBuilder.UserID = "sa";
            action.SysAdminConnectionStringBuilder.Password = "Sa-Passw0rd";
            Succeeded<DatabaseCreatedState>(action.Execute(true));
            return name;
        }

        /// <summary>The state the action returned, with the error's exception as the message.</summary>
        private static void Succeeded<T>(State state)
        {
            Assert.True(state is T, (state as ErrorState)?.Exception?.ToString() ?? state?.ToString());
        }

        private static object Scalar(string database, string sql)
        {
            using (var connection = new SqlConnection(SqlServerStandIn.Builder(database).ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        private static DataTable Rows(string database, string sql)
        {
            var table = new DataTable();
            using (var adapter = new SqlDataAdapter(sql, SqlServerStandIn.Builder(database).ConnectionString))
                adapter.Fill(table);
            return table;
        }

        [Fact]
        public void CreateDatabaseActionBuildsTheDatabaseAtTheCurrentRelease()
        {
            string name = CreateDatabase("LorvaRexCreate");

            Assert.Equal(64, Scalar(name, "SELECT MAX(IDRelease) FROM Release"));
            Assert.Equal("DMT 3.9.9", Scalar(name, "SELECT Descrizione FROM ComponenteSwAbilitata WHERE NomeCompSW = '**VERS__'"));
            Assert.Equal(1, Scalar(name, "SELECT COUNT(*) FROM HUB_Servizi"));
        }

        [Fact]
        public void CreateDatabaseActionFillsAnEmptyDatabase()
        {
            string name = CreateDatabase("LorvaRexEmpty", true);

            Assert.Equal(64, Scalar(name, "SELECT MAX(IDRelease) FROM Release"));
        }

        [Fact]
        public void UpdateDatabaseActionBringsAnOlderDatabaseUpToTheRelease()
        {
            string name = CreateDatabase("LorvaRexUpdate");
            Scalar(name, "DELETE FROM Release WHERE IDRelease > 62; DROP TABLE HUB_Servizi");
            var action = new UpdateDatabaseAction(1) { MustExecute = true, IDUtenteAmministratore = 1 };
            action.ConnectionString = SqlServerStandIn.Builder(name).ConnectionString;
            action.DatabaseName = name;
            action.BackupRequired = false;
            action.IDVoceList = new List<int>();

            Succeeded<DatabaseUpdatedState>(action.Execute(true));

            Assert.Equal(3, Scalar(name, "SELECT COUNT(*) FROM Release WHERE IDRelease BETWEEN 62 AND 64 AND DBUPEseguito = 1"));
            Assert.Equal(1, Scalar(name, "SELECT COUNT(*) FROM HUB_Servizi"));
            Assert.Equal(0, Scalar(name, "SELECT COUNT(*) FROM VoceDaAggiornare WHERE Richiesto <> 0 AND Stato = 0"));
        }

        [Fact]
        public void CompanyDataActionFillsTheNewCompany()
        {
            string name = CreateDatabase("LorvaRexCompany");
            var action = new CompanyDataAction(0) { MustExecute = true };
            action.DatabaseConnectionStringBuilder.ConnectionString = SqlServerStandIn.Builder(name).ConnectionString;
            action.LastName = "Rossi Srl";
            action.FirstName = "";
            action.NaturalPerson = false;
            action.VatCode = "01234567890";
            action.TaxCode = "01234567890";
            action.Street = "Via Roma 1";
            action.IDComune = 1;
            action.CAP = "20100";
            action.Telefono = "0212345";
            action.Email = "info@rossi.it";
            action.CompanyActivity = "Commercio";
            action.CodActivity = 2;
            action.TaxLiquidation = 1;
            action.StartExercise = new DateTime(2027, 1, 1);
            action.EndExercise = new DateTime(2027, 12, 31);

            Succeeded<CompanyDataCreatedState>(action.Execute(true));

            Assert.Equal("01234567890", Scalar(name, "SELECT PartitaIva FROM Anagrafica WHERE Anagrafica = 'Rossi Srl'"));
            Assert.Equal("Esercizio 2027", Scalar(name, "SELECT Esercizio FROM Esercizio WHERE IDAzienda = 1"));
            Assert.Equal(new DateTime(2027, 12, 31), Scalar(name, "SELECT DataFine FROM Esercizio WHERE IDAzienda = 1"));
            Assert.Equal("Via Roma 1", Scalar(name, "SELECT Indirizzo FROM Filiale WHERE IDFiliale = 1"));
            Assert.Equal(2, Scalar(name, "SELECT IDCodiceAttivita FROM AttivitaAziendaPerPeriodoIva WHERE IDAttivitaAzienda = 1"));
        }

        [Fact]
        public void CreateCompanyPDCActionCopiesTheChartOfAccountsModel()
        {
            string name = CreateDatabase("LorvaRexPDC");
            var action = new CreateCompanyPDCAction(1) { MustExecute = true, IDModelloPDC = 1, Anagrafica = "*** AZIENDA NUOVA ***" };
            action.DatabaseConnectionStringBuilder.ConnectionString = SqlServerStandIn.Builder(name).ConnectionString;

            Succeeded<CompanyPDCCreatedState>(action.Execute(true));

            Assert.Equal(Scalar(name, "SELECT COUNT(*) FROM ContoPDCXModelloPDC WHERE IDModelloPDC = 1"), Scalar(name, "SELECT COUNT(*) FROM ContoPDC"));
            Assert.Equal(1, Scalar(name, "SELECT COUNT(*) FROM PianoDeiConti WHERE IDAzienda = 1 AND IDEsercizio = 1"));
            Assert.Equal(Scalar(name, "SELECT IDContoPDC FROM ContoPDC WHERE Codice = '010101'"), Scalar(name, "SELECT IDContoCassa FROM PersonalizzazionePerFiliale WHERE IDFiliale = 1"));
        }

        [Fact]
        public void SecurityUsersActionCreatesTheLoginAndTheUser()
        {
            string name = CreateDatabase("LorvaRexUsers");
            string login = SqlServerStandIn.NewName("mrossi");
            var action = new SecurityUsersAction(0) { MustExecute = true, DatabaseName = name, DomainName = null, UserName = login, Password = "Pw-12345" };
            action.SysAdminConnectionStringBuilder.ConnectionString = SqlServerStandIn.Builder("master").ConnectionString;

            Succeeded<SecurityUserCreatedState>(action.Execute(true));

            DataTable user = Rows(name, "SELECT AutentificaNT, Amministratore, Password FROM Utente WHERE Utente = '" + login + "'");
            Assert.False((bool)user.Rows[0]["AutentificaNT"]);
            Assert.True((bool)user.Rows[0]["Amministratore"]);
            Assert.NotEqual("Pw-12345", user.Rows[0]["Password"]);
            // The new login opens the database.
            using (var connection = new SqlConnection(new SqlConnectionStringBuilder(SqlServerStandIn.Builder(name).ConnectionString) { UserID = login, Password = "Pw-12345" }.ConnectionString))
                connection.Open();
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
            action.DatabaseConnectionStringBuilder.ConnectionString = SqlServerStandIn.Builder(name).ConnectionString;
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

        [Fact]
        public void DelayedActivationOnlyStampsTheVersion()
        {
            string name = CreateDatabase("LorvaRexDelay");
            Scalar(name, "UPDATE ComponenteSwAbilitata SET Descrizione = 'DMT 3.9.7' WHERE NomeCompSW = '**VERS__'");
            var action = new ActivationAction(0) { DelayActivation = true, MustExecute = false, VersionDescription = "DMT 3.9.9" };
            action.DatabaseConnectionStringBuilder.ConnectionString = SqlServerStandIn.Builder(name).ConnectionString;

            Succeeded<ActiveState>(action.Execute(true));

            Assert.Equal("DMT 3.9.9", Scalar(name, "SELECT Descrizione FROM ComponenteSwAbilitata WHERE NomeCompSW = '**VERS__'"));
            Assert.Equal(0, Scalar(name, "SELECT COUNT(*) FROM ComponenteSwAttiva"));
        }
    }
}
