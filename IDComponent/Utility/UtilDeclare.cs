/*
 * Declares user32 GetWindowRect and the RECT it fills with a window's edges.
 */
using System.Runtime.InteropServices;

namespace IDComponent.Utility
{
    /// <summary>Windows API declarations (user32); they throw DllNotFoundException under Mono.</summary>
    public partial class UtilDeclare
    {
        /// <summary>
        /// Field order must stay Left, Top, Right, Bottom, the sequence the native call writes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowRect(System.Runtime.InteropServices.HandleRef hWnd, ref RECT lpRect);
    }
}
