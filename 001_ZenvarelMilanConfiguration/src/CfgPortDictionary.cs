using System;

namespace Zenvarel.Milan.Configuration
{
    /// <summary>
    /// The ports of port.ini: [PORTS] 1=M1 ... and a section [M1] per port, named by the id of
    /// the machine the port belongs to.
    /// </summary>
    public class CfgPortDictionary : CfgIdDictionary
    {
        internal CfgPortDictionary(String sIniFile)
            : base(sIniFile, "PORTS")
        {
        }

        protected override CfgItemBase CreateChild(String sId)
        {
            return new CfgPortAttributes(GetIniFile(), sId);
        }

        protected override String GetChildId(CfgItemBase child)
        {
            return ((CfgPortAttributes)child).GetPortId();
        }

        public override String GetLabel()
        {
            return "Port Dictionary";
        }
    }
}
