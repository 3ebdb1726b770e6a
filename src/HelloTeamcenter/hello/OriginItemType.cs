/*
 * OriginItemType keeps a Hashtable of item types that getType fills by reading an XML file through
 * OriginReadXml.
 */
namespace HelloTeamcenter.hello
{
    class OriginItemType
    {
        private System.Collections.Hashtable itemtypetable = null;

        public System.Collections.Hashtable Itemtypetable
        {
            get { return itemtypetable; }
            set { itemtypetable = value; }
        }

        public OriginItemType()
        {
            itemtypetable = new System.Collections.Hashtable();
        }

        /// <summary>
        /// getType passes the current table in and stores whatever OriginReadTypeXML returns, so
        /// the table may be replaced rather than added to.
        /// </summary>
        public void getType(string xmlpath)
        {
            OriginReadXml orxml = new OriginReadXml();
            itemtypetable = orxml.OriginReadTypeXML(xmlpath, itemtypetable);
        }
    }
}
