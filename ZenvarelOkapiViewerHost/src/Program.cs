using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Zenvarel.Okapi.Configuration.SerializeModel;
using Zenvarel.Okapi.Viewer.Settings;
using Zenvarel.Okapi.Viewer.ViewerInterface;

namespace Zenvarel.Okapi.Viewer.Host
{
    /// <summary>
    /// Example host of the viewer library: opens the viewer for one machine of a plant
    /// configuration, waits in its message loop until the viewer has finished and tells whether
    /// offline data changed. Arguments: &lt;e_factoryConfiguration.xml&gt; &lt;machine id&gt;
    /// &lt;viewer program folder&gt; &lt;EBIAS root folder&gt; [&lt;part data folder&gt; for offline viewing]
    /// </summary>
    class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            ViewerModelInformation model = new ViewerModelInformation();
            using (FileStream stream = File.OpenRead(args[0]))
            {
                model.EFacConfig = (e_factoryConfiguration)new XmlSerializer(typeof(e_factoryConfiguration)).Deserialize(stream);
            }
            model.MachineId = args[1];
            model.ViewerExecutionDirectory = args[2];
            model.EbiasRootDir = args[3];
            model.LocalEbiasRootDir = args[3];
            if (args.Length > 4)
            {
                model.PathToPartData = args[4];
            }

            IViewer viewer = ViewerFactory.GetViewer(model);
            if (viewer == null)
            {
                Console.WriteLine("No viewer for machine " + model.MachineId);
                return 1;
            }
            Console.WriteLine("Viewer: " + viewer.GetType().Name);
            viewer.Finished += (sender, e) =>
            {
                Console.WriteLine("Finished, changed: " + viewer.HasChanged());
                Application.Exit();
            };
            try
            {
                viewer.Start();
            }
            catch (ViewerException ex)
            {
                Console.WriteLine("Viewer failed: " + ex.Message);
                return 2;
            }
            Application.Run();
            return 0;
        } // Main
    }
}
