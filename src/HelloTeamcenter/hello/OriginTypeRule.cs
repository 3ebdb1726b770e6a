/*
 * Holds one rule as a default type string plus eight Hashtables, exposed through plain get/set
 * properties that store or return the same reference without copying. The constructor replaces the
 * null initial values with empty tables, so a freshly built rule can be read and filled at once;
 * the class itself adds no lookup or matching logic.
 */
using System.Collections;

namespace HelloTeamcenter.hello
{
    class OriginTypeRule
    {
        string defaulttype = "";
        public string Defaulttype
        {
            get { return defaulttype; }
            set
            {
                defaulttype = value;
            }
        }

        /// <summary>
        /// Starts null, but the constructor always assigns an empty table; a setter can put null
        /// back, after which any caller reading this table must handle null.
        /// </summary>
        Hashtable sourcetable = null;
        public Hashtable Sourcetable
        {
            get { return sourcetable; }
            set
            {
                sourcetable = value;
            }
        }

        Hashtable starttable = null;
        public Hashtable Starttable
        {
            get { return starttable; }
            set
            {
                starttable = value;
            }
        }

        Hashtable endtable = null;
        public Hashtable Endtable
        {
            get { return endtable; }
            set
            {
                endtable = value;
            }
        }

        Hashtable containtable = null;
        public Hashtable Containtable
        {
            get { return containtable; }
            set
            {
                containtable = value;
            }
        }

        Hashtable equaltable = null;
        public Hashtable Equaltable
        {
            get { return equaltable; }
            set
            {
                equaltable = value;
            }
        }

        Hashtable truetable = null;
        public Hashtable Truetable
        {
            get { return truetable; }
            set
            {
                truetable = value;
            }
        }

        Hashtable falsetable = null;
        public Hashtable Falsetable
        {
            get { return falsetable; }
            set
            {
                falsetable = value;
            }
        }

        Hashtable typetable = null;
        public Hashtable Typetable
        {
            get { return typetable; }
            set
            {
                typetable = value;
            }
        }

        /// <summary>
        /// Field initializers run before this body, so these assignments are what callers see: an
        /// empty default type and eight distinct empty Hashtables, none shared between rule
        /// instances.
        /// </summary>
        public OriginTypeRule()
        {
            defaulttype = "";
            sourcetable = new Hashtable();
            starttable = new Hashtable();
            endtable = new Hashtable();
            containtable = new Hashtable();
            equaltable = new Hashtable();
            truetable = new Hashtable();
            falsetable = new Hashtable();
            typetable = new Hashtable();
        }
    }
}
