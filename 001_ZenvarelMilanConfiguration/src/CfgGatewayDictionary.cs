using System;
using Zenvarel.Milan.Tools;

namespace Zenvarel.Milan.Configuration
{
    /// <summary>
    /// Representation of container gateways.
    /// </summary>
	public class CfgGatewayDictionary : CfgItemBase
	{
        /// <summary>
        /// Holds keys 1, 2, 3 ... whose values are gateway ids, each naming its own section.
        /// </summary>
        protected const String m_sSection = "GATEWAYS";

        /// <summary>
        /// Creates a new instance.
        /// If the ini file doesn't exist yet it is created.
        /// </summary>
        /// <param name="sIniFile">fully qualified path and ini-filename of gateway.</param>
        /// <param name="sDefaultContents">The default contents of ini file if not existing.</param>
        internal CfgGatewayDictionary(String sIniFile, String sDefaultContents)
            : base(TooIniFile.getSingleton(sIniFile, sDefaultContents))
        {
        }

        /// <summary>
        /// Returns the gateway list entry of given gateway id, or null if not existing.
        /// </summary>
        /// <param name="sGatewayId">GatewayId to search for.</param>
        /// <returns>gateway list element or null.</returns>
        public CfgGatewayAttributes FindGateway(String sGatewayId)
        {
            foreach (CfgGatewayAttributes gateway in m_childs)
            {
                // Ids compare case-insensitively here and in the other lookups, so "EmsServer" and
                // "emsserver" are the same gateway.
                if( gateway.GetGatewayId().ToLower() == sGatewayId.ToLower())
                {
                    return gateway;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes gateway with given key.
        /// </summary>
        /// <param name="sGatewayId">Id to remove</param>
        public void RemoveGateway(String sGatewayId)
        {
            foreach (CfgGatewayAttributes gateway in m_childs)
            {
                if (gateway.GetGatewayId().ToLower() == sGatewayId.ToLower())
                {
                    // Returning right after Remove is required: continuing the foreach over the
                    // changed ArrayList would throw.
                    m_childs.Remove(gateway);
                    return;
                }
            }
        }

        /// <summary>
        /// Removes all gateways of this container.
        /// </summary>
        public void RemoveGateways()
        {
            // Only the in-memory list is cleared; the file changes on the next WriteIni.
            m_childs.Clear();
        }

        /// <summary>
        /// Add a gateway item to list.
        /// </summary>
        /// <param name="gatewayAttr">Gateway to add to list.</param>
        public void AddGateway( CfgGatewayAttributes gatewayAttr )
        {
            foreach (CfgGatewayAttributes gateway in m_childs)
            {
                if (gateway.GetGatewayId().ToLower() == gatewayAttr.GetGatewayId().ToLower())
                {
                    throw new Exception("Duplicate GatewayId");
                }
            }

            m_childs.Add(gatewayAttr);
        }

        /// <summary>
        /// Creates an item in list of gateways.
        /// </summary>
        /// <param name="sGatewayId">Gateway Id to add.</param>
        /// <returns>New Item in list.</returns>
        public CfgGatewayAttributes CreateGateway( String sGatewayId )
        {
            foreach (CfgGatewayAttributes gateway in m_childs)
            {
                if (gateway.GetGatewayId().ToLower() == sGatewayId.ToLower())
                {
                    throw new Exception("Duplicate GatewayId");
                }
            }
            
            // The new gateway is not added to the list; the caller must pass it to AddGateway,
            // which checks for duplicates again.
            return new CfgGatewayAttributes( m_tooIniFile.GetIniFile(), sGatewayId );
        }

        /// <summary>
        /// Read variables from ini file
        /// </summary>
        internal override void ReadIni()
        {
            // Cleared first so repeated reads rebuild the list instead of appending to it.
            m_childs.Clear();

            // read numbered string - elements in gateway dictionary
            UInt32 uiIndex = 1;
            while( true )
            { 
                // "0" marks a missing key, so reading stops at the first absent number; later
                // entries and a gateway named "0" are never loaded.
                String sGateway = m_tooIniFile.ReadString(m_sSection, uiIndex.ToString(), "0");
                if (sGateway != "0")
                {
                    CfgGatewayAttributes cfgGateway = new CfgGatewayAttributes(GetIniFile(), sGateway);

                    m_childs.Add(cfgGateway);
                }
                else
                {
                    break;
                }
                uiIndex++;
            }

            // Runs after the list is built so each new gateway reads its own section.
            base.ReadIni();
        }

        /// <summary>
        /// Write variables to ini file.
        /// </summary>
        internal override void WriteIni()
        {
            // Ids are written as 1..n in list order, then key n+1 is blanked. Example: shrinking
            // from three gateways to two writes 1, 2 and an empty 3, replacing the id still stored
            // under 3.
            int iIndex = 1;
            foreach (CfgGatewayAttributes cfgGateway in m_childs)
            {
                m_tooIniFile.WriteString(m_sSection, iIndex.ToString(), cfgGateway.GetGatewayId());
                iIndex++;
            }

            // Write empty entry behind last element. This is needed to distinguish between old and new value.
            m_tooIniFile.WriteString(m_sSection, iIndex.ToString(), "");

            // Children write their sections after the id list.
            base.WriteIni();
        }

        public override String GetLabel()
        {
            return "Gateway Dictionary";
        }
    }
}
