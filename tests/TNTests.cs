/*
 * Plugs simulated devices, clicks the TN button through Host and checks the shown messages and the
 * first worksheet. The import puts the model in row 2, a header in row 5 and one row per reading
 * from row 6, even with an FL device plugged alongside.
 */
using Devices;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace DorsaDex.Tests
{
    public class TNTests
    {
        [Theory]
        [InlineData("TN 80-0.01", 0.12, 1.5, 0.2)]
        [InlineData("TN 30-0.01", (double)0.12f, (double)1.5f, (double)0.2f)]
        public void TNButtonImportsEveryGroupOfEitherModel(string model, double first, double second, double third)
        {
            using (Device quiet = Host.Plug(new FLDevice(Host.File("500N 9600")), 1))
            using (Device device = Host.Plug(new TNDevice(Host.File(model, "0.12 1.5", "0.2"))))
            using (Host host = new Host())
            {
                host.Click("TN");

                Assert.Empty(host.Shown);
                Worksheet sheet = host.Sheets[0];
                Assert.Equal(new object[] { "Messgerät:", model }, Host.Row(sheet, 2, 2));
                Assert.Equal(new object[] { "Nr", "Messwert", "Einheit" }, Host.Row(sheet, 5, 3));
                // The reply line "0.12 1.5" becomes group F00 with two readings, and "0.2" becomes
                // F01 with one.
                Assert.Equal(new object[] { "F00 - 1/2", first, "mm" }, Host.Row(sheet, 6, 3));
                Assert.Equal("0,12", sheet.Cells[6, 2].Text);
                Assert.Equal(new object[] { "F00 - 2/2", second, "mm" }, Host.Row(sheet, 7, 3));
                Assert.Equal(new object[] { "F01 - 1/1", third, "mm" }, Host.Row(sheet, 8, 3));
                Assert.Null(sheet.Cells[9, 1].Value2);
            }
        }

        [Fact]
        public void TNThatFallsSilentAfterItsTypeIsReported()
        {
            // RepliesLeft = 1 lets the device answer once, so it goes quiet right after reporting
            // its type.
            using (Device device = Host.Plug(new TNDevice(Host.File("TN 80-0.01", "0.12")) { RepliesLeft = 1 }))
            using (Host host = new Host())
            {
                host.Click("TN");

                Assert.Equal(new[] { "Messdaten-Import: Messgerät antwortet nicht." }, host.Shown);
            }
        }
    }
}
