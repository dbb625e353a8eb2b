/*
 * Tests the FL and torque imports, DA and DB. It checks the sheet layout from the device name in
 * row 2, through the header in row 5, to one row per reading from row 6. It also checks the
 * messages for a missing device and for a port that fails to open.
 */
using System.IO;
using Devices;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace DorsaDex.Tests
{
    public class ForceAndTorqueTests
    {
        [Theory]
        [InlineData("9600")]
        [InlineData("38400")]
        public void FLImportsEachReadingIntoOneSheetAtEitherRate(string rate)
        {
            // The first line gives range and rate, and both rates must give the same sheet.
            using (Device device = Host.Plug(new FLDevice(Host.File("500N " + rate, "12.5 N", "-3.75 kN"))))
            using (Host host = new Host())
            {
                host.Click("FL");

                // No form is shown for FL, unlike the FS import's wait dialog.
                Assert.Empty(host.Shown);
                Assert.Equal(2, host.Sheets.Count);
                Worksheet sheet = host.Sheets[0];
                // The device name is FL plus the range from the file's first line.
                Assert.Equal(new object[] { "Messgerät:", "FL 500N" }, Host.Row(sheet, 2, 2));
                Assert.Equal(new object[] { "Nr", "Messwert", "Einheit" }, Host.Row(sheet, 5, 3));
                // The reading is stored as a double, 12.5, while the running number stays the text
                // "001".
                Assert.Equal(new object[] { "001", 12.5, "N" }, Host.Row(sheet, 6, 3));
                Assert.Equal(new object[] { "002", -3.75, "kN" }, Host.Row(sheet, 7, 3));
                Assert.Null(sheet.Cells[8, 1].Value2);
            }
        }

        [Theory]
        [InlineData("DA")]
        [InlineData("DB")]
        public void TorqueImportsModeValueUnitAndDirection(string type)
        {
            using (Device device = Host.Plug(new TorqueDevice(type, Host.File("20Nm", "Peak 12.40 N-m", "Track -0.80 N-mm", "Fpeak 3.5 in-lbf"))))
            using (Host host = new Host())
            {
                host.Click(type);

                Assert.Empty(host.Shown);
                Worksheet sheet = host.Sheets[0];
                Assert.Equal(new object[] { "Messgerät:", type + " 20Nm" }, Host.Row(sheet, 2, 2));
                Assert.Equal(new object[] { "Nr", "Modus", "Messwert", "Einheit", "Richtung" }, Host.Row(sheet, 5, 5));
                // " Peak" keeps its leading space. The direction follows the sign: -0.8 gives CCW,
                // and positive values give CW.
                Assert.Equal(new object[] { "1", " Peak", 12.4, "N-m", "CW" }, Host.Row(sheet, 6, 5));
                Assert.Equal(new object[] { "2", "Track", -0.8, "N-mm", "CCW" }, Host.Row(sheet, 7, 5));
                Assert.Equal(new object[] { "3", "Fpeak", 3.5, "in-lbf", "CW" }, Host.Row(sheet, 8, 5));
                Assert.Null(sheet.Cells[9, 1].Value2);
            }
        }

        [Fact]
        public void MissingDeviceAndPortThatFailsAreReported()
        {
            using (Host host = new Host())
            {
                // With no device plugged, the message names the type that was clicked.
                host.Click("DA");
                Assert.Equal(new[] { "Messdaten-Import: Es wurde kein DA Messgerät gefunden." }, host.Shown);
            }

            // The empty file /dev/ttyUSB9 is a port that fails to open. The asserts show this
            // gives the message, while the DA on ttyUSB0 is still read.
            File.WriteAllText("/dev/ttyUSB9", "");
            try
            {
                using (Device device = Host.Plug(new TorqueDevice("DA", Host.File("20Nm", "Peak 1.5 N-m"))))
                using (Host host = new Host())
                {
                    host.Click("DA");
                    Assert.Equal(new[] { "Messdaten-Import: Nicht alle Schnittstellen konnten geöffnet werden." }, host.Shown);
                    Assert.Equal(new object[] { "1", " Peak", 1.5, "N-m", "CW" }, Host.Row(host.Sheets[0], 6, 5));
                }
            }
            finally
            {
                // The delete runs in finally, so a failing assert does not leave the file behind
                // for later tests.
                File.Delete("/dev/ttyUSB9");
            }
        }
    }
}
