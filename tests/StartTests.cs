/*
 * Drives the add-in through Host. It checks the ribbon's single tab with its groups and buttons,
 * and that the log folder under common application data exists. It then clicks FL with no device
 * plugged in by this test, expects one not-found message, and reads only the log text written
 * after the click.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace DorsaDex.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheTabMakesTheLogFolderAndLogsAClick()
        {
            string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "AFI2", "AFI2.log");
            using (Host host = new Host())
            {
                var tab = host.Window.Ribbons.Single().Tabs.Single();
                Assert.Equal("AFI 2.0", tab.Label);
                // Each group is flattened to "label: buttons", so the first group must read
                // "Kraftmessgeräte: FL FS".
                Assert.Equal(new[] { "Kraftmessgeräte: FL FS", "Drehmomentmessgeräte: DA DB", "Schichtdickenmessgeräte: TN", "Härtemessgeräte: HN HK", "Schallpegelmessgeräte: SW" },
                    tab.Groups.Select(g => g.Label + ": " + string.Join(" ", g.Items.Select(b => b.Label))));
                Assert.True(Directory.Exists(Path.GetDirectoryName(log)));
                // This is zero when no log exists yet, and it is the offset where the click's log
                // output begins.
                long before = File.Exists(log) ? new FileInfo(log).Length : 0;

                host.Click("FL");

                Assert.Equal(new[] { "Messdaten-Import: Es wurde kein FL Messgerät gefunden." }, host.Shown);
                using (FileStream stream = File.OpenRead(log))
                {
                    stream.Position = before;
                    Assert.Contains("  Enter FL Macro", new StreamReader(stream).ReadToEnd());
                }
            }
        }
    }
}
