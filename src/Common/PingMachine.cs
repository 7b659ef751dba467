using System.Collections.Generic;
using System.Timers;

namespace Melsarex.Common
{
    /// <summary>
    /// Pings each destination every few seconds; a destination that left the last ping unanswered
    /// has timed out.
    /// </summary>
    public class PingMachine
    {
        /// <summary>
        /// Milliseconds between two pings.
        /// </summary>
        private const int PING_INTERVAL = 2000;

        private List<SkypeUser> m_destinations;
        private Timer m_timer;

        public event SkypeEventHandler UserTimedOut;

        /// <summary>
        /// The list stays the caller's: who is in it when the timer fires is pinged.
        /// </summary>
        public PingMachine(List<SkypeUser> destinations)
        {
            m_destinations = destinations;
            m_timer = new Timer(PING_INTERVAL);
            m_timer.Elapsed += new ElapsedEventHandler(m_timer_Elapsed);
        }

        /// <summary>
        /// (Re)starts the pinging; the first ping goes out one interval from now.
        /// </summary>
        public void Start()
        {
            m_timer.Stop();
            m_timer.Start();
        }

        /// <summary>
        /// Records the destination's reply to the last ping.
        /// </summary>
        public void UserPong(SkypeUser user)
        {
            user.PingReplied = true;
        }

        private void m_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // a copy: the handler of UserTimedOut may clear the list
            foreach (SkypeUser user in m_destinations.ToArray())
            {
                if (user.PingSent && !user.PingReplied)
                {
                    var h = UserTimedOut;
                    if (h != null) h(this, new SkypeEventArgs(user));
                    continue;
                }
                user.PingSent = true;
                user.PingReplied = false;
                ElriLin.Instance.SendPing(user);
            }
        }
    }
}
