using System;
using System.Reflection;
using System.Threading;
using ZENVAREL.galnelin.Template.ConfigurationApp;
using ZENVAREL.galnelin.Template.Facade;

namespace ZENVAREL.galnelin.Template.Service
{
    /// <summary>
    /// Console host of the synchronizer service: starts the core through FacadeService, restarts
    /// it when a restart condition holds and stops it when a line is entered or the input ends.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine(FacadeService.Start(ConfigurationApi.GetVersion(Assembly.GetExecutingAssembly().GetName().Version)));

            Thread input = new Thread(() => Console.ReadLine());
            input.IsBackground = true;
            input.Start();
            int iSampleRate_ms = (int)ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).TimingRestartSynchronizer.SampleRate_sec * 1000;
            while (!input.Join(iSampleRate_ms))
            {
                if (FacadeService.IsRestartSynchronizerConditionActive() ||
                    FacadeService.IsRestartSynchronizerSilvesterConditionActive() ||
                    FacadeService.IsRestartSynchronizerMemoryCheckConditionActive())
                {
                    Console.WriteLine(FacadeService.Restart());
                }
            }

            Console.WriteLine(FacadeService.Stop());
        } // Main
    }
}
