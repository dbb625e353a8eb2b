using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ExcelStandIn;
using Microsoft.Office.Interop.Excel;

namespace DorsaDex.Tests
{
    /// <summary>
    /// Starts the add-in in the Excel stand-in as the host does, clicks its ribbon buttons and
    /// answers each message box or dialog that a click shows, noting its texts.
    /// </summary>
    internal sealed class Host : IDisposable
    {
        public readonly ExcelWindow Window = new ExcelWindow(typeof(TalnodorRibbon).Assembly.Location);
        public readonly List<string> Shown = new List<string>();

        public List<Worksheet> Sheets => Window.Application.Worksheets.Cast<Worksheet>().ToList();

        /// <summary>Each form shown gets the answer's result; a null result leaves it open.</summary>
        public void Click(string label, Func<Form, DialogResult?> answer = null)
        {
            HashSet<Form> seen = new HashSet<Form>();
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                        if (form != Window && form.Visible && seen.Add(form))
                        {
                            Shown.Add(Text(form));
                            DialogResult? result = answer == null ? DialogResult.OK : answer(form);
                            if (result.HasValue)
                                form.DialogResult = result.Value;
                        }
                };
                timer.Start();
                Window.ClickButton(Window.Ribbons.SelectMany(r => r.Tabs).SelectMany(t => t.Groups).SelectMany(g => g.Items).Single(b => b.Label == label));
            }
        }

        /// <summary>The caption, then the message or the texts of the form's controls.</summary>
        public static string Text(Form form)
        {
            object message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form);
            return form.Text + ": " + (message ?? string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text)));
        }

        /// <summary>Starts the device on /dev/ttyUSB0 (or the port given) in the sandbox.</summary>
        public static Devices.Device Plug(Devices.Device device, int port = 0)
        {
            device.Start("/dev/ttyUSB" + port);
            return device;
        }

        /// <summary>A device's file with these lines, in the sandbox's /dev, which goes with the sandbox.</summary>
        public static string File(params string[] lines)
        {
            string path = "/dev/shm/" + Guid.NewGuid();
            System.IO.File.WriteAllLines(path, lines);
            return path;
        }

        public static object[] Row(Worksheet sheet, int row, int columns)
        {
            return Enumerable.Range(1, columns).Select(c => sheet.Cells[row, c].Value2).ToArray();
        }

        public void Dispose()
        {
            Window.Dispose();
        }
    }
}
