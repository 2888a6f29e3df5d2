/*
 * Holds a system response whose only content is one value of its own message-type enum, and hands
 * the source id to the base response; GetMessage returns that value's name, for example "EDummy".
 */
using System;

namespace ZENVAREL.galnelin.Template.Core
{
    public class CorCmpMessageResponseSystem : CorCmpMessageResponse
    {
        public enum ECmpMessageType { EDummy };

        protected ECmpMessageType m_eMessageType;

        public CorCmpMessageResponseSystem(ECmpMessageType eMsgType, Int32 hcSourceId)
            : base(hcSourceId)
        {
            m_eMessageType = eMsgType;
        }

        public ECmpMessageType GetMessageType()
        {
            return m_eMessageType;
        }

        public override String GetMessage()
        {
            return m_eMessageType.ToString();
        }
    }
}
