/*
 * OriginMXL pairs the name Mxlname with six separate Hashtables and only stores them; every entry
 * is added and read by calling code.
 */
namespace HelloTeamcenter.hello
{
    public class OriginMXL
    {
        private string mxlname;
        private System.Collections.Hashtable mxlinfotable = null;
        private System.Collections.Hashtable mxldatatable = null;
        private System.Collections.Hashtable mxltctable = null;
        /// <summary>
        /// Like the others, this is a non-generic Hashtable: values come back as object and must be
        /// cast, and a missing key yields null.
        /// </summary>
        private System.Collections.Hashtable mxlisbomtable = null;
        private System.Collections.Hashtable mxlupdatetable = null;
        private System.Collections.Hashtable mxltypetable = null;

        /// <summary>
        /// Here every table is set through its property; since the setters only assign, each getter
        /// returns a fresh empty table on a new instance.
        /// </summary>
        public OriginMXL()
        {
            mxlname = "";
            Mxlinfotable = new System.Collections.Hashtable();
            Mxldatatable = new System.Collections.Hashtable();
            Mxltctable = new System.Collections.Hashtable();
            Mxlisbomtable = new System.Collections.Hashtable();
            Mxlupdatetable = new System.Collections.Hashtable();
            Mxltypetable = new System.Collections.Hashtable();
        }

        public string Mxlname
        {
            get { return mxlname; }
            set { mxlname = value; }
        }

        /// <summary>
        /// Setting any table property swaps the reference, so tables handed out earlier are
        /// detached, and assigning null makes later reads return null.
        /// </summary>
        public System.Collections.Hashtable Mxlinfotable
        {
            get { return mxlinfotable; }
            set { mxlinfotable = value; }
        }

        public System.Collections.Hashtable Mxldatatable
        {
            get { return mxldatatable; }
            set { mxldatatable = value; }
        }

        public System.Collections.Hashtable Mxltctable
        {
            get { return mxltctable; }
            set { mxltctable = value; }
        }

        public System.Collections.Hashtable Mxlisbomtable
        {
            get { return mxlisbomtable; }
            set { mxlisbomtable = value; }
        }

        public System.Collections.Hashtable Mxlupdatetable
        {
            get { return mxlupdatetable; }
            set { mxlupdatetable = value; }
        }

        public System.Collections.Hashtable Mxltypetable
        {
            get { return mxltypetable; }
            set { mxltypetable = value; }
        }

    }
}
