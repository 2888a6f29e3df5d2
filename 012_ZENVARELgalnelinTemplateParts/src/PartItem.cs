/*
 * Describes one part found on a machine: a file with a special extension, a sync lock file, a part
 * file, or a folder holding exactly one part file. The constructor derives the file name, the name
 * without extension, a description and the Windows and consistency flags from the path, the
 * machine type and the configuration. The name and folder getters throw when their value was never
 * derived. Callers later set size, change time, completion and a same-size count, and instances
 * sort by name without extension.
 */
using Zenvarel.Milan.Configuration;
using Zenvarel.Milan.Tools;
using ZENVAREL.galnelin.Template.ConfigurationApp;
using System;
using System.IO;

namespace ZENVAREL.galnelin.Template.Parts
{
  public class PartItem : IComparable<PartItem>
  {
    protected string m_sFileName = null;
    protected string m_sFileNameWithoutExtension = null;
    protected string m_sFolder = null;
    protected string m_sDescr = "";
    /// <summary>
    /// Size set from outside through SetSize, kept apart from m_uFileSize, which only the
    /// constructor sets.
    /// </summary>
    protected long m_lSize = 0;
    protected DateTime m_dtChangeTime;
    protected bool m_bIsCompleted = false;
    protected bool m_bIsConsistent = true;
    /// <summary>
    /// Counts IncrSameSizeCounter calls since the last ResetSameSizeCounter;
    /// IsSameSizeCounterReachedTarget is true from three on.
    /// </summary>
    protected uint m_uSameSizeCounter = 0;
    protected bool m_bIsWindowsConform = true;
    protected bool m_bIsSyncLockFile;
    protected string m_sSpecialExtension;
    protected bool m_bHashTagChanged = false;
    protected uint m_uFileSize = 0;
    /// <summary>
    /// Part extensions for the machine type, filled only when no special extension is given; it
    /// stays null otherwise.
    /// </summary>
    protected string[] m_saPartNameExt;
    protected ECfgMachType m_eMachType;

    /// <summary>
    /// Uses culture-sensitive String.Compare on the names without extension, and throws when either
    /// name was never derived.
    /// </summary>
    public int CompareTo(PartItem other)
    {
      int iRet = String.Compare(GetFileNameWithoutExtension(), other.GetFileNameWithoutExtension());
      return iRet;
    }

