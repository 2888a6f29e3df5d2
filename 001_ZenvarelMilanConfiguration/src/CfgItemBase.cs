using System;
using System.Collections;
using Zenvarel.Milan.Tools;

namespace Zenvarel.Milan.Configuration
{
	/// <summary>
	/// Node of the configuration tree; ReadIni and WriteIni walk m_childs depth-first in insertion
	/// order.
	/// </summary>
	public abstract class CfgItemBase
	{
        /// <summary>
        /// Returned by CfgConfiguration.GetXfiPathOfStation when no station matches.
        /// </summary>
        public const String CFG_INHERITED = "INHERITED";

        protected TooIniFile m_tooIniFile;
        protected ArrayList m_childs = new ArrayList();

        protected CfgItemBase(TooIniFile tooIniFile)
        {
            // May be null, as for the CfgConfiguration root; GetLabel allows for it, while
            // GetIniFile then throws.
            m_tooIniFile = tooIniFile;
        }

        public CfgItemValue GetItemValue(ECfgItemId eItemId)
        {
            // Every child is cast to CfgItemValue, so on a node holding other child types this
            // throws InvalidCastException; returns the first match or null.
            foreach(CfgItemValue cfgItemValue in m_childs)
            {
                if( cfgItemValue.GetItemId() == eItemId )
                {
                    return cfgItemValue;
                }
            }

            return null;
        }

        /// <summary>
        ///  Read variables from ini file
        /// </summary>
        internal virtual void ReadIni()
        {
            foreach (CfgItemBase item in m_childs)
            {
                item.ReadIni();
            }
        }

        /// <summary>
        /// Write variables to ini file.
        /// </summary>
        internal virtual void WriteIni()
        {
            foreach (CfgItemBase item in m_childs)
            {
                item.WriteIni();
            }
        }



        /// <summary>
        /// Return file name of ini file including path.
        /// </summary>
        /// <returns>ini file name including path</returns>
        public String GetIniFile()
        {
            return m_tooIniFile.GetIniFile();
        }

        /// <summary>
        /// Returns access to ini file object.
        /// </summary>
        /// <returns>ini file access</returns>
        public TooIniFile GetTooIniFile()
        {
            return m_tooIniFile;
        }

        /// <summary>
        /// Return child items of this holder.
        /// </summary>
        /// <returns>child items of this holder</returns>
        public ArrayList GetChilds()
        {
            // Returns the live list; callers that add or remove entries change the tree directly.
            return m_childs;
        }

        /// <summary>
        /// Returns a string representation which is used in the tree representation in wizard.
        /// </summary>
        public virtual String GetLabel()
        {
            if ( m_tooIniFile != null )
            {
                return GetIniFile();
            }
            return "No Text";
        }
	}
}
