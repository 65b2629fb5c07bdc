/*
 * Copies two model files from the current working directory into a folder named after the product
 * under the user's Personal folder, and changes each name's extension from .dmt to .mdb. A file is
 * copied only when its destination is missing, so existing copies are kept. Success records
 * ModelFileCopiedState. Any exception inside the try is traced and stored as an ErrorState, which
 * is returned instead of thrown.
 */
using System;
using System.IO;
using System.Diagnostics;
using Lorbemex.Provisioning;
using System.Reflection;

namespace Lorbemex.LorvaRex.Provisioning
{
    public class ModelFileCopyAction : ProvisioningAction
    {
        private const string FILENAME = "ImExModelli.dmt";
        private const string FILENAME2 = "ImExModelli_352.dmt";
        private const int ExecutingActionEventId = 9001;
        private const int ExecutingActionFailedEventId = 9002;

        public ModelFileCopyAction()
            : base()
        { }

        public ModelFileCopyAction(int position)
            : base(position, "FileCopyAction")
        { }

        /// <summary>
        /// Always false, because the action needs nothing beyond the files and assembly attributes
        /// it finds for itself.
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
            // If the assembly has no AssemblyProductAttribute, productAttribute is null and the
            // next line throws before the try block is reached.
            AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(this.GetType().Assembly, typeof(AssemblyProductAttribute));
            string appDataDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), productAttribute.Product);

            string currDirPath = Directory.GetCurrentDirectory();
            // Only destination names change. For example, ImExModelli.dmt is read from the working
            // directory and written as ImExModelli.mdb.
            string fileName   = Path.ChangeExtension(FILENAME, "mdb");
            string fileName2  = Path.ChangeExtension(FILENAME2, "mdb");
            string sourceFilePath   = Path.Combine(currDirPath, FILENAME);
            string sourceFilePath2  = Path.Combine(currDirPath, FILENAME2);
            string destinationPath  = Path.Combine(appDataDirectoryPath, fileName);
            string destinationPath2 = Path.Combine(appDataDirectoryPath, fileName2);

            try
            {
                ProvisioningManager.TraceSource.TraceEvent(TraceEventType.Information, ExecutingActionEventId, "Action, {0}, Execute", this.Name);

                if (!File.Exists(destinationPath))
                {
                    if (!Directory.Exists(appDataDirectoryPath))
                        Directory.CreateDirectory(appDataDirectoryPath);

                    // If this copy throws, the second file is not attempted and the action ends in
                    // ErrorState.
                    File.Copy(sourceFilePath, destinationPath);
                }
                if (!File.Exists(destinationPath2))
                {
                    if (!Directory.Exists(appDataDirectoryPath))
                        Directory.CreateDirectory(appDataDirectoryPath);

                    File.Copy(sourceFilePath2, destinationPath2);
                }

                LastExecutionState = new ModelFileCopiedState();
            }
            catch (Exception ex)
            {
                // Failure is traced at Information level and told apart from the start event only
                // by event id 9002.
                ProvisioningManager.TraceSource.TraceEvent(TraceEventType.Information, ExecutingActionFailedEventId, "Action, {0}, Execute", this.Name);
                LastExecutionState = new ErrorState(ex, "Fallita la copia del file ImExModelli.mdb nella directory dell'utente");
            }

            return LastExecutionState;
        }
    }
}
