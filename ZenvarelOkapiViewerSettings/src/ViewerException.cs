using System;

namespace Zenvarel.Okapi.Viewer.Settings
{
    /// <summary>
    /// A viewer failure with the responses that tell the host why.
    /// </summary>
    public class ViewerException : Exception
    {
        private readonly ViewerResponse[] m_responses;

        public ViewerException(ViewerResponse[] responses)
            : this(responses, null)
        {
        }

        public ViewerException(ViewerResponse[] responses, Exception inner)
            : base(string.Join(", ", responses), inner)
        {
            m_responses = responses;
        }

        public ViewerException(ViewerResponse response)
            : this(new ViewerResponse[] { response }, null)
        {
        }

        public ViewerException(ViewerResponse response, Exception inner)
            : this(new ViewerResponse[] { response }, inner)
        {
        }

        public ViewerResponse[] Responses
        {
            get { return m_responses; }
        }
    }
}
