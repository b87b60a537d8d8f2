/*
 * Starts the tray application. It loads resources for appId, registers a handler that shows any
 * unhandled exception in a message box, and reads the system font and current profile name. A
 * global named mutex, keyed by a fixed GUID, the app id and the profile name, allows one instance
 * per profile; a second launch returns silently. Unless the first argument is "mininstall", a
 * failed profile check ends startup. Otherwise the Preferences form gets the first argument and
 * the mutex, is flagged remote when the second argument is "remote", and runs as the message loop.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using IDComponent;
using IDComponent.AppResource;
using IDComponent.Utility;
using UserControls.Utility;

namespace BackupTray
{
    /// <summary>
    /// Wraps a raw window handle as an IWin32Window, the type WinForms APIs accept as an owner
    /// window.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        private IntPtr _hwnd;
        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }
        public IntPtr Handle
        {
            get { return _hwnd; }
        }
    }

    static class Program
    {
        static string appGuid = "80E7DE1D-E8EE-4491-8457-41E27EFB9CFD";
        public static Mutex mutex;

        public static int appId = 1;
        public static string strFontName = "Arial";
        public static bool bLoadResource = false;
        /// <summary>
    /// The main entry point for the application.
    /// </summary> 
    [STAThread]
        static void Main(string[] args)
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                ResourceDictionary.Resources.LoadResources(appId);

                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);


                strFontName = Util.GetSysFont();

                Util.SetCurrentProfileUser(Util.GetCurrentProfilename());

                // An empty font name ends startup before the mutex is taken, so no form appears.
                if (strFontName.Trim() == "")
                {
                    return;
                }
                string strCmdFileName = "";
                if (args.Length > 0)
                {
                    strCmdFileName = args[0].Trim();
                }
                try
                {
                    // The "Global\\" prefix puts the name in the machine-wide namespace. With
                    // appId 1 the name is the GUID, then "1", then the profile name. Disposal at
                    // the end of the using block releases it once Application.Run returns.
                    using (mutex = new Mutex(false, "Global\\" + appGuid + appId + Util.GetCurrentProfilename()))
                    {
                        // A zero timeout tests without blocking; false means another process
                        // already holds this profile's mutex.
                        if (mutex.WaitOne(0, false) == false)
                        {
                            //Program is already running!!!!
                            return;
                        }

                        GC.Collect();

                        try
                        {


                            string strRunningUser = string.Empty;
                            // "mininstall" is matched case-insensitively and skips the profile
                            // check. The check reports the user it found through strRunningUser.
                            if (strCmdFileName.ToLowerInvariant() != "mininstall" && !Util.CheckProfileAndStartTrayExe(ref strRunningUser))
                            {
                                // The message appears only when a user was reported and the
                                // argument is not exactly "min", so a minimized startup quits
                                // without a dialog.
                                if (!string.IsNullOrEmpty(strRunningUser) && strCmdFileName != "min") //Dont show it during startup.
                                    UserControls.MessageBoxForm.Show(IDComponent.Utility.Util.GetMsg(UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_SINGLE_PROFILE"), new String[] { ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), strRunningUser, ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE") }));
                                return;
                            }
                        }
                        catch
                        {
                        }


                        Preferences prefDlg = new Preferences(strCmdFileName, mutex);
                        // The case-insensitive compare accepts "remote" in any casing. With fewer
                        // than two arguments the flag stays false.
                        if (args.Length > 1 && string.Compare(args[1].Trim(), "remote", true) == 0)
                        {
                            prefDlg.LaunchedFromRemote = true;
                        }
                        else
                        {
                            prefDlg.LaunchedFromRemote = false;
                        }

                         Application.Run(prefDlg);
                    }
                }
                catch (Exception)
                {
                }
            }
            catch
            {
            }
        }

        public static void CheckAndDisplayMessage()
        {
            string processOwner = string.Empty;
            string exeName = ResourceDictionary.Resources.GetResource("StrTrayExeName");
            try
            {
                processOwner = Util.GetProcessOwner(exeName);
            }
            catch { }
            // An owner lookup that throws leaves processOwner empty, which skips the other-user
            // message and leaves only the running check.
            if (!String.IsNullOrEmpty(processOwner.Trim()) && !Util.GetCurrentProfilename().Equals(processOwner))
            {
                UserControls.MessageBoxForm.Show(String.Format(UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_ANOTHER_USER_INSTANCE"), processOwner));                //In Backuptray.exe running by a different user
                return;
            }
            if (Util.IsExeRunning(exeName, false))
            {
                UserControls.MessageBoxForm.Show(UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_ANOTHER_INSTANCE"));
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            MessageBox.Show(e.ExceptionObject.ToString());
        }
    }
}
