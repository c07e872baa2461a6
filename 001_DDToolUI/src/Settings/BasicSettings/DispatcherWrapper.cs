/*
 * Wraps a WPF Dispatcher behind IDispatcherWrapper, so callers can run an Action on the
 * dispatcher's thread without referencing WPF types.
 */
using DDTool.Application.Common.Interface;
using System;
using System.Windows.Threading;


namespace DDTool.UI.Settings.BasicSettings
{
    public class DispatcherWrapper : IDispatcherWrapper
    {
        private readonly Dispatcher _dispatcher;

        public DispatcherWrapper(Dispatcher dispatcher)
        {
            if (dispatcher == null)
            {
                throw new ArgumentNullException(nameof(dispatcher));
            }

            _dispatcher = dispatcher;
        }

        public void Invoke(Action callback)
        {
            // Runs synchronously and returns only after the callback finishes on the dispatcher
            // thread.
            _dispatcher.Invoke(callback);
        }
    }
}
