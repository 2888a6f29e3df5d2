/*
 * Picks the viewer class for the model's machine from its machine type. For some types the choice
 * also depends on files in the local machine folder, the port protocol, the teleservice flag and
 * whether the request is online. Returns null when no case applies: unlisted types, CC100-family
 * machines without any of the three EBIAS files, and offline requests for
 * CFG_MACH_EUROMAP_CC300_VNC_SC. Reading modelToView.Machine.Type throws a NullReferenceException
 * when no machine matches the model's MachineId.
 */
using Zenvarel.Milan.Configuration;
using Zenvarel.Okapi.Configuration.SerializeModel;
using Zenvarel.Okapi.Logger.Viewer;
using Zenvarel.Okapi.Viewer.Settings;
using System.IO;

namespace Zenvarel.Okapi.Viewer.ViewerInterface
{
    public static class ViewerFactory
    {
        public static IViewer GetViewer(ViewerModelInformation modelToView)
        {
            bool fileExists = false;
            IViewer retval = null;

            // Both start values are replaced by the machine's values right below.
            ECfgMachType machineType = ECfgMachType.CFG_MACH_INVALID;
            ECfgDriverType protocol = ECfgDriverType.CFG_DRV_RS232;

            machineType = modelToView.Machine.Type;
            protocol = modelToView.Machine.PortConf.Protocol;


            switch (machineType)
            {
                // CC100
                case ECfgMachType.CFG_MACH_EMAC_CC100:
                case ECfgMachType.CFG_MACH_EMAC_CC100_SC:
                case ECfgMachType.CFG_MACH_EDUO_CC100:
                case ECfgMachType.CFG_MACH_EDUO_CC100_SC:
                case ECfgMachType.CFG_MACH_TOMEGA_CC100:
                case ECfgMachType.CFG_MACH_TOMEGA_CC100_SC:
                case ECfgMachType.CFG_MACH_EUROMAP_CC100:
                case ECfgMachType.CFG_MACH_EUROMAP_CC100_SC:
                case ECfgMachType.CFG_MACH_EMAC_CC150:
                case ECfgMachType.CFG_MACH_EMAC_CC150_SC:
                case ECfgMachType.CFG_MACH_EUROMAP_CC150:
                case ECfgMachType.CFG_MACH_EUROMAP_CC150_SC:
                    // Example: local root D:\Local and id 4711 check
                    // D:\Local\MACHINES\4711\MACH\EBIAS\EBIAS.BIN. Finding EBIAS.BIN or SC.DAT
                    // picks EBIASViewer before EBIAS32.BIN is looked at.
                    fileExists = File.Exists(Path.Combine(modelToView.PathToLocalMachineFolder, @"MACH\EBIAS\EBIAS.BIN"));
                    fileExists = fileExists ||
                        File.Exists(Path.Combine(modelToView.PathToLocalMachineFolder, @"MACH\EBIAS\SC.DAT"));

                    if (fileExists == true) // Normaler Job
                    {
                        retval = new EBIASViewer(modelToView);
                    }
                    else
                    {
                        fileExists = File.Exists(Path.Combine(modelToView.PathToLocalMachineFolder, @"MACH\EBIAS\EBIAS32.BIN"));
                        if (fileExists == true) // kann nur als EBIAS32 angeschaut werden
                        {
                            // The teleservice viewer needs all three conditions: the CEDP
                            // protocol, an online request (no PathToPartData) and the machine's
                            // teleservice flag. Otherwise EBIAS32Viewer is used.
                            if (protocol == ECfgDriverType.CFG_DRV_CEDP && modelToView.OnlineViewer && modelToView.Machine.Enable_Teleservice_Viewer == true)
                            {
                                retval = new CC100TeleserviceViewer(modelToView);
                            }
                            else
                            {
                                retval = new EBIAS32Viewer(modelToView);
                            }
                        }
                    }
                    break;

                case ECfgMachType.CFG_MACH_FXMAC_CASCADA_CC100:
                    // This type gets EBIASViewer without any file check.
                    retval = new EBIASViewer(modelToView);
                    break;

                //CC300
                case ECfgMachType.CFG_MACH_EDUO_CC300_SC:
                case ECfgMachType.CFG_MACH_EMAC_CC300_SC:
                    // OnlineViewer is a plain bool, so the two branches cover every case: offline
                    // boots the VM, online uses the remote starter.
                    if (modelToView.OnlineViewer == false)
                    {
                        retval = new VMViewer(modelToView);
                    }
                    else if (modelToView.OnlineViewer == true)
                    {
                        retval = new RemoteViewer(modelToView);
                    }
                    break;

                //CC300_VNC
                case ECfgMachType.CFG_MACH_EUROMAP_CC300_VNC_SC:
                    if (modelToView.OnlineViewer == true)
                    {
                        retval = new VncViewer(modelToView);
                    }
                    else
                    {
                        // not supported yet
                        retval = null;
                    }
                    break;
                case ECfgMachType.CFG_MACH_EDUO_CC300_VNC_SC:
                case ECfgMachType.CFG_MACH_EMAC_CC300_VNC_SC:

                    // For these two types, offline requests get VBoxViewer instead of null.
                    if (modelToView.OnlineViewer == true)
                    {
                        retval = new VncViewerCC300(modelToView);
                    }
                    else
                    {
                        retval = new VBoxViewer(modelToView);
                    }
                    break;
            }

            // Types not listed in the switch end here with null.
            return retval;

        }
    }
}
