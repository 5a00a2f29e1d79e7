/*
 * Runs actions on the UI thread. Until InitializeWithDispatcher is called, actions run inline on
 * the caller. After that, they run directly when the caller is already on the captured
 * dispatcher's thread, and otherwise they block through Dispatcher.Invoke.
 */
using System;
using System.Windows.Threading;

namespace Zalvodor.Framework
{
    public static class Execute
    {
        private static Action<Action> _executor = action => action();

        public static void InitializeWithDispatcher()
        {
            var dispatcher = Dispatcher.CurrentDispatcher;

            _executor = action =>
            {
                if (dispatcher.CheckAccess())
                    action();
                else
                    dispatcher.Invoke(action);
            };
        }

        public static void OnUIThread(this Action action)
        {
            if (action != null)
            {
                _executor(action);
            }
        }
    }
}
