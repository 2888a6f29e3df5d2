using System;
using System.Collections.Generic;
using System.IO;


// ReSharper disable once CheckNamespace
namespace ZENVAREL.galnelin.Template.Facade
{
    public class MFacCommandLine
    {
        protected string m_sEmsPath;
        protected string m_sStationId = "*";
        protected bool m_bIncludingWebService = false;
        protected bool m_bIncludingManagementWebService = false;
        protected string m_sXFiPath = "";
        protected string m_sXFiExeSourceName = "xfi";
        protected bool m_bWebItemSupervisionEnabled = false;
        protected bool m_bE63SupervisonEnabled = false;
        protected bool m_bIsUpdateXmlMode = false;

        /// <summary>
        /// Parses one command line string such as 7 "c:\my ems" against the application base
        /// directory: spaces inside double quotes do not split it.
        /// </summary>
        public MFacCommandLine(string sCommandLine) : this(SplitCommandLine(sCommandLine), AppDomain.CurrentDomain.BaseDirectory)
        {
        } // MFacCommandLine

        private static string[] SplitCommandLine(string sCommandLine)
        {
            var sTokens = new List<string>();
            string sToken = "";
            bool bInsideQuotes = false;
            foreach (char c in sCommandLine)
            {
                if (c == '"')
                {
                    bInsideQuotes = !bInsideQuotes;
                }
                else if (c == ' ' && !bInsideQuotes)
                {
                    if (sToken != "")
                    {
                        sTokens.Add(sToken);
                    }
                    sToken = "";
                }
                else
                {
                    sToken += c;
                }
            }
            if (bInsideQuotes)
            {
                throw new Exception("Odd number of quotes in parameters!");
            }
            if (sToken != "")
            {
                sTokens.Add(sToken);
            }
            return sTokens.ToArray();
        } // SplitCommandLine

