using System;

namespace Zenvarel.Milan.Configuration
{
    /// <summary>
    /// The machines of machine.ini: [MACHINES] 1=M1, 2=M2 ... and a section [M1] per machine.
    /// </summary>
    public class CfgMachineDictionary : CfgIdDictionary
    {
        internal CfgMachineDictionary(String sIniFile)
            : base(sIniFile, "MACHINES")
        {
        }

        protected override CfgItemBase CreateChild(String sId)
        {
            return new CfgMachineAttributes(GetIniFile(), sId);
        }

        protected override String GetChildId(CfgItemBase child)
        {
            return ((CfgMachineAttributes)child).GetMachineId();
        }

        public override String GetLabel()
        {
            return "Machine Dictionary";
        }
    }
}
