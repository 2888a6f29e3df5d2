/*
 * Holds one application entry for XML serialization: whether it is active, its name, file name,
 * arguments, type and whether it runs as a service. XmlSerializer writes the public properties as
 * elements in their Order values 0 to 5. AppType and AppType_ForUse read and write the same field,
 * so a value set through either is seen by the other.
 */
using System;
using System.Xml.Serialization;

namespace Zenvarel.Okapi.Configuration.SerializeModel
{
    public class ApplicationService
    {
        #region Private
        bool isActive;
        string appName;
        string appFileName;
        string appArgs;
        bool asService;
        /// <summary>
        /// Starts as an empty string, unlike the other string fields, which stay null until set.
        /// </summary>
        string appType = String.Empty;
        #endregion

        #region Public
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances when reading
        /// XML.
        /// </summary>
        public ApplicationService()
        {
        }

        [XmlElement(Order = 0)]
        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                isActive = value;
            }
        }

        [XmlElement(Order = 1)]
        public string AppName
        {
            get
            {
                return appName;
            }
            set
            {
                appName = value;
            }
        }

        [XmlElement(Order = 2)]
        public string AppFileName
        {
            get
            {
                return appFileName;
            }
            set
            {
                appFileName = value;
            }
        }

        [XmlElement(Order = 3)]
        public string AppArgs
        {
            get
            {
                return appArgs;
            }
            set
            {
                appArgs = value;
            }
        }

        [XmlElement(Order = 4)]
        public string AppType
        {
            get
            {
                return appType;
            }
            set
            {
                appType = value;
            }
        }

        /// <summary>
        /// XmlIgnore keeps this alias out of the XML, so the shared field is written once, as
        /// AppType.
        /// </summary>
        [XmlIgnore]
        public string AppType_ForUse
        {
            get
            {
                return appType;
            }
            set
            {
                appType = value;
            }
        }

        /// <summary>
        /// Order 5 puts AsService after AppType in the XML, though its field is declared earlier.
        /// </summary>
        [XmlElement(Order = 5)]
        public bool AsService
        {
            get
            {
                return asService;
            }
            set
            {
                asService = value;
            }
        }
        #endregion
    }
}
