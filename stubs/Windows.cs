// Stand-in for the parts of Silverlight's System.Windows (Windows Phone 7) that the game calls:
// Application.Current.UnhandledException and MessageBox. MessageBox prints what it would show and
// answers OK, as there is no one to press a button.
using System;

namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK,
        OKCancel
    }

    public enum MessageBoxResult
    {
        None,
        OK,
        Cancel
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("[MessageBox] " + caption + ": " + messageBoxText + " (" + button + ") -> OK");
            return MessageBoxResult.OK;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception exception)
        {
            ExceptionObject = exception;
        }

        public Exception ExceptionObject { get; private set; }

        public bool Handled { get; set; }
    }

    /// <summary>
    /// The running application. Unhandled exceptions of the process are raised on UnhandledException.
    /// </summary>
    public class Application
    {
        private static Application current;

        public static Application Current
        {
            get
            {
                if (current == null)
                {
                    current = new Application();
                    AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
                    {
                        EventHandler<ApplicationUnhandledExceptionEventArgs> handler = current.UnhandledException;
                        if (handler != null)
                            handler(current, new ApplicationUnhandledExceptionEventArgs(e.ExceptionObject as Exception));
                    };
                }
                return current;
            }
        }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;
    }
}
