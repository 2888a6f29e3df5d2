/*
 * Concrete response that carries one enum message type, of which EDummy is the only value.
 * GetMessage returns the enum name, for example "EDummy", which SendResponse2Clients writes into
 * its debug log lines.
 */
namespace ZENVAREL.galnelin.Template.Core
{
	public class CorCmpMessageResponseMachine : CorCmpMessageResponse
	{
        public enum ECmpMessageType
        {
            EDummy
        };

        protected ECmpMessageType m_eMessageType;

        public CorCmpMessageResponseMachine (ECmpMessageType eMsgType, int hcSourceId) : base (hcSourceId)
        {
            this.m_eMessageType = eMsgType;
        }

        public ECmpMessageType GetMessageType()
        {
            return m_eMessageType;
        }

        public override string GetMessage()
        {
            return m_eMessageType.ToString();
        }
    }
}
