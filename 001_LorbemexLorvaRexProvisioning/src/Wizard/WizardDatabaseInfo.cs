/*
 * Holds what the wizard knows about one database: its name, release text and id, whether it is new
 * or empty, and whether it is usable and accessible. Each constructor fills only some fields and
 * leaves the rest at their C# defaults (false, null, 0). Only IsUsable and IsAccessible can change
 * after construction. ToString builds the display text from the new/empty flags and the release.
 */
namespace Lorbemex.LorvaRex.Provisioning.Wizard 
{
    public class WizardDatabaseInfo 
    {
        private bool isNew;

        private bool isEmpty;

        private string name;

        private string release;

        private int idRelease;

        private bool isUsable;

        private bool isAccessible;

        /// <summary>
        /// Marks the entry as new; name and release stay null, so ToString returns null.
        /// </summary>
        public WizardDatabaseInfo()
        {
            isNew = true;
            isEmpty = false;
        }

        /// <summary>
        /// isNew and isEmpty keep their default false here, so ToString appends the release
        /// whenever it is non-empty.
        /// </summary>
        public WizardDatabaseInfo(bool isAccessible, bool isUsable, string release, string name)
        {
            this.name = name;
            this.isUsable = isUsable;
            this.isAccessible = isAccessible;
            this.release = release;
        }

        public WizardDatabaseInfo(string name, bool isEmpty)
        {
            isNew = false;
            this.name = name;
            this.isEmpty = isEmpty;
        }

        public WizardDatabaseInfo(string name, string release)
        {
            this.name = name;
            this.release = release;
            isNew = false;
        }

        public WizardDatabaseInfo(string name, bool isNew, bool isEmpty, string release)
        {
            this.name = name;
            this.release = release;
            this.isNew = isNew;
            this.isEmpty = isEmpty;
        }

        public WizardDatabaseInfo(string name, string release, int idRelease)
        {
            this.name = name;
            this.release = release;
            this.isNew = false;
            this.idRelease = idRelease;
        }

        public bool IsNew
        {
            get
            {
                return isNew;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return isEmpty;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public string Release
        {
            get
            {
                return release;
            }
        }

        public int IdRelease
        {
            get
            {
                return idRelease;
            }
        }

        /// <summary>
        /// Settable so a caller can update usability after the entry has been built.
        /// </summary>
        public bool IsUsable
        {
            get
            {
                return isUsable;
            }
            set
            {
                isUsable = value;
            }
        }

        public bool IsAccessible
        {
            get
            {
                return isAccessible;
            }
            set
            {
                isAccessible = value;
            }
        }

        public override string ToString()
        {
            // New or empty entries show only the name. Otherwise a non-empty release is appended:
            // name "Alfa" with release "3.2" gives "Alfa (v.3.2)", while a null or empty release
            // gives just "Alfa".
            if (isNew || isEmpty)
                return this.Name;
            else if (this.Release != null && this.Release != string.Empty)
                return string.Format("{0} (v.{1})", this.Name, this.Release);
            else
                return this.Name;
        }
    }
}
