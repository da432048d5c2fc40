#region Includes/usings
using System.Threading;
#endregion

namespace Zentevik.EvvaVex.Public.Utilities.Services
{
    /// <summary>
    /// This essential process control class provides a mean of notifying a process that it can exit gracefully.
    /// It is used by the applicationmanager but might be of use to other projects as well.
    /// </summary>
    public class ApplicationMessagePump
    {
        /// <summary>
        /// Start the application message pump. Normally this method blocks until an exit is triggered.
        /// </summary>
        public static void Start()
        {
            // A manual-reset event stays signalled, so after Exit every current and later Start
            // call returns at once; there is no reset.
            evnt.WaitOne();
        }

        /// <summary>
        /// Triggers the exit, which releases the blocked Start call.
        /// </summary>
        public static void Exit()
        {
            // Can be called from any thread, and calling it more than once does no harm.
            evnt.Set();
        }

        private static ManualResetEvent evnt = new ManualResetEvent(false);
    }
}
