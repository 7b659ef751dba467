/*
 * Hands out increasing integer ids from one process-wide counter that starts at 0.
 */
namespace Melsarex.Teamshare
{
    public class IdManager
    {
        // Instance of the current singleton manager
        private static IdManager m_Instance;

        private int m_currentIdCount;

        /// <summary>
        /// Constructor
        /// </summary>
        private IdManager() {
            m_currentIdCount = 0;
        }

        public static int GetId() {
            if (m_Instance == null) {
                m_Instance = new IdManager();
            }

            // The instance is created lazily on the first call, and each call returns the count
            // before incrementing it, giving 0, 1, 2.
            return m_Instance.m_currentIdCount++;
        }
    }
}
