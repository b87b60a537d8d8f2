/*
 * Tests drive WinForms dialogs through FormDriver. RunSta runs each body on an STA thread, and
 * Answer registers a callback that operates each MessageBoxForm while its Show call blocks.
 * Disposing the using scope ends that answering. Other tests check localized text lookup,
 * RenderControls renaming controls, and ViewLogs listing session logs from a scratch folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IDComponent.AppResource;
using UserControls;
using UserControls.Utility;
using Xunit;

namespace Tests
{
    public class UserControlsTests
    {
        /// <summary>The box shows the text and returns the result of the button pressed; Esc on Yes/No is No.</summary>
        [Fact]
        public void MessageBoxForm_ReturnsPressedButton()
        {
            FormDriver.RunSta(() =>
            {
                List<string> shown = new List<string>();
                // One action per Show call, in call order; "ESC" is not a control name but a
                // marker for pressing Cancel.
                Queue<string> press = new Queue<string>(new[] { "btnYes", "btnNo", "btnOK", "ESC" });
                using (FormDriver.Answer<MessageBoxForm>(f =>
                {
                    shown.Add(FormDriver.Find(f, "lblMessage").Text);
                    string name = press.Dequeue();
                    if (name == "ESC")
                        ((Button)f.CancelButton).PerformClick();
                    else
                        ((Button)FormDriver.Find(f, name)).PerformClick();
                }))
                {
                    Assert.Equal(DialogResult.Yes, MessageBoxForm.Show("Continue?", "", MessageBoxFormButtons.YesNo));
                    // A second overload with the Yes_No button value must give the same Yes/No box
                    // behavior.
                    Assert.Equal(DialogResult.No, MessageBoxForm.Show("Continue?", MessageBoxFormButtons.Yes_No));
                    Assert.Equal(DialogResult.OK, MessageBoxForm.Show("Done"));
                    Assert.Equal(DialogResult.No, MessageBoxForm.Show("Sure?", "", MessageBoxFormButtons.YesNo));
                }
                // The recorded label texts confirm each box showed its own message, in order.
                Assert.Equal(new[] { "Continue?", "Continue?", "Done", "Sure?" }, shown);
            });
        }

        /// <summary>A long message shows all its lines above the link, and the link calls the caller's handler.</summary>
        [Fact]
        public void MessageBoxForm_LinkCallsHandler()
        {
            FormDriver.RunSta(() =>
            {
                bool clicked = false;
                using (FormDriver.Answer<MessageBoxForm>(f =>
                {
                    LinkLabel link = (LinkLabel)FormDriver.Find(f, "lnkMessage");
                    Label message = (Label)FormDriver.Find(f, "lblMessage");
                    // Five repeats of the sentence must wrap to at least four font-height lines
                    // and stay within the client width.
                    Assert.True(message.Height >= 4 * message.Font.Height && message.Right <= f.ClientSize.Width, message.Bounds.ToString());
                    Assert.True(link.Top >= message.Bottom);
                    Assert.Equal("Click here", link.Text);
                    // OnLinkClicked is not public, so it is called through reflection to raise
                    // LinkClicked as a user click would.
                    link.GetType().GetMethod("OnLinkClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
                    ((Button)FormDriver.Find(f, "btnOK")).PerformClick();
                }))
                {
                    // The flag is checked after Show returns, which proves the handler ran while
                    // the box was open.
                    Assert.Equal(DialogResult.OK, MessageBoxForm.Show(string.Concat(Enumerable.Repeat("The service stopped; start it again from the services list. ", 5)), "Click here", true, (s, e) => clicked = true));
                }
                Assert.True(clicked);
            });
        }

        /// <summary>Keys give their English text (with format places), unknown keys give "" for the callers' fallback, and RenderControls sets texts by control name.</summary>
        [Fact]
        public void LocalizationUtility_ServesTextsByKey()
        {
            Assert.Equal("Advanced backup / restore", LocalizationUtility.GetLocalizationString("MSG_ADV_BKP_RESTORE"));
            Assert.Contains("'DotNetZip.dll'", string.Format(LocalizationUtility.GetLocalizedMessage("MSG_ADV_COMP_MISSING"), "DotNetZip.dll"));
            // The expected text keeps a trailing space, so lookups return stored strings
            // untrimmed.
            Assert.Equal("Quit ", LocalizationUtility.GetLocalizedMessage("MSG_QUIT"));
            Assert.Equal(string.Empty, LocalizationUtility.GetLocalizationString("NO_SUCH_KEY"));

            Panel panel = new Panel();
            Label known = new Label { Name = "MSG_VALID_EMAIL", Text = "x" };
            Label unknown = new Label { Name = "lblOther", Text = "keep" };
            // The known label sits inside a nested panel, so RenderControls must walk child
            // containers.
            panel.Controls.Add(new Panel { Controls = { known, unknown } });
            LocalizationUtility.RenderControls(panel);
            Assert.Equal("Enter a valid email address.", known.Text);
            // A control whose name is not a key keeps its text rather than being blanked.
            Assert.Equal("keep", unknown.Text);
        }

        /// <summary>ViewLogs lists the session logs newest first and shows the newest one.</summary>
        [Fact]
        public void ViewLogs_ListsAndShowsSessionLogs()
        {
            // Resources are loaded before the ViewLogs form is built.
            ResourceDictionary.Resources.LoadResources(1);
            string local = TestPaths.NewTempDir();
            string logDir = Path.Combine(local, "IBCOMMON", "LOGS");
            Directory.CreateDirectory(logDir);
            File.WriteAllText(Path.Combine(logDir, "old.txt"), "old run");
            // Backdated one day so the newest-first order puts log.txt ahead of old.txt.
            File.SetLastWriteTime(Path.Combine(logDir, "old.txt"), System.DateTime.Now.AddDays(-1));
            File.WriteAllText(Path.Combine(logDir, "log.txt"), "backup done");
            // LogIndex.xml sits in the same folder but is expected not to appear in the list.
            File.WriteAllText(Path.Combine(logDir, "LogIndex.xml"), "<records/>");
            FormDriver.RunSta(() =>
            {
                using (ViewLogs frm = new ViewLogs(local + "/", local))
                {
                    frm.UserName = "alice";
                    ListBox list = (ListBox)FormDriver.Find(frm, "lstLogs");
                    Assert.Equal(new object[] { "log.txt", "old.txt" }, list.Items.Cast<object>());
                    Assert.Equal("backup done", FormDriver.Find(frm, "txtLog").Text);
                }
            });
            Directory.Delete(local, true);
        }
    }
}
