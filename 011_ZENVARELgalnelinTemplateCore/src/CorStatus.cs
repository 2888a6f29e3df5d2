/*
 * Carries one machine's status as public string fields, serialized as XML under a fixed namespace.
 * GetMachineStates in CorComponentSystem returns arrays of it.
 */
using System;
using System.Xml.Serialization;

namespace ZENVAREL.galnelin.Template.Core
{
	[Serializable]
   [XmlType(Namespace = "www.zenvarel.com")]
    public class CorStatus
	{
		public string m_sMachineId;
		public string m_sStatus;
		public string m_sParam1;
		public string m_sParam2;
		public string m_sParam3;
		public string m_sXmlConfiguration;  // configuration

		#region Constructor #####################################################
		/// <summary>
		/// XmlSerializer needs this parameterless constructor to create instances when
		/// deserializing.
		/// </summary>
		public CorStatus()
		{}
		
		public CorStatus(string sMachineId, 
								string sStatus, 
								string sParam1, 
								string sParam2, 
								string sParam3, 
								string sXmlConfiguration)
		{
			m_sMachineId		= sMachineId;
			m_sStatus			= sStatus;
			m_sParam1			= sParam1;
			m_sParam2			= sParam2;
			m_sParam3			= sParam3;
			m_sXmlConfiguration	= sXmlConfiguration;
		}
		#endregion
	}
}
