/*
 * Carries one or more ViewerResponse values whose names, joined with ", ", become the exception
 * message; the single-response constructors wrap the value in a one-element array.
 */
using System;

namespace Zenvarel.Okapi.Viewer.Settings
{
    /// <summary>
    /// A viewer failure with the responses that tell the host why.
    /// </summary>
    public class ViewerException : Exception
    {
        public ViewerException(ViewerResponse[] responses)
            : this(responses, null)
        {
        }

        /// <summary>
        /// The array is joined as enum names, so { RESPONSE_VIEWER_PING_FAILED, FATAL_IO_EXEPTION }
        /// gives "RESPONSE_VIEWER_PING_FAILED, FATAL_IO_EXEPTION".
        /// </summary>
        public ViewerException(ViewerResponse[] responses, Exception inner)
            : base(string.Join(", ", responses), inner)
        {
        }

        public ViewerException(ViewerResponse response)
            : this(new ViewerResponse[] { response }, null)
        {
        }

        public ViewerException(ViewerResponse response, Exception inner)
            : this(new ViewerResponse[] { response }, inner)
        {
        }
    }
}
