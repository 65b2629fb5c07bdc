/*
 * Copies IMPWEBORDER.xml from the folder named by a fixed registry key into the product folder
 * under the common application data directory, which is built from the assembly's company and
 * product attributes. Execute returns early when the file was already copied and force is off, and
 * it leaves an existing destination file untouched. A missing registry key or a missing source
 * file both count as success.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Xml.Serialization;
using Lorbemex.Provisioning;
namespace Lorbemex.LorvaRex.Provisioning
{
    public class WebOrderFileCoyAction : ProvisioningAction
    {
        private const string FILENAME = "IMPWEBORDER.xml";

        public WebOrderFileCoyAction()
            : base()
        {

        }
        public WebOrderFileCoyAction(int position)
            : base(position, "WebOrderFileCoyAction")
        {

        }
        public override bool IsExternalDataRequired
        {
            get
            {
                return false;
            }
        }
        public override State Execute(bool force)
        {
            // Unlike the other actions, there is no MustExecute check; force and the last state
            // alone decide whether the copy runs.
            if (!force && LastExecutionState is WebOrderFileCopiedState)
                return LastExecutionState;
            AssemblyProductAttribute assemblyProductAttribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(GetType().Assembly, typeof(AssemblyProductAttribute));
            AssemblyCompanyAttribute assemblyCompanyAttribute = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(GetType().Assembly, typeof(AssemblyCompanyAttribute));
            // Example: company C and product P give CommonApplicationData\C\P as the destination
            // folder.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), assemblyCompanyAttribute.Company);
            path = Path.Combine(path, assemblyProductAttribute.Product);
            // The source key path is fixed rather than built from the product name, so the same
            // key is read for any product.
            RegistryKey productKey = Registry.CurrentUser.OpenSubKey(@"Software\VB and VBA Program Settings\Lorbemex\MenuSettings", false);
            if (productKey == null)
            {
                LastExecutionState = new WebOrderFileCopiedState();
                ProvisioningManager.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 12002, "Action, {0}, Execute", new[] { Name });
                return LastExecutionState;
            }
            string previousReleaseFolder = productKey.GetValue("Path") as string;
            string previousReleaseFile = Path.Combine(previousReleaseFolder, FILENAME);
            // When the source file does not exist, there is nothing to copy and the action still
            // reports success.
            if (File.Exists(previousReleaseFile))
            {
                string destination = Path.Combine(path, FILENAME);
                try
                {
                    ProvisioningManager.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 9001, "Action, {0}, Execute", new[] { Name });
                    // An existing destination is kept and still counts as copied; the folder is
                    // created only when a copy is needed.
                    if (!File.Exists(destination))
                    {
                        if (!Directory.Exists(path))
                            Directory.CreateDirectory(path);
                        File.Copy(previousReleaseFile, destination);
                    }
                    LastExecutionState = new WebOrderFileCopiedState();
                }
                catch (Exception ex)
                {
                    // Failures are traced at Information level and stored as an ErrorState naming
                    // the file. The last state is then no longer WebOrderFileCopiedState, so a
                    // later call without force tries again.
                    ProvisioningManager.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 9002, "Action, {0}, Execute", new[] { Name });
                    LastExecutionState = new ErrorState(ex, "Fallita la copia del file IMPWEBORDER.xml");
                }
            }
            else
                LastExecutionState = new WebOrderFileCopiedState();
            return LastExecutionState;
        }
    }
}
