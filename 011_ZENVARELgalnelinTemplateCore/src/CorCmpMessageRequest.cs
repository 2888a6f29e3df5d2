/*
 * Abstract request message that adds a text form, GetMessage, to the stored source id.
 */
namespace ZENVAREL.galnelin.Template.Core
{
	public abstract class CorCmpMessageRequest : CorCmpMessageBase
	{
        public CorCmpMessageRequest(int hcSourceId) : base (hcSourceId)
        {}

        abstract public string GetMessage();
    }
}
