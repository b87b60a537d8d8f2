using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>Runs WinForms code on its own STA thread and answers the dialogs it opens, as a user would.</summary>
    internal static class FormDriver
    {
        /// <summary>Runs the action on a new STA thread and rethrows what it threw.</summary>
        public static void RunSta(Action action)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try { action(); }
                catch (Exception ex) { error = ex; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(60000))
                throw new TimeoutException("UI test did not end");
            if (error != null)
                throw new Exception("UI test failed", error);
        }

        /// <summary>
        /// Watches for dialogs of type T while the UI thread waits in a modal loop: each one found
        /// is passed to answer (which records it and clicks a button). Dispose to stop watching.
        /// </summary>
        public static IDisposable Answer<T>(Action<T> answer) where T : Form
        {
            HashSet<Form> seen = new HashSet<Form>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (T form in Application.OpenForms.OfType<T>().Where(f => f.Visible && !seen.Contains(f)).ToList())
                {
                    seen.Add(form);
                    answer(form);
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>The first control named name inside parent, at any depth.</summary>
        public static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true).FirstOrDefault();
        }

        /// <summary>Lets the message loop run until the condition holds or the time is up.</summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }
    }
}
