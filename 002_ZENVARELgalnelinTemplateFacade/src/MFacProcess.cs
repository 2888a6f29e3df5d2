/*
 * Declares static process hooks for start, stop, logging, termination and init, all with empty
 * bodies, so calling any of them has no effect.
 */
using ZENVAREL.galnelin.Template.Logging;
using Zenvarel.Milan.Configuration;
using ZENVAREL.galnelin.Template.Base;


// ReSharper disable once CheckNamespace
namespace ZENVAREL.galnelin.Template.Facade
{
    public class MFacProcess
    {
        public static void Start()
        {
        }

        public static void Stop()
        {
        }

        public static void WriteLog(string sLocation, string sDescr)
        {
        }

        public static void WriteLog(string sLocation)
        {
        }

        /// <summary>
        /// Neither Terminate overload ends the process or logs anything.
        /// </summary>
        public static void Terminate(string sLocation, string sDescr)
        {
        }

        public static void Terminate(string sLocation)
        {
        }

        public static void Init(string pszAppName, string sStationId)
        {
        }
    }
}
