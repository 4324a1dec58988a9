using System;
using System.Windows.Threading;

namespace CalteLio.Manager
{
    /// <summary>Runs actions on the UI thread, whose dispatcher Initialize keeps.</summary>
    public static class DispatcherHelper
    {
        private static Dispatcher UIDispatcher;

        /// <summary>
        /// Call on the UI thread before any CheckBeginInvokeOnUI, because UIDispatcher is null
        /// until then.
        /// </summary>
        public static void Initialize()
        {
            UIDispatcher = Dispatcher.CurrentDispatcher;
        }

        public static void CheckBeginInvokeOnUI(Action action)
        {
            // On the UI thread the action runs at once. Elsewhere it is queued, and this returns
            // before it runs.
            if (UIDispatcher.CheckAccess())
                action();
            else
                UIDispatcher.BeginInvoke(action);
        }
    }
}
