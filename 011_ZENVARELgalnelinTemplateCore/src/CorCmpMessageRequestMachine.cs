/*
 * Concrete request that carries one enum message type, and its text form is the enum name, so
 * ENull yields "ENull".
 */
namespace ZENVAREL.galnelin.Template.Core
{
	public class CorCmpMessageRequestMachine : CorCmpMessageRequest
	{
        public enum ECmpMessageType
        {
            ENull
        };

        protected ECmpMessageType m_eMessageType;

        public CorCmpMessageRequestMachine (
            ECmpMessageType eMsgType,
            int hcSourceId) : base (hcSourceId)
        {
            this.m_eMessageType = eMsgType;
        }
        public ECmpMessageType GetMessageType()
        {
            return m_eMessageType;
        }
        /// <summary>
        /// This enum name is the text that SendRequest2Servers writes into its debug log lines.
        /// </summary>
        public override string GetMessage()
        {
            return m_eMessageType.ToString();
        }
    }
}
