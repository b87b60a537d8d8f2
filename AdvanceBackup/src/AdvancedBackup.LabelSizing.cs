/*
 * Keeps the product description labels inside their panels by capping each label's width at its
 * panel's width minus 50 pixels, with no cap on height. Label_Paint updates one label when a label
 * raises it, or every label when it gets no label, and then always calls AlignLabels.
 * ResizeAllPanels first passes each of the nine panels to AllPanels_Paint and then calls
 * Label_Paint with null, so the label caps read the panel widths left by that pass. Dispose
 * releases the designer component container.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OracleLib;
using UserControls;
using office365lib;
using SharepointLib;

namespace AdvanceBackup
{
    public partial class AdvancedBackup : UserControl
    {
        /// <summary>
        /// Paint handler that sets the width cap for the label that raised it. The e argument is
        /// never read, so callers may pass null for it.
        /// </summary>
        private void Label_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // The as cast yields null both for a null sender and for a sender that is not a Label;
            // either case falls through to the all-labels branch.
            var lbl = sender as System.Windows.Forms.Label;

            if (lbl != null)
            {
                // Labels are matched by their Name property. A label whose name matches no case is
                // left as it is, but AlignLabels still runs.
                switch (lbl.Name)
                {
                    case "lblSQLDesc1":
                        // A height of 0 in MaximumSize means no height limit, so only the width is
                        // capped. For example, a panel 400 pixels wide gives this label a maximum
                        // width of 350, leaving a 50-pixel margin.
                        this.lblSQLDesc1.MaximumSize = new System.Drawing.Size(this.SqlServerBufPanel.Width - 50, 0);
                        break;

                    case "lblSQLDesc2":
                        this.lblSQLDesc2.MaximumSize = new System.Drawing.Size(this.SqlServerBufPanel.Width - 50, 0);
                        break;


                    // Each label pair reads the width of its own panel, so the labels of one
                    // product follow that panel's width and not the control's width.
                    case "lblHyperVDesc1":
                        this.lblHyperVDesc1.MaximumSize = new System.Drawing.Size(this.HyperVBufPanel.Width - 50, 0);
                        break;

                    case "lblHyperVDesc2":
                        this.lblHyperVDesc2.MaximumSize = new System.Drawing.Size(this.HyperVBufPanel.Width - 50, 0);
                        break;


                    case "lblExchDesc1":
                        this.lblExchDesc1.MaximumSize = new System.Drawing.Size(this.ExchServerBufPanel.Width - 50, 0);
                        break;

                    case "lblExchDesc2":
                        this.lblExchDesc2.MaximumSize = new System.Drawing.Size(this.ExchServerBufPanel.Width - 50, 0);
                        break;


                    case "lblBrickDesc1":
                        this.lblBrickDesc1.MaximumSize = new System.Drawing.Size(this.ExchBrickBufPanel.Width - 50, 0);
                        break;

                    case "lblBrickDesc2":
                        this.lblBrickDesc2.MaximumSize = new System.Drawing.Size(this.ExchBrickBufPanel.Width - 50, 0);
                        break;


                    case "lblOracleDesc1":
                        this.lblOracleDesc1.MaximumSize = new System.Drawing.Size(this.OracleServerBufPanel.Width - 50, 0);
                        break;

                    case "lblOracleDesc2":
                        this.lblOracleDesc2.MaximumSize = new System.Drawing.Size(this.OracleServerBufPanel.Width - 50, 0);
                        break;


                    case "lblSharePtDesc1":
                        this.lblSharePtDesc1.MaximumSize = new System.Drawing.Size(this.SharePtBufPanel.Width - 50, 0);
                        break;

                    case "lblSharePtDesc2":
                        this.lblSharePtDesc2.MaximumSize = new System.Drawing.Size(this.SharePtBufPanel.Width - 50, 0);
                        break;

                    case "lblVMWareDesc1":
                        this.lblVMWareDesc1.MaximumSize = new System.Drawing.Size(this.VMWareBufPanel.Width - 50, 0);
                        break;

                    case "lblVMWareDesc2":
                        this.lblVMWareDesc2.MaximumSize = new System.Drawing.Size(this.VMWareBufPanel.Width - 50, 0);
                        break;

                    // The system state section has only one description label, so only one case
                    // refers to SysStateBufPanel.
                    case "lblSysState":
                        this.lblSysState.MaximumSize = new System.Drawing.Size(this.SysStateBufPanel.Width - 50, 0);
                        break;

                    //THIS CODE IS FOR OFFICE-365
                    case "lblOffice365Desc1":
                        this.lblOffice365Desc1.MaximumSize = new System.Drawing.Size(this.Office365BufPanel.Width - 50, 0);
                        break;

                    case "lblOffice365Desc2":
                        this.lblOffice365Desc2.MaximumSize = new System.Drawing.Size(this.Office365BufPanel.Width - 50, 0);
                        break;
                }
            }
            else
            {
                // Reached when no label is the sender, as in the call from ResizeAllPanels, and
                // caps all fifteen description labels in one pass.
                this.lblSQLDesc1.MaximumSize = new System.Drawing.Size(this.SqlServerBufPanel.Width - 50, 0);
                this.lblSQLDesc2.MaximumSize = new System.Drawing.Size(this.SqlServerBufPanel.Width - 50, 0);

                this.lblHyperVDesc1.MaximumSize = new System.Drawing.Size(this.HyperVBufPanel.Width - 50, 0);
                this.lblHyperVDesc2.MaximumSize = new System.Drawing.Size(this.HyperVBufPanel.Width - 50, 0);

                this.lblExchDesc1.MaximumSize = new System.Drawing.Size(this.ExchServerBufPanel.Width - 50, 0);
                this.lblExchDesc2.MaximumSize = new System.Drawing.Size(this.ExchServerBufPanel.Width - 50, 0);

                this.lblBrickDesc1.MaximumSize = new System.Drawing.Size(this.ExchBrickBufPanel.Width - 50, 0);
                this.lblBrickDesc2.MaximumSize = new System.Drawing.Size(this.ExchBrickBufPanel.Width - 50, 0);

                this.lblOracleDesc1.MaximumSize = new System.Drawing.Size(this.OracleServerBufPanel.Width - 50, 0);
                this.lblOracleDesc2.MaximumSize = new System.Drawing.Size(this.OracleServerBufPanel.Width - 50, 0);

                this.lblSharePtDesc1.MaximumSize = new System.Drawing.Size(this.SharePtBufPanel.Width - 50, 0);
                this.lblSharePtDesc2.MaximumSize = new System.Drawing.Size(this.SharePtBufPanel.Width - 50, 0);

                this.lblVMWareDesc1.MaximumSize = new System.Drawing.Size(this.VMWareBufPanel.Width - 50, 0);
                this.lblVMWareDesc2.MaximumSize = new System.Drawing.Size(this.VMWareBufPanel.Width - 50, 0);

                // Uses the same 50-pixel margin as every other label, so a change to the margin
                // must be made in both branches.
                this.lblSysState.MaximumSize = new System.Drawing.Size(this.SysStateBufPanel.Width - 50, 0);

                this.lblOffice365Desc1.MaximumSize = new System.Drawing.Size(this.Office365BufPanel.Width - 50, 0);
                this.lblOffice365Desc2.MaximumSize = new System.Drawing.Size(this.Office365BufPanel.Width - 50, 0);

            }

            // Runs after the caps are set in both branches, so the alignment uses the updated
            // label widths.
            AlignLabels();
        }
                
        /// <summary>
        /// Has the standard event-handler signature, but its arguments are never used; it
        /// recomputes the layout of every panel and label.
        /// </summary>
        private void ResizeAllPanels(object sender, EventArgs e)
        {
            // Each panel is passed as the sender with null event arguments, the same way
            // Label_Paint is called further down.
            this.AllPanels_Paint(this.SqlServerBufPanel, null);
            this.AllPanels_Paint(this.HyperVBufPanel, null);
            this.AllPanels_Paint(this.ExchServerBufPanel, null);
            this.AllPanels_Paint(this.ExchBrickBufPanel, null);
            this.AllPanels_Paint(this.SharePtBufPanel, null);
            this.AllPanels_Paint(this.OracleServerBufPanel, null);
            this.AllPanels_Paint(this.SysStateBufPanel, null);
            this.AllPanels_Paint(this.Office365BufPanel, null);
            this.AllPanels_Paint(this.VMWareBufPanel, null);
            // Called last with a null sender so that the all-labels branch runs after every panel
            // call has finished.
            this.Label_Paint(null, null);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit dispose (disposing is true)
            // and only if the designer created it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Runs whatever the disposing value is, so the base control always releases its own
            // resources.
            base.Dispose(disposing);
        }
    }
}
