/*
 * Tests the HN and HK hardness imports: how readings are grouped into numbered blocks, how codes
 * map to direction and material, how dates are shown, and the message when a device falls silent
 * part way. A silent FL is plugged on ttyUSB1 in some tests, and it must not cause an error.
 */
using System;
using System.Globalization;
using System.Linq;
using Devices;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace DorsaDex.Tests
{
    public class HardnessTests
    {
        /// <summary>
        /// ParseExact fills in the current year, and ToString uses the current culture. For
        /// example, "03-14" gives "14. Mar" when that culture is invariant.
        /// </summary>
        private static string Day(string date) => DateTime.ParseExact(date, "MM-dd", CultureInfo.InvariantCulture).ToString("dd. MMM");

        [Fact]
        public void HNImportsEveryBlockAfterTheTransferEnds()
        {
            // The port linked last is probed first: a port that stays silent after the HN's gives no error.
            using (Device quiet = Host.Plug(new FLDevice(Host.File("500N 9600")), 1))
            using (Device device = Host.Plug(new HNDevice(Host.File("512 90 0 03-14 10:22", "498 45 1 03-14 10:23", "631 0 3 03-14 10:40", "455 -45 9 03-15 08:05", "-12 90 2 03-15 08:07"))))
            using (Host host = new Host())
            {
                host.Click("HN");

                Assert.Empty(host.Shown);
                Worksheet sheet = host.Sheets[0];
                Assert.Equal(new object[] { "Messgerät:", "HN-D" }, Host.Row(sheet, 2, 2));
                Assert.Equal(new object[] { "Nr", "Messwert", "Einheit", "Richtung", "Material", "Datum", "Zeit" }, Host.Row(sheet, 5, 7));
                // The five readings form two blocks, the three of 03-14 and the two of 03-15, and
                // each row is numbered block - position/size. The value stays text while the
                // direction is a double. The third field picks the material: 0 gives Steel&Cast
                // Steel and 3 gives Gray Cast Iron.
                Assert.Equal(new object[] { "001 - 1/3", "512", "HL", 90.0, "Steel&Cast Steel", Day("03-14"), "10:22" }, Host.Row(sheet, 6, 7));
                Assert.Equal(new object[] { "001 - 2/3", "498", "HL", 45.0, "Alloy Tool Steel", Day("03-14"), "10:23" }, Host.Row(sheet, 7, 7));
                Assert.Equal(new object[] { "001 - 3/3", "631", "HL", 0.0, "Gray Cast Iron", Day("03-14"), "10:40" }, Host.Row(sheet, 8, 7));
                Assert.Equal(new object[] { "002 - 1/2", "455", "HL", -45.0, "Forging Steel", Day("03-15"), "08:05" }, Host.Row(sheet, 9, 7));
                // A negative value, -12, is kept as written.
                Assert.Equal(new object[] { "002 - 2/2", "-12", "HL", 90.0, "Stainless Steel", Day("03-15"), "08:07" }, Host.Row(sheet, 10, 7));
                Assert.Null(sheet.Cells[11, 1].Value2);
            }
        }

        [Fact]
        public void HNThatFallsSilentAfterItsFirstBlockWritesNoSheet()
        {
            // As the test's name says, RepliesLeft = 1 makes the HN fall silent after its first
            // block. The partial data gives the message and no sheet.
            using (Device device = Host.Plug(new HNDevice(Host.File("512 90 0 03-14 10:22", "498 45 1 03-14 10:23", "631 0 3 03-14 10:40", "455 -45 9 03-15 08:05")) { RepliesLeft = 1 }))
            using (Host host = new Host())
            {
                host.Click("HN");

                Assert.Equal(new[] { "Messdaten-Import: Messgerät antwortet nicht." }, host.Shown);
                Assert.Single(host.Sheets);
            }
        }
   
        [Fact]
        public void HKImportsEachBlockWithItsDateDirectionAndMaterial()
        {
            // As in the HN test, a silent FL on ttyUSB1 must give no error.
            using (Device quiet = Host.Plug(new FLDevice(Host.File("500N 9600")), 1))
            using (Device device = Host.Plug(new HKDevice(Host.File("HK-D", "2026-03-14 2 5 512.3 498.0", "2025-11-02 4 8 610.0 605.5 598.5"))))
            using (Host host = new Host())
            {
                host.Click("HK");

                Assert.Empty(host.Shown);
                Worksheet sheet = host.Sheets[0];
                Assert.Equal(new object[] { "Messgerät:", "HK-D" }, Host.Row(sheet, 2, 2));
                Assert.Equal(new object[] { "Nr", "Messwert", "Einheit", "Richtung", "Material", "Datum" }, Host.Row(sheet, 5, 6));
                // Each HK line is one block: date, direction code, material code, then its
                // readings. Here 2 gives Horizontal and 5 gives Cast Aluminium Alloys. The date is
                // rewritten as dd.MM.yyyy, and unlike HN the reading is a double.
                Assert.Equal(new object[] { "001 - 1/2", 512.3, "HL", "Horizontal", "Cast Aluminium Alloys", "14.03.2026" }, Host.Row(sheet, 6, 6));
                // Through a number format, or for General through Convert.ToString with the German
                // culture, 512.3 shows as "512,3".
                Assert.Equal("512,3", sheet.Cells[6, 2].Text);
                Assert.Equal(new object[] { "001 - 2/2", 498.0, "HL", "Horizontal", "Cast Aluminium Alloys", "14.03.2026" }, Host.Row(sheet, 7, 6));
                Assert.Equal(new object[] { "002 - 1/3", 610.0, "HL", "Up", "Wrought Copper", "02.11.2025" }, Host.Row(sheet, 8, 6));
                Assert.Equal(new object[] { "002 - 2/3", 605.5, "HL", "Up", "Wrought Copper", "02.11.2025" }, Host.Row(sheet, 9, 6));
                Assert.Equal(new object[] { "002 - 3/3", 598.5, "HL", "Up", "Wrought Copper", "02.11.2025" }, Host.Row(sheet, 10, 6));
                Assert.Null(sheet.Cells[11, 1].Value2);
            }
        }

        [Fact]
        public void HKShowsDownForAnUnknownDirectionAndReportsADeviceThatFallsSilent()
        {
            using (Device device = Host.Plug(new HKDevice(Host.File("HK-D", "2026-03-14 7 0 500.0"))))
            using (Host host = new Host())
            {
                host.Click("HK");
                // Skip(1) drops the block number. Direction code 7 gives Down, and material code 0
                // gives "Steel and Cast Steel", spelt differently from HN's "Steel&Cast Steel".
                Assert.Equal(new object[] { 500.0, "HL", "Down", "Steel and Cast Steel" }, Host.Row(host.Sheets[0], 6, 5).Skip(1));
            }

            // The device answers once and then falls silent, which gives the message.
            using (Device device = Host.Plug(new HKDevice(Host.File("HK-D", "2026-03-14 0 0 500.0")) { RepliesLeft = 1 }))
            using (Host host = new Host())
            {
                host.Click("HK");
                Assert.Equal(new[] { "Messdaten-Import: Messgerät antwortet nicht." }, host.Shown);
            }
        }
    }
}
