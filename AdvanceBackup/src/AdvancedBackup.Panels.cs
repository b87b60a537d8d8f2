/*
 * Draws the hover frame and bullet arrows for a set of clickable tiles, and switches which view
 * fills the control. Each tile is an outer panel paired with an inner buffer panel, and
 * AllPanels_Paint serves both kinds, choosing the case from the sender's Name. The field
 * strMouseHoverPanel is the state they share. An outer panel that finds its own name there
 * rewrites it to its buffer's name and invalidates the buffer, so the buffer's next paint leaves
 * out its arrows. ShowControl takes a ControlNames value; for each value it handles, it makes one
 * of ten surfaces visible and on top and hides the other nine.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using UserControls;
using System.Security.Principal;

namespace AdvanceBackup
{
    public partial class AdvancedBackup : UserControl
    {
        #region Methods
        #region Events
        #region Custom Events

        /// <summary>
        /// Paint handler shared by every tile panel. The switch on the panel name decides whether
        /// the sender is a buffer panel (resize it, then draw the arrows) or an outer panel (draw a
        /// one-pixel frame whose colour depends on hover state). A panel whose trimmed name matches
        /// no case gets nothing drawn. Each tile repeats the same two-case pattern, so a new tile
        /// needs both cases copied with its own panel and label names.
        /// </summary>
        private void AllPanels_Paint(object sender, PaintEventArgs e)
        {
            // Every exception is swallowed, so any failure ends the paint silently with whatever
            // was drawn so far. For example, a sender that is not a Panel leaves pnl null and
            // throws on ClientRectangle.
            try
            {
                // The same arrow image is drawn beside every description label, and it is fetched
                // from the project resources on each paint call.
                Image imgarrow = Properties.Resources.ib_miniarrow_desc;
                // The as-cast gives null instead of throwing for a non-Panel sender; the null then
                // faults on the next use of pnl inside the try.
                Panel pnl = sender as Panel;

                // Idle frame colour; each of its channels is higher than HoverColor's (201 against
                // 136, 212 against 154, 220 against 168), so the hovered frame is the darker one.
                Color borderColor = Color.FromArgb(201, 212, 220);
                Color HoverColor = Color.FromArgb(136, 154, 168);
                // One pixel on every side. Each buffer panel below is made 2 pixels smaller than
                // its outer panel, which equals this width counted on two opposite sides.
                int borderSize = 1;
                // The sender's whole client area, so DrawBorder traces the panel's outermost
                // pixels.
                Rectangle rect = pnl.ClientRectangle;
                // Trim lets a name with stray leading or trailing spaces still match; otherwise
                // matching is exact and case-sensitive. Renaming a panel without updating its case
                // string silently drops it from this handler.
                switch (pnl.Name.Trim())
                {
                    // Buffer-panel case for the pnlSQLServer tile; the matching outer-panel case
                    // follows as "pnlSQLServer".
                    case "SqlServerBufPanel":
                        // The buffer is sized from its outer panel on every paint of the buffer,
                        // so it follows resizes of the outer panel. For example, an outer panel of
                        // 300 by 120 gives a buffer of 298 by 118.
                        SqlServerBufPanel.Width = pnlSQLServer.Width - 2;
                        SqlServerBufPanel.Height = pnlSQLServer.Height - 2;

                        // Arrows are drawn only while the hover field does not name this buffer,
                        // so a hovered tile shows its frame but no arrows. The outer panel's case
                        // stores this name and invalidates the buffer to bring that about.
                        if (strMouseHoverPanel != "SqlServerBufPanel")
                        {
                            // Each arrow is an 8 by 9 rectangle placed 11 pixels left of its label
                            // and 3 pixels below the label's top. For a label at Left 40, Top 20,
                            // it covers x 29 to 36 and y 23 to 31, leaving a 3-pixel gap before
                            // the label.
                            e.Graphics.DrawImage(imgarrow, new Rectangle(lblSQLDesc1.Left - 11, lblSQLDesc1.Top + 3, 8, 9));
                            e.Graphics.DrawImage(imgarrow, new Rectangle(lblSQLDesc2.Left - 11, lblSQLDesc2.Top + 3, 8, 9));
                        }
                        break;

                    // Outer-panel case. It draws the frame and, on the first paint that finds its
                    // own name in the hover field, hands the hover name over to its buffer.
                    case "pnlSQLServer":
                        // Either name counts as hovered. After the handoff below, the field holds
                        // the buffer's name, and later repaints of this panel must still use the
                        // hover colour.
                        if (strMouseHoverPanel == "pnlSQLServer" || strMouseHoverPanel == "SqlServerBufPanel")
                        {
                            // The outer name is seen only once, because it is replaced by the
                            // buffer name right away. Later paints of this panel take the else
                            // branch and draw the same hover frame without invalidating again.
                            if (strMouseHoverPanel == "pnlSQLServer")
                            {
                                strMouseHoverPanel = "SqlServerBufPanel";
                                // Invalidate only queues a repaint of the buffer. When that paint
                                // runs, it reads the rewritten field and leaves out the arrows;
                                // without this call the buffer keeps its old arrows until
                                // something else repaints it.
                                SqlServerBufPanel.Invalidate();
                                ControlPaint.DrawBorder(e.Graphics, rect, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid);
                            }
                            else
                                ControlPaint.DrawBorder(e.Graphics, rect, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid);
                        }
                        else
                            ControlPaint.DrawBorder(e.Graphics, rect, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid);
                        // This handler never clears the hover field. The tile goes back to the
                        // idle frame and shows arrows again only after another name is stored and
                        // both panels repaint.
                        break;

                    // Buffer case for the pnlExchServer tile, with the same resize and arrow steps
                    // as the SQL buffer case and its own two labels.
                    case "ExchServerBufPanel":
                        ExchServerBufPanel.Width = pnlExchServer.Width - 2;
                        ExchServerBufPanel.Height = pnlExchServer.Height - 2;

                        if (strMouseHoverPanel != "ExchServerBufPanel")
                        {
                            e.Graphics.DrawImage(imgarrow, new Rectangle(lblExchDesc1.Left - 11, lblExchDesc1.Top + 3, 8, 9));
                            e.Graphics.DrawImage(imgarrow, new Rectangle(lblExchDesc2.Left - 11, lblExchDesc2.Top + 3, 8, 9));
                        }
                        break;

                    // Outer case for pnlExchServer, with the same frame logic and handoff as
                    // pnlSQLServer, passing hover to ExchServerBufPanel.
                    case "pnlExchServer":
                        if (strMouseHoverPanel == "pnlExchServer" || strMouseHoverPanel == "ExchServerBufPanel")
                        {
                            if (strMouseHoverPanel == "pnlExchServer")
                            {
                                strMouseHoverPanel = "ExchServerBufPanel";
                                ExchServerBufPanel.Invalidate();
                                ControlPaint.DrawBorder(e.Graphics, rect, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid);
                            }
                            else
                                ControlPaint.DrawBorder(e.Graphics, rect, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid);
                        }
                        else
                            ControlPaint.DrawBorder(e.Graphics, rect, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid);
                        break;

                    // Buffer case for the pnlSharePtServer tile, sized 2 pixels smaller than that
                    // panel in each dimension.
                    case "SharePtBufPanel":
                        SharePtBufPanel.Width = pnlSharePtServer.Width - 2;
                        SharePtBufPanel.Height = pnlSharePtServer.Height - 2;

                        if (strMouseHoverPanel != "SharePtBufPanel")
                        {
                            e.Graphics.DrawImage(imgarrow, new Rectangle(lblSharePtDesc1.Left - 11, lblSharePtDesc1.Top + 3, 8, 9));
                            e.Graphics.DrawImage(imgarrow, new Rectangle(lblSharePtDesc2.Left - 11, lblSharePtDesc2.Top + 3, 8, 9));
                        }
                        break;

                    // Outer case for pnlSharePtServer; the handoff goes to SharePtBufPanel, whose
                    // case above then leaves out its arrows.
                    case "pnlSharePtServer":
                        if (strMouseHoverPanel == "pnlSharePtServer" || strMouseHoverPanel == "SharePtBufPanel")
                        {
                            if (strMouseHoverPanel == "pnlSharePtServer")
                            {
                                strMouseHoverPanel = "SharePtBufPanel";
                                SharePtBufPanel.Invalidate();
                                ControlPaint.DrawBorder(e.Graphics, rect, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid);
                            }
                            else
                                ControlPaint.DrawBorder(e.Graphics, rect, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid);
                        }
                        else
                            ControlPaint.DrawBorder(e.Graphics, rect, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid);
                        break;

                    // Buffer case for the pnlExchBrick tile, with arrows beside lblBrickDesc1 and
                    // lblBrickDesc2.
                    case "ExchBrickBufPanel":
                        ExchBrickBufPanel.Width = pnlExchBrick.Width - 2;
                        ExchBrickBufPanel.Height = pnlExchBrick.Height - 2;

                        if (strMouseHoverPanel != "ExchBrickBufPanel")
                        {
                            e.Graphics.DrawImage(imgarrow, new Rectangle(lblBrickDesc1.Left - 11, lblBrickDesc1.Top + 3, 8, 9));
                            e.Graphics.DrawImage(imgarrow, new Rectangle(lblBrickDesc2.Left - 11, lblBrickDesc2.Top + 3, 8, 9));
                        }
                        break;

                    // Outer case for pnlExchBrick; hover passes to ExchBrickBufPanel as in the
                    // other outer cases.
                    case "pnlExchBrick":
                        if (strMouseHoverPanel == "pnlExchBrick" || strMouseHoverPanel == "ExchBrickBufPanel")
                        {
                            if (strMouseHoverPanel == "pnlExchBrick")
                            {
                                strMouseHoverPanel = "ExchBrickBufPanel";
                                ExchBrickBufPanel.Invalidate();
                                ControlPaint.DrawBorder(e.Graphics, rect, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid);
                            }
                            else
                                ControlPaint.DrawBorder(e.Graphics, rect, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid);
                        }
                        else
                            ControlPaint.DrawBorder(e.Graphics, rect, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid);
                        break;

                    // Buffer case for the pnlOracleServer tile.
                    case "OracleServerBufPanel":
                        OracleServerBufPanel.Width = pnlOracleServer.Width - 2;
                        OracleServerBufPanel.Height = pnlOracleServer.Height - 2;

                        if (strMouseHoverPanel != "OracleServerBufPanel")
                        {
                            // This arrow is 8 by 8, one pixel shorter than the other arrows here,
                            // so it spans Top + 3 to Top + 10 of its label instead of Top + 3 to
                            // Top + 11.
                            e.Graphics.DrawImage(imgarrow, new Rectangle(lblOracleDesc1.Left - 11, lblOracleDesc1.Top + 3, 8, 8));
                            e.Graphics.DrawImage(imgarrow, new Rectangle(lblOracleDesc2.Left - 11, lblOracleDesc2.Top + 3, 8, 9));
                        }
                        break;

                    // Outer case for pnlOracleServer; hover passes to OracleServerBufPanel.
                    case "pnlOracleServer":
                        if (strMouseHoverPanel == "pnlOracleServer" || strMouseHoverPanel == "OracleServerBufPanel")
                        {
                            if (strMouseHoverPanel == "pnlOracleServer")
                            {
                                strMouseHoverPanel = "OracleServerBufPanel";
                                OracleServerBufPanel.Invalidate();
                                ControlPaint.DrawBorder(e.Graphics, rect, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid);
                            }
                            else
                                ControlPaint.DrawBorder(e.Graphics, rect, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid);
                        }
                        else
                            ControlPaint.DrawBorder(e.Graphics, rect, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid);
                        break;

                    // Buffer case for the pnlSysState tile. It has a single description label, so
                    // this buffer draws one arrow instead of two.
                    case "SysStateBufPanel":
                        SysStateBufPanel.Width = pnlSysState.Width - 2;
                        SysStateBufPanel.Height = pnlSysState.Height - 2;

                        if (strMouseHoverPanel != "SysStateBufPanel")
                        {
                            // Same placement as the other arrows: with lblSysState at Left 40, Top
                            // 20, the arrow sits at (29, 23).
                            e.Graphics.DrawImage(imgarrow, new Rectangle(lblSysState.Left - 11, lblSysState.Top + 3, 8, 9));
                        }
                        break;

                    // Outer case for pnlSysState; hover passes to SysStateBufPanel.
                    case "pnlSysState":
                        if (strMouseHoverPanel == "pnlSysState" || strMouseHoverPanel == "SysStateBufPanel")
                        {
                            if (strMouseHoverPanel == "pnlSysState")
                            {
                                strMouseHoverPanel = "SysStateBufPanel";
                                SysStateBufPanel.Invalidate();
                                ControlPaint.DrawBorder(e.Graphics, rect, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid);
                            }
                            else
                                ControlPaint.DrawBorder(e.Graphics, rect, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid);
                        }
                        else
                            ControlPaint.DrawBorder(e.Graphics, rect, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid);
                        break;

                    // Buffer case for the pnlHyperV tile, with arrows beside lblHyperVDesc1 and
                    // lblHyperVDesc2.
                    case "HyperVBufPanel":
                        HyperVBufPanel.Width = pnlHyperV.Width - 2;
                        HyperVBufPanel.Height = pnlHyperV.Height - 2;

                        if (strMouseHoverPanel != "HyperVBufPanel")
                        {
                            e.Graphics.DrawImage(imgarrow, new Rectangle(lblHyperVDesc1.Left - 11, lblHyperVDesc1.Top + 3, 8, 9));
                            e.Graphics.DrawImage(imgarrow, new Rectangle(lblHyperVDesc2.Left - 11, lblHyperVDesc2.Top + 3, 8, 9));
                        }
                        break;

                    // Outer case for pnlHyperV; hover passes to HyperVBufPanel.
                    case "pnlHyperV":
                        if (strMouseHoverPanel == "pnlHyperV" || strMouseHoverPanel == "HyperVBufPanel")
                        {
                            if (strMouseHoverPanel == "pnlHyperV")
                            {
                                strMouseHoverPanel = "HyperVBufPanel";
                                HyperVBufPanel.Invalidate();
                                ControlPaint.DrawBorder(e.Graphics, rect, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid);
                            }
                            else
                                ControlPaint.DrawBorder(e.Graphics, rect, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid);
                        }
                        else
                            ControlPaint.DrawBorder(e.Graphics, rect, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid);
                        break;

                    // Buffer case for the pnlVMWare tile.
                    case "VMWareBufPanel":
                        VMWareBufPanel.Width = pnlVMWare.Width - 2;
                        VMWareBufPanel.Height = pnlVMWare.Height - 2;

                        if (strMouseHoverPanel != "VMWareBufPanel")
                        {
                            e.Graphics.DrawImage(imgarrow, new Rectangle(lblVMWareDesc1.Left - 11, lblVMWareDesc1.Top + 3, 8, 9));
                            e.Graphics.DrawImage(imgarrow, new Rectangle(lblVMWareDesc2.Left - 11, lblVMWareDesc2.Top + 3, 8, 9));
                        }
                        break;

                    // Outer case for pnlVMWare; hover passes to VMWareBufPanel.
                    case "pnlVMWare":
                        if (strMouseHoverPanel == "pnlVMWare" || strMouseHoverPanel == "VMWareBufPanel")
                        {
                            if (strMouseHoverPanel == "pnlVMWare")
                            {
                                strMouseHoverPanel = "VMWareBufPanel";
                                VMWareBufPanel.Invalidate();
                                ControlPaint.DrawBorder(e.Graphics, rect, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid);
                            }
                            else
                                ControlPaint.DrawBorder(e.Graphics, rect, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid);
                        }
                        else
                            ControlPaint.DrawBorder(e.Graphics, rect, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid);
                        break;

                    // Buffer case for the pnlOffice365 tile.
                    case "Office365BufPanel":
                        Office365BufPanel.Width = pnlOffice365.Width - 2;
                        Office365BufPanel.Height = pnlOffice365.Height - 2;

                        if (strMouseHoverPanel != "Office365BufPanel")
                        {
                            e.Graphics.DrawImage(imgarrow, new Rectangle(lblOffice365Desc1.Left - 11, lblOffice365Desc1.Top + 3, 8, 9));
                            e.Graphics.DrawImage(imgarrow, new Rectangle(lblOffice365Desc2.Left - 11, lblOffice365Desc2.Top + 3, 8, 9));
                        }
                        break;

                    // Outer case for pnlOffice365; hover passes to Office365BufPanel.
                    case "pnlOffice365":
                        if (strMouseHoverPanel == "pnlOffice365" || strMouseHoverPanel == "Office365BufPanel")
                        {
                            if (strMouseHoverPanel == "pnlOffice365")
                            {
                                strMouseHoverPanel = "Office365BufPanel";
                                Office365BufPanel.Invalidate();
                                ControlPaint.DrawBorder(e.Graphics, rect, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid);
                            }
                            else
                                ControlPaint.DrawBorder(e.Graphics, rect, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid, HoverColor, borderSize, ButtonBorderStyle.Solid);
                        }
                        else
                            ControlPaint.DrawBorder(e.Graphics, rect, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid, borderColor, borderSize, ButtonBorderStyle.Solid);
                        // Last tile pair. A new tile needs a buffer case and an outer case in this
                        // switch, following the same pattern.
                        break;
                }
            }
            catch
            { }
        }
        #endregion Custom Events
        #endregion Events
        #region Functions
        /// <summary>
        /// Switches the main area to one view. The requested surface is made visible and brought to
        /// the front, and each of the other nine, among the nine controls and pnlHomeScreen, is
        /// hidden. A value matched by no case changes nothing, since there is no default.
        /// </summary>
        private void ShowControl(ControlNames CtrlName)
        {
            // Every case names all ten surfaces. Adding a view means adding its hide line to every
            // existing case as well as writing a new case; missing one would leave two views
            // visible at once.
            switch (CtrlName)
            {
                case ControlNames.SQLServerControl:
                    sqlServerControl.Visible = true;
                    // BringToFront raises the shown control above its siblings in the z-order, so
                    // it is drawn on top wherever they overlap.
                    sqlServerControl.BringToFront();
                    // Chained assignment: false is stored in exchBrickControl1.Visible and then in
                    // pnlHomeScreen.Visible, hiding two surfaces in one line.
                    pnlHomeScreen.Visible = exchBrickControl1.Visible = false;
                    oracleServerControl1.Visible = exchangeServerControl.Visible = false;
                    sharePointControl1.Visible = systemStateControl1.Visible = false;
                    hyperVControl1.Visible = false;
                    vMwareControl1.Visible = false;//VMware_LineLevelRestore
                    office365Control1.Visible = false;
                    break;

                // Shows exchBrickControl1. Like every case, it differs from the others only in
                // which surface is shown and how the hide lines are paired.
                case ControlNames.BrickControl:
                    exchBrickControl1.Visible = true;
                    exchBrickControl1.BringToFront();
                    sqlServerControl.Visible = pnlHomeScreen.Visible = false;
                    oracleServerControl1.Visible = exchangeServerControl.Visible = false;
                    sharePointControl1.Visible = systemStateControl1.Visible = false;
                    hyperVControl1.Visible = false;
                    vMwareControl1.Visible = false;//VMware_LineLevelRestore
                    office365Control1.Visible = false;
                    break;

                // Shows oracleServerControl1 and hides the remaining nine, pnlHomeScreen included.
                case ControlNames.OracleServerControl:
                    oracleServerControl1.Visible = true;
                    oracleServerControl1.BringToFront();
                    sqlServerControl.Visible = exchBrickControl1.Visible = false;
                    pnlHomeScreen.Visible = exchangeServerControl.Visible = false;
                    sharePointControl1.Visible = systemStateControl1.Visible = false;
                    hyperVControl1.Visible = false;
                    vMwareControl1.Visible = false;//VMware_LineLevelRestore
                    office365Control1.Visible = false;
                    break;

                // Shows hyperVControl1; pnlHomeScreen is hidden on its own line here instead of in
                // a chained pair.
                case ControlNames.HyperVControl:
                    hyperVControl1.Visible = true;
                    hyperVControl1.BringToFront();
                    sqlServerControl.Visible = exchBrickControl1.Visible = false;
                    oracleServerControl1.Visible = exchangeServerControl.Visible = false;
                    sharePointControl1.Visible = systemStateControl1.Visible = false;
                    pnlHomeScreen.Visible = false;
                    vMwareControl1.Visible = false;//VMware_LineLevelRestore
                    office365Control1.Visible = false;
                    break;

                // Shows exchangeServerControl.
                case ControlNames.ExchangeServerControl:
                    exchangeServerControl.Visible = true;
                    exchangeServerControl.BringToFront();
                    sqlServerControl.Visible = exchBrickControl1.Visible = false;
                    oracleServerControl1.Visible = pnlHomeScreen.Visible = false;
                    sharePointControl1.Visible = systemStateControl1.Visible = false;
                    hyperVControl1.Visible = false;
                    vMwareControl1.Visible = false;//VMware_LineLevelRestore
                    office365Control1.Visible = false;
                    break;

                // Shows sharePointControl1.
                case ControlNames.SharePointControl:
                    sharePointControl1.Visible = true;
                    sharePointControl1.BringToFront();
                    sqlServerControl.Visible = exchBrickControl1.Visible = false;
                    oracleServerControl1.Visible = pnlHomeScreen.Visible = false;
                    exchangeServerControl.Visible = systemStateControl1.Visible = false;
                    hyperVControl1.Visible = false;
                    vMwareControl1.Visible = false;//VMware_LineLevelRestore
                    office365Control1.Visible = false;
                    break;

                // Shows systemStateControl1.
                case ControlNames.SystemStateControl:
                    systemStateControl1.Visible = true;
                    systemStateControl1.BringToFront();
                    sqlServerControl.Visible = exchBrickControl1.Visible = false;
                    oracleServerControl1.Visible = pnlHomeScreen.Visible = false;
                    exchangeServerControl.Visible = sharePointControl1.Visible = false;
                    hyperVControl1.Visible = false;
                    vMwareControl1.Visible = false;//VMware_LineLevelRestore
                    office365Control1.Visible = false;
                    break;

                // Shows vMwareControl1; systemStateControl1 is hidden on its own line in this
                // case.
                case ControlNames.VMwareControl:
                    vMwareControl1.Visible = true;//VMware_LineLevelRestore
                    vMwareControl1.BringToFront();
                    sqlServerControl.Visible = exchBrickControl1.Visible = false;
                    oracleServerControl1.Visible = pnlHomeScreen.Visible = false;
                    exchangeServerControl.Visible = sharePointControl1.Visible = false;
                    hyperVControl1.Visible = false;
                    systemStateControl1.Visible = false;
                    office365Control1.Visible = false;
                    break;

                // Shows office365Control1 and hides the nine others, vMwareControl1 included.
                case ControlNames.Office365Control:
                    office365Control1.Visible = true;
                    office365Control1.BringToFront();
                    sqlServerControl.Visible = exchBrickControl1.Visible = false;
                    oracleServerControl1.Visible = pnlHomeScreen.Visible = false;
                    exchangeServerControl.Visible = sharePointControl1.Visible = false;
                    hyperVControl1.Visible = false;
                    systemStateControl1.Visible = false;
                    vMwareControl1.Visible = false;
                    break;
                    
                // Shows pnlHomeScreen and brings it to the front, hiding all nine controls.
                case ControlNames.HomeScreen:
                    pnlHomeScreen.Visible = true;
                    pnlHomeScreen.BringToFront();
                    sqlServerControl.Visible = exchBrickControl1.Visible = false;
                    oracleServerControl1.Visible = hyperVControl1.Visible = false;
                    exchangeServerControl.Visible = sharePointControl1.Visible = false;
                    // Chained hide: systemStateControl1.Visible is set first, then
                    // vMwareControl1.Visible, both to false.
                    vMwareControl1.Visible = systemStateControl1.Visible = false;//VMware_LineLevelRestore
                    office365Control1.Visible = false;
                    break;
            }
        }
        #endregion
        #endregion

        #region Public Methods
        public void AddBlueStrip(Panel pnl_BlueStrip)
        {
            
        }
        #endregion
    }
}
