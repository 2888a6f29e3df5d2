/*
 * Declares the operations every FTP-style parts source has to provide, plus PartDetails, which
 * describes one listed part. PartDetails is built either from values already known or from one
 * line of a Unix-style FTP directory listing. The second path reads the erasable flag from the
 * permission column, the name and size by splitting on whitespace, and the change time from the
 * date columns. Both constructors read the write-flag index from the settings for all machines.
 */
using Zenvarel.Milan.Configuration;
using Zenvarel.Milan.Tools;
using ZENVAREL.galnelin.Template.ConfigurationApp;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ZENVAREL.galnelin.Template.Parts
{
  internal abstract class PartsBaseFtp : PartsBase
  {
    abstract public string[] GetPartFiles(out bool bSuccess);
    abstract public bool IsAccessAvailable();
    abstract public PartDetails[] GetPartFilesDetails(string sSpecialExt, out CfgDefines.ECC200DataRecoderActivityStatus eCC200DataRecoderActivityStatus);
    abstract public PartsFtpFile GetPartFile(string sFileName);
    abstract public bool Copy2FtpServer(string sourceFolder);
    abstract public void CopyFromFtpServer(string sFileName, string destinationFolder);
    abstract public void DeletePartItem(string sFileName);
    abstract public bool IsDataRecorderActive(out string sReason);
    abstract public DateTime GetChangeTime(string sFileName);

    public PartsBaseFtp(CfgMachineAttributes machineAttributes, CfgPortAttributes portAttributes, string sMachinePath, string sRoleName, string sPathName)
      : base(machineAttributes, portAttributes, sMachinePath, sRoleName, sPathName)
    {
    }
  }

  internal class PartDetails
  {
    protected string m_sPartFile;
    protected DateTime m_dateTime;
    protected bool m_bIsFileErasable = false;
    /// <summary>
    /// Index of the first 'w' that makes a listed part erasable, from the settings (2 by default:
    /// "-rw-r--r--" is erasable and "-r--rw----" is not).
    /// </summary>
    protected uint m_uIndexOfWritePermissionFlag = 2;
    protected bool m_bIsSyncLockFile = false;
    protected bool m_bIsHasTagChanged = false;
    protected uint m_uFileSize = 0;

    /// <summary>
    /// Used when name, erasable flag and write time are already known; the size stays 0 here.
    /// </summary>
    public PartDetails(string sPartFile, bool bIsFileErasable, DateTime lastWriteTime)
    {
      m_dateTime = lastWriteTime;
      m_sPartFile = sPartFile;

      m_uIndexOfWritePermissionFlag = ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).General.IndexOfWritePermissionFlag;

      m_bIsFileErasable = bIsFileErasable;
    }

    /// <summary>
    /// ftpDetails is one listing line such as "-rw-r--r-- 1 user group 1234 Mar 5 14:07 job.ext".
    /// Directory lines throw, and so do lines with fewer than eight fields or a size that is not a
    /// number.
    /// </summary>
    public PartDetails(string ftpDetails, bool bIsSyncLockFile)
    {
      m_bIsSyncLockFile = bIsSyncLockFile;
      m_uIndexOfWritePermissionFlag = ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).General.IndexOfWritePermissionFlag;

      // A line without any 'w' gives -1 and is never erasable.
      if (ftpDetails.IndexOf('w') == m_uIndexOfWritePermissionFlag)
      {
        m_bIsFileErasable = true;
      }

      bool bIsFile;
      bool bIsHashTagChanged = false;
      ParseFtpEntry(ftpDetails, out m_sPartFile, out bIsFile, out bIsHashTagChanged);
      m_bIsHasTagChanged = bIsHashTagChanged;

      if (bIsFile != true)
      {
        throw new Exception("Ftp parser error: no file found");
      }

      // Splitting on single spaces leaves empty entries between padded columns; once they are
      // removed, fields 5 to 7 are month, day and time or year, "Mar 5 14:07" in the example.
      string[] saFtpDetails = ftpDetails.Split(' ');
      List<string> SaFilterdSaFtpDetails = new List<string>();

      // Filter empty list items
      foreach (string sItem in saFtpDetails)
      {
        if (sItem != "")
        {
          SaFilterdSaFtpDetails.Add(sItem);
        }
      }

      string[] saFilterdFtpDetails = SaFilterdSaFtpDetails.ToArray();

      string sDateTime = saFilterdFtpDetails[5] + " " + saFilterdFtpDetails[6] + " " + saFilterdFtpDetails[7];

      try
      {
        // Recent entries carry a time but no year, so ParseExact assumes the current year; a date
        // that then lies ahead (December read in January) is of the year before. Older entries
        // carry a year and get midnight, and anything else gets the current time.
        m_dateTime = DateTime.ParseExact(sDateTime, "MMM d H:m", System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat);
        if (m_dateTime > DateTime.Now.AddDays(1))
        {
          m_dateTime = m_dateTime.AddYears(-1);
        }
      }
      catch (FormatException)
      {
        try
        {
          m_dateTime = DateTime.ParseExact(sDateTime, "MMM d yyyy", System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat);
        }
        catch (FormatException)
        {
          m_dateTime = DateTime.Now;
        }
      }
    }

    public bool IsErasable()
    {
      return m_bIsFileErasable;
    }

    public bool IsSyncLockFile()
    {
      return m_bIsSyncLockFile;
    }

    public bool IsHasTagChanged()
    {
      return m_bIsHasTagChanged;
    }

    public string GetPartFile()
    {
      return m_sPartFile;
    }

    public DateTime GetDateTime()
    {
      return m_dateTime;
    }

    public uint GetFileSize()
    {
      return m_uFileSize;
    }

    public void ParseFtpEntry(string entry, out string name, out bool isFile, out bool isHashTagChanged)
    {
      isHashTagChanged = false;

      // A leading "d" in either case marks a directory; anything else counts as a file.
      if (entry.ToLower().StartsWith("d"))
        isFile = false;
      else
        isFile = true;

      string partP = Eater(entry, 0, 1);              // Permissions
      string partLinkCount = Eater(entry, 1, 3);      // Count
      // UInt32.Parse throws on a size field that is not a plain number or exceeds the uint range.
      m_uFileSize = UInt32.Parse(Eater(entry, 4, 1)); // Filesize
      string partDate = Eater(entry, 5, 3);           // Date/Timestamp
      // Asking for up to 100 fields keeps a name that itself contains spaces.
      string partName = Eater(entry, 8, 100);         // Name

      name = partName;
    }

    /// <summary>
    /// Returns the n fields starting at field ix, counting a field boundary at each space that
    /// follows a non-space, and starts scanning at the second character. For "a b  c" with ix 1 and
    /// n 1 it collects " b" and trims it to "b".
    /// </summary>
    public string Eater(string line, int ix, int n)
    {
      string part = "";

      int iseps = 0;
      for (int ip = 1; ip < line.Length; ip++)
      {
        if (line[ip] == ' ' && !(line[ip - 1] == ' '))
        {
          iseps = iseps + 1;
        }

        if (iseps >= ix && iseps < ix + n)
        {
          part = part + line[ip];
        }
      }

      return part.Trim();
    }
  }
}
