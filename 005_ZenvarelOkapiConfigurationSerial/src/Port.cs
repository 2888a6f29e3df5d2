using System;
using System.Xml;
using System.Xml.Serialization;
using Zenvarel.Milan.Configuration;


namespace Zenvarel.Okapi.Configuration.SerializeModel
{
    /// <summary>
    /// Each enum is hidden from XML and written through an Int32 twin, so the XML holds the numeric
    /// value, not the member name.
    /// </summary>
    public class Port
    {
        protected ECfgBaudrate m_baudrate;
        protected ECfgDataBits m_dataBits;
        protected string m_ipAddress;
        /// <summary>
        /// Only MuxPort starts as Undefined. The other enums start at their zero value, which also
        /// remains when their element is missing from the XML.
        /// </summary>
        protected ECfgComPort m_muxPort = ECfgComPort.Undefined;
        protected ECfgParity m_parity;
        protected Zenvarel.Milan.Configuration.ECfgDriverType m_protocol;

        public Port() { }

        public void WriteConfigurationToIni(String pathOfIniFile)
        {

        }

        /// <summary>
        /// Get or Set the Baudrate enum
        /// </summary>
        [XmlIgnore()]
        public ECfgBaudrate Baudrate
        {
            get { return m_baudrate; }
            set { m_baudrate = value; }
        }

        /// <summary>
        /// Set or Get the Baudrate as Int32 which is xml-serializeable
        /// </summary>
        [XmlElement("Baudrate")]
        public Int32 BaudrateInt32
        {
            // Changing an enum member's numeric value changes what this writes and how existing
            // XML files read back.
            get { return (Int32)this.Baudrate; }
            // The cast does not check the value. An integer with no matching member is stored as
            // is. The same holds for every Int32 setter here.
            set { this.Baudrate = (ECfgBaudrate)value; }
        }

        /// <summary>
        /// Get or Set the DataBits enum
        /// </summary>
        [XmlIgnore()]
        public ECfgDataBits DataBits
        {
            get { return m_dataBits; }
            set { m_dataBits = value; }
        }

        /// <summary>
        /// Set or Get the DataBits as Int32 which is xml-serializeable
        /// </summary>
        [XmlElement("DataBits")]
        public Int32 DataBitsInt32
        {
            get { return (Int32)this.DataBits; }
            set { this.DataBits = (ECfgDataBits)value; }
        }

        /// <summary>
        /// Written as a plain string element. The address format is not checked here.
        /// </summary>
        public string IpAddress
        {
            get { return m_ipAddress; }
            set { m_ipAddress = value; }
        }


        /// <summary>
        /// Get or Set the Mux-Port 
        /// </summary>
        [XmlIgnore()]
        public ECfgComPort MuxPort
        {
            get { return m_muxPort; }
            set { m_muxPort = value; }
        }

        /// <summary>
        /// Set or Get the MuxPort as Int32 which is xml-serializeable
        /// </summary>
        [XmlElement("MuxPort")]
        public Int32 MuxPortInt32
        {
            get { return (Int32)this.MuxPort; }
            set { this.MuxPort = (ECfgComPort)value; }
        }

        /// <summary>
        /// Get or Set the Parity Enum
        /// </summary>
        [XmlIgnore()]
        public ECfgParity Parity
        {
            get { return m_parity; }
            set { m_parity = value; }
        }

        /// <summary>
        /// Set or Get the Parity as Int32 which is xml-serializeable
        /// </summary>
        [XmlElement("Parity")]
        public Int32 ParityInt32
        {
            get { return (Int32)this.Parity; }
            set { this.Parity = (ECfgParity)value; }
        }

        /// <summary>
        /// Get or Set the Protocol Enum
        /// </summary>
        [XmlIgnore()]
        public ECfgDriverType Protocol
        {
            get { return m_protocol; }
            set { m_protocol = value; }
        }

        /// <summary>
        /// Set or Get the Protocol as Int32 which is xml-serializeable
        /// </summary>
        [XmlElement("Protocol")]
        public Int32 ProtocolInt32
        {
            get { return (Int32)this.Protocol; }
            set { this.Protocol = (ECfgDriverType)value; }
        }

    }
}
