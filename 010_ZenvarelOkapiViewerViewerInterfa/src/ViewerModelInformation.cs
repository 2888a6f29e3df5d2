/*
 * Carries the parameters of one viewer request: directories, user, access level, machine id, part
 * data paths and the factory configuration. From these it derives the machine entry, the machine
 * folders, the dataset name and the online mode. An empty PathToPartData means an online request.
 * A set one means offline use of a local dataset whose folder name is the dataset name. The
 * derived properties are recomputed on each read.
 */
using Zenvarel.Okapi.Configuration.SerializeModel;
using Zenvarel.Okapi.Viewer.Settings;
using System;
using System.IO;
using System.Xml.Serialization;

namespace Zenvarel.Okapi.Viewer.ViewerInterface
{
    public class ViewerModelInformation
    {
        private const string MACHINESFOLDERNAME = "MACHINES";

        /// <summary>
        /// Captured when the object is created, so later changes of the process current directory
        /// do not affect it.
        /// </summary>
        private string viewerExecutionDirectory = System.Environment.CurrentDirectory;
        private int accessLevel = 0;
        private string userName = "ZenvarelViewer";

        private string ebiasRootDir = null;
        private string localEbiasRootDir = null;
        private string machineId = String.Empty;
        private string pathToPartData = null;
        private string pathToPartData_Temp = null;
        private string responseId = null;
        private Zenvarel.Okapi.Configuration.SerializeModel.e_factoryConfiguration eFacConfig = null;

        public ViewerModelInformation(
        )
        {
            
        }

        public string ViewerExecutionDirectory
        {
            get { return viewerExecutionDirectory; }
            set { viewerExecutionDirectory = value; }
        }

        public int AccessLevel
        {
            get { return accessLevel; }
            set { accessLevel = value; }
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public string EbiasRootDir
        {
            get { return ebiasRootDir; }
            set { ebiasRootDir = value; }
        }

        public string LocalEbiasRootDir
        {
            get { return localEbiasRootDir; }
            set { localEbiasRootDir = value; }
        }

        public string MachineId
        {
            get { return machineId; }
            set { machineId = value; }
        }

        public string PathToPartData
        {
            get { return pathToPartData; }
            set { pathToPartData = value; }
        }


        public string PathToPartData_Temp
        {
            get { return pathToPartData_Temp; }
            set { pathToPartData_Temp = value; }
        }

        /// <summary>
        /// Returns the last segment of PathToPartData when that directory exists, e.g.
        /// C:\Parts\PART1 gives PART1. Returns null when the path is unset, empty or missing on
        /// disk.
        /// </summary>
        public string DatasetName
        {
            get
            {
                if (pathToPartData != null &&
                    pathToPartData != String.Empty &&
                    Directory.Exists(pathToPartData) == true)
                {
                    return new DirectoryInfo(pathToPartData).Name;
                }
                return null;
            }
        }

        public string ResponseId
        {
            get { return responseId; }
            set { responseId = value; }
        }

        public e_factoryConfiguration EFacConfig
        {
            get { return eFacConfig; }
            set { eFacConfig = value; }
        }

        /// <summary>
        /// Searches every gateway's machines in order for the first exact, case-sensitive MachineId
        /// match. Returns null for an empty id or when nothing matches. EFacConfig must be set
        /// before this is read with a non-empty id.
        /// </summary>
        public Zenvarel.Okapi.Configuration.SerializeModel.Machine Machine
        {
            get
            {
                if (machineId != null &&
                    machineId != String.Empty)
                {
                    foreach (Zenvarel.Okapi.Configuration.SerializeModel.Gateway tmpGtw in EFacConfig.Gateways)
                    {
                        foreach (Zenvarel.Okapi.Configuration.SerializeModel.Machine machine in tmpGtw.Machines)
                        {
                            if (machine.MachineId == machineId)
                            {
                                return machine;
                            }
                        }
                    }
                }

                return null;
            }
        }

        public string PathToMachineFolder
        {
            get
            {
                // Example: EbiasRootDir \\srv\ebias and id 4711 give \\srv\ebias\MACHINES\4711.
                // Path.Combine throws ArgumentNullException while EbiasRootDir is still null.
                return Path.Combine(Path.Combine(EbiasRootDir, MACHINESFOLDERNAME), machineId);
            }
        }

        public string PathToLocalMachineFolder
        {
            get
            {
                // Same layout under LocalEbiasRootDir; ViewerFactory looks for the EBIAS files
                // below this folder.
                return Path.Combine(Path.Combine(LocalEbiasRootDir, MACHINESFOLDERNAME), machineId);
            }
        }

        /// <summary>
        /// Unlike DatasetName, this does not check that the folder exists; any non-empty path
        /// counts as offline.
        /// </summary>
        public bool OnlineViewer
        {
            get
            {
                if (pathToPartData == null ||
                    pathToPartData == String.Empty)
                {
                    return true; // angeben welche files geladen werden müssen.
                }

                return false; // Datei liegt lokal und kann geöffnet werden.
            }
        }

    }
}
