/*
 * Connects this tray form to a background service through the shared TCPClientWrapper, keeps
 * checking that the service is alive, and turns the service's progress and pause messages into
 * updates on the progress window and tray balloon. Two timers form the heartbeat:
 * servicetestertimer sends a probe and starts waittimer, and waittimer reconnects through
 * CreateClient when probes are still pending while the service executable runs. ServiceStopped,
 * serveractivecalls, IniParams and UserList are shared by these handlers; ServiceStopped stays
 * true from CreateClient until a connection is made, and while true, progress messages only hide
 * the progress window. The rest of the file draws and places the borderless window: resize
 * hit-testing, drag-to-move, background painting, placement beside the taskbar, loading user
 * preferences and filling exclusion lists from files.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using BackupTray.Classes;

namespace BackupTray
{
	public partial class Preferences : Form
	{
		/// <summary>
		/// Waits 10 seconds, then attaches this form's handlers to the TCPClientWrapper singleton
		/// and to the three timers, and starts only servicetestertimer. An exception anywhere in
		/// the sequence is swallowed, so the handlers attached before it stay attached and the rest
		/// are not.
		/// </summary>
		private void CreateClient()
		{
			try
			{
				// Blocks the calling thread for 10000 ms before any handler is attached; events
				// raised by the client during that gap are not seen by this form.
				Thread.Sleep(10000);
				// Handlers are added as new delegate instances; waittimer_Elapsed removes them
				// with equal new instances, which works because delegate equality compares target
				// and method.
				IDComponent.TCP.TCPClientWrapper.Instance.clientConnected += new EventHandler<EventArgs>(client_clientConnected);
				IDComponent.TCP.TCPClientWrapper.Instance.clientDisconnected += new EventHandler<EventArgs>(Instance_clientDisconnected);
				IDComponent.TCP.TCPClientWrapper.Instance.MessageReceived += new IDComponent.TCP.MessageReceivedEventHandler(client_MessageReceived);
				IDComponent.TCP.TCPClientWrapper.Instance.ServerStopped += new EventHandler<EventArgs>(Instance_ServerStopped);
				IDComponent.TCP.TCPClientWrapper.Instance.CloseApp += new EventHandler<EventArgs>(Instance_CloseApp);
				this.quotatimer.Elapsed += new ElapsedEventHandler(this.quotatimer_Elapsed);
				this.servicetestertimer.Elapsed += new ElapsedEventHandler(this.servicetestertimer_Elapsed);
				this.servicetestertimer.Start();
				// waittimer is wired here but not started; servicetestertimer_Elapsed starts it
				// once per probe.
				this.waittimer.Elapsed += new ElapsedEventHandler(this.waittimer_Elapsed);
				// Until client_clientConnected sets this back to false, ProgressRecieved hides the
				// progress window instead of handling progress data.
				this.ServiceStopped = true;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Same window shutdown as Instance_ServerStopped, but no termination or abort files are
		/// written.
		/// </summary>
		private void Instance_CloseApp(object sender, EventArgs e)
		{
			this.ServiceStopped = true;
			this.frmProgress.Visible = false;
			this.frmProgress.Hide();
			this.frmProgress.EnableDisableTimer(false);
		}

		/// <summary>
		/// Hides the progress window, writes "3" to the scheduled termination file and records
		/// abort reason "31" for the four operation kinds. When the profile has a user name, three
		/// per-user files also get "3", e.g. user "amy" gives backup_term_amy.txt,
		/// Localbackup_term_amy.txt and restore_term_amy.txt. Any exception ends the sequence
		/// silently, so later files may be left unwritten.
		/// </summary>
		private void Instance_ServerStopped(object sender, EventArgs e)
		{
			string userName = string.Empty;
			try
			{
				this.ServiceStopped = true;
				this.frmProgress.Visible = false;
				this.frmProgress.Hide();
				this.frmProgress.EnableDisableTimer(false);
				this.objUtil.WriteintoUTF8file(this.LOCALPATH, this.SCH_TERM_FILE, "3", true);
				// userName starts empty and is filled by ref; if it stays empty, the per-user
				// termination files are skipped.
				this.objUtil.ReadUserProfile(string.Concat(this.LOCALPATH, this.IBCOMMON, "\\"), this.IBWINIDRIVEINI, this.ELMERAIDRIVE, "UserName", ref userName);
				if (!string.IsNullOrEmpty(userName))
				{
					this.objUtil.WriteintoUTF8file(this.LOCALPATH, string.Concat("backup_term_", userName, ".txt"), "3", true);
					this.objUtil.WriteintoUTF8file(this.LOCALPATH, string.Concat("Localbackup_term_", userName, ".txt"), "3", true);
					this.objUtil.WriteintoUTF8file(this.LOCALPATH, string.Concat("restore_term_", userName, ".txt"), "3", true);
				}
				this.objUtil.WriteAbortReason("backup", "31");
				this.objUtil.WriteAbortReason("schbackup", "31");
				this.objUtil.WriteAbortReason("restore", "31");
				this.objUtil.WriteAbortReason("schrestore", "31");
			}
			catch
			{
			}
		}

		/// <summary>
		/// Heartbeat tick. While the service runs, the current time string is recorded as a pending
		/// probe, sent with ACTIVETEST, and waittimer is started to check it. While the service is
		/// stopped, each tick resets the schedule data and writes "3" to the scheduled termination
		/// file again.
		/// </summary>
		private void servicetestertimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (!IDComponent.Utility.Util.IsServiceStopped())
			{
				// The long time string has one-second resolution and follows the current culture;
				// it is both the list entry and the probe payload.
				string longTimeString = DateTime.Now.ToLongTimeString();
				this.serveractivecalls.Add(longTimeString);
				IDComponent.TCP.TCPClientWrapper.Instance.SendMessage(new IDComponent.TCP.TCPCommand(IDComponent.TCP.Commands.ACTIVETEST, longTimeString));
				this.waittimer.Start();
				return;
			}
			this.objUtil.ChangeSchFileData("0", "");
			this.objUtil.WriteintoUTF8file(this.LOCALPATH, this.SCH_TERM_FILE, "3", true);
		}

		/// <summary>
		/// Stops itself first, so it acts once per probe. If probes are still pending and the
		/// service executable is running, the service is treated as unresponsive: the pending list
		/// is cleared, handlers are detached, listening stops and CreateClient runs again on a new
		/// thread. Otherwise, if the service is stopped, pending probes are dropped and the
		/// schedule termination is written.
		/// </summary>
		private void waittimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			this.waittimer.Stop();
			if (this.serveractivecalls.Count > 0 && IDComponent.Utility.Util.IsExeRunning(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("SERVICEEXE"), false))
			{
				this.serveractivecalls.Clear();
				this.ServiceStopped = true;
				IDComponent.TCP.TCPServer.WriteLog(string.Concat("Tray no reply from service", Environment.NewLine));
				// Detaching these handlers before CreateClient attaches them again keeps these
				// events from calling the same handler twice after reconnecting.
				IDComponent.TCP.TCPClientWrapper.Instance.clientConnected -= new EventHandler<EventArgs>(this.client_clientConnected);
				IDComponent.TCP.TCPClientWrapper.Instance.MessageReceived -= new IDComponent.TCP.MessageReceivedEventHandler(this.client_MessageReceived);
				IDComponent.TCP.TCPClientWrapper.Instance.ServerStopped -= new EventHandler<EventArgs>(this.Instance_ServerStopped);
				IDComponent.TCP.TCPClientWrapper.Instance.CloseApp -= new EventHandler<EventArgs>(this.Instance_CloseApp);
				// servicetestertimer itself keeps running, but with its handler removed its ticks
				// do nothing until CreateClient re-attaches it about 10 seconds later.
				this.servicetestertimer.Elapsed -= new ElapsedEventHandler(this.servicetestertimer_Elapsed);
				this.waittimer.Elapsed -= new ElapsedEventHandler(this.waittimer_Elapsed);
				// Listening stops on this timer thread; the new thread's CreateClient sleeps
				// before re-subscribing, so the reconnect does not block here.
				IDComponent.TCP.TCPClientWrapper.Instance.StopListening();
				(new Thread(new ThreadStart(this.CreateClient))).Start();
				return;
			}
			if (IDComponent.Utility.Util.IsServiceStopped())
			{
				this.serveractivecalls.Clear();
				this.objUtil.ChangeSchFileData("0", "");
				this.objUtil.WriteintoUTF8file(this.LOCALPATH, this.SCH_TERM_FILE, "3", true);
			}
		}

		/// <summary>
		/// Drops cached INI values on disconnect; client_clientConnected reloads them through
		/// LoadIniDetails.
		/// </summary>
		private void Instance_clientDisconnected(object sender, EventArgs e)
		{
			this.IniParams.Clear();
		}

		/// <summary>
		/// Registers the tray with the service, reloads INI details and lets progress handling
		/// resume. The account commands go out only when LoadPreferences has already set sUserName.
		/// </summary>
		private void client_clientConnected(object sender, EventArgs e)
		{
			IDComponent.TCP.TCPClientWrapper.Instance.SendMessage(new IDComponent.TCP.TCPCommand(IDComponent.TCP.Commands.REGTRAY, "TRAY"));
			this.LoadIniDetails();
			this.ServiceStopped = false;
			if (!string.IsNullOrEmpty(this.sUserName))
			{
				IDComponent.TCP.TCPClientWrapper.Instance.SendMessage(new IDComponent.TCP.TCPCommand(IDComponent.TCP.Commands.ACCOUNTLOGGEDIN, this.sUserName));
				IDComponent.TCP.TCPClientWrapper.Instance.SendMessage(new IDComponent.TCP.TCPCommand(IDComponent.TCP.Commands.REPORTSUSERNAME, this.sUserName));
			}
			IDComponent.TCP.TCPServer.WriteTrace("Tray Registered");
		}

		/// <summary>
		/// Dispatches on the runtime type in a fixed order: progress, then command, then pause. The
		/// first matching check wins, and any other message type is ignored.
		/// </summary>
		private void client_MessageReceived(object sender, IDComponent.TCP.TCPMessage message)
		{
			if (message is IDComponent.TCP.ProgressResponse)
			{
				this.ProgressRecieved(message as IDComponent.TCP.ProgressResponse);
				return;
			}
			if (message is IDComponent.TCP.TCPCommand)
			{
				this.RemoteLoadMethod(message as IDComponent.TCP.TCPCommand);
				return;
			}
			if (message is IDComponent.TCP.PauseCommand)
			{
				this.ProcessPauseCommand(message as IDComponent.TCP.PauseCommand);
			}
		}

		/// <summary>
		/// The raw value is always stored under PauseStatus; only "1" and "0" change the progress
		/// window, any other value is stored only.
		/// </summary>
		private void ProcessPauseCommand(IDComponent.TCP.PauseCommand message)
		{
			this.AddToIniParams("PauseStatus", message.Contents);
			if (message.Contents == "1")
			{
				this.frmProgress.SetRestPauseStatus(true);
				return;
			}
			if (message.Contents == "0")
			{
				this.frmProgress.SetRestPauseStatus(false);
			}
		}

		/// <summary>
		/// Contents has the form "optype::data". Calls off the UI thread are re-invoked on it. With
		/// ServiceStopped set, the progress window is hidden only when the call came from another
		/// thread; a UI-thread call does nothing. Otherwise the data is parsed as XML and, for
		/// optype 1, 2 or 5, drives the title, label, progress bar and balloon text. Optype 15
		/// passes the data to SetBWValue.
		/// </summary>
		private void ProgressRecieved(IDComponent.TCP.ProgressResponse response)
		{
			if (this.ServiceStopped)
			{
				if (this.InvokeRequired)
				{
					this.Invoke(new MethodInvoker(() => {
						this.frmProgress.Visible = false;
						this.frmProgress.Hide();
						this.frmProgress.EnableDisableTimer(false);
					}));
					return;
				}
			}
			else
			{
				if (this.InvokeRequired)
				{
					// Re-enters this method on the UI thread with the same response;
					// ServiceStopped is checked again there.
					this.Invoke(new Preferences.DataReceiveHandler(this.ProgressRecieved), new object[] { response });
					return;
				}
				// The split, short.Parse and parts[1] run before the try, so a Contents without
				// "::" or with a non-numeric prefix throws to the caller instead of being traced.
				// Example: "2::<xml>" gives optype 2 and strData "<xml>".
				string[] parts = response.Contents.Split(new string[] { "::" }, StringSplitOptions.None);
				this.optype = short.Parse(parts[0]);
				Preferences.strData = parts[1];
				Parser parser = new Parser();
				AttributeDetails attribute = new AttributeDetails();
				string operationTitle = string.Empty;
				// Scheduled and non-scheduled op types only flag InteractiveRunning; optype and
				// strData were already overwritten above.
				if (response.OpType == IDComponent.TCP.OpType.SCHEDULE || response.OpType == IDComponent.TCP.OpType.NONSCHEDULE)
				{
					this.AddToIniParams("InteractiveRunning", "1");
					return;
				}
				try
				{
					// While bCallfromThread is set, every progress message is dropped after the
					// shared fields are updated.
					if (!this.bCallfromThread)
					{
						parser.XMLParser(Preferences.strData, ref attribute);
						// With a ClientID, only the signed-in user's name is added, and only while
						// BRIVEDOR_GUI_EXE_NAME isn't running. Without one, any non-empty name is
						// added. The Contains check keeps names unique.
						if (!this.UserList.Contains(attribute.fUserName) && !string.IsNullOrEmpty(attribute.fUserName))
						{
							if (!string.IsNullOrEmpty(response.ClientID) && attribute.fUserName == this.sUserName && !IDComponent.Utility.Util.IsExeRunning(this.BRIVEDOR_GUI_EXE_NAME, false))
							{
								this.UserList.Add(attribute.fUserName);
							}
							else if (string.IsNullOrEmpty(response.ClientID))
							{
								this.UserList.Add(attribute.fUserName);
							}
						}
						// displayusername is set only while exactly one user has been collected.
						if (this.UserList.Count == 1)
						{
							this.displayusername = this.UserList[0];
						}
						if (this.optype == 1 || this.optype == 2 || this.optype == 5)
						{
							if (this.optype == 1)
							{
								operationTitle = "Backup";
							}
							if (this.optype == 2)
							{
								operationTitle = "Restore";
							}
							if (this.optype == 5)
							{
								operationTitle = "Local Backup";
							}
							this.frmProgress.SetTitle(operationTitle);
							// Exact, case-insensitive "stop" resets balloon state, marks
							// SCHJOBSTARTED "0" and hides and zeroes the progress window. The XML
							// parse above has already run on this payload.
							if (Preferences.strData.ToLowerInvariant().Equals("stop"))
							{
								this.bShowBallon = true;
								this.bBallonVisible = false;
								this.notifyIconTray.Text = string.Empty;
								this.strBalloonTipText = string.Empty;
								this.notifyIconTray.BalloonTipText = string.Empty;
								this.IniParams["SCHJOBSTARTED"] = "0";
								this.frmProgress.Hide();
								this.frmProgress.SetProgressBarValue(0);
								this.frmProgress.SetRestPauseStatus(false);
								attribute.fBkupstart = string.Empty;
								return;
							}
							if (!string.IsNullOrEmpty(attribute.fUserName))
							{
								this.frmProgress.UserName = attribute.fUserName;
							}
							this.IniParams["SCHJOBSTARTED"] = "1";
							// Only fBkupstart "0" together with a non-empty fName reaches the
							// progress-bar branch below; every other combination shows a label.
							// Example: fBkupstart "0", fName "a.txt" updates the bar, while
							// fBkupstart "1" shows "a.txt" as the label.
							if (attribute.fBkupstart != "0" || attribute.fName == null || !(attribute.fName != ""))
							{
								if (!string.IsNullOrEmpty(attribute.fDesc))
								{
									// fDesc is used as a localization key; an empty lookup falls
									// back to the raw fDesc text.
									string fDesc = UserControls.Utility.LocalizationUtility.GetLocalizationString(attribute.fDesc);
									if (string.IsNullOrEmpty(fDesc))
									{
										fDesc = attribute.fDesc;
									}
									this.frmProgress.SetLablebox(fDesc);
									this.frmProgress.SetResetBkpProgressctl(false);
								}
								else if (attribute.fBkupstart == "1")
								{
									this.frmProgress.SetLablebox(attribute.fName);
									this.frmProgress.SetResetBkpProgressctl(false);
									this.strBalloonTipText = attribute.fName;
									this.frmProgress.Hide();
								}
								else
								{
									this.frmProgress.SetLablebox("");
									this.frmProgress.SetResetBkpProgressctl(false);
									this.strBalloonTipText = "";
								}
							}
							else
							{
								// Example: title "Backup" and fTotpercentage "40" give "Backup" +
								// MSG_STAT + "40%" + MSG_COMPL + MSG_CLICK_DETAILS. An empty or
								// "0" percentage leaves only the click-for-details message.
								if (!string.IsNullOrEmpty(attribute.fTotpercentage) && attribute.fTotpercentage != "0")
								{
									this.strBalloonTipText = string.Concat(operationTitle, UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_STAT"), attribute.fTotpercentage, "%", UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_COMPL"), UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_CLICK_DETAILS"));
								}
								else
								{
									this.strBalloonTipText = UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_CLICK_DETAILS");
								}
								// Unlike pipeServer_DataReceived, no balloon is shown here; the
								// flag is only cleared.
								this.bShowBallon = false;
								this.frmProgress.SetResetBkpProgressctl(true);
								this.frmProgress.UpdateProgressBar(attribute, this.optype);
							}
						}
						else if (this.optype == 15 && Preferences.strData != "")
						{
							this.frmProgress.SetBWValue(Preferences.strData);
						}
						// A one-millisecond pause on the UI thread after each handled message.
						Thread.Sleep(1);
					}
				}
				catch (Exception exception)
				{
					// Errors inside the try are traced and swallowed under the same label
					// pipeServer_DataReceived uses, so log lines from both methods read alike.
					this.objUtil.Write_Trace(string.Concat("Error in pipeServer_DataReceived: ", exception.Message));
				}
			}
		}

		/// <summary>
		/// Handles the "data::optype" format, in the opposite order from ProgressRecieved, and does
		/// no thread marshalling. Only optypes "1", "2" and "15" are acted on. parts[1] is read
		/// inside the try, so a message without "::" is traced. Example: "&lt;xml&gt;::2" sets the
		/// title to "Restore".
		/// </summary>
		private void pipeServer_DataReceived(string message)
		{
			string[] parts = message.Split(new string[] { "::" }, StringSplitOptions.None);
			Preferences.strData = parts[0];
			Parser parser = new Parser();
			AttributeDetails attribute = new AttributeDetails();
			string operationTitle = string.Empty;
			try
			{
				if (!this.bCallfromThread)
				{
					if (parts[1] == "1" || parts[1] == "2")
					{
						if (parts[1] == "1")
						{
							operationTitle = "Backup";
						}
						else if (parts[1] == "2")
						{
							operationTitle = "Restore";
						}
						this.frmProgress.SetTitle(operationTitle);
						// Stop is detected as a "?stop" substring anywhere in the lowered data,
						// and before the XML parse.
						if (Preferences.strData.ToLowerInvariant().IndexOf("?stop") >= 0)
						{
							this.bShowBallon = true;
							this.bBallonVisible = false;
							this.notifyIconTray.Text = string.Empty;
							this.strBalloonTipText = string.Empty;
							this.notifyIconTray.BalloonTipText = string.Empty;
							this.frmProgress.Hide();
							this.frmProgress.SetProgressBarValue(0);
							this.frmProgress.SetRestPauseStatus(false);
							attribute.fBkupstart = string.Empty;
							return;
						}
						parser.XMLParser(Preferences.strData, ref attribute);
						if (attribute.fBkupstart != "0" || attribute.fName == null || !(attribute.fName != ""))
						{
							// Here fDesc is shown without localization, and any fBkupstart other
							// than "1" takes this path.
							if (attribute.fBkupstart != "1")
							{
								this.frmProgress.SetLablebox(attribute.fDesc);
								this.frmProgress.SetResetBkpProgressctl(false);
								this.strBalloonTipText = string.Empty;
							}
							else
							{
								this.frmProgress.SetLablebox(attribute.fName);
								this.frmProgress.SetResetBkpProgressctl(false);
								this.frmProgress.Hide();
								this.strBalloonTipText = attribute.fName;
							}
						}
						else
						{
							if (!string.IsNullOrEmpty(attribute.fTotpercentage) && attribute.fTotpercentage != "0")
							{
								this.strBalloonTipText = string.Concat(operationTitle, UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_STAT"), attribute.fTotpercentage, "%", UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_COMPL"), UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_CLICK_DETAILS"));
							}
							else
							{
								this.strBalloonTipText = UserControls.Utility.LocalizationUtility.GetLocalizedMessage("MSG_CLICK_DETAILS");
							}
							// The balloon is requested with the flag's value before it is cleared,
							// so only the first progress update after a stop passes true.
							this.notifyIconTray_Progress(this.bShowBallon);
							this.bShowBallon = false;
							this.frmProgress.SetResetBkpProgressctl(true);
							// parts[1] is "1" or "2" on this path, so the conversion cannot fail.
							this.frmProgress.UpdateProgressBar(attribute, Convert.ToInt32(parts[1]));
						}
					}
					else if (parts[1] == "15" && Preferences.strData != "")
					{
						this.frmProgress.SetBWValue(Preferences.strData);
					}
				}
			}
			catch (Exception exception)
			{
				this.objUtil.Write_Trace(string.Concat("Error in pipeServer_DataReceived: ", exception.Message));
			}
		}

		/// <summary>
		/// On the first message of any kind, a one-time setup starts ThreadNotifyMethod under the
		/// user's chosen UI culture for IDRIVEAPPLICATION 1 or 4, or otherwise sets the tray text
		/// to strPortable; it then creates newWndProc and calls pHook. While the window is not
		/// maximized, hit-tests inside an 8-pixel border band return resize codes so the borderless
		/// form can be resized.
		/// </summary>
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			try
			{
				if (!this.bLoadCalled)
				{
					this.bLoadCalled = true;
					if (this.IDRIVEAPPLICATION == 1 || this.IDRIVEAPPLICATION == 4)
					{
						Thread thread = new Thread(new ThreadStart(this.ThreadNotifyMethod))
						{
							CurrentUICulture = new CultureInfo(IDComponent.Localization.LocalizationResourceManager.Instance.UserChosenLanguage)
						};
						thread.Start();
					}
					else
					{
						this.notifyIconTray.Text = this.strPortable;
					}
					this.newWndProc = new Preferences.Win32WndProc(this.fWindowProc);
					this.pHook();
				}
				if (!this.m_WindowMaximized)
				{
					int msg = m.Msg;
					// 132 is WM_NCHITTEST. Corners are tested before edges, so a corner point gets
					// the diagonal code. Example: client 800x600, cursor at (795, 595) gives 17
					// (HTBOTTOMRIGHT), and (795, 300) gives 11 (HTRIGHT). Points outside the band
					// fall through to base.WndProc.
					if (msg == 132)
					{
						Point cursorPosition = Cursor.Position;
						// Cursor.Position is in screen coordinates; converting to client
						// coordinates lets it be compared with ClientSize.
						cursorPosition = base.PointToClient(cursorPosition);
						if (cursorPosition.X >= base.ClientSize.Width - 8 && cursorPosition.Y >= base.ClientSize.Height - 8)
						{
							m.Result = (IntPtr)17;
							return;
						}
						if (cursorPosition.X >= base.ClientSize.Width - 8 && cursorPosition.Y <= 8)
						{
							m.Result = (IntPtr)14;
							return;
						}
						if (cursorPosition.X <= 8 && cursorPosition.Y <= 8)
						{
							m.Result = (IntPtr)13;
							return;
						}
						if (cursorPosition.X <= 8 && cursorPosition.Y >= base.ClientSize.Height - 8)
						{
							m.Result = (IntPtr)16;
							return;
						}
						if (cursorPosition.X >= base.ClientSize.Width - 8)
						{
							m.Result = (IntPtr)11;
							return;
						}
						if (cursorPosition.X <= 8)
						{
							m.Result = (IntPtr)10;
							return;
						}
						if (cursorPosition.Y <= 8)
						{
							m.Result = (IntPtr)12;
							return;
						}
						if (cursorPosition.Y >= base.ClientSize.Height - 8)
						{
							m.Result = (IntPtr)15;
							return;
						}
					}
				}
				else
				{
					base.WndProc(ref m);
					return;
				}
				base.WndProc(ref m);
			}
			catch (Exception exception)
			{
				// An exception from the setup or from base.WndProc is traced and swallowed, so the
				// message is left unprocessed.
				this.objUtil.Write_Trace(string.Concat("Error in Preferences.: ", exception.Message));
			}
		}

		/// <summary>
		/// Resets the header controls to fixed pixel positions. lblChangePswd ends 10 px left of
		/// btnUpgrade when the button is visible, e.g. Left 662 and label width 100 give 552;
		/// otherwise its right edge lines up with the button's right edge.
		/// </summary>
		private void AlignCtrlDefault()
		{
			this.pnl_TopRight.Left = 712;
			this.btnUpgrade.Left = 662;
			this.pictHelp.Left = 751;
			if (this.btnUpgrade.Visible)
			{
				this.lblChangePswd.Left = this.btnUpgrade.Left - this.lblChangePswd.Width - 10;
			}
			else
			{
				this.lblChangePswd.Left = this.btnUpgrade.Right - this.lblChangePswd.Width;
			}

			this.lblAppUsername.Left = 432;
			this.pic_TopSeparator.Left = 400;
		}

		private void Preferences_MouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				if (!this.m_WindowMaximized)
				{
					Preferences.ReleaseCapture();
					// A non-client left-button-down on the caption. After ReleaseCapture, Windows
					// drags the form as if by its title bar. Skipped while maximized.
					Preferences.SendMessage(base.Handle, SendErrorReport.WM_NCLBUTTONDOWN, SendErrorReport.HT_CAPTION, 0);
				}
			}
			catch (Exception exception)
			{
				this.objUtil.Write_Trace(string.Concat("Error in Preferences.Form1_MouseDown: ", exception.Message));
			}
		}

		/// <summary>
		/// Keeps the top-right panel 6 px from the form's right edge and 5 px from the top, e.g.
		/// form width 800 and panel width 80 give x 714; the separator sits flush right, 6 px below
		/// the panel.
		/// </summary>
		private void MoveTopRightPanel()
		{
			try
			{
				this.pnl_TopRight.Location = new System.Drawing.Point(base.Width - (this.pnl_TopRight.Width + 6), 5);
				this.pic_TopSeparator.Location = new System.Drawing.Point(base.Width - this.pic_TopSeparator.Width, this.pnl_TopRight.Bottom + 6);
			}
			catch (Exception exception)
			{
				this.objUtil.Write_Trace(string.Concat("Error in Preferences.MoveTopRightPanel: ", exception.Message));
			}
		}

		/// <summary>
		/// Fills the client area with a near-white color, then draws a 1-pixel grey line along each
		/// of the four edges using the form's outer Width and Height. The fill is skipped when the
		/// client area has zero width or height.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			try
			{
				System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(0, 0, base.ClientSize.Width, base.ClientSize.Height);
				System.Drawing.Rectangle rectangle1 = new System.Drawing.Rectangle(0, this.Height - 1, this.Width, 1);
				System.Drawing.Rectangle rectangle2 = new System.Drawing.Rectangle(0, 0, 1, this.Height);
				System.Drawing.Rectangle rectangle3 = new System.Drawing.Rectangle(0, 0, this.Width, 1);
				System.Drawing.Rectangle width = new System.Drawing.Rectangle(this.Width - 1, 0, 1, this.Height);
				if (rectangle.Width > 0 && rectangle.Height > 0)
				{
					SolidBrush solidBrush = new SolidBrush(System.Drawing.Color.FromArgb(251, 253, 254));
					e.Graphics.FillRectangle(solidBrush, rectangle);
				}
				e.Graphics.FillRectangle(new SolidBrush(System.Drawing.Color.FromArgb(255, 144, 144, 144)), rectangle1);
				e.Graphics.FillRectangle(new SolidBrush(System.Drawing.Color.FromArgb(255, 144, 144, 144)), rectangle2);
				e.Graphics.FillRectangle(new SolidBrush(System.Drawing.Color.FromArgb(255, 144, 144, 144)), rectangle3);
				e.Graphics.FillRectangle(new SolidBrush(System.Drawing.Color.FromArgb(255, 144, 144, 144)), width);
			}
			catch (Exception exception)
			{
				this.objUtil.Write_Trace(string.Concat("Error in Preferences.OnPaintBackground: ", exception.Message));
			}
		}

		/// <summary>
		/// Draws the logo at (50, 10) and the min/max/close image at y 5, with x taken from the
		/// form's Location.X plus Width minus the image width and 50.
		/// </summary>
		private void DrawImages(Graphics g)
		{
			try
			{
				g.DrawImage(this.m_BriveDorLogo, 50, 10, this.m_BriveDorLogo.Width, this.m_BriveDorLogo.Height);
				g.DrawImage(global::BackupTray.Properties.Resources.ide_MinMaxClose, new System.Drawing.Point(this.Location.X + this.Width - (global::BackupTray.Properties.Resources.ide_MinMaxClose.Width + 50), 5));
			}
			catch (Exception exception)
			{
				this.objUtil.Write_Trace(string.Concat("Error in Preferences.DrawImages: ", exception.Message));
			}
		}

		/// <summary>
		/// Tiles the center strip image between the two end caps, starting after the left cap's
		/// width plus 5 and ending 17 px short of the right cap. The left cap is drawn at x 5 and
		/// the right cap flush with the strip's right edge.
		/// </summary>
		private void lbl_BlueStrip_Paint(object sender, PaintEventArgs e)
		{
			try
			{
				Graphics graphics = e.Graphics;
				Image dataCenterBlue = global::BackupTray.Properties.Resources.pref_strip_topcenter;
				TextureBrush textureBrush = new TextureBrush(dataCenterBlue, WrapMode.Tile);
				System.Drawing.Rectangle width = new System.Drawing.Rectangle(global::BackupTray.Properties.Resources.pref_strip_topleft.Width + 5, 0, this.lbl_BlueStrip.Width - global::BackupTray.Properties.Resources.pref_strip_topright.Width - 17, dataCenterBlue.Height);
				graphics.FillRectangle(textureBrush, width);
				this.MyBitmap = global::BackupTray.Properties.Resources.pref_strip_topleft;
				if (this.MyBitmap != null)
				{
					graphics.DrawImage(this.MyBitmap, 5, 0, this.MyBitmap.Width, this.MyBitmap.Height);
					this.MyBitmap.Dispose();
				}
				this.MyBitmap = global::BackupTray.Properties.Resources.pref_strip_topright;
				if (this.MyBitmap != null)
				{
					graphics.DrawImage(this.MyBitmap, this.lbl_BlueStrip.Width - this.MyBitmap.Width, 0, this.MyBitmap.Width, this.MyBitmap.Height);
					this.MyBitmap.Dispose();
				}
			}
			catch (Exception exception)
			{
				this.objUtil.Write_Trace(string.Concat("Error in Preferences.lbl_BlueStrip_Paint: ", exception.Message));
			}
		}

		/// <summary>
		/// If sender is not a TabControlEx, the null from "as" throws; the exception is traced and
		/// swallowed.
		/// </summary>
		private void tab_MainTabCntrl_Selected(object sender, TabControlEventArgs e)
		{
			try
			{
				(sender as UserControls.TabControlEx).Invalidate();
			}
			catch (Exception exception)
			{
				this.objUtil.Write_Trace(string.Concat("Error in Preferences.tab_MainTabCntrl_Selected: ", exception.Message));
			}
		}

		/// <summary>
		/// On every paint, resizes the patch to 13 px narrower than the blue strip and 5 px high,
		/// and places it 9 px in from the strip's left edge, directly below it.
		/// </summary>
		private void lbl_TabControlPatch_Paint(object sender, PaintEventArgs e)
		{
			try
			{
				this.lbl_TabControlPatch.Size = new System.Drawing.Size(this.lbl_BlueStrip.Width - 13, 5);
				this.lbl_TabControlPatch.Location = new System.Drawing.Point(this.lbl_BlueStrip.Left + 9, this.lbl_BlueStrip.Bottom);
			}
			catch (Exception exception)
			{
				this.objUtil.Write_Trace(string.Concat("Error in Preferences.lbl_TabControlPatch_Paint: ", exception.Message));
			}
		}

		private void lblChangePswd_MouseMove(object sender, MouseEventArgs e)
		{
			try
			{
				this.Cursor = Cursors.Hand;
			}
			catch (Exception exception)
			{
				this.objUtil.Write_Trace(string.Concat("Error in Preferences.lblChangePswd_MouseMove: ", exception.Message));
			}
		}

		/// <summary>
		/// Resets the cursor that lblChangePswd_MouseMove sets to a hand, and clears any tooltips.
		/// </summary>
		private void Preferences_MouseMove(object sender, MouseEventArgs e)
		{
			try
			{
				this.Cursor = Cursors.Default;
				this.toolTip1.RemoveAll();
			}
			catch (Exception exception)
			{
				this.objUtil.Write_Trace(string.Concat("Error in Preferences.Preferences_MouseMove: ", exception.Message));
			}
		}

		private void panelGeneral_Paint(object sender, PaintEventArgs e)
		{
			try
			{
				new SolidBrush(System.Drawing.Color.FromArgb(251, 251, 251));
			}
			catch (Exception exception)
			{
				this.objUtil.Write_Trace(string.Concat("Error in Preferences.panelGeneral_Paint: ", exception.Message));
			}
		}

		private void panelAdvanced_Paint(object sender, PaintEventArgs e)
		{
		}

		private void panelNetwork_Paint(object sender, PaintEventArgs e)
		{
		}

		/// <summary>
		/// Same reset as Preferences_MouseMove, for panels.
		/// </summary>
		private void Panel_MouseMove(object sender, MouseEventArgs e)
		{
			try
			{
				this.Cursor = Cursors.Default;
				this.toolTip1.RemoveAll();
			}
			catch (Exception exception)
			{
				this.objUtil.Write_Trace(string.Concat("Error in Preferences.Panel_MouseMove: ", exception.Message));
			}
		}

		/// <summary>
		/// Copies the old file's content into the new file as UTF-16 and deletes the old file only
		/// when the content is non-empty and the write succeeds. It returns true whenever no
		/// exception occurs, even if nothing was copied, and false only on an exception.
		/// </summary>
		private bool ReadEncFromOldFileAndWriteToNewFile(string sFolderPath, string sOldEncFileName, string sNewEncFileName)
		{
			string content = string.Empty;
			bool result;
			try
			{
				this.objUtil.Read_File(sFolderPath, sOldEncFileName, ref content);
				if (!string.IsNullOrEmpty(content) && this.objUtil.WriteFile(sFolderPath, sNewEncFileName, content, Encoding.Unicode))
				{
					IDComponent.Utility.Util.Delete(false, string.Concat(sFolderPath, sOldEncFileName));
				}
				result = true;
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Marshals to the UI thread, then reads UserName from the INI profile into sUserName and
		/// the header label; client_clientConnected later sends this name to the service. Upgrade
		/// and referral items are hidden for sub-accounts. When the quota message check passes, the
		/// upgrade button is shown unless AppID is "2" or "3", and in every other case it is shown.
		/// The form is then placed next to the taskbar.
		/// </summary>
		private void LoadPreferences()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new Preferences.delegateLoadPref(this.LoadPreferences));
				return;
			}
			string str = string.Empty;
			string empty = string.Empty;
			try
			{
				this.objUtil.ReadUserProfile(string.Concat(this.LOCALPATH, this.IBCOMMON, "\\"), this.IBWINIDRIVEINI, this.ELMERAIDRIVE, "UserName", ref str);
				this.sUserName = str;
				this.lblAppUsername.Text = str;
				string empty1 = string.Empty;
				this.objUtil.ReadUserProfile(string.Concat(this.LOCALPATH, this.IBCOMMON, "\\"), this.IBWINIDRIVEINI, this.ELMERAIDRIVE, "Install", ref empty1);
				this.ShowNotificMsg();
				if (this.CheckforSubAccount(str))
				{
					this.btnUpgrade.Visible = false;
					this.lblChangePswd.Left = this.btnUpgrade.Right - this.lblChangePswd.Width;
					this.mnuQuotaUpgrade.Visible = false;
					this.mnuReferral.Visible = false;
					this.toolStripMenuItem5.Visible = false;
				}
				else if (this.getQuotaExceedMessageStatus(str.Trim(), this.CheckforQuotaExceed(str.Trim())))
				{
					if (this.AppID != "2" && this.AppID != "3")
					{
						this.btnUpgrade.Visible = true;
					}
					this.lblChangePswd.Left = this.btnUpgrade.Left - this.lblChangePswd.Width - 10;
					this.mnuQuotaUpgrade.Visible = true;
					this.mnuQuotaUpgrade.Enabled = true;
				}
				else
				{
					this.btnUpgrade.Visible = true;
					this.lblChangePswd.Left = this.btnUpgrade.Right - this.lblChangePswd.Width - 10;
					this.mnuQuotaUpgrade.Visible = true;
					this.mnuQuotaUpgrade.Enabled = true;
				}
				this.bIsRSyncUser = false;
				empty = string.Empty;
				this.objUtil.Read_File(string.Concat(this.LOCALPATH, this.IBCOMMON, "\\", str, "\\"), this.OPENFILEPATH, ref empty);
				this.IsLoadComplete = true;
				string empty2 = string.Empty;
				if (str != "")
				{
					this.objUtil.Read_File(string.Concat(this.LOCALPATH, this.IBCOMMON, "\\", str.Trim(), "\\"), string.Concat(str.Trim(), ".txt"), ref empty2);
					empty2 = IDComponent.Utility.Util.DecryptPwd(empty2);
				}
				this.IsShowUpgrade();
				this.SetWindowLocation();
			}
			catch (Exception exception)
			{
				this.objUtil.Write_Trace(string.Concat("Error in Preferences.LoadPreferences: ", exception.Message));
			}
		}

		/// <summary>
		/// Places the form 5 px from the taskbar at the screen's far end. Example: a bottom taskbar
		/// of size 1920x40 at y 1040 and a form of 820x600 give (1095, 435). Vertical taskbars use
		/// their height for the bottom edge. If the position is none of the four, the location is
		/// left unchanged.
		/// </summary>
		private void SetWindowLocation()
		{
			this.StartPosition = FormStartPosition.Manual;
			BackupTray.Utility.Taskbar taskbar = new BackupTray.Utility.Taskbar();
			if (taskbar.Position == BackupTray.Utility.TaskbarPosition.Top)
			{
				base.Location = new System.Drawing.Point(taskbar.Size.Width - this.Width - 5, taskbar.Size.Height + 5);
				return;
			}
			if (taskbar.Position == BackupTray.Utility.TaskbarPosition.Bottom)
			{
				base.Location = new System.Drawing.Point(taskbar.Size.Width - this.Width - 5, taskbar.Location.Y - this.Height - 5);
				return;
			}
			if (taskbar.Position == BackupTray.Utility.TaskbarPosition.Right)
			{
				base.Location = new System.Drawing.Point(taskbar.Location.X - this.Width - 5, taskbar.Size.Height - this.Height - 5);
				return;
			}
			if (taskbar.Position == BackupTray.Utility.TaskbarPosition.Left)
			{
				base.Location = new System.Drawing.Point(taskbar.Size.Width + 5, taskbar.Size.Height - this.Height - 5);
			}
		}

		/// <summary>
		/// Each non-empty line is a path followed by a one-character flag; a last character of "1"
		/// checks the item. Example: "C:\Temp1" gives path "C:\Temp", checked, and "C:\Temp0" gives
		/// it unchecked. Folders use image index 1 and files 0; items are keyed by path.
		/// </summary>
		private void ReadAndLoadNonDefExData(string sFileName, ref ListView lstExclude, bool bFolder)
		{
			char[] lineBreaks = new char[] { '\r', '\n' };
			string path = string.Empty;
			string content = string.Empty;
			try
			{
				if (this.objUtil.Read_File(string.Concat(this.LOCALPATH, this.IBCOMMON, "\\"), sFileName, ref content))
				{
					string[] lines = content.Split(lineBreaks, StringSplitOptions.RemoveEmptyEntries);
					for (int i = 0; i < lines.Length; i++)
					{
						string line = lines[i];
						// A line of one character yields an empty path with only its flag.
						if (!string.IsNullOrEmpty(line) && line.Length > 0)
						{
							path = line.Substring(0, line.Length - 1);
							// A new item is added when no item has this path or the existing one
							// is of the other kind, so a file and a folder with the same path can
							// both appear under one key; otherwise only the existing item's check
							// state is updated.
							if (!lstExclude.Items.Cast<ListViewItem>().Any<ListViewItem>((ListViewItem item) => item.Text == path) || lstExclude.Items[path].ImageIndex == 1 && !bFolder || lstExclude.Items[path].ImageIndex == 0 && bFolder)
							{
								lstExclude.Items.Add(path, path, (bFolder ? 1 : 0)).Checked = line.Substring(line.Length - 1, 1) == "1";
							}
							else
							{
								lstExclude.Items[path].Checked = line.Substring(line.Length - 1, 1) == "1";
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				this.objUtil.Write_Trace(string.Concat("Error in Preferences.ReadAndLoadNonDefExData: ", exception.Message));
			}
		}
	}
}
