/*
 * Reads the installer's configuration from an XML document embedded as a resource and exposes its
 * sections as typed values. The constructor parses the document once. Every property then looks up
 * its own section on first read and caches the result in a field, except ProponiSeriale, which
 * scans the module list on each read. Scalar values come from elements under GENERAL, lists come
 * from the first LICENSELIST, PROFILELIST, SCRIPTLIST and VOCIDAAGGIORNARE elements, and the
 * module list becomes a DataTable. License and VoceDaAggiornare hold the parsed items of two of
 * those lists.
 */
using System;
using System.Data;
using System.Xml;
using System.Collections.Generic;
using Lorbemex.LorvaRex.Provisioning.Properties;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    /// <summary>
    /// In questa classe sono inserite tutte le informazioni che dallo script 
    /// vengono passate al programma di installazione
    /// </summary>
    public class DatabaseConfigurationData
    {
        /// <summary>
        /// Parsed once in the constructor and only read afterwards; all the lazy properties query
        /// it.
        /// </summary>
        private XmlDocument document;
        private List<Scritp> scriptList;
        private DataTable moduleTable;
        private List<Profile> profileList;
        private List<License> licenseList;
        private string idRelease;
        private string releaseVersion;
        private string releaseMinimal;
        private bool proponiSeriale;
        private string previousReleaseFolder;
        private List<VoceDaAggiornare> vociDaAggiornare; 

        /// <summary>
        /// Release Number di partenza per
        /// questo aggiornamento
        /// </summary>
        public string ReleaseMinimal
        {
            // The XPath matches a RELEASE_MINIMAL anywhere below a GENERAL element and takes the
            // value of its first child, so the node must exist and start with text. A null cache
            // means the value has not been read yet.
            get
            {
                if (releaseMinimal == null)
                {
                    XmlElement documentElement = document.DocumentElement;
                    XmlNode xmlNode = documentElement.SelectSingleNode("//GENERAL//RELEASE_MINIMAL");
                    releaseMinimal = xmlNode.FirstChild.Value;
                }
                return releaseMinimal;

            }
        }

        public List<VoceDaAggiornare> VociDaAggiornare
        {
            get
            {
                if (vociDaAggiornare == null)
                    this.InitVociDaAggiornare();

                return vociDaAggiornare;
            }
        }

        /// <summary>
        /// ID Release numeric
        /// </summary>
        public string IDRelease
        {
            get
            {
                if (idRelease == null)
                {
                    XmlElement documentElement = document.DocumentElement;
                    XmlNode xmlNode =  documentElement.SelectSingleNode("//GENERAL//RELEASENUMBER");
                    idRelease = xmlNode.FirstChild.Value;
                }
                return idRelease;
            }
        }

        /// <summary>
        /// ReleaseVersion string
        /// </summary>
        public string ReleaseVersion
        {
            get
            {
                if (releaseVersion == null)
                {
                    XmlElement documentElement = document.DocumentElement;
                    XmlNode xmlNode = documentElement.SelectSingleNode("//GENERAL//RELEASEVERSION");
                    releaseVersion = xmlNode.FirstChild.Value;
                }
                return releaseVersion;
                
            }
        }

        /// <summary>
        /// Licenze
        /// </summary>
        public List<License> LicenseList
        {

            get
            {
                if (licenseList == null)
                {
                    licenseList = new List<License>();
                    XmlElement documentElement = document.DocumentElement;
                    XmlNodeList xmlNodeList = documentElement.GetElementsByTagName("LICENSELIST");

                    // Only the first LICENSELIST element is used; comment nodes are skipped and
                    // every other child becomes a License.
                    XmlNode licenseListNode = xmlNodeList[0];

                    foreach (XmlNode licenseNode  in licenseListNode.ChildNodes)
                    {
                        if( !(licenseNode is XmlComment) )
                            licenseList.Add(new License(licenseNode));

                    }
                }
                return licenseList;
            }

        }

        public List<Profile> ProfileList
        {
            get
            {
                if (profileList == null)
                {
                    profileList = new List<Profile>();
                    XmlElement documentElement = document.DocumentElement;
                    XmlNodeList xmlNodeList = documentElement.GetElementsByTagName("PROFILELIST");

                    // Same pattern as LicenseList: the first PROFILELIST element, with comments
                    // skipped, gives one Profile per child.
                    XmlNode moduleListNode = xmlNodeList[0];

                    foreach (XmlNode profileNode in moduleListNode.ChildNodes)
                    {
                        if (!(profileNode is XmlComment))
                            profileList.Add(new Profile(profileNode));
                    }
                }
                return profileList;
            }
        }

        public DataTable ModuleTable
        {
            get
            {
                if (moduleTable == null)
                    CreateModuleTable();

                return moduleTable;

            }
        }

        public List<Scritp> ScriptList
        {
            get
            {
                if (scriptList == null)
                {
                    scriptList = new List<Scritp>();
                    XmlElement documentElement = document.DocumentElement;
                    XmlNodeList xmlNodeList = documentElement.GetElementsByTagName("SCRIPTLIST");
                    
                    // Each non-comment child of the first SCRIPTLIST is wrapped in a Scritp in
                    // document order, which is the order ActivactionRequired scans.
                    XmlNode scriptListNode = xmlNodeList[0];
                    
                    foreach (XmlNode scriptNode in scriptListNode.ChildNodes)
                    {
                        if( !(scriptNode is XmlComment) )
                            scriptList.Add(new Scritp(scriptNode));
                    }
                }
                return scriptList;
            }
        }

        public DatabaseConfigurationData()
        {
            document = new XmlDocument();
            // With no resolver, external resources such as DTDs referenced by the document are not
            // fetched while loading.
            document.XmlResolver = null;
            // LoadXml throws if the resource text is not well-formed XML, so construction fails
            // rather than leaving an empty document.
            document.LoadXml(Resources.DatabaseConfiguration);
        }

        /// <summary>
        /// Returns true as soon as a script newer than lastIdRelease is not a service pack. The
        /// dots are removed and the suffix is compared as a string: for "5.2.1", "521" is used, and
        /// suffix "522" compares greater while "521" does not. Returns false when no such script
        /// exists.
        /// </summary>
        public bool ActivactionRequired(string lastIdRelease)
        {
            foreach (Scritp script in ScriptList)
            {
                if (script.Suffix.CompareTo(lastIdRelease.Replace(".", "")) > 0)
                    if (!script.ServicePack)
                        return true;
            }
            return false;
        }
        
        public bool ProponiSeriale
        {
            // Re-scans MODULELIST on every read. The result is true when the module with CODE
            // "*IDSW___" has an empty DESCRIPTION; if no such module exists, the value last stored
            // in the field is returned, which is false at first.
            get 
            {
                XmlElement documentElement = document.DocumentElement;
                XmlNodeList xmlNodeList = documentElement.GetElementsByTagName("MODULELIST");
                XmlNode moduleListNode = xmlNodeList[0];

                foreach (XmlNode moduleNode in moduleListNode.ChildNodes)
                {
                    if (!(moduleNode is XmlComment))
                    {
                        if (moduleNode.Attributes["CODE"].Value.Equals("*IDSW___"))
                        {
                            proponiSeriale = moduleNode.Attributes["DESCRIPTION"].Value.Equals(string.Empty);
                            break;
                        }
                    }
                }

                return proponiSeriale;
            
            }
        }

        public string PreviousReleaseFolder
        {
            get
            {
                if (previousReleaseFolder == null)
                {
                    XmlElement documentElement = document.DocumentElement;
                    XmlNode xmlNode = documentElement.SelectSingleNode("//GENERAL//PREVIOUS_RELEASE_FOLDER");
                    // Like the other GENERAL values, read once from the first child of the matched
                    // node and then cached.
                    previousReleaseFolder = xmlNode.FirstChild.Value;
                }
                return previousReleaseFolder;
            }
        }

        /// <summary>
        /// Builds one VoceDaAggiornare per non-comment child of the first VOCIDAAGGIORNARE element;
        /// IDVoce must parse as an integer, or Convert.ToInt32 throws.
        /// </summary>
        private void InitVociDaAggiornare()
        {
            vociDaAggiornare = new List<VoceDaAggiornare>();
                    
            XmlElement documentElement = document.DocumentElement;
            XmlNodeList xmlNodeList = documentElement.GetElementsByTagName("VOCIDAAGGIORNARE");

            XmlNode vociDaAggiornareListNode = xmlNodeList[0];

            foreach (XmlNode vociDaAggiornareNode in vociDaAggiornareListNode.ChildNodes)
                    if (!(vociDaAggiornareNode is XmlComment))
                        vociDaAggiornare.Add(new VoceDaAggiornare(Convert.ToInt32(vociDaAggiornareNode.Attributes["IDVoce"].Value),vociDaAggiornareNode.Attributes["NomeVoce"].Value));
            
        }


        /// <summary>
        /// Every non-comment MODULELIST child must carry CODE, DESCRIPTION, LICENSES and VISIBLE
        /// attributes; a missing one throws when its Value is read.
        /// </summary>
        private void CreateModuleTable()
        {
            moduleTable = new DataTable();

            moduleTable.Columns.Add(new DataColumn("NomeCompSW",typeof(string)));
            moduleTable.Columns.Add(new DataColumn("Descrizione",typeof(string)));
            moduleTable.Columns.Add(new DataColumn("NumeroLicenze",typeof(int)));
            moduleTable.Columns.Add(new DataColumn("Visibile", typeof(bool)));

            XmlElement documentElement = document.DocumentElement;
            XmlNodeList xmlNodeList = documentElement.GetElementsByTagName("MODULELIST");

            XmlNode moduleListNode = xmlNodeList[0];
            
            foreach (XmlNode moduleNode in moduleListNode.ChildNodes)
            {
                if (!(moduleNode is XmlComment))
                {
                    DataRow newModuleRow = moduleTable.NewRow();
                    newModuleRow["NomeCompSW"] = moduleNode.Attributes["CODE"].Value;
                    newModuleRow["Descrizione"] = moduleNode.Attributes["DESCRIPTION"].Value;
                    string licenze = moduleNode.Attributes["LICENSES"].Value;
                    // A blank or whitespace-only LICENSES value is stored as DBNull rather than 0,
                    // so "no count" and "zero licenses" stay distinct: "5" gives 5, and " " gives
                    // DBNull.
                    if (licenze.Trim() != string.Empty)
                        newModuleRow["NumeroLicenze"] = Convert.ToInt32(licenze);
                    else 
                        newModuleRow["NumeroLicenze"] =  DBNull.Value;
                    // Any VISIBLE value other than "0", including an empty one, makes the module
                    // visible.
                    if(moduleNode.Attributes["VISIBLE"].Value != "0")
                        newModuleRow["Visibile"] = true;
                    else 
                        newModuleRow["Visibile"] = false; 

                    moduleTable.Rows.Add(newModuleRow);
                }
            }

            // Marks all loaded rows as Unchanged, so later edits by callers show up in RowState
            // and GetChanges while the loaded rows do not.
            moduleTable.AcceptChanges();
        }
    }

    /// <summary>
    /// Holds one licence: its code, its description and the module codes it includes.
    /// </summary>
    public class License
    {
        private string licenza;
        private string descrizioneLicenza;
        private List<string> modules;

        public string DescrizioneLicenza
        {
            get { return descrizioneLicenza; }
            set { descrizioneLicenza = value; }
        }

        public List<string> Modules
        {
            get { return modules; }
        }

        public string Licenza
        {
            get { return licenza; }
        }
        
        /// <summary>
        /// Module codes are read from the children of the licence node's first child, with no
        /// comment filtering. That first child must be the module list, and each entry needs a
        /// NOMECOMPSW attribute.
        /// </summary>
        public License(XmlNode licenseNode)
        {
            licenza = licenseNode.Attributes["LICENZA"].Value;
            descrizioneLicenza = licenseNode.Attributes["DESCRIZIONELICENZA"].Value;

            modules = new List<string>();

            foreach (XmlNode moduleNode in licenseNode.FirstChild.ChildNodes)
                modules.Add(moduleNode.Attributes["NOMECOMPSW"].Value);
        }

        /// <summary>
        /// Builds a licence with only a description; Licenza and Modules stay null.
        /// </summary>
        public License(string descrizioneLicenza)
        {
            this.descrizioneLicenza = descrizioneLicenza;
        }

        /// <summary>
        /// Returns the description, which list and combo controls use as the displayed text.
        /// </summary>
        public override string ToString()
        {
            return descrizioneLicenza;
        }
    }

    /// <summary>
    /// Pairs a numeric item id with its name; both are fixed at construction.
    /// </summary>
    public class VoceDaAggiornare
    {
        private int idVoce;
        private string nomeVoce;

        public int IDVoce
        {
            get { return idVoce; }
        }

        public string NomeVoce
        {
            get { return nomeVoce; }
        }
       

        public VoceDaAggiornare(int idvoce,string nomeVoce)
        {
            idVoce = idvoce;
            this.nomeVoce = nomeVoce;
        }
    }
}
