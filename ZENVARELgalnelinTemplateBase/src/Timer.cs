using System.Diagnostics;

namespace ZENVAREL.galnelin.Template.Base
{
    /// <summary>
    /// Interval in milliseconds that counts from construction; IsTimeout() is true once the
    /// interval has passed, until Restart().
    /// </summary>
    public class Timer
    {
        private readonly ulong m_ulInterval_ms;
        private readonly Stopwatch m_watch = Stopwatch.StartNew();

        public Timer(ulong ulInterval_ms)
        {
            m_ulInterval_ms = ulInterval_ms;
        }

        public bool IsTimeout()
        {
            return (ulong)m_watch.ElapsedMilliseconds >= m_ulInterval_ms;
        }

        public void Restart()
        {
            m_watch.Reset();
            m_watch.Start();
        }
    }
}
