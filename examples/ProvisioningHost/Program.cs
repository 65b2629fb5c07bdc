// The host program's part for Lorbemex.LorvaRex.Provisioning: it creates the provisioning manager,
// initializes it and calls one entry point, chosen by the first argument, then prints what it returns.
using System;
using System.Data.SqlClient;
using Lorbemex.LorvaRex.Provisioning;

namespace ProvisioningHost
{
    public static class Program
    {
        /// <summary>
        /// The usage text is printed when there are no arguments or the command is unknown; its
        /// right column names the manager entry point each command calls.
        /// </summary>
        private const string Usage =
            "Uso: ProvisioningHost <comando> [argomenti]\n" +
            "  wizard                                            ShowWizardDialog\n" +
            "  scratch                                           ShowWizardDialogFromScratch\n" +
            "  external <connStr> <user> <pwd> <trusted 0|1>     ShowWizardDialogFromSpecificExternalDataRequired\n" +
            "  gdpr <connStr> <user> <pwd> <trusted 0|1>         GDPRModuleEnabled\n" +
            "  tsid <connStr> <tsID> <tsPwd>                     TSIDAuthentication\n" +
            "  contract <connStr> <tsID> <tsPwd>                 VerifyContract\n" +
            "  update <connStr> <dbName>                         UpdateDatabaseAction.ShowWizardDialog";

        /// <summary>
        /// STAThread puts the main thread in a single-threaded apartment, which Windows Forms
        /// dialogs such as the wizard need.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            // With no arguments, the method returns 1 before the manager is created.
            if (args.Length == 0)
            {
                Console.WriteLine(Usage);
                return 1;
            }

            // The manager is created and initialized before the command is checked, so an unknown
            // command still runs Initialize before the usage is printed.
            OBRAZOProvisioningManager manager = new OBRAZOProvisioningManager();
            manager.Initialize();

            // Arguments are read for every command up front, and Arg yields an empty string for
            // missing ones: "gdpr connStr" alone passes an empty user and password.
            string userName = Arg(args, 2);
            string password = Arg(args, 3);
            // Only the exact text "1" gives true; "0", a missing argument or any other value gives
            // false.
            bool trusted = Arg(args, 4) == "1";
            // tsID and tsPwd reuse positions 2 and 3, the same slots as userName and password, so
            // both pairs always hold the same strings.
            string tsID = Arg(args, 2);
            string tsPwd = Arg(args, 3);
            string message;

            switch (args[0])
            {
                case "wizard":
                    Console.WriteLine("ShowWizardDialog: {0}", manager.ShowWizardDialog(IntPtr.Zero));
                    break;

                case "scratch":
                    Console.WriteLine("ShowWizardDialogFromScratch: {0}", manager.ShowWizardDialogFromScratch(IntPtr.Zero));
                    break;

                case "external":
                    // Il codice di ritorno e le credenziali che il wizard restituisce per ref.
                    using (SqlConnection connection = new SqlConnection(Arg(args, 1)))
                    {
                        // The connection is built from args[1] and not opened here, and using
                        // disposes it after the call. trusted and userName are printed with the
                        // values the call left in them; the password is not printed.
                        int result = manager.ShowWizardDialogFromSpecificExternalDataRequired(IntPtr.Zero, connection, ref trusted, ref userName, ref password);
                        Console.WriteLine("ShowWizardDialogFromSpecificExternalDataRequired: {0} (trusted={1}, user={2})", result, trusted, userName);
                    }
                    break;

                case "gdpr":
                    using (SqlConnection connection = new SqlConnection(Arg(args, 1)))
                        Console.WriteLine("GDPRModuleEnabled: {0}", manager.GDPRModuleEnabled(connection, ref userName, ref password, ref trusted));
                    break;

                case "tsid":
                    using (SqlConnection connection = new SqlConnection(Arg(args, 1)))
                    {
                        // The out message is printed next to the result.
                        bool authenticated = manager.TSIDAuthentication(connection, ref tsID, ref tsPwd, out message);
                        Console.WriteLine("TSIDAuthentication: {0} ({1})", authenticated, message);
                    }
                    break;

                case "contract":
                    // gdpr=true come nel controllo dopo il logon.
                    using (SqlConnection connection = new SqlConnection(Arg(args, 1)))
                    {
                        bool verified = manager.VerifyContract(connection, ref tsID, ref tsPwd, true, out message);
                        Console.WriteLine("VerifyContract: {0} ({1})", verified, message);
                    }
                    break;

                case "update":
                    // The area and the action are looked up by name in the manager's collections;
                    // args[1] and args[2] are passed straight through as the usage's connStr and
                    // dbName.
                    Console.WriteLine("UpdateDatabaseAction.ShowWizardDialog: {0}",
                        manager.Areas["DbArea"].Actions["UpdateDatabaseAction"].ShowWizardDialog(IntPtr.Zero, Arg(args, 1), Arg(args, 2)));
                    break;

                default:
                    // An unknown command prints the usage and exits with 1, like a missing
                    // command.
                    Console.WriteLine(Usage);
                    return 1;
            }

            // 0 only means a known command ran; the manager's results are printed, not turned into
            // the exit code.
            return 0;
        }

        private static string Arg(string[] args, int index)
        {
            // An index past the end yields an empty string instead of throwing, so every command
            // can read every position.
            return index < args.Length ? args[index] : string.Empty;
        }
    }
}
