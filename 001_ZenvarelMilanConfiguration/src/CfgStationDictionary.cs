/*
 * Lists stations under [STATIONS] as numbered ids and makes one CfgStationAttributes per id.
 * CfgIdDictionary stops reading at the first missing number.
 */
using System;

namespace Zenvarel.Milan.Configuration
{
    /// <summary>
    /// The stations of station2.ini: [STATIONS] 1=1 ... and a section per station id.
    /// </summary>
    public class CfgStationDictionary : CfgIdDictionary
    {
        internal CfgStationDictionary(String sIniFile)
            : base(sIniFile, "STATIONS")
        {
        }

        protected override CfgItemBase CreateChild(String sId)
        {
            return new CfgStationAttributes(GetIniFile(), sId);
        }

        protected override String GetChildId(CfgItemBase child)
        {
            // On write, the numbers 1, 2, ... follow the order of the children.
            return ((CfgStationAttributes)child).GetStationId();
        }

        public override String GetLabel()
        {
            return "Station Dictionary";
        }
    }
}
