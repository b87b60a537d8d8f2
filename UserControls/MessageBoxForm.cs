using System;
using System.Drawing;
using System.Windows.Forms;
using IDComponent.AppResource;
using UserControls.Utility;

namespace UserControls
{
    /// <summary>
    /// The product's message box: a rounded dialog with a caption, the message, an optional link
    /// under it and OK or Yes/No buttons. Show returns the DialogResult of the button pressed
    /// (Esc gives OK for an OK box and No for a Yes/No box).
    /// </summary>
    public class MessageBoxForm : RoundEdgedForm
    {
        #region Controls

        private const int FORMWIDTH = 400;
        private const int MARGIN = 18;

        private Label lblCaption;
        private Label lblMessage;
        private LinkLabel lnkMessage;
        private FlowLayoutPanel pnlButtons;
        private LinkLabelLinkClickedEventHandler linkClicked;

        #endregion

        public MessageBoxForm()
        {
            this.Font = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.KeyPreview = true;

            lblCaption = new Label();
            lblCaption.Name = "lblCaption";
            lblCaption.AutoSize = true;
            lblCaption.Font = new Font("Arial", 16F, FontStyle.Bold, GraphicsUnit.Pixel);
            lblCaption.ForeColor = Color.FromArgb(0, 113, 188);
            lblCaption.Location = new Point(MARGIN, 15);

            lblMessage = new Label();
            lblMessage.Name = "lblMessage";
            lblMessage.Font = new Font("Arial", 13F, FontStyle.Regular, GraphicsUnit.Pixel);

            lnkMessage = new LinkLabel();
            lnkMessage.Name = "lnkMessage";
            lnkMessage.AutoSize = true;
            lnkMessage.Visible = false;
            lnkMessage.LinkColor = Color.FromArgb(0, 113, 188);
            lnkMessage.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkMessage_LinkClicked);

            pnlButtons = new FlowLayoutPanel();
            pnlButtons.Name = "pnlButtons";
            pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            pnlButtons.Size = new Size(FORMWIDTH - 2 * MARGIN, 34);

            this.Controls.Add(lblCaption);
            this.Controls.Add(lblMessage);
            this.Controls.Add(lnkMessage);
            this.Controls.Add(pnlButtons);
            this.ClientSize = new Size(FORMWIDTH, 160);
        }

        #region Public Methods

        /// <summary>Shows the message with an OK button.</summary>
        public static DialogResult Show(string text)
        {
            return Show(text, string.Empty, MessageBoxFormButtons.OK);
        }

        public static DialogResult Show(string text, MessageBoxFormButtons buttons)
        {
            return Show(text, string.Empty, buttons);
        }

        /// <summary>Shows the message under the caption (the product name when empty) with the given buttons.</summary>
        public static DialogResult Show(string text, string caption, MessageBoxFormButtons buttons)
        {
            using (MessageBoxForm frm = new MessageBoxForm())
            {
                frm.SetTexts(text, caption);
                if (buttons == MessageBoxFormButtons.YesNo)
                {
                    frm.AddButton("No", DialogResult.No);
                    frm.AddButton("Yes", DialogResult.Yes);
                }
                else
                {
                    frm.AddButton(OkText(), DialogResult.OK);
                }
                return frm.ShowDialog();
            }
        }

        /// <summary>
        /// Shows the message with an OK button and, when showLink is set, linkText as a link under
        /// it; clicking the link calls linkClicked.
        /// </summary>
        public static DialogResult Show(string text, string linkText, bool showLink, LinkLabelLinkClickedEventHandler linkClicked)
        {
            using (MessageBoxForm frm = new MessageBoxForm())
            {
                frm.SetTexts(text, string.Empty);
                if (showLink)
                {
                    frm.lnkMessage.Text = linkText;
                    frm.lnkMessage.Visible = true;
                    frm.linkClicked = linkClicked;
                }
                frm.AddButton(OkText(), DialogResult.OK);
                return frm.ShowDialog();
            }
        }

        /// <summary>Sets the message and one button with the given text that closes the box with OK.</summary>
        public void SetMessage(string message, string buttonText)
        {
            SetTexts(message, string.Empty);
            pnlButtons.Controls.Clear();
            AddButton(buttonText, DialogResult.OK);
        }

        #endregion

        #region Private Methods

        private static string OkText()
        {
            string text = LocalizationUtility.GetLocalizationString("OK");
            return string.IsNullOrEmpty(text) ? "OK" : text;
        }

        private void SetTexts(string message, string caption)
        {
            if (string.IsNullOrEmpty(caption))
            {
                caption = ResourceDictionary.Resources.GetResource("Title");
                if (string.IsNullOrEmpty(caption))
                    caption = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
            }
            this.Text = caption;
            lblCaption.Text = caption;
            lblMessage.Text = message ?? string.Empty;
        }

        /// <summary>
        /// Adds a button closing the box with result. The first button added is the one Esc
        /// presses; the last added (leftmost) is the default one.
        /// </summary>
        private void AddButton(string text, DialogResult result)
        {
            CustomButton btn = new CustomButton();
            btn.Name = "btn" + result.ToString();
            btn.Text = text;
            btn.DialogResult = result;
            btn.Size = new Size(90, 28);
            btn.ForeColor = SystemColors.Window;
            btn.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Pixel);
            btn.CustomStyle.NormalColor = Color.FromArgb(0, 113, 188);
            btn.CustomStyle.SelectionColor = Color.FromArgb(0, 113, 188);
            btn.CustomStyle.MouseHoverColor = Color.FromArgb(38, 134, 198);
            btn.CustomStyle.ClickColor = Color.FromArgb(0, 73, 122);
            pnlButtons.Controls.Add(btn);

            if (this.CancelButton == null)
                this.CancelButton = btn;
            this.AcceptButton = btn;
        }

        private void lnkMessage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                if (linkClicked != null)
                {
                    linkClicked(sender, e);
                }
            }
            catch (Exception)
            { }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The height follows the wrapped message: caption, message, link, buttons.
            int top = lblCaption.Bottom + 14;
            lblMessage.Location = new Point(MARGIN, top);
            lblMessage.Size = new Size(FORMWIDTH - 2 * MARGIN, TextRenderer.MeasureText(lblMessage.Text, lblMessage.Font, new Size(FORMWIDTH - 2 * MARGIN, 0), TextFormatFlags.WordBreak).Height);
            top = lblMessage.Bottom + 10;
            if (lnkMessage.Visible)
            {
                lnkMessage.Location = new Point(MARGIN, top);
                top = lnkMessage.Bottom + 10;
            }
            pnlButtons.Location = new Point(MARGIN, top + 6);
            this.ClientSize = new Size(FORMWIDTH, pnlButtons.Bottom + 14);
            if (this.AcceptButton is Control)
            {
                ((Control)this.AcceptButton).Select();
            }
        }

        #endregion
    }
}
