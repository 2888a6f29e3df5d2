/*
 * Holds one file name without extension, set once by the constructor. Reading it back throws when
 * the constructor was given null, and nothing else is stored.
 */
using Zenvarel.Milan.Configuration;
using Zenvarel.Milan.Tools;
using ZENVAREL.galnelin.Template.ConfigurationApp;
using System;

namespace ZENVAREL.galnelin.Template.Parts
{
  public class CorruptedPartItem
  {
    protected string m_sFileNameWithoutExtension = null;

    public CorruptedPartItem(string sFileNameWithoutExtension)
    {
      m_sFileNameWithoutExtension = sFileNameWithoutExtension;
    }

    public string GetFileNameWithoutExtension()
    {
      if (m_sFileNameWithoutExtension != null)
      {
        return m_sFileNameWithoutExtension;
      }
      else
      {
        throw new Exception("m_sFileNameWithoutExtension is null");
      }
    }
  }
}