    /// <summary>
    /// sFolder is the full path of the entry, either a file or a folder. A non-empty special
    /// extension takes a short path that only cuts that extension off; otherwise the name is
    /// derived in stages, and each later stage overrides the earlier ones.
    /// </summary>
    public PartItem(string sFolder, DateTime dtChangeTime, ECfgMachType eMachType, bool bIsSyncLockFile, string sSpecialExtension, bool bIsHashTagChanged, uint uFileSize)
    {
      m_uFileSize = uFileSize;
      m_eMachType = eMachType;
      m_sSpecialExtension = sSpecialExtension;
      m_bHashTagChanged = bIsHashTagChanged;

      if (m_sSpecialExtension.Length > 0)
      {
        m_sFileName = Path.GetFileName(sFolder);
        // Cuts by length only, without checking that the name really ends in the extension:
        // "job.abc" with "abc" gives "job".
        m_sFileNameWithoutExtension = m_sFileName.Substring(0, m_sFileName.Length - ("." + m_sSpecialExtension).Length);
        m_dtChangeTime = dtChangeTime;

        if (m_sFileNameWithoutExtension != null)
        {
          m_sDescr = m_sFileNameWithoutExtension;
        }

        if (m_sFolder != null)
        {
          m_sDescr += "(" + m_sFolder + ")";
        }
        else
        {
          m_sDescr += "(<ftp_location>)";
        }
      }
      else
      {
        m_bIsSyncLockFile = bIsSyncLockFile;
        if (bIsSyncLockFile)
        {
          // The lock extension comes from the general settings, and the name loses "." plus that
          // extension, so "job.lock" with "lock" gives "job".
          string sEmsPath = CfgStartOptions.GetSingleton().EmsPath;
          string sFileExtensionForSynchronizationLock = CfgConfiguration.GetSingleton(sEmsPath).GetGeneralAttributes().GetItemValue(ECfgItemId.ftpSynchronizationLockExtension).GetAsString();
          m_sFileName = Path.GetFileName(sFolder);
          m_sFileNameWithoutExtension = m_sFileName.Substring(0, m_sFileName.Length - ("." + sFileExtensionForSynchronizationLock).Length);
        }
        m_dtChangeTime = dtChangeTime;

        // Types outside these cases get an empty list, so no name is derived from extensions for
        // them.
        switch (eMachType)
        {
          case ECfgMachType.CC300:
          case ECfgMachType.Gatewave:
            m_saPartNameExt = new string[1];
            m_saPartNameExt[0] = CfgDefines.CC300_EXTENSION;
            break;
          case ECfgMachType.CC200touch:
          case ECfgMachType.CC200touch_Gen2:
            m_saPartNameExt = new string[2];
            m_saPartNameExt[0] = CfgDefines.CC200_EXTENSION_NEW;
            m_saPartNameExt[1] = CfgDefines.CC200_EXTENSION_OLD;
            break;

          case ECfgMachType.LC200:
            m_saPartNameExt = new string[1];
            m_saPartNameExt[0] = CfgDefines.LC200_EXTENSION;
            break;

          default:
            m_saPartNameExt = new string[0];
            break;
        }

        // A path ending in a part extension gives both names; if several extensions match, the
        // last one in the list wins.
        foreach (string sExt in m_saPartNameExt)
        {
          if (sFolder.ToLower().EndsWith("." + sExt))
          {
            m_sFileName = Path.GetFileName(sFolder);
            m_sFileNameWithoutExtension = m_sFileName.Substring(0, m_sFileName.Length - ("." + sExt).Length);
          }
        }

        uint uCounter = 0;
        // A folder path overrides the names: the folder name becomes the part name and the single
        // file inside with a part extension becomes the file name. A second such file throws, and
        // a folder without one leaves m_sFileName as it was.
        if (Directory.Exists(sFolder))
        {
          if ((File.GetAttributes(sFolder) & FileAttributes.Directory) == FileAttributes.Directory)
          {
            m_sFileNameWithoutExtension = Path.GetFileName(sFolder);
            m_sFolder = sFolder;
            string[] saFilesInSFolder = Directory.GetFiles(sFolder);
            foreach (string sFile in saFilesInSFolder)
            {
              foreach (string sExt in m_saPartNameExt)
              {
                if (sFile.ToLower().EndsWith("." + sExt))
                {
                  if (++uCounter > 1)
                  {
                    throw new Exception("PartItem is inconsistent, contains more then one part files");
                  }
                  m_sFileName = Path.GetFileName(sFile);
                }
              }
            }
          }
        }

        // Windows drops trailing spaces and dots from names, so a base name ending in either is
        // flagged: "job..ext" with extension "ext" leaves "job.", which is not conform.
        foreach (string sExt in m_saPartNameExt)
        {
          if (m_sFileName != null)
          {
            if (m_sFileName.ToLower().EndsWith("." + sExt))
            {
              string sTemp = m_sFileName.Substring(0, m_sFileName.Length - ("." + sExt).Length);
              if (sTemp.EndsWith(" ") || sTemp.EndsWith("."))
              {
                m_bIsWindowsConform = false;
              }
            }
          }
        }

        // For these types the file name has to begin with the part name; a folder "job" holding
        // "job.ext" stays consistent, one holding "old.ext" does not.
        switch (eMachType)
        {
          case ECfgMachType.CC200touch:
          case ECfgMachType.CC200touch_Gen2:
          case ECfgMachType.LC200:
            if (m_sFileName.IndexOf(m_sFileNameWithoutExtension) != 0)
            {
              m_bIsConsistent = false;
            }
            break;
        }

        // The description is the part name followed by the folder in brackets, or
        // "(<ftp_location>)" when no local folder was found.
        if (m_sFileNameWithoutExtension != null)
        {
          m_sDescr = m_sFileNameWithoutExtension;
        }

        if (m_sFolder != null)
        {
          m_sDescr += "(" + m_sFolder + ")";
        }
        else
        {
          m_sDescr += "(<ftp_location>)";
        }
      }
    }

