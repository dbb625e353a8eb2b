/*
 * Tests the SW button. A watcher thread polls the open forms for the FormMsg and notes each change
 * of its countdown label while Host.Click blocks the UI thread. Then it checks the steps seen,
 * that the form is disposed, and that no sheet is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Devices;
using Xunit;

namespace DorsaDex.Tests
{
    public class SUTests
    {
        /// <summary>Clicks SW and notes each countdown that the message form shows while the click blocks the UI thread.</summary>
        private static List<string> ClickAndWatch(Host host, out FormMsg form)
        {
            List<string> countdown = new List<string>();
            FormMsg shown = null;
            bool done = false;
            Thread watcher = new Thread(() =>
            {
                while (!done)
                {
                    // OpenForms can change while the UI thread opens or closes forms, so
                    // enumerating it from here may throw InvalidOperationException. The catch
                    // retries on the next pass.
                    try { shown = shown ?? System.Windows.Forms.Application.OpenForms.OfType<FormMsg>().FirstOrDefault(); }
                    catch (InvalidOperationException) { }
                    string text = shown != null && shown.Visible ? shown.labelCountdown.Text : "";
                    // Only changes are noted, so a text seen on many 20 ms polls is added once.
                    if (text != "" && countdown.LastOrDefault() != text)
                        countdown.Add(text);
                    Thread.Sleep(20);
                }
            });
            watcher.Start();
            host.Click("SW");
            // done is set only after Click returns, and Join waits for the loop to end, so the
            // list is complete when returned.
            done = true;
            watcher.Join();
            form = shown;
            return countdown;
        }

        [Fact]
        public void SWCountsDownWhileThePollingRunsAndWritesNoSheet()
        {
            using (Device quiet = Host.Plug(new FLDevice(Host.File("500N 9600")), 1))
            using (Device device = Host.Plug(new SUDevice(Host.File("45.3", "52.1"))))
            using (Host host = new Host())
            {
                Assert.Equal(new[] { "5", "4", "3", "2", "1" }, ClickAndWatch(host, out FormMsg form));
                Assert.True(form.IsDisposed);
                Assert.Empty(host.Shown);
                Assert.Single(host.Sheets);
            }
        }

        [Fact]
        public void SWThatFallsSilentAfterTheProbeIsReportedAndTheFormDisposed()
        {
            using (Device device = Host.Plug(new SUDevice(Host.File("45.3")) { RepliesLeft = 1 }))
            using (Host host = new Host())
            {
                // Only "5" is seen, because the device falls silent after the probe and the
                // message box follows.
                Assert.Equal(new[] { "5" }, ClickAndWatch(host, out FormMsg form));
                Assert.True(form.IsDisposed);
                Assert.Equal(new[] { "Messdaten-Import: Messgerät antwortet nicht." }, host.Shown);
            }
        }
    }
}
