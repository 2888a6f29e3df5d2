namespace Zenvarel.Milan.Configuration
{
    /// <summary>
    /// Machine types, stored as numbers in machine.ini and in the plant configuration XML. Names
    /// for one machine family are aliases of one value.
    /// </summary>
    public enum ECfgMachType
    {
        UNKNOWN = -1,
        MACH_OTHER = 0,

        // part-data families
        CC300 = 1,
        CcUnitCompactMc = CC300,
        E_MACH_TYPE_INJ_EN_C300 = CC300,
        MIN2_FRG = CC300,
        Gatewave = 2,
        CcUnitDuoMc = Gatewave,
        E_MACH_TYPE_INJ_EN_C100 = Gatewave,
        PHX2_FRG = Gatewave,
        CC200touch = 3,
        BurntMc = CC200touch,
        CC200 = CC200touch,
        CC200touch_Gen2 = 4,
        TechnometalMc = CC200touch_Gen2,
        LC200 = 5,
        LineCompactMc = LC200,
        EE = 6,

        // FTP channel types (mach_chan_no)
        M_ACTIVE = 20,
        M_PASSIVE = 21,
        M_SMI = 22,
        M_EMSCANTRAY = 23,
        M_EMSCANTRAYSLAVE = 24,

        // viewer types
        CFG_MACH_INVALID = 100,
        CFG_MACH_EMAC_CC100 = 101,
        CFG_MACH_EMAC_CC100_SC = 102,
        CFG_MACH_EDUO_CC100 = 103,
        CFG_MACH_EDUO_CC100_SC = 104,
        CFG_MACH_TOMEGA_CC100 = 105,
        CFG_MACH_TOMEGA_CC100_SC = 106,
        CFG_MACH_EUROMAP_CC100 = 107,
        CFG_MACH_EUROMAP_CC100_SC = 108,
        CFG_MACH_EMAC_CC150 = 109,
        CFG_MACH_EMAC_CC150_SC = 110,
        CFG_MACH_EUROMAP_CC150 = 111,
        CFG_MACH_EUROMAP_CC150_SC = 112,
        CFG_MACH_FXMAC_CASCADA_CC100 = 113,
        CFG_MACH_EDUO_CC300_SC = 114,
        CFG_MACH_EMAC_CC300_SC = 115,
        CFG_MACH_EUROMAP_CC300_VNC_SC = 116,
        CFG_MACH_EDUO_CC300_VNC_SC = 117,
        CFG_MACH_EMAC_CC300_VNC_SC = 118
    }

    /// <summary>Driver (protocol) of a machine port.</summary>
    public enum ECfgDriverType
    {
        CFG_DRV_RS232 = 0,
        CFG_DRV_CEDP = 1
    }

    /// <summary>Serial port of a machine port.</summary>
    public enum ECfgComPort
    {
        Undefined = 0
    }

    /// <summary>Baud rate of a machine port.</summary>
    public enum ECfgBaudrate
    {
    }

    /// <summary>Data bits of a machine port.</summary>
    public enum ECfgDataBits
    {
    }

    /// <summary>Parity of a machine port.</summary>
    public enum ECfgParity
    {
    }

    /// <summary>How part data reach the machine.</summary>
    public enum ECfgFileTransferMode_Real
    {
        ECfgFileTransferMode_Real_FTP = 0
    }
}