    /// <summary>
    /// File size in Byte
    /// </summary>
    public uint GetFileSize()
    {
      return m_uFileSize;
    }

    public void ClrConsistent()
    {
      m_bIsConsistent = false;
    }

    public bool IsConsistent()
    {
      return m_bIsConsistent;
    }

    public bool IsSyncLockFile()
    {
      return m_bIsSyncLockFile;
    }

    public bool IsHashTagChanged()
    {
      return m_bHashTagChanged;
    }

    public bool IsWindowsConform()
    {
      return m_bIsWindowsConform;
    }

    /// <summary>
    /// Returns everything after the part name and one separator character, so "job.ext" with "job"
    /// gives "ext"; this assumes the file name starts with the part name.
    /// </summary>
    public string GetExtension()
    {
      if (m_sFileName == null || m_sFileNameWithoutExtension == null)
      {
        throw new Exception("m_sFileName == null || m_sFileNameWithoutExtension == null");
      }

      return m_sFileName.Substring(m_sFileNameWithoutExtension.Length + 1);
    }

    public string GetFileName()
    {
      if (m_sFileName != null)
      {
        return m_sFileName;
      }
      else
      {
        throw new Exception("m_sFileName is null");
      }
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

    public string GetFolder()
    {
      if (m_sFolder != null)
      {
        return m_sFolder;
      }
      else
      {
        throw new Exception("m_sFolder is null");
      }
    }

    public string GetDescr()
    {
      return m_sDescr;
    }

    public string GetSpecialExtension()
    {
      return m_sSpecialExtension;
    }

    public ECfgMachType GetCfgMachType()
    {
      return m_eMachType;
    }

    public void SetSize(long lSize)
    {
      m_lSize = lSize;
    }

    public long GetSize()
    {
      return m_lSize;
    }

    public DateTime GetChangeTime()
    {
      return m_dtChangeTime;
    }

    /// <summary>
    /// The year stays the literal "yyyy", followed by month, day, "T", hour, minute and second, two
    /// digits each: 5 March 14:07:09 gives "yyyy0305T140709".
    /// </summary>
    public string GetChangeTimeAsStringWithoutYear()
    {
      string sRet = "yyyy";
      sRet += m_dtChangeTime.Month.ToString("D2");
      sRet += m_dtChangeTime.Day.ToString("D2");
      sRet += "T";
      sRet += m_dtChangeTime.Hour.ToString("D2");
      sRet += m_dtChangeTime.Minute.ToString("D2");
      sRet += m_dtChangeTime.Second.ToString("D2");

      return sRet;
    }

    public void SetChangeTime(DateTime dt)
    {
      m_dtChangeTime = dt;
    }

    public bool IsCompleted()
    {
      return m_bIsCompleted;
    }

    public void SetCompleted()
    {
      m_bIsCompleted = true;
    }

    public void IncrSameSizeCounter()
    {
      ++m_uSameSizeCounter;
    }

    public void ResetSameSizeCounter()
    {
      m_uSameSizeCounter = 0;
    }

    /// <summary>
    /// True once IncrSameSizeCounter has been called three times since the last reset.
    /// </summary>
    public bool IsSameSizeCounterReachedTarget()
    {
      return (m_uSameSizeCounter >= 3);
    }
  }
}
