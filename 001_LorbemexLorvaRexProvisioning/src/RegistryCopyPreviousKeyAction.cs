/*
 * Copies a previous product folder's per-user registry settings under VB and VBA Program Settings
 * into the current product's folder, which is named from the assembly's product attribute. Execute
 * opens or creates the destination key. CopyKey then walks subkeys recursively, and CopyValues
 * copies values without overwriting any the destination already has, skipping some window-size and
 * path entries. Missing source data counts as success, so every return gives
 * RegistryKeyCopiedState; exceptions are not caught.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Lorbemex.Provisioning;
namespace Lorbemex.LorvaRex.Provisioning
{
    public class RegistryCopyPreviousKeyAction : ProvisioningAction
    {
        private string previousFolderName;

        public RegistryCopyPreviousKeyAction()
            : base()
        {
            // Both constructors leave MustExecute false, so Execute only records success unless a
            // caller turns execution on.
            MustExecute = false;
        }
        public RegistryCopyPreviousKeyAction(int position)
            : base(position, "RegistryCopyPreviousKeyAction")
        {
            MustExecute = false;
        }
        [XmlIgnore]
        public override bool IsExternalDataRequired
        {
            get 
            {
                // Only an earlier RegistryKeyCopiedState removes the need for PreviousFolderName.
                if (LastExecutionState is RegistryKeyCopiedState)
                    return false;
                else
                    return true;
            }
        }
        [XmlIgnore]
        public string PreviousFolderName
        {
            get
            {
                return previousFolderName;
            }
            set
            {
                previousFolderName = value;
            }
        }

        public override State Execute(bool force)
        {
            if (!MustExecute)
            {
                if (!force && LastExecutionState is RegistryKeyCopiedState)
                    return LastExecutionState;
                else
                {
                    LastExecutionState = new RegistryKeyCopiedState();
                    return LastExecutionState;
                }
            }
            else
            {
                // A null or empty previous folder name means there is nothing to copy, and this is
                // recorded as success.
                if (String.IsNullOrEmpty(PreviousFolderName))
                {
                    LastExecutionState = new RegistryKeyCopiedState();
                    return LastExecutionState;
                }
                AssemblyProductAttribute assemblyProductAttribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(GetType().Assembly, typeof(AssemblyProductAttribute));
                string productPath = String.Format(@"Software\VB and VBA Program Settings\{0}\", assemblyProductAttribute.Product);
                // The destination is opened writable or created before the source is checked, so
                // it exists even when nothing gets copied.
                RegistryKey pathKey = Registry.CurrentUser.OpenSubKey(productPath, true);
                if (pathKey == null)
                    pathKey = Registry.CurrentUser.CreateSubKey(productPath);
                // The source uses the same registry root with PreviousFolderName in place of the
                // product name and is opened read-only.
                string previousProductPath = String.Format(@"Software\VB and VBA Program Settings\{0}\", PreviousFolderName);
                RegistryKey previousPathKey = Registry.CurrentUser.OpenSubKey(previousProductPath, false);
                if(previousPathKey == null)
                {
                    LastExecutionState = new RegistryKeyCopiedState();
                    return LastExecutionState;
                }
                // Subkeys are copied before the top-level values; both passes keep any values the
                // destination already has.
                CopyKey(previousPathKey.GetSubKeyNames(), previousPathKey, pathKey);
                CopyValues(previousPathKey.GetValueNames(), previousPathKey, pathKey);
                previousPathKey.Close();
                pathKey.Close();
                LastExecutionState = new RegistryKeyCopiedState();
                return LastExecutionState;
            }
        }
        /// <summary>
        /// Skips Report and Path (exact case), names starting with "barmenu" in any case that
        /// contain a dot, and child.height and child.width in any case. Other values are written
        /// only when the destination lacks them, always as strings. Example: a DWORD Foo=5 absent
        /// from the destination becomes the string value "5".
        /// </summary>
        private void CopyValues(string[] valueNames, RegistryKey source, RegistryKey destination)
        {
            foreach (string valueName in valueNames)
            {
                string valueValue = source.GetValue(valueName, string.Empty).ToString();
                if (valueName == "Report" || valueName == "Path")
                {
                    continue;
                }
                if (valueName.ToLower().StartsWith("barmenu") && valueName.Contains(".") ||
                    valueName.ToLower() == "child.height" || valueName.ToLower() == "child.width")
                {
                    continue;
                }
                if (destination.GetValue(valueName) == null)
                    destination.SetValue(valueName, valueValue);
            }
        }
        /// <summary>
        /// Mirrors subkeys recursively, skipping at every level any key whose name starts with "DMT
        /// Professional" under a case-sensitive check. Missing destination subkeys are created;
        /// existing ones are reused, so their values survive because CopyValues only fills gaps.
        /// </summary>
        private void CopyKey(string[] keyNames, RegistryKey source, RegistryKey destination)
        {
            string currentKeyName = "DMT Professional";
            foreach (string keyName in keyNames)
            {
                if (!keyName.StartsWith(currentKeyName))
                {
                    RegistryKey subKey = source.OpenSubKey(keyName);
                    RegistryKey subKeyDestination = destination.OpenSubKey(keyName, true);
                    if (subKeyDestination == null)
                        subKeyDestination = destination.CreateSubKey(keyName);
                    // Recursion stops at keys with no subkeys, and the value pass runs only for
                    // keys that hold values.
                    if (subKey.SubKeyCount > 0)
                        CopyKey(subKey.GetSubKeyNames(), subKey, subKeyDestination);
                    if (subKey.ValueCount > 0)
                        CopyValues(subKey.GetValueNames(), subKey, subKeyDestination);
                }
            }
        }
    }
}
