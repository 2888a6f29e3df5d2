/*
 * Status snapshot of a component, of the kind CorComponent.GetCmpStatus returns: a status enum
 * with its own text, a machine-or-system type, a description, two free parameters and a time. All
 * values are set once in the constructor and are then only read through the getters.
 */
namespace ZENVAREL.galnelin.Template.Core
{
	using System;

	public class CorCmpStatus
	{
        public enum EStatus
        {
            Init,
            Stable,
            Stopped
        };

        public enum EStatusType
        {
            Machine,
            System
        };

        /// <summary>
        /// The status text and m_eStatus are passed in separately, and nothing here checks that
        /// they agree.
        /// </summary>
        protected string       m_sStatus;
        protected EStatus      m_eStatus;
        protected EStatusType  m_eStatusType;
        protected string       m_sDescription;
        /// <summary>
        /// The time is kept as text, formatted by Basis.FormatAsLocalTime at construction, so
        /// GetTime returns that string and not a DateTime.
        /// </summary>
        protected string       m_sTime;
        protected string       m_sParam1;
        protected string       m_sParam2;

        public CorCmpStatus(EStatusType eStatusType, EStatus eStatus, string sStatus, string sDescription, string sParam1, string sParam2, DateTime dateTime)
        {
            this.m_eStatusType = eStatusType;
            this.m_sStatus = sStatus;
            this.m_eStatus = eStatus;
            this.m_sDescription = sDescription;
            this.m_sTime = Base.Basis.FormatAsLocalTime(dateTime);
            this.m_sParam1 = sParam1;
            this.m_sParam2 = sParam2;
        }

        #region Public methods

        public string GetStatusText()
        {
            return m_sStatus;
        }

        public EStatus GetStatus()
        {
            return m_eStatus;
        }

        public EStatusType GetStatusType()
        {
            return m_eStatusType;
        }

        public string GetDescription()
        {
            return m_sDescription;
        }

        public string GetTime()
        {
            return m_sTime;
        }

        public string GetParam1()
        {
            return m_sParam1;
        }
        public string GetParam2()
        {
            return m_sParam2;
        }

        #endregion
	}
}
