// Stand-in for the parts of Silverlight's System.Windows (Windows Phone 7) that the game calls:
// Application.Current.UnhandledException and MessageBox. MessageBox shows the caller's caption, text
// and buttons in a native message box through SDL2, which MonoGame DesktopGL loads, and answers with
// the button pressed (closing the box answers Cancel); only a test's own call may set the answer in
// advance (SetAnswerForTest). UnhandledException's Handled cannot keep a .NET process alive: the
// process ends after an unhandled exception whatever the handler sets.
using System;
using System.Runtime.InteropServices;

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
        private static MessageBoxResult? answerForTest;

        static MessageBox()
        {
            // SDL2's file is named differently on each system; MonoGame DesktopGL ships it beside the game.
            NativeLibrary.SetDllImportResolver(typeof(MessageBox).Assembly, (name, assembly, path) =>
                NativeLibrary.Load(OperatingSystem.IsWindows() ? "SDL2.dll" : OperatingSystem.IsMacOS() ? "libSDL2.dylib" : "libSDL2-2.0.so.0", assembly, path));
        }

        internal static void SetAnswerForTest(MessageBoxResult? answer)
        {
            answerForTest = answer;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            MessageBoxResult result = answerForTest ?? Ask(messageBoxText, caption, button);
            Console.WriteLine("[MessageBox] " + caption + ": " + messageBoxText + " (" + button + ") -> " + result);
            return result;
        }

        private const uint ReturnKeyDefault = 1, EscapeKeyDefault = 2, Information = 0x40;

        [StructLayout(LayoutKind.Sequential)]
        private struct SdlButton
        {
            public uint Flags;
            public int ButtonId;
            public IntPtr Text;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SdlMessageBox
        {
            public uint Flags;
            public IntPtr Window;
            public IntPtr Title;
            public IntPtr Message;
            public int NumButtons;
            public IntPtr Buttons;
            public IntPtr ColorScheme;
        }

        [DllImport("SDL2", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SDL_ShowMessageBox(ref SdlMessageBox data, out int buttonId);

        private static MessageBoxResult Ask(string messageBoxText, string caption, MessageBoxButton button)
        {
            var strings = new[] { caption, messageBoxText, "OK", "Cancel" };
            var texts = Array.ConvertAll(strings, Marshal.StringToCoTaskMemUTF8);
            var buttons = new[]
            {
                new SdlButton { Flags = button == MessageBoxButton.OK ? ReturnKeyDefault | EscapeKeyDefault : ReturnKeyDefault, ButtonId = (int)MessageBoxResult.OK, Text = texts[2] },
                new SdlButton { Flags = EscapeKeyDefault, ButtonId = (int)MessageBoxResult.Cancel, Text = texts[3] }
            };
            var pinned = GCHandle.Alloc(buttons, GCHandleType.Pinned);
            try
            {
                var data = new SdlMessageBox
                {
                    Flags = Information,
                    Title = texts[0],
                    Message = texts[1],
                    NumButtons = button == MessageBoxButton.OK ? 1 : 2,
                    Buttons = pinned.AddrOfPinnedObject()
                };
                int pressed;
                // A box closed without a button gives -1, one that could not be shown a negative result.
                return SDL_ShowMessageBox(ref data, out pressed) == 0 && pressed == (int)MessageBoxResult.OK ? MessageBoxResult.OK : MessageBoxResult.Cancel;
            }
            finally
            {
                pinned.Free();
                Array.ForEach(texts, Marshal.FreeCoTaskMem);
            }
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
