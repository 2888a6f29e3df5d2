/*
 * Defines configuration layer identifiers as distinct single-bit values, so they can be combined
 * with bitwise OR; None is zero and All sets all 16 low bits.
 */
namespace ZENVAREL.galnelin.Template.Facade
{
public enum ECfgLayer
{
    ECfgLayerNone           = 0x0000,
    ECfgLayerPing           = 0x0001,
    ECfgLayerDriver         = 0x0002,
    ECfgLayerDriverClass    = 0x0004,
    ECfgLayerComWrapper     = 0x0008,
    ECfgLayerOpcWrapper     = 0x0010,
    ECfgLayerCommunication  = 0x0020,
    ECfgLayerRequest        = 0x0040,
    ECfgLayerPresentation   = 0x0080,
    ECfgLayerSession        = 0x0100,
    ECfgLayerSystem         = 0x0200,
    ECfgLayerAll            = 0xFFFF
}
}
