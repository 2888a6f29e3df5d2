/*
 * Holds a system request whose only content is one value of its own message-type enum, and hands
 * the source id to the base request; GetMessage returns that value's name, for example "ENull".
 */
using System;

namespace ZENVAREL.galnelin.Template.Core
{
    public class CorCmpMessageRequestSystem : CorCmpMessageRequest
    {
        public enum ECmpMessageType { ENull };

        protected ECmpMessageType m_eMessageType;

        public CorCmpMessageRequestSystem(ECmpMessageType eMsgType, Int32 hcSourceId)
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
