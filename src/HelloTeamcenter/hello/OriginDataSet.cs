/*
 * OriginDataSet holds four string settings and one Hashtable of names as plain storage with no
 * logic.
 */
namespace HelloTeamcenter.hello
{
    class OriginDataSet
    {
        /// <summary>
        /// The constructor overwrites these null initializers, setting each string to empty, so a
        /// new instance reads "" rather than null.
        /// </summary>
        private string datatype=null;
        private string refname=null;
        private string separator=null;
        private string ds_name=null;
        /// <summary>
        /// Dsnametable starts empty and, like the strings, can be replaced or set to null through
        /// its setter.
        /// </summary>
        private System.Collections.Hashtable dsnametable = null;

        public OriginDataSet()
        {

            datatype = "";
            refname = "";
            separator = "";
            ds_name = "";
            dsnametable = new System.Collections.Hashtable();

        }

        public string Datatype
        {
            get { return datatype; }
            set { datatype = value; }
        }

        public string Refname
        {
            get { return refname; }
            set { refname = value; }
        }

        public string Separator
        {
            get { return separator; }
            set { separator = value; }
        }

        public string Ds_name
        {
            get { return ds_name; }
            set { ds_name = value;  }
        }

        public System.Collections.Hashtable Dsnametable
        {
            get { return dsnametable; }
            set { dsnametable = value; }
        }
    }
}
