/*
 * Product is a set of boolean flags held in protected fields, four of which are exposed through
 * public read-write properties.
 */
using System.Xml.Serialization;

namespace Zenvarel.Okapi.Configuration.SerializeModel
{
    public class Product
    {

        protected bool e_Factory2;

        protected bool baseCom;
        protected bool e63Interface;
        protected bool e63Partdata;
        protected bool suite;


        /// <summary>
        /// Leaves every flag false, which is the default for bool.
        /// </summary>
        public Product() { }


        /// <summary>
        /// XmlSerializer writes only public read-write members, so the protected fields reach XML
        /// only through properties like this one.
        /// </summary>
        public bool E_Factory2
        {
            get { return e_Factory2; }
            set { e_Factory2 = value; }
        }

        public bool BaseCom
        {
            get { return baseCom; }
            set { baseCom = value; }
        }

        public bool E63Interface
        {
            get { return e63Interface; }
            set { e63Interface = value; }
        }

        public bool E63Partdata
        {
            get { return e63Partdata; }
            set { e63Partdata = value; }
        }
    }
}
