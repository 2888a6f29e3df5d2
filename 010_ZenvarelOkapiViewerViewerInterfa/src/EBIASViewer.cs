using Zenvarel.Okapi.Logger.Viewer;
using System;
using System.IO;
using System.Text;

namespace Zenvarel.Okapi.Viewer.ViewerInterface
{
    public class EBIASViewer : BaseEbiasViewer
    {
        public EBIASViewer(ViewerModelInformation model)
            : base(model)
        {
        }

        //.\SV <Pfad> <Rechnername> <AccessLevel 0-3> <User>
        //.\SV <Pfad> <Rechnername> <AccessLevel 0-3> <User> <Datensatz>

        protected override string ApplicationName()
        {
            return Path.Combine(modelToView.ViewerExecutionDirectory, "SV.EXE");
        }

        /// <summary>
        /// Example: "&lt;EbiasRootDir&gt;" &lt;MachineId&gt; 2 a_user "&lt;dataset folder
        /// name&gt;". Same as EBIAS32 but without the leading EMS. Offline runs append only the
        /// last folder name of PathToPartData.
        /// </summary>
        protected override string ApplicationArgs()
        {
            // machine id can be null, user name may be null
            int access = modelToView.AccessLevel;
            // A missing user name is passed as an empty argument, so the dataset stays in its place.
            string user = modelToView.UserName ?? "\"\"";
            string cwdir = modelToView.EbiasRootDir;
            StringBuilder strbuArgs = new StringBuilder(200);

            strbuArgs.Append("\"");
            strbuArgs.Append(cwdir);
            strbuArgs.Append("\" ");
            strbuArgs.Append(modelToView.MachineId);
            strbuArgs.Append(" " + access);
            // Spaces become underscores so the user name stays a single argument, e.g. "a user"
            // becomes a_user.
            strbuArgs.Append(" " + user.Replace(' ', '_') + " "); // bugfix, whitespace was introducing bugs

            // in case of offline machine, there had to be a copy of their partdata, so pass it along
            // otherwise let ebias do the job
            if (!Online)
            {
                // using backup/restore logic
                String datasetDirName = modelToView.PathToPartData;
                DirectoryInfo dirInfo = new DirectoryInfo(datasetDirName);
                strbuArgs.Append("\"" + dirInfo.Name + "\"");
            }

            ViewerLogger.Instance.LogInfo(LogFormat.Message("Arguments for EBIAS Viewer: " + strbuArgs.ToString(),
                "ApplicationArgs()"));
            return strbuArgs.ToString();
        }

        protected override string GetIP()
        {
            return modelToView.Machine.PortConf.IpAddress;
        }
    }

}
