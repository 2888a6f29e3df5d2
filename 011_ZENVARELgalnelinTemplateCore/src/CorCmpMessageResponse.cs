/*
 * Abstract response message that adds a text form, GetMessage, to the stored source id.
 */
namespace ZENVAREL.galnelin.Template.Core
{
	public abstract class CorCmpMessageResponse : CorCmpMessageBase
	{
        public CorCmpMessageResponse(int hcSourceId) : base (hcSourceId)
        {}

        abstract public string GetMessage();
	}
}
