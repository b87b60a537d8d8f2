/*
 * Builds the home screen of the advanced backup control, where each of nine product tiles (SQL
 * Server, Exchange, SharePoint, Exchange brick level, Oracle, System State, Hyper-V, VMware,
 * Office 365) shows a title and short descriptions, and launches the SQL Server and Exchange
 * backup or restore screens. On load the titles get one shared bold font and the tiles get
 * localized texts, then AlignLabels sizes and stacks the description labels before the home screen
 * is shown. Hovering a tile's panel or one of its description labels funnels into
 * AllPanelsMouseOvr, which swaps that tile's descriptions for its Backup and Restore buttons and
 * records the hovered panel name in strMouseHoverPanel. The SQL and Exchange click handlers check
 * the service and the required components, rewire the child control's events, launch it in backup
 * or restore mode and report navigation through the Navigated event. Each method catches its own
 * errors, and only the two click handlers write them to the trace file.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using IDComponent.Utility;
using IDComponent.AppResource;
using System.Security.Authentication;
using System.Security.Cryptography;
using UserControls.Utility;

namespace AdvanceBackup
{
    public partial class AdvancedBackup:UserControl
    {
        #region Events

        /// <summary>
        /// called when load event is raise
        /// sets title fonts and localized panel texts
        /// aligns labels and shows the home screen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AdvancedBackup_Load(object sender, EventArgs e)
        {
            // Any exception below ends the load silently, so labels after the failing step keep
            // their designer text, and AlignLabels and the home screen are skipped.
            try
            {
                // The size is 14 pixels because GraphicsUnit.Pixel is passed, not 14 points.
                Font fnt = new System.Drawing.Font("Arial", 14, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
                // The chained assignment puts this one Font instance on all nine tile titles, so
                // they share a single object.
                lblSQLTitle.Font = lblBrickTitle.Font = lblOracleTitle.Font = lblHyperVTitle.Font = lblExchTitle.Font = lblSharePtTitle.Font = lblSyaStateTitle.Font = lblVMWareTitle.Font = lblOffice365Title.Font = fnt;
                #region Resources now Loaded from loc file

                // Each text follows the same pattern: look the key up in the localization file,
                // and when the result is null or empty, fall back to the English literal;
                // strResourceValue is a shared field reused as scratch for every step, so only its
                // last value survives.
                strResourceValue = LocalizationUtility.GetLocalizationString("MSG_ADVBKP_SQL_PNL_HEADER");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "MS SQL Server" : strResourceValue;
                lblSQLTitle.Text = strResourceValue;

                strResourceValue = LocalizationUtility.GetLocalizationString("MSG_ADVBKP_SQL_PNL_MSG1");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Backup / restore without interrupting database services." : strResourceValue;
                lblSQLDesc1.Text = strResourceValue;

                strResourceValue = LocalizationUtility.GetLocalizationString("MSG_ADVBKP_SQL_PNL_MSG2");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Supports full and transaction log style backup using \n\rSQL Server API technology." : strResourceValue;
                lblSQLDesc2.Text = strResourceValue;

                strResourceValue = LocalizationUtility.GetLocalizationString("MSG_ADVBKP_EXCH_PNL_HEADER");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "MS Exchange Server" : strResourceValue;
                lblExchTitle.Text = strResourceValue;

                // Some keys carry the MSG_ADVBKP_ prefix and some, like this one, do not; a key
                // renamed in the localization file without updating the string here makes the
                // label show its English fallback.
                strResourceValue = LocalizationUtility.GetLocalizationString("EXCH_PNL_MSG1");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Backup / restore the Mailbox / Public Folder Stores \n\r(Storage Groups / Databases)." : strResourceValue;
                lblExchDesc1.Text = strResourceValue;

                strResourceValue = LocalizationUtility.GetLocalizationString("EXCH_PNL_MSG2");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Supports Exchange Server disaster recovery." : strResourceValue;
                lblExchDesc2.Text = strResourceValue;

                strResourceValue = LocalizationUtility.GetLocalizationString("MSG_ADVBKP_SHAREPOINT_PNL_HEADER");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "MS SharePoint Server" : strResourceValue;
                lblSharePtTitle.Text = strResourceValue;

                strResourceValue = LocalizationUtility.GetLocalizationString("MSG_ADVBKP_SHAREPOINT_PNL_MSG1");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Backup entire sites or a specific site." : strResourceValue;
                lblSharePtDesc1.Text = strResourceValue;

                strResourceValue = LocalizationUtility.GetLocalizationString("MSG_ADVBKP_SHAREPOINT_PNL_MSG2");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Restore site collections, individual sites, documents, \n\rlists, contacts etc." : strResourceValue;
                lblSharePtDesc2.Text = strResourceValue;

                strResourceValue = LocalizationUtility.GetLocalizationString("MSG_ADVBKP_BRICK_PNL_HEADER");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Exchange Brick Level" : strResourceValue;
                lblBrickTitle.Text = strResourceValue;

                strResourceValue = LocalizationUtility.GetLocalizationString("MSG_ADVBKP_BRICK_PNL_MSG1");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Backup / restore individual Mailboxes without interrupting the running MS Exchange Server services." : strResourceValue;
                lblBrickDesc1.Text = strResourceValue;

                strResourceValue = LocalizationUtility.GetLocalizationString("MSG_ADVBKP_BRICK_PNL_MSG2");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Perform granular recovery." : strResourceValue;
                lblBrickDesc2.Text = strResourceValue;

                strResourceValue = LocalizationUtility.GetLocalizationString("MSG_ADVBKP_ORACLE_PNL_HEADER");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "MSG_ADVBKP_ORACLE_PNL_HEADER" : strResourceValue;
                lblOracleTitle.Text = strResourceValue;

                strResourceValue = LocalizationUtility.GetLocalizationString("ORACLE_PNL_MSG1");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Backup Oracle Server databases without interrupting Oracle Server services." : strResourceValue;
                lblOracleDesc1.Text = strResourceValue;

                strResourceValue = LocalizationUtility.GetLocalizationString("ORACLE_PNL_MSG2");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Supports complete and incomplete recovery." : strResourceValue;
                lblOracleDesc2.Text = strResourceValue;

                // The System State title is fixed English text with no localization lookup.
                strResourceValue = "System State";
                lblSyaStateTitle.Text = strResourceValue;

                strResourceValue = LocalizationUtility.GetLocalizationString("MSG_ADVBKP_SYSSTATE_PNL_MSG");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Backup critical System State components like boot file, COM+ CLASS registration database, \n\rregistry, active directory, system volume etc." : strResourceValue;
                lblSysState.Text = strResourceValue;
                // The height is set right after the text is assigned; AlignLabels later sets it
                // again from the same label.
                lblSysState.Height = CalcLabelHeight(lblSysState);


                strResourceValue = LocalizationUtility.GetLocalizationString("MSG_ADVBKP_HYPERV_PNL_HEADER");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Hyper - V" : strResourceValue;
                lblHyperVTitle.Text = strResourceValue;

                strResourceValue = LocalizationUtility.GetLocalizationString("HYPERV_PNL_MSG1");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Backup / restore Hyper-V environments of any size." : strResourceValue;
                lblHyperVDesc1.Text = strResourceValue;

                strResourceValue = LocalizationUtility.GetLocalizationString("HYPERV_PNL_MSG2");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Recover entire Hyper-V virtual machines (VMs) or individual files and application items." : strResourceValue;
                lblHyperVDesc2.Text = strResourceValue;

                // Clearing the value first makes the fallback on the next line always apply, so
                // the VMware title is fixed English text; the Office 365 title below works the
                // same way.
                strResourceValue = string.Empty;
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "VMware" : strResourceValue;
                lblVMWareTitle.Text = strResourceValue;

                strResourceValue = LocalizationUtility.GetLocalizationString("VMWARE_PNL_MSG1");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Backup / restore ESXi virtual machine of any size." : strResourceValue;
                lblVMWareDesc1.Text = strResourceValue;

                strResourceValue = LocalizationUtility.GetLocalizationString("VMWARE_PNL_MSG2");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Recover VMware virtual machines(VMs)." : strResourceValue;
                lblVMWareDesc2.Text = strResourceValue;


                strResourceValue = string.Empty;
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Office 365" : strResourceValue;
                lblOffice365Title.Text = strResourceValue;

                strResourceValue = LocalizationUtility.GetLocalizationString("OFFICE365_PNL_MSG1");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Backup/restore mailbox data, like email folders, calendars, contacts and tasks" : strResourceValue;
                lblOffice365Desc1.Text = strResourceValue;

                strResourceValue = LocalizationUtility.GetLocalizationString("OFFICE365_PNL_MSG2");
                strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Backup emails, calendars, contacts and tasks" : strResourceValue;
                lblOffice365Desc2.Text = strResourceValue;

                #endregion

                // Runs after all description texts are assigned, because the heights it computes
                // come from each label's current text.
                AlignLabels();
                // Shown last so the home screen appears only once titles and descriptions are
                // filled and positioned.
                ShowControl(ControlNames.HomeScreen);


            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Sizes every description label to its text, then places each product's second description
        /// 5 pixels below its first; heights must be set before the Top values, since a label's
        /// Bottom is its Top plus its Height.
        /// </summary>
        private void AlignLabels()
        {
            try
            {
                // CalcLabelHeight is applied to each description label so its height follows the
                // text set during load.
                lblSQLDesc1.Height = CalcLabelHeight(lblSQLDesc1);
                lblSQLDesc2.Height = CalcLabelHeight(lblSQLDesc2);

                lblExchDesc1.Height = CalcLabelHeight(lblExchDesc1);
                lblExchDesc2.Height = CalcLabelHeight(lblExchDesc2);

                lblSharePtDesc1.Height = CalcLabelHeight(lblSharePtDesc1);
                lblSharePtDesc2.Height = CalcLabelHeight(lblSharePtDesc2);

                lblBrickDesc1.Height = CalcLabelHeight(lblBrickDesc1);
                lblBrickDesc2.Height = CalcLabelHeight(lblBrickDesc2);

                lblOracleDesc1.Height = CalcLabelHeight(lblOracleDesc1);
                lblOracleDesc2.Height = CalcLabelHeight(lblOracleDesc2);

                lblHyperVDesc1.Height = CalcLabelHeight(lblHyperVDesc1);
                lblHyperVDesc2.Height = CalcLabelHeight(lblHyperVDesc2);

                // System State has a single description label, so it only gets a height, and no
                // second label is positioned for it.
                lblSysState.Height = CalcLabelHeight(lblSysState);

                lblOffice365Desc1.Height = CalcLabelHeight(lblOffice365Desc1);
                lblOffice365Desc2.Height = CalcLabelHeight(lblOffice365Desc2);

                lblVMWareDesc1.Height = CalcLabelHeight(lblVMWareDesc1);
                lblVMWareDesc2.Height = CalcLabelHeight(lblVMWareDesc2);


                // Example: if lblSQLDesc1 has Top 40 and its computed Height is 30, its Bottom is
                // 70 and lblSQLDesc2 moves to Top 75. Only the vertical position changes; Left is
                // untouched.
                lblSQLDesc2.Top = lblSQLDesc1.Bottom + 5;
                lblExchDesc2.Top = lblExchDesc1.Bottom + 5;
                lblSharePtDesc2.Top = lblSharePtDesc1.Bottom + 5;
                lblBrickDesc2.Top = lblBrickDesc1.Bottom + 5;
                lblOracleDesc2.Top = lblOracleDesc1.Bottom + 5;
                lblHyperVDesc2.Top = lblHyperVDesc1.Bottom + 5;
                lblOffice365Desc2.Top = lblOffice365Desc1.Bottom + 5;
                lblVMWareDesc2.Top = lblVMWareDesc1.Bottom + 5;

            }
            catch (Exception ex)
            {

                
            }
        }

        /// <summary>
        /// Mouse Over event on Panel
        /// Call the AllPanelsMouseOvr
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void pnlAdvBackupMouseHover(object sender, EventArgs e)
        {
            try
            {
                // The sender's trimmed Name selects the case in AllPanelsMouseOvr; if the sender
                // is not a Panel, the cast gives null, the Name access throws, and the hover is
                // ignored by the catch.
                AllPanelsMouseOvr((sender as Panel).Name.Trim());

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Call when Mouse hover on panel
        /// </summary>
        /// <param name="strPnlName"></param>
        private void AllPanelsMouseOvr(string strPnlName)
        {
            try
            {
                // Runs before the switch, so whatever it sets is applied first and the chosen
                // tile's changes below land on top of it; a name that matches no case gets only
                // this call and leaves strMouseHoverPanel unchanged.
                DefaultPanelSettings();

                // Each product has two names, its outer buffer panel and its inner panel; both
                // cases give the same look (both panels white, Backup and Restore buttons shown,
                // descriptions hidden) and differ only in which name is stored in
                // strMouseHoverPanel, which in every case is stored before AlignBkpRstButtons is
                // called.
                switch (strPnlName)
                {
                    case "SqlServerBufPanel":
                        strMouseHoverPanel = "SqlServerBufPanel";
                        SqlServerBufPanel.BackColor = Color.White;
                        pnlSQLServer.BackColor = Color.White;
                        btnSQLBackup_AdvBkpfrm.Show();
                        btnSQLRestore_AdvBkpfrm.Show();
                        lblSQLDesc1.Hide();
                        lblSQLDesc2.Hide();
                        // Called once per case as the final step, after the buttons have been
                        // shown and the descriptions hidden.
                        AlignBkpRstButtons();
                        break;
                    case "pnlSQLServer":

                        SqlServerBufPanel.BackColor = Color.White;
                        pnlSQLServer.BackColor = Color.White;
                        btnSQLBackup_AdvBkpfrm.Show();
                        btnSQLRestore_AdvBkpfrm.Show();
                        lblSQLDesc1.Hide();
                        lblSQLDesc2.Hide();
                        strMouseHoverPanel = "pnlSQLServer";
                        AlignBkpRstButtons();
                        break;

                    case "ExchServerBufPanel":
                        strMouseHoverPanel = "ExchServerBufPanel";
                        ExchServerBufPanel.BackColor = Color.White;
                        pnlExchServer.BackColor = Color.White;
                        btnExchBackup_AdvBkpfrm.Show();
                        btnExchRestore_AdvBkpfrm.Show();
                        lblExchDesc1.Hide();
                        lblExchDesc2.Hide();
                        AlignBkpRstButtons();
                        break;
                    case "pnlExchServer":

                        ExchServerBufPanel.BackColor = Color.White;
                        pnlExchServer.BackColor = Color.White;
                        btnExchBackup_AdvBkpfrm.Show();
                        btnExchRestore_AdvBkpfrm.Show();
                        lblExchDesc1.Hide();
                        lblExchDesc2.Hide();
                        strMouseHoverPanel = "pnlExchServer";
                        AlignBkpRstButtons();
                        break;

                    case "SharePtBufPanel":
                        SharePtBufPanel.BackColor = Color.White;
                        pnlSharePtServer.BackColor = Color.White;
                        btnSharePtBackup_AdvBkpfrm.Show();
                        btnSharePtRestore_AdvBkpfrm.Show();
                        lblSharePtDesc1.Hide();
                        lblSharePtDesc2.Hide();
                        strMouseHoverPanel = "SharePtBufPanel";
                        AlignBkpRstButtons();
                        break;
                    case "pnlSharePtServer":

                        SharePtBufPanel.BackColor = Color.White;
                        pnlSharePtServer.BackColor = Color.White;
                        btnSharePtBackup_AdvBkpfrm.Show();
                        btnSharePtRestore_AdvBkpfrm.Show();
                        lblSharePtDesc1.Hide();
                        lblSharePtDesc2.Hide();
                        strMouseHoverPanel = "pnlSharePtServer";
                        AlignBkpRstButtons();
                        break;

                    case "ExchBrickBufPanel":
                        ExchBrickBufPanel.BackColor = Color.White;
                        pnlExchBrick.BackColor = Color.White;
                        btnExchBrickBackup_AdvBkpfrm.Show();
                        btnExchBrickRestore_AdvBkpfrm.Show();
                        lblBrickDesc1.Hide();
                        lblBrickDesc2.Hide();
                        strMouseHoverPanel = "ExchBrickBufPanel";
                        AlignBkpRstButtons();
                        break;
                    case "pnlExchBrick":

                        ExchBrickBufPanel.BackColor = Color.White;
                        pnlExchBrick.BackColor = Color.White;
                        btnExchBrickBackup_AdvBkpfrm.Show();
                        btnExchBrickRestore_AdvBkpfrm.Show();
                        lblBrickDesc1.Hide();
                        lblBrickDesc2.Hide();
                        strMouseHoverPanel = "pnlExchBrick";
                        AlignBkpRstButtons();
                        break;

                    case "OracleServerBufPanel":
                        OracleServerBufPanel.BackColor = Color.White;
                        pnlOracleServer.BackColor = Color.White;
                        btnOraclekBackup_AdvBkpfrm.Show();
                        btnOraclekRestore_AdvBkpfrm.Show();
                        lblOracleDesc1.Hide();
                        lblOracleDesc2.Hide();
                        strMouseHoverPanel = "OracleServerBufPanel";
                        AlignBkpRstButtons();
                        break;
                    case "pnlOracleServer":

                        OracleServerBufPanel.BackColor = Color.White;
                        pnlOracleServer.BackColor = Color.White;
                        btnOraclekBackup_AdvBkpfrm.Show();
                        btnOraclekRestore_AdvBkpfrm.Show();
                        lblOracleDesc1.Hide();
                        lblOracleDesc2.Hide();
                        strMouseHoverPanel = "pnlOracleServer";
                        AlignBkpRstButtons();
                        break;

                    case "SysStateBufPanel":
                        SysStateBufPanel.BackColor = Color.White;
                        pnlSysState.BackColor = Color.White;
                        btnSysStateBackup_AdvBkpfrm.Show();
                        btnSysStateRestore_AdvBkpfrm.Show();
                        // System State hides its single description label instead of two.
                        lblSysState.Hide();
                        strMouseHoverPanel = "SysStateBufPanel";
                        AlignBkpRstButtons();
                        break;
                    case "pnlSysState":

                        SysStateBufPanel.BackColor = Color.White;
                        pnlSysState.BackColor = Color.White;
                        btnSysStateBackup_AdvBkpfrm.Show();
                        btnSysStateRestore_AdvBkpfrm.Show();
                        lblSysState.Hide();
                        strMouseHoverPanel = "pnlSysState";
                        AlignBkpRstButtons();
                        break;
                    case "HyperVBufPanel":
                        HyperVBufPanel.BackColor = Color.White;
                        pnlHyperV.BackColor = Color.White;
                        btnHyperVBackup_AdvBkpfrm.Show();
                        btnHyperVRestore_AdvBkpfrm.Show();
                        lblHyperVDesc1.Hide();
                        lblHyperVDesc2.Hide();
                        strMouseHoverPanel = "HyperVBufPanel";
                        AlignBkpRstButtons();
                        break;
                    case "pnlHyperV":

                        HyperVBufPanel.BackColor = Color.White;
                        pnlHyperV.BackColor = Color.White;
                        btnHyperVBackup_AdvBkpfrm.Show();
                        btnHyperVRestore_AdvBkpfrm.Show();
                        lblHyperVDesc1.Hide();
                        lblHyperVDesc2.Hide();
                        strMouseHoverPanel = "pnlHyperV";
                        AlignBkpRstButtons();
                        break;
                    case "VMWareBufPanel":
                        VMWareBufPanel.BackColor = Color.White;
                        pnlVMWare.BackColor = Color.White;
                        btnVMWareBackup_AdvBkpfrm.Show();
                        btnVMWareRestore_AdvBkpfrm.Show();
                        lblVMWareDesc1.Hide();
                        lblVMWareDesc2.Hide();
                        strMouseHoverPanel = "VMWareBufPanel";
                        AlignBkpRstButtons();
                        break;
                    case "pnlVMWare":

                        VMWareBufPanel.BackColor = Color.White;
                        pnlVMWare.BackColor = Color.White;
                        btnVMWareBackup_AdvBkpfrm.Show();
                        btnVMWareRestore_AdvBkpfrm.Show();
                        lblVMWareDesc1.Hide();
                        lblVMWareDesc2.Hide();
                        strMouseHoverPanel = "pnlVMWare";
                        AlignBkpRstButtons();
                        break;

                    case "Office365BufPanel":
                        Office365BufPanel.BackColor = Color.White;
                        pnlOffice365.BackColor = Color.White;
                        btnOffice365Backup_AdvBkpfrm.Show();
                        btnOffice365Restore_AdvBkpfrm.Show();
                        lblOffice365Desc1.Hide();
                        lblOffice365Desc2.Hide();
                        strMouseHoverPanel = "Office365BufPanel";
                        AlignBkpRstButtons();
                        break;
                    case "pnlOffice365":

                        Office365BufPanel.BackColor = Color.White;
                        pnlOffice365.BackColor = Color.White;
                        btnOffice365Backup_AdvBkpfrm.Show();
                        btnOffice365Restore_AdvBkpfrm.Show();
                        lblOffice365Desc1.Hide();
                        lblOffice365Desc2.Hide();
                        strMouseHoverPanel = "pnlOffice365";
                        AlignBkpRstButtons();
                        break;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Lets hovering over a description label act like hovering its tile: each label name,
        /// first or second description, maps to the product's inner panel name, so through this
        /// path strMouseHoverPanel holds the inner panel name, never the buffer panel name. A label
        /// name that is not listed does nothing, and a sender that is not a Label throws inside the
        /// try and is ignored.
        /// </summary>
        void lblDesc_MouseHover(object sender, EventArgs e)
        {
            try
            {
                switch ((sender as Label).Name.Trim())
                {
                    case "lblSQLDesc2":
                    case "lblSQLDesc1": AllPanelsMouseOvr("pnlSQLServer"); break;
                    case "lblBrickDesc2":
                    case "lblBrickDesc1": AllPanelsMouseOvr("pnlExchBrick"); break;
                    case "lblOracleDesc2":
                    case "lblOracleDesc1": AllPanelsMouseOvr("pnlOracleServer"); break;
                    case "lblHyperVDesc2":
                    case "lblHyperVDesc1": AllPanelsMouseOvr("pnlHyperV"); break;
                    case "lblExchDesc2":
                    case "lblExchDesc1": AllPanelsMouseOvr("pnlExchServer"); break;
                    case "lblSharePtDesc2":
                    case "lblSharePtDesc1": AllPanelsMouseOvr("pnlSharePtServer"); break;
                    case "lblVMWareDesc2":
                    case "lblVMWareDesc1": AllPanelsMouseOvr("pnlVMWare"); break;
                    // lblSysState is the only System State description, so it has no paired case.
                    case "lblSysState": AllPanelsMouseOvr("pnlSysState"); break;
                    case "lblOffice365Desc2":
                    case "lblOffice365Desc1": AllPanelsMouseOvr("pnlOffice365"); break;
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Check whether the service exe is running
        /// raise HandleServiceStopped when it is not
        /// </summary>
        /// <returns></returns>
        private bool IsServiceRunning()
        {
            try
            {
                // Looks up the executable name stored under the SERVICEEXE resource and asks
                // Util.IsExeRunning whether it is running; when it is not, HandleServiceStopped
                // subscribers are notified before false is returned.
                if (!Util.IsExeRunning(ResourceDictionary.Resources.GetResource("SERVICEEXE"), false))
                {
                    if (HandleServiceStopped != null)
                    {
                        HandleServiceStopped(this, new EventArgs());
                    }

                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                // A failure during the check also returns false, but without raising
                // HandleServiceStopped.
                return false;
            }
        }

        /// <summary>
        /// Call when Sql panel btn clicked
        /// Check for Service running or not
        /// show scheduler and back panel for Sql
        /// register Schedule Event of panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void btnSqlBackup_Click(object sender, EventArgs e)
        {
            try
            {
                // Checked first: when Util.IsServiceStopped reports true, HandleServiceStopped
                // subscribers are notified and nothing else happens, so no button is disabled and
                // the screen does not change.
                if (Util.IsServiceStopped())
                {

                    if (HandleServiceStopped != null)
                    {
                        HandleServiceStopped(this, new EventArgs());
                    }

                    return;

                }

                // If CheckForAdvanceComponents rejects the SQL backup set type, the handler
                // returns here, still before any button is disabled or any event is wired.
                if (!CheckForAdvanceComponents(BackupSetType.SQL))
                {
                    return;
                }
                // The clicked button is disabled while Launch runs and enabled again afterwards
                // whether Launch succeeded or not; when the sender is not a Button, btn stays null
                // and no button state changes.
                Button btn = null;
                if (sender is Button)
                {
                    btn = sender as Button;
                    btn.Enabled = false;
                }

                // The control receives the current ApplicationDetails on every click, before it is
                // launched.
                sqlServerControl.ApplicationDetails = ApplicationDetails;

                // Removing each handler before adding it stops repeated clicks from stacking up
                // copies of the same handler, because in C# removing a handler that is not
                // attached does nothing.
                sqlServerControl.LaunchSchedulerScreen -= Control_LaunchSchedulerScreen;
                sqlServerControl.RefreshSchedulerScreen -= Control_RefreshSchedulerScreen;
                sqlServerControl.VersionInfoVisibleChanged -= Control_VersionInfoVisibleChanged;
                sqlServerControl.StopServicePolling -= Control_StopServicePolling;
                sqlServerControl.LaunchSchedulerScreen += Control_LaunchSchedulerScreen;
                sqlServerControl.RefreshSchedulerScreen += Control_RefreshSchedulerScreen;
                sqlServerControl.VersionInfoVisibleChanged += Control_VersionInfoVisibleChanged;
                sqlServerControl.StopServicePolling += Control_StopServicePolling;
                // Only the SQL Backup button counts as backup; any other sender launches restore
                // mode. For example, a click on btnSQLRestore_AdvBkpfrm gives bBackup false and
                // CurrentScreen SQLRestore.
                bool bBackup = sender.Equals(btnSQLBackup_AdvBkpfrm);
                // CurrentScreen is set before Launch, so it already names the SQL screen even when
                // Launch fails and the home screen is shown again.
                CurrentScreen = bBackup ? AdvanceScreen.SQLBackup : AdvanceScreen.SQLRestore;
                // Launch receives the mode and IsFromLocalBackup; a false result sends the user
                // back to the home screen.
                if (!sqlServerControl.Launch(bBackup, IsFromLocalBackup))
                {
                    ShowControl(ControlNames.HomeScreen);
                }
                else
                {
                    // The SQL control is shown and the header raised only when Navigated has
                    // subscribers; with none, a successful Launch leaves the current screen as it
                    // is.
                    if (Navigated != null)
                    {
                        ShowControl(ControlNames.SQLServerControl);

                        // The header falls back to English text when the localization key yields
                        // null or empty, and FromHomeScreen is set to true to mark that the move
                        // started from the home screen.
                        strResourceValue = LocalizationUtility.GetLocalizationString("SQLSERVER_BKP_RST");
                        strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "SQL Server backup / restore" : strResourceValue;
                        Navigated(new NavigationEventArgs { HeaderText = strResourceValue, FromHomeScreen = true });
                    }
                }
                if (btn != null)
                {
                    btn.Enabled = true;
                }
                // Raised with false on every path that reaches this point, whether Launch
                // succeeded or the home screen was shown.
                if (VersionInfoVisibleChanged != null)
                {
                    VersionInfoVisibleChanged(this, new VersionInfoArgs(false));
                }
            }
            catch (Exception ex)
            {
                // A failure here is written to the trace file and both SQL buttons are enabled
                // again; the user sees no message.
                new Util(Util.GetLocalPath(), Application.StartupPath).Write_Trace("Error in AdvancedBackup.btnSqlBackup_Click: " + ex.Message.ToString());
                // btn was declared inside the try block and cannot be used here, so both buttons
                // are set no matter which one was disabled.
                btnSQLBackup_AdvBkpfrm.Enabled = btnSQLRestore_AdvBkpfrm.Enabled = true;
            }
        }


        /// <summary>
        /// Follows the same sequence as btnSqlBackup_Click for the Exchange tile: the service
        /// check, the component check for the Exchange backup set type, the button disabled during
        /// Launch, the events rewired, the mode chosen by whether the sender is the Exchange Backup
        /// button, and then navigation to the Exchange control or back to the home screen.
        /// </summary>
        private void btnExchBackup_Click(object sender, EventArgs e)
        {
            try
            {
                if (Util.IsServiceStopped())
                {

                    if (HandleServiceStopped != null)
                    {
                        HandleServiceStopped(this, new EventArgs());
                    }

                    return;

                }
                if (!CheckForAdvanceComponents(BackupSetType.Exchange))
                {
                    return;

                }

                Button btn = null;
                if (sender is Button)
                {
                    btn = sender as Button;
                    btn.Enabled = false;
                }

                exchangeServerControl.ApplicationDetails = ApplicationDetails;

                // Only three events are rewired here; unlike the SQL control, StopServicePolling
                // is not subscribed for the Exchange control.
                exchangeServerControl.LaunchSchedulerScreen -= Control_LaunchSchedulerScreen;
                exchangeServerControl.RefreshSchedulerScreen -= Control_RefreshSchedulerScreen;
                exchangeServerControl.VersionInfoVisibleChanged -= Control_VersionInfoVisibleChanged;
                exchangeServerControl.LaunchSchedulerScreen += Control_LaunchSchedulerScreen;
                exchangeServerControl.RefreshSchedulerScreen += Control_RefreshSchedulerScreen;
                exchangeServerControl.VersionInfoVisibleChanged += Control_VersionInfoVisibleChanged;

                // Example: a click on btnExchRestore_AdvBkpfrm gives bBackup false, so
                // CurrentScreen becomes ExchangeRestore and Launch opens restore mode.
                bool bBackup = sender.Equals(btnExchBackup_AdvBkpfrm);
                CurrentScreen = bBackup ? AdvanceScreen.ExchangeBackup : AdvanceScreen.ExchangeRestore;
                if (!exchangeServerControl.Launch(bBackup, IsFromLocalBackup))
                {
                    ShowControl(ControlNames.HomeScreen);
                }
                else
                {
                    // As in the SQL path, the Exchange control is shown and the header raised only
                    // when Navigated has subscribers.
                    if (Navigated != null)
                    {
                        ShowControl(ControlNames.ExchangeServerControl);

                        strResourceValue = LocalizationUtility.GetLocalizationString("EXCHANGE_BKP_RST");
                        strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Exchange Server backup / restore" : strResourceValue;
                        Navigated(new NavigationEventArgs { HeaderText = strResourceValue, FromHomeScreen = true });
                    }
                }

                if (btn != null)
                {
                    btn.Enabled = true;
                }
                // Raised with false after a launch attempt with either outcome.
                if (VersionInfoVisibleChanged != null)
                {
                    VersionInfoVisibleChanged(this, new VersionInfoArgs(false));
                }
            }
            catch (Exception ex)
            {
                // The error is only written to the trace file, prefixed with the method name; no
                // message reaches the user.
                new Util(Util.GetLocalPath(), Application.StartupPath).Write_Trace("Error in AdvancedBackup.btnExchBackup_Click: " + ex.Message.ToString());
                // btn is out of scope in the catch, so both Exchange buttons are re-enabled to
                // undo whichever one was disabled.
                btnExchBackup_AdvBkpfrm.Enabled = btnExchRestore_AdvBkpfrm.Enabled = true;
            }
        }
        #endregion
    }
}
