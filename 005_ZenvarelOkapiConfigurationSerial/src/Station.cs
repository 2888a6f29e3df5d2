/*
 * Station pairs an integer station id with a path-and-filename string, each behind a plain
 * read-write property.
 */
using System;
using Zenvarel.Milan.Configuration;

namespace Zenvarel.Okapi.Configuration.SerializeModel
{
    public class Station
    {
        private Int32 stationId;

        // part of xfi_path_and_filename ini parameter
        private String xfi_Path_And_Filename = "INHERITED";

        public Station() {   }

        public Int32 StationId
        {
            get { return stationId; }
            set { stationId = value; }
        }

        /// <summary>
        /// Defaults to the literal "INHERITED" until set, while StationId defaults to 0.
        /// </summary>
        public String XFI_Path_And_Filename
        {
            get { return xfi_Path_And_Filename; }
            set { xfi_Path_And_Filename = value; }
        }
    }
}
