namespace Zentevik.EvvaVex.Public.Utilities.Base
{
    #region Using Directives

    using System;
    using System.Windows.Threading;

    #endregion

    /// <summary>
    /// Defines the presentation layer dispatcher class, which corrects its behavior in case of a broken extern configured presentation layer.
    /// </summary>
    internal class PresentationLayerDispatcher : DefaultDispatcher
    {
        /// <summary>
        /// The WPF dispatcher to be used
        /// </summary>
        private Dispatcher realDispatcher;

        /// <summary>
        /// Determines, if a valid WPF dispatcher was created
        /// </summary>
        private bool useRealUiDispatcher = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="PresentationLayerDispatcher"/> class.
        /// </summary>
        internal PresentationLayerDispatcher()
            : base("UI helper thread")
        {
        }

        /// <summary>
        /// Starts the dispatcher, if the current building platform contains a WDK dependency.
        /// </summary>
        /// <param name="threadName">Thread name to be used</param>
        public override void Start(string threadName)
        {
            // Dispatcher.FromThread finds only a WPF dispatcher that the calling thread already
            // owns, so Start must be called on the thread that owns the UI.
            try
            {
                // if a presentation assembly has been loaded, try to call the real dispatcher.
                this.realDispatcher = Dispatcher.FromThread(System.Threading.Thread.CurrentThread);

                // if the dispatcher is null, the UI might be run without WPF.
                if (null == realDispatcher)
                {
                    this.useRealUiDispatcher = false;
                }
            }
            catch (DllNotFoundException)
            {
                // when the UI assemblies are not ready to use (e.g. broken post build scripting),
                // a DllNotFoundException could be thrown here.
                this.useRealUiDispatcher = false;
            }
            finally
            {
                // Runs in the finally block so the fallback thread starts whichever way detection
                // failed. Any exception other than DllNotFoundException still propagates, but the
                // fallback is not started for it, because useRealUiDispatcher is still true.
                if (!this.useRealUiDispatcher)
                {
                    base.Start(threadName);
                }
            }
        }

        /// <summary>
        /// Forwards the async invoke call asynchronously, if a real dispatcher is available.
        /// </summary>
        /// <param name="action">Action to be threaded</param>
        public override void AsyncInvoke(Action action)
        {
            // if a real dispatcher was found, use it, instead of the own one.
            if (this.useRealUiDispatcher)
            {
                // Runs asynchronously at normal priority on the thread that called Start.
                this.realDispatcher.BeginInvoke(action);
            }
            else
            {
                base.AsyncInvoke(action);
            }
        }

        /// <summary>
        /// Checks, if the current thread is the one, which handles the UI specific code.
        /// </summary>
        /// <returns>True, if the current thread her owns the UI thread. False otherwise.</returns>
        public override bool CheckAccess()
        {
            if (this.useRealUiDispatcher)
            {
                // Compares threads directly, matching what Dispatcher.CheckAccess does.
                return this.realDispatcher.Thread == System.Threading.Thread.CurrentThread;
            }

            return base.CheckAccess();
        }
    }
}
