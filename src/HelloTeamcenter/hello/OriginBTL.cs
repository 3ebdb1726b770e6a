/*
 * OriginBTL groups the name Btlname with seven separate Hashtables and only holds them. It fills
 * none of them itself, so every key and value comes from calling code.
 */
namespace HelloTeamcenter.hello
{
    public class OriginBTL
    {
        private string btlname;
        /// <summary>
        /// Each table is a non-generic Hashtable, so keys and values are object: readers must cast,
        /// and looking up a missing key returns null rather than throwing.
        /// </summary>
        private System.Collections.Hashtable btlinfotable = null;
        private System.Collections.Hashtable btldatatable = null;
        private System.Collections.Hashtable btltctable = null;
        private System.Collections.Hashtable btltypetable = null;
        private System.Collections.Hashtable btlwritetable = null;
        private System.Collections.Hashtable btlupdatetable = null;
        private System.Collections.Hashtable btlfromtctable = null;

        /// <summary>
        /// The constructor sets an empty name and a fresh empty table in every slot, so getters on
        /// a new instance return null only after a caller assigns null.
        /// </summary>
        public OriginBTL()
        {

            btlname = "";
            btlinfotable = new System.Collections.Hashtable();
            btldatatable = new System.Collections.Hashtable();
            btltctable = new System.Collections.Hashtable();
            btltypetable = new System.Collections.Hashtable();
            btlwritetable = new System.Collections.Hashtable();
            // These two go through the property setters instead of the fields; the setters only
            // assign, so the effect is the same.
            Btlupdatetable = new System.Collections.Hashtable();
            Btlfromtctable = new System.Collections.Hashtable();

        }

        public string Btlname
        {
            get { return btlname; }
            set { btlname = value; }
        }

        /// <summary>
        /// Each table setter replaces the reference outright, so code still holding the old table
        /// keeps its contents while this object no longer sees them.
        /// </summary>
        public System.Collections.Hashtable Btlinfotable
        {
            get { return btlinfotable; }
            set { btlinfotable = value; }
        }

        public System.Collections.Hashtable Btldatatable
        {
            get { return btldatatable; }
            set { btldatatable = value; }
        }

        public System.Collections.Hashtable Btltctable
        {
            get { return btltctable; }
            set { btltctable = value; }
        }

        public System.Collections.Hashtable Btltypetable
        {
            get { return btltypetable; }
            set { btltypetable = value; }
        }

        public System.Collections.Hashtable Btlwritetable
        {
            get { return btlwritetable; }
            set { btlwritetable = value; }
        }

        public System.Collections.Hashtable Btlupdatetable
        {
            get { return btlupdatetable; }
            set { btlupdatetable = value; }
        }

        public System.Collections.Hashtable Btlfromtctable
        {
            get { return btlfromtctable; }
            set { btlfromtctable = value; }
        }

    }
}