        /// <summary>
        /// Rejoins arguments that were split at spaces inside quotes, then classifies each token. A
        /// later token of the same kind overwrites an earlier one.
        /// </summary>
        public MFacCommandLine(string[] args, string sApplicationPath)
        {
            //
            // Quotes will be preserved as string markers but the spaces inside there are preserved as well.
            // This is important for paths that may contain spaces inside.
            //
            var sLiterals = new List<string>();
            bool bInsideLiteral = false;
            string sLiteral = "";
            foreach (string sArg in args)
            {
                if (!bInsideLiteral)
                {
                    // The opening quote is dropped. The literal closes at the token that ends in a
                    // quote, which may be this one, so "\"c:\ems\"" gives c:\ems.
                    if (sArg.Length > 1 && sArg.StartsWith("\"") && sArg.EndsWith("\""))
                    {
                        sLiterals.Add(sArg.Substring(1, sArg.Length - 2));
                    }
                    else if (sArg.StartsWith("\""))
                    {
                        sLiteral = sArg.Substring(1);
                        bInsideLiteral = true;
                    }
                    else
                    {
                        sLiterals.Add(sArg);
                    }
                }
                else
                {
                    if (sArg.EndsWith("\""))
                    {
                        // Pieces are rejoined with a single space, so ["\"c:\my", "dir\""] gives
                        // "c:\my dir". Runs of spaces collapse to one.
                        sLiteral += " ";
                        sLiteral += sArg.Substring(0, sArg.Length - (1));
                        sLiterals.Add(new string(sLiteral.ToCharArray()));
                        bInsideLiteral = false;
                    }
                    else
                    {
                        sLiteral += " ";
                        sLiteral += sArg;
                    }
                }
            }

            // An opening quote with no closing token aborts construction.
            if (bInsideLiteral)
            {
                throw new Exception("Odd number of quotes in parameters!");
            }

            //
            // Parse the literals
            //
            m_sEmsPath = @"c:\zenvarel\ems\";
            foreach (string sLit in sLiterals)
            {
                // Any unsigned 32-bit number is a station id, normalised by ToString, so "007"
                // becomes "7". Negative or too large numbers fall through to path handling.
                if (UInt32.TryParse(sLit, out var nStationId) == true)
                {
                    m_sStationId = nStationId.ToString();
                    continue;
                }

                if (sLit == "*")
                {
                    m_sStationId = sLit;
                    continue;
                }

                // Including web service
                if (sLit.ToLower() == "webservice")
                {
                    m_bIncludingWebService = true;
                    continue;
                }

                // Including e63
                if (sLit.ToLower() == "e63")
                {
                    m_bE63SupervisonEnabled = true;
                    continue;
                }

                // Including management web service
                if (sLit.ToLower() == "managementservice")
                {
                    m_bIncludingManagementWebService = true;
                    continue;
                }

                // Use web item folders
                if (sLit.ToLower() == "webitems")
                {
                    m_bWebItemSupervisionEnabled = true;
                    continue;
                }

                // Start a limited process for updating xml's
                if (sLit.ToLower() == "updatexml")
                {
                    m_bIsUpdateXmlMode = true;
                    continue;
                }

                // path or xfi executable
                if (Path.GetFileName(sLit).Contains(".exe") == false)
                {
                    if (!Path.IsPathRooted(sLit))
                    {
                        m_sEmsPath = Path.Combine(sApplicationPath, sLit);
                    }
                    else
                    {
                        m_sEmsPath = sLit;
                    }

                    if (!m_sEmsPath.EndsWith(@"\"))
                    {
                        m_sEmsPath += @"\";
                    }
                }
                else
                {
                    // Exe tokens without a directory part are ignored. Relative ones resolve
                    // against the environment path known so far, so a path token must come first
                    // to take effect. With the default, "bin\xfi2.exe" gives "c:\zenvarel\ems\bin\"
                    // and source name "xfi2".
                    if (Path.GetDirectoryName(sLit) != "" &&
                        Path.GetFileNameWithoutExtension(sLit) != "")
                    {
                        string sTempPath;
                        if (!Path.IsPathRooted(sLit))
                        {
                            sTempPath = Path.Combine(m_sEmsPath, sLit);
                        }
                        else
                        {
                            sTempPath = sLit;
                        }

                        m_sXFiPath = Path.GetDirectoryName(sTempPath);
                        if (!m_sXFiPath.EndsWith(@"\"))
                        {
                            m_sXFiPath += @"\";
                        }

                        m_sXFiExeSourceName = Path.GetFileNameWithoutExtension(sTempPath);
                    }
                }
            }

            // Without an exe token with a directory, the helper path is the final environment
            // path, also when there are no arguments at all.
            if (m_sXFiPath == "")
            {
                m_sXFiPath = m_sEmsPath;
            }
        }

        // Environment directory
        public string GetEmsPath()
        {
            return m_sEmsPath;
        } // GetEmsPath

        /// <summary>
        /// Fixed text. Constructor problems surface only as the exception thrown above.
        /// </summary>
        public string GetErrorText()
        {
            return "ErrorText";
        }

        /// <summary>
        /// Always false.
        /// </summary>
        public bool IsError()
        {
            return false;
        } // IsError
        public bool IsUpdateXmlMode()
        {
            return m_bIsUpdateXmlMode;
        }

        public string GetStationId()
        {
            return m_sStationId;
        } // GetStationId

        public bool GetIncludingWebService()
        {
            return m_bIncludingWebService;
        } // GetIncludingWebService
        public bool GetIncludingManagementWebService()
        {
            return m_bIncludingManagementWebService;
        }
        public string GetXFiPath()
        {
            return m_sXFiPath;
        } // GetXFiPath

        public string GetXFiExeSourceName()
        {
            return m_sXFiExeSourceName;
        } // GetXFiExeSourceName

        public bool IsWebItemSupervisionEnabled()
        {
            return m_bWebItemSupervisionEnabled;
        } // IsWebItemSupervisionEnabled
        public bool IsE63SupervisionEnabled()
        {
            return m_bE63SupervisonEnabled;
        } // IsE63SupervisionEnabled
    } // MFacCommandLine
}
