namespace ZENVAREL.galnelin.Template.Core
{
    /// <summary>ECfgMachineState</summary>
    public enum ECfgMachineState
    {
        /// <summary>ECM_Offline ...</summary>
        ECM_Offline = 0,
        /// <summary>ECM_Online ...</summary>
        ECM_Online = 1,
        /// <summary>ECM_Waiting ...</summary>
        ECM_Waiting = 2,
        /// <summary>ECM_BuildConfiguration ...</summary>
        ECM_BuildConfiguration = 3,
        /// <summary>ECM_OutOfConfiguration ...</summary>
        ECM_OutOfConfiguration = 4,
        /// <summary>ECM_NoLicense ...</summary>
        ECM_NoLicense = 5,
        /// <summary>ECM_MachineIdNotFit ...</summary>
        ECM_MachineIdNotFit = 6,
        /// <summary>ECM_Undefined ...</summary>
        ECM_Undefined = 255,
    }

}
