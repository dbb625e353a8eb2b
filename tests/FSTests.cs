/*
 * Tests the FS import by plugging an FS device on a port and clicking the FS ribbon button through
 * Host. Host answers each form shown with the test's answer. The DataReceived answer raises the
 * ribbon's private static DataReceivedHandler by reflection once the wait dialog appears, and it
 * returns null, so Host leaves that dialog for the handler to close. The tests check the dialog
 * text, one sheet per file, the overwrite question for an existing sheet, and Abbrechen.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Devices;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace DorsaDex.Tests
{
    public class FSTests
    {
        /// <summary>Does what Windows' SerialPort does when the first byte arrives; Mono's never raises DataReceived.</summary>
        private static DialogResult? DataReceived(Form form)
        {
            // The handler is raised only for the wait dialog, from the first timer tick that sees
            // it shown, so the data arrives while that dialog is open.
            if (form is FSWaitForData)
                RaiseDataReceived();
            return null;
        }

        private static void RaiseDataReceived()
        {
            // The handler is private and static, so it is found by name with NonPublic | Static
            // and invoked with a null target and null sender and event arguments.
            typeof(TalnodorRibbon).GetMethod("DataReceivedHandler", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { null, null });
        }

        [Fact]
        public void FSWaitsForTheDeviceThenWritesOneSheetPerFile()
        {
            // A file whose name has another dot is skipped with its readings.
            using (Device device = Host.Plug(new FSDevice(Host.File("115200 4711 FS-500", "Zug1.csv", "12.50 N", "13.10 N", "Zug.2.csv", "9.99 N", "Druck1.csv", "-4.20 N", "-4.35 kN"))))
            using (Host host = new Host())
            {
                // The dialog text asserted below shows serial number 4711 and model FS-500, both
                // taken from the file's first line.
                host.Click("FS", DataReceived);
                // Data that arrives once the dialog is gone finds no dialog to close.
                RaiseDataReceived();

                // Only the wait dialog is shown: neither the skipped file nor the late data gives
                // a message box.
                Assert.Equal(new[] { "Messdaten-Import: Messgerät: FS-500 Seriennummer: 4711 Schnittstelle: /dev/ttyUSB0 Bitte die Datenübertragung am Messgerät starten. Abbrechen" }, host.Shown);
                // Each new sheet goes before the active one and becomes active, so Druck1, read
                // last, ends up first and the starting Tabelle1 ends up last. Zug.2.csv gives no
                // sheet.
                Assert.Equal(new[] { "Druck1", "Zug1", "Tabelle1" }, host.Sheets.Select(s => s.Name));
                Worksheet zug = host.Sheets[1], druck = host.Sheets[0];
                // Readings are written as strings, so "12.50" is kept as text rather than as a
                // double, and the unit is split off from the number.
                Assert.Equal(new object[] { "LC0001", "12.50", "N" }, Host.Row(zug, 1, 3));
                Assert.Equal(new object[] { "LC0002", "13.10", "N" }, Host.Row(zug, 2, 3));
                Assert.Equal(new object[] { "LC0001", "-4.20", "N" }, Host.Row(druck, 1, 3));
                Assert.Equal(new object[] { "LC0002", "-4.35", "kN" }, Host.Row(druck, 2, 3));
                // Row 3 is empty, so the 9.99 N of the skipped file was not added to Zug1.
                Assert.Null(zug.Cells[3, 1].Value2);
                Assert.Null(druck.Cells[3, 1].Value2);
            }
        }

        [Fact]
        public void ExistingSheetIsKeptOnNoAndWrittenAgainOnYes()
        {
            using (Host host = new Host())
            {
                using (Device device = Host.Plug(new FSDevice(Host.File("9600 4711 FS-500", "Zug1.csv", "12.50 N", "13.10 N"))))
                    host.Click("FS", DataReceived);
                using (Device device = Host.Plug(new FSDevice(Host.File("9600 4711 FS-500", "Zug1.csv", "7.00 N", "Zug2.csv", "8.00 N"))))
                {
                    // DataReceived always returns null, so every form, the wait dialog included,
                    // gets No. For the overwrite question this keeps the old Zug1, while the new
                    // Zug2 is still written.
                    host.Click("FS", f => DataReceived(f) ?? DialogResult.No);
                    Worksheet zug1 = host.Sheets.Single(s => s.Name == "Zug1");
                    Assert.Contains("Messdaten-Import: EXCEL Blatt Zug1 existiert bereits, sollen die Daten überschrieben werden?", host.Shown);
                    // Zug1 still holds the two readings of the first import, not 7.00.
                    Assert.Equal(new object[] { "LC0001", "12.50", "N", "LC0002", "13.10", "N" }, Host.Row(zug1, 1, 3).Concat(Host.Row(zug1, 2, 3)));
                    Assert.Equal(new object[] { "LC0001", "8.00", "N" }, Host.Row(host.Sheets.Single(s => s.Name == "Zug2"), 1, 3));

                    // Yes rewrites Zug1 with its one new reading and leaves no second row. The
                    // sheets stay at Zug1, Zug2 and Tabelle1.
                    host.Click("FS", f => DataReceived(f) ?? DialogResult.Yes);
                    Assert.Equal(new object[] { "LC0001", "7.00", "N" }, Host.Row(zug1, 1, 3));
                    Assert.Null(zug1.Cells[2, 1].Value2);
                    Assert.Equal(3, host.Sheets.Count);
                }
            }
        }

        [Fact]
        public void AbbrechenAddsNoSheetAndNoError()
        {
            using (Device device = Host.Plug(new FSDevice(Host.File("9600 4711 FS-500", "Zug1.csv", "12.50 N"))))
            using (Host host = new Host())
            {
                // Cancel closes the wait dialog without raising the handler, so nothing is read
                // and only that dialog is noted.
                host.Click("FS", f => DialogResult.Cancel);

                Assert.Single(host.Shown);
                Assert.Single(host.Sheets);
            }
        }
    }
}
