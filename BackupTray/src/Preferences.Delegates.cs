/*
 * Declares the Preferences form's shared static fields and delegate types, including a sequential
 * COPYDATASTRUCT that mirrors the native Win32 layout for passing a byte buffer between windows.
 */
using System;
using System.Runtime.InteropServices;
using IDComponent;
using IDComponent.AppResource;
using IDComponent.TCP;
using IDComponent.Utility;
using UserControls.Utility;

using System.Web;
using System.Windows.Forms;


namespace BackupTray
{
    public partial class Preferences : Form
    {
        private static bool m_MainUILoadComplete = true;

        public delegate void DataReceiveHandler(IDComponent.TCP.ProgressResponse response);

        /// <summary>
        /// Sequential layout keeps the fields in declaration order so the struct matches the native
        /// one: dwData is pointer-sized, cbData is the byte count and lpData points to the buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }
        public static string strData = "";

        private delegate void RemoteLoadDelegate(TCPCommand command);

        private delegate int Win32WndProc(int hWnd, int msg, IntPtr Wparam, IntPtr lparam);
        private delegate void delegateAddcmbItems();
        private delegate void delegateLoadPref();
    }
}
