/*
 * Switches the interface language from the preferences combo box. After the user agrees to
 * restart, it saves the choice to the user profile, sets the thread's UI culture, re-renders this
 * form and any open child forms, sends the new language over TCP, and restarts the app. The
 * isChangeLanguageLoading flag stops the selection handler from reacting while code sets the combo
 * value itself. The file also holds tray menu handlers, Dispose, and the centering of the update
 * panel's controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using IDComponent.Utility;
using UserControls;
using IDComponent.TCP;
using IDComponent.AppResource;
using Microsoft.Win32;
using UserControls.Utility;
using IDComponent.Localization;

namespace BackupTray
{
    public partial class Preferences : Form
	{
		private void cmbChooseLanguages_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				if (cmbChooseLanguages.SelectedValue != null)
				{
					KeyValuePair<string, string> selectedLanguage = (KeyValuePair<string, string>)cmbChooseLanguages.SelectedItem;

					// Returns early for changes made by code (flag set) or when the current
					// language is picked again, so putting the selection back never prompts a
					// second time.
					if (isChangeLanguageLoading || LocalizationResourceManager.Instance.UserChosenLanguage == cmbChooseLanguages.SelectedValue.ToString())
					{
						return;
					}
					// The confirmation is shown with the UI culture set to en-US, and the
					// statement after the prompt restores the culture of the user's current
					// language.
					Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
					DialogResult dltres = MessageBoxForm.Show(string.Format(LocalizationUtility.GetLocalizationString("MSG_RESTART_APP"), selectedLanguage.Value, Util.ProductName), "", MessageBoxFormButtons.YesNo);
					Thread.CurrentThread.CurrentUICulture = new CultureInfo(LocalizationResourceManager.Instance.UserChosenLanguage);

					if (dltres == DialogResult.Yes)
					{
						// Passing false means the LanguageChanged message is sent over TCP before
						// the restart and close.
						ChangeApplicationLanguage(cmbChooseLanguages.SelectedValue.ToString(), false);
						Util.RestartApp();
						ApplicationClose();
					}
					else
					{
						// On No, the combo goes back to the current language with the flag raised,
						// so this handler returns at once instead of prompting again.
						isChangeLanguageLoading = true;
						cmbChooseLanguages.SelectedValue = LocalizationResourceManager.Instance.UserChosenLanguage;
						isChangeLanguageLoading = false;
					}
				}
			}
			catch (System.Exception ex)
			{
				// Exceptions are only traced, so a failed switch leaves the form open and
				// unchanged from the user's view.
				objUtil.Write_Trace("Exception in : cmbChooseLanguages_SelectedIndexChanged " + ex.ToString());
			}
		}

		/// <summary>
		/// Does nothing when the language is unchanged. Otherwise it keeps the old value as the
		/// previous language and writes the new one under "CurrentLanguage". It then sets the
		/// culture before re-rendering so the refreshed text uses the new language. When
		/// isFromMainUI is true, no TCP message is sent.
		/// </summary>
		private void ChangeApplicationLanguage(string selectedLanguage, bool isFromMainUI)
		{
			if (LocalizationResourceManager.Instance.UserChosenLanguage != selectedLanguage)
			{
				LocalizationResourceManager.Instance.UserChosenPrevLanguage = LocalizationResourceManager.Instance.UserChosenLanguage;
				LocalizationResourceManager.Instance.UserChosenLanguage = selectedLanguage;
				objUtil.WriteUserProfile(LOCALPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "CurrentLanguage", selectedLanguage);

				Thread.CurrentThread.CurrentUICulture = new CultureInfo(LocalizationResourceManager.Instance.UserChosenLanguage);
				RerenderWindow();

				isChangeLanguageLoading = true;
				cmbChooseLanguages.SelectedValue = LocalizationResourceManager.Instance.UserChosenLanguage;
				isChangeLanguageLoading = false;

				if (!isFromMainUI)
				{
					TCPClientWrapper.Instance.SendMessage(new TCPCommand(Commands.LanguageChanged, selectedLanguage));
				}
			}
		}

		void item_Click(object sender, EventArgs e)
		{
			var item = sender as System.Windows.Forms.ToolStripMenuItem;
			/* Get the Display User Name for which back up is running */
			displayusername = item.Text;
			/* Display the Back up progress with Display User Name */
			this.notifyIconTray_Progress(true);
		}

		private void mnuSettings_Click(object sender, EventArgs e)
		{
			// The flag is set in both branches, whether the GUI is launched or only focused.
			this.IsSettingsCall = true;
			// If the GUI process is not running under the current profile it is launched,
			// otherwise it is asked over TCP to come to the front.
			if (!Util.IsProcessRunningFromCurrentProfile(BRIVEDOR_GUI_EXE_NAME))
			{
				this.LaunchBriveDor();
			}
			else
			{
				var tcpMessage = new TCPCommand(Commands.FocusApplication, string.Empty);
				TCPClientWrapper.Instance.SendMessage(tcpMessage);
			}
		}

		private void button1_Click(object sender, EventArgs e)
		{
			objUtil.ReadExcludeItems(true);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void RerenderWindow()
		{
			LocalizationUtility.RenderControls(this);
			this.RefreshContextMenuStrips();
			this.AlignControlsByApplication();
			this.AlignCommonControls();
			this.AlignUpdateControls();

			toolTips.SetToolTip(this.pictHelp, ToolTips.GetLocalizationString("MSG_ONLINE_HELP"));

			// Only child forms that have been created are refreshed. Some use their own
			// RerenderWindow, others only get their controls re-rendered.
			if (frm_ManageSch != null) this.frm_ManageSch.RerenderWindow();
			if (frmSendReport != null) this.frmSendReport.RerenderWindow();
			if (frmViewLogs != null) this.frmViewLogs.RerenderWindow();
			if (frmStatusNotify != null) LocalizationUtility.RenderControls(this.frmStatusNotify);
			if (frmNotifyBackupStatus != null) LocalizationUtility.RenderControls(this.frmNotifyBackupStatus);
			if (frmNotifyArea != null) LocalizationUtility.RenderControls(this.frmNotifyArea);
			if (frmProgress != null) this.frmProgress.RerenderWindow();
			this.mnuLaunchBriveDor.Text = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_START"), strPortable);
		}


		private void AlignUpdateControls()
		{

			// Each control is centred by setting its left margin to half the panel width minus
			// half its own width. For a 300-wide panel and a 100-wide button that gives 150 − 50 =
			// 100. Integer division drops odd halves.
			int parent_half_width = this.updateFlowPanel.Width / 2;
			int logo_half_width = this.pict_Logo.Width / 2;
			int version_half_width = this.lbl_Version_Pref.Width / 2;
			int btn_half_width = this.btnCheckUpdate.Width / 2;

			this.pict_Logo.Margin = new System.Windows.Forms.Padding(parent_half_width - logo_half_width,
					this.pict_Logo.Margin.Top,
					this.pict_Logo.Margin.Right,
					this.pict_Logo.Margin.Bottom);

			this.lbl_Version_Pref.Margin = new System.Windows.Forms.Padding(parent_half_width - version_half_width,
					this.lbl_Version_Pref.Margin.Top,
					this.lbl_Version_Pref.Margin.Right,
					this.lbl_Version_Pref.Margin.Bottom);

			this.btnCheckUpdate.Margin = new System.Windows.Forms.Padding(parent_half_width - btn_half_width,
					this.btnCheckUpdate.Margin.Top,
					this.btnCheckUpdate.Margin.Right,
					this.btnCheckUpdate.Margin.Bottom);
		}

	}
}
