/*
 * Copies report files from a previous release's report folder into the current one. Execute reads
 * the Report value from the MenuSettings keys of the previous folder and of the current product,
 * creating the current folder if needed. It then copies each file named in the ReportTipoOggetto
 * column of the table read through ConnectionString. Missing previous data yields
 * NoReportCopiedState, any exception becomes an ErrorState, and files already in the destination
 * are never replaced.
 */
using System;
using System.Reflection;
using Microsoft.Win32;
using System.IO;
using System.Data.SqlClient;
using System.Data;
using System.Xml.Serialization;
using Lorbemex.Provisioning;
namespace Lorbemex.LorvaRex.Provisioning
{
    public class ReportCopyAction : ProvisioningAction
    {
        /// <summary>
        /// Must be set before a copying Execute, since GetDataTableReports connects with it.
        /// </summary>
        private string _connectionString;
        private string _previousReleaseFolder;

        public ReportCopyAction()
            : base()
        {
            MustExecute = false;
        }
        public ReportCopyAction(int position)
            : base(position, "ReportCopyAction")
        {

        }
        [XmlIgnore]
        public string ConnectionString
        {
            get
            {
                return _connectionString;
            }
            set
            {
                _connectionString = value;
            }
        }
        [XmlIgnore]
        public string PreviousReleaseFolder
        {
            get
            {
                return _previousReleaseFolder;
            }
            set
            {
                _previousReleaseFolder = value;
            }
        }
        /// <summary>
        /// Always false, so this action never asks for input.
        /// </summary>
        public override bool IsExternalDataRequired
        {
            get
            {
                return false;
            }
        }
        public override State Execute(bool force)
        {
            // With MustExecute false, success is recorded unconditionally; force and the last
            // state play no part.
            if (!MustExecute)
            {
                LastExecutionState = new ReportCopiedState();
                return LastExecutionState;
            }
            else
            {
                try
                {
                    // The {0} placeholder takes the previous folder name first and the product
                    // name later, so both keys share this layout.
                    string environmentRegistryKey = @"Software\VB and VBA Program Settings\{0}\MenuSettings";
                    RegistryKey previousKey = Registry.CurrentUser.OpenSubKey(String.Format(environmentRegistryKey, PreviousReleaseFolder), false);
                    if (previousKey == null)
                    {
                        LastExecutionState = new NoReportCopiedState();
                        ProvisioningManager.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 12002, "Action, {0}, Execute", new[] { Name });
                        return LastExecutionState;
                    }
                    // The as cast gives null for a non-string value, so a Report value of another
                    // registry type counts as missing.
                    string previousReportPath = previousKey.GetValue("Report") as string;
                    if (String.IsNullOrEmpty(previousReportPath))
                    {
                        LastExecutionState = new NoReportCopiedState();
                        ProvisioningManager.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 12002, "Action, {0}, Execute", new[] { Name });
                        return LastExecutionState;
                    }
                    AssemblyProductAttribute assemblyProductAttribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(GetType().Assembly, typeof(AssemblyProductAttribute));
                    string environmentKey = String.Format(environmentRegistryKey, assemblyProductAttribute.Product);
                    RegistryKey key = Registry.CurrentUser.OpenSubKey(environmentKey, true);
                    // A missing current key returns NoReportCopiedState without a trace event,
                    // unlike the two checks above.
                    if (key == null)
                    {
                        LastExecutionState = new NoReportCopiedState();
                        return LastExecutionState;
                    }
                    string reportPath = key.GetValue("Report") as string;
                    // If the current key lacks Report, reportPath is null: Directory.Exists
                    // returns false, CreateDirectory throws, and the catch turns this into an
                    // ErrorState.
                    if (!Directory.Exists(reportPath))
                    {
                        Directory.CreateDirectory(reportPath);
                        ProvisioningManager.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 12001, "Action, {0}, Execute", new[] { Name });
                    }
                    string sourceFile;
                    string destinationFile;
                    // The query runs once, and each row's ReportTipoOggetto value is a file name
                    // joined to both folders. Example: a row value r1.rpt copies previous\r1.rpt
                    // to current\r1.rpt.
                    foreach (DataRow row in GetDataTableReports().Rows)
                    {
                        sourceFile = Path.Combine(previousReportPath, row["ReportTipoOggetto"].ToString());
                        destinationFile = Path.Combine(reportPath, row["ReportTipoOggetto"].ToString());
                        // A file is copied only when the destination lacks it and the source
                        // exists; missing source files are skipped silently.
                        if (!File.Exists(destinationFile))
                            if(File.Exists(sourceFile))
                                File.Copy(sourceFile, destinationFile, true);
                    }
                    ProvisioningManager.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 12003, "Action, {0}, Execute", new[] { Name });
                    LastExecutionState = new ReportCopiedState();
                }
                catch(Exception ex)
                {
                    // Any exception, including one from the database query, is traced at Error
                    // level and stored as an ErrorState instead of being rethrown.
                    ProvisioningManager.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 12004, "Action, {0}, Execute", new[] { Name });
                    LastExecutionState = new ErrorState(ex, "Fallita la copia dei report.");
                }
                return LastExecutionState;
            }
        }
        /// <summary>
        /// Fills a DataTable with every row of ReportTipoOggetto. Given a connection string,
        /// SqlDataAdapter.Fill opens and closes its own connection.
        /// </summary>
        private DataTable GetDataTableReports()
        {
            DataTable tableReports = new DataTable("ReportTable");
            SqlDataAdapter adapter = new SqlDataAdapter("SELECT * FROM ReportTipoOggetto", ConnectionString);
            adapter.Fill(tableReports);
            return tableReports;
        }
    }
}
