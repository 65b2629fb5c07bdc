  /*
   * Wraps XML nodes in small read-only objects: a script entry read from the node name and its
   * MAINTANANCE, MEMO, SERVICEPACK and SUFFIX attributes, and a profile read from its IDPROFILO
   * and DESCRIPTION attributes.
   */
  using System;

using System.Xml;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    public class Scritp
    {
        private string name;
        private string suffix;
        private string memo;
        private string maintance;
        private bool servicePack;
        public bool ServicePack
        {
            get { return servicePack; }
        }
        public string Maintance
        {
            get { return maintance; }
        }
        public string Memo
        {
            get { return memo; }
        }

        public string Suffix
        {
            get { return suffix; }
            
        }
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Each listed attribute must exist on the node; a missing one yields a null attribute and
        /// reading its Value throws.
        /// </summary>
        public Scritp(System.Xml.XmlNode nodeScript)
        {
            this.name = nodeScript.Name;
            this.maintance = nodeScript.Attributes["MAINTANANCE"].Value;
            this.memo = nodeScript.Attributes["MEMO"].Value;
            string service_pack = nodeScript.Attributes["SERVICEPACK"].Value;
            // Only the exact text "NO" clears the flag; any other value, such as "no" or an empty
            // string, sets it to true.
            if (service_pack == "NO")
                this.servicePack = false;
            else
                this.servicePack = true;
            this.suffix = nodeScript.Attributes["SUFFIX"].Value;
        }

     
    }
    public class Profile
    {
        private int idProfilo;
        private string description;
        public string Description
        {
            get { return description; }
        }
        public int IDProfilo
        {
            get { return idProfilo; }
        }
        public Profile(System.Xml.XmlNode profileNode)
        {
            // Convert.ToInt32 throws for text that is not a number or does not fit in an int.
            idProfilo = System.Convert.ToInt32(profileNode.Attributes["IDPROFILO"].Value);
            description = profileNode.Attributes["DESCRIPTION"].Value;
        }
    }
}
