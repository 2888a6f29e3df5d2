/*
 * Tracks a sync lock file together with a supervision timer whose span comes from the configured
 * lock timeout; IsTimeout reports whether that timer has run out.
 */
using Zenvarel.Milan.Configuration;
using Zenvarel.Milan.Tools;
using ZENVAREL.galnelin.Template.ConfigurationApp;
using System;

namespace ZENVAREL.galnelin.Template.Parts
{
  public class PartLockSupervisionItem
  {
    protected string m_sFileName = null;
    protected string m_sFileNameWithoutExtension = null;
    protected Base.Timer m_timerSupervision = null;

    public PartLockSupervisionItem(string sFileName)
    {
      m_sFileName = sFileName;
      // Only the last extension is removed, so "job.ext.lock" gives "job.ext".
      m_sFileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(m_sFileName);
      // The configured timeout is multiplied by 1000 before it reaches the timer, so 30 becomes
      // 30000.
      m_timerSupervision = new Base.Timer((ulong)CfgConfiguration.GetSingleton(CfgStartOptions.GetSingleton().EmsPath).GetGeneralAttributes().GetItemValue(ECfgItemId.ftpSynchronizationLockTimeout).GetAsInt() * 1000UL);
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

    public bool IsTimeout()
    {
      return m_timerSupervision.IsTimeout();
    }
  }
}
