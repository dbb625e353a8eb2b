/*
 * Adds click handlers to an Excel ribbon. Each handler searches the serial ports for one kind of
 * measuring device, reads the values stored in it over that device's own line or byte protocol,
 * and in seven of the eight handlers writes them to a worksheet. Every handler follows one
 * pattern: attach a trace listener on AFI2.log in the folder the Load handler creates, show the
 * wait cursor, open each port from GetPortNames in turn, try its baud rates, send an
 * identification request, and import only on a matching reply. Timeouts while probing are logged
 * and the search goes on; other per-port exceptions set a flag that gives one warning at the end.
 * The listener is removed and disposed in a finally block before the cursor is restored, and Load
 * must have run first because the log path comes from logFolder. The FS handler and the static
 * DataReceivedHandler share the static waitDlg, while ReadBytes, the two checksum helpers and
 * GetIntFromWordString serve the binary and hex protocols.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;
using Tools = Microsoft.Office.Tools;
using Ribbon = Microsoft.Office.Tools.Ribbon;
using System.Text.RegularExpressions;
using System.Globalization;
using System.IO;
using System.Collections.Generic;

namespace DorsaDex
{
    public partial class TalnodorRibbon
    {
        /// <summary>
        /// Folder of the shared log file; the Load handler fills it and every click handler appends
        /// "\AFI2.log" to it, so Load must have run before any button is clicked.
        /// </summary>
        private string logFolder;

        /// <summary>
        /// One decoded reading of the HN transfer. ButtonHN_D_Click fills one per 7-byte reading
        /// while blocks arrive and writes the whole list to a sheet only after the final block, so
        /// a transfer that times out halfway leaves no sheet behind.
        /// </summary>
        private struct HND
        {
            /// <summary>
            /// Row label in the form "block - index/count"; the third of five readings in block 2
            /// gives "002 - 3/5".
            /// </summary>
            public string strRecord;
            /// <summary>
            /// Signed 16-bit value from the reading's first two bytes, high byte first; it is
            /// written to the sheet as text.
            /// </summary>
            public int iValue;
            /// <summary>
            /// Angle taken from the low two bits of the reading's third byte: 0 gives 90, 1 gives
            /// 45, 2 gives 0 and 3 gives -45.
            /// </summary>
            public int iDirection;
            /// <summary>
            /// Name chosen from bits 3 to 7 of the reading's third byte; codes outside the ten
            /// listed cases leave it null and the cell empty.
            /// </summary>
            public string strMaterial;
            /// <summary>
            /// Built from the current year plus the month, day, hour and minute sent in the
            /// reading; seconds are always 0.
            /// </summary>
            public DateTime timeMeasurement;
        }

        /// <summary>
        /// Runs once when the ribbon loads and sets the only instance state the click handlers
        /// read: the log folder.
        /// </summary>
        private void TalnodorRibbon_Load(object sender, Ribbon.RibbonUIEventArgs e)
        {
            // This is the all-users application data folder, which all users of the PC share.
            // CreateDirectory does nothing if the folder already exists.
            string commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // Every handler opens the same AFI2.log in this folder, with one new listener per
            // click.
            logFolder = Path.Combine(commonAppData, "AFI2");
            System.IO.Directory.CreateDirectory(logFolder);
        }

        /// <summary>
        /// Builds an 18-character, fixed-width stamp: four digits of year, two each of month, day,
        /// 24-hour hour, minute and second, then four digits of ten-thousandths of a second.
        /// Because every field is zero-padded, stamps sort as text in time order. Each handler uses
        /// it as the prefix of its entry line in the log.
        /// </summary>
        public static string GetTimestamp(DateTime value)
        {
            return value.ToString("yyyyMMddHHmmssffff");
        }

        /// <summary>
        /// Returns exactly byteCount bytes from the port. SerialPort.Read may return fewer bytes
        /// than asked, so it is called again at the next offset for the rest: asking for 8 when 3
        /// have arrived takes those 3, then asks for 5 at offset 3. If no byte comes within
        /// ReadTimeout, the TimeoutException goes to the caller and the partial data is lost. With
        /// byteCount 0 it returns an empty array without reading.
        /// </summary>
        public Byte[] ReadBytes(SerialPort ser, int byteCount)
        {
            int CumulativeBytes = 0;
            Byte[] data = new Byte[byteCount];
            while (CumulativeBytes < byteCount)
            {
                CumulativeBytes += ser.Read(data, CumulativeBytes, byteCount - CumulativeBytes);
            }
            return data;
        }

        #region Buttons

        /// <summary>
        /// Imports FL readings. On each port, at 9600 and then at 38400 baud, it sends "!" and
        /// takes the first space-separated word of the reply line as the device type. On "FL" it
        /// creates a sheet, sends "d" and turns each matching reply line into a row until an empty
        /// line arrives.
        /// </summary>
        private void ButtonFL_Click(object sender, Ribbon.RibbonControlEventArgs e)
        {
            // A new listener per click on the shared log file; the finally block removes and
            // closes it, so the file is not held open between clicks.
            TextWriterTraceListener myListener = new TextWriterTraceListener(logFolder + @"\AFI2.log", "traceListener");
            // Trace.Listeners is process-wide, so while this listener is attached every
            // Trace.WriteLine in the process ends up in the file, not only this handler's tagged
            // lines.
            System.Diagnostics.Trace.Listeners.Add(myListener);
            System.Diagnostics.Trace.WriteLine(GetTimestamp(System.DateTime.Now) + "  Enter FL Macro");

            // The wait cursor stays for the whole search, including every port that times out; it
            // is reset after the finally block.
            Globals.ThisAddIn.Application.Cursor = Excel.XlMousePointer.xlWait;
            // Turns false when opening or probing a port throws anything other than a timeout.
            // That gives one combined warning after the search, not one per port.
            bool bSerialStatus = true;
            try
            {
                // With no ports the loop does nothing, and only the not-found warning appears.
                string[] serialPorts = SerialPort.GetPortNames();
                // Both rates are tried in this order on each opened port.
                int[] baudRate = { 9600, 38400 };
                // One port object serves all ports. The finally block closes it after each one, so
                // PortName may be set for the next; SerialPort refuses a new PortName while the
                // port is open.
                SerialPort ser = new SerialPort();
                // Short timeouts keep a silent port from stalling the search: each probe waits
                // about 200 ms before its timeout is logged.
                ser.WriteTimeout = 200;  //ms
                ser.ReadTimeout = 200;   //ms
                // Set by any port that answers as FL; it only decides whether the not-found
                // warning is shown.
                bool bFL = false;
                foreach (string sPortName in serialPorts)
                {
                    ser.PortName = sPortName;
                    try
                    {
                        // Opening can fail when access is denied, for example when another program
                        // holds the port. That case is caught below and the search goes on with
                        // the next port.
                        ser.Open();

                        foreach (int br in baudRate)
                        {
                            // The rate is switched while the port stays open, so both rates are
                            // probed with one Open.
                            ser.BaudRate = br;
                            // Drops bytes left over from the previous rate so that the next
                            // ReadLine sees only the reply to this request.
                            ser.DiscardInBuffer();
                            try
                            {
                                // ReadLine waits for the port's NewLine, which is "\n" unless set
                                // otherwise, so a device that never ends its line counts as absent
                                // once the timeout passes.
                                ser.Write("!");
                                string strResponse = ser.ReadLine();
                                // A reply "FL X" splits into ["FL", "X"], and both words later
                                // form the device cell. The second index is needed there, so a
                                // one-word reply throws and the general catch below counts the
                                // port as failed.
                                string[] strDevicePortType = strResponse.Split(new[] { ' ' });
                                if (strDevicePortType[0] == "FL")
                                {
                                    bFL = true;

                                    // Create new worksheet
                                    Excel.Worksheet worksheetFL = Globals.ThisAddIn.Application.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing) as Excel.Worksheet;

                                    // Header layout shared with the other sheet-writing handlers:
                                    // title in A1, device in row 2, import date and time as text
                                    // in row 3, column headings in row 5, readings from row 6 on.
                                    worksheetFL.Cells[1, 1].Font.Bold = true;
                                    worksheetFL.Cells[1, 1].Font.Size = 16;
                                    worksheetFL.Cells[1, 1].Value2 = "Messdatenimport";
                                    worksheetFL.Cells[2, 1].Value2 = "Messgerät:";
                                    worksheetFL.Cells[2, 2].Value2 = strDevicePortType[0] + " " + strDevicePortType[1];
                                    worksheetFL.Cells[3, 1].Value2 = "Datum:";
                                    worksheetFL.Cells[3, 2].Value2 = System.DateTime.Now.ToString("dd.MM.yyyy");
                                    worksheetFL.Cells[3, 3].Value2 = "Zeit:";
                                    worksheetFL.Cells[3, 4].Value2 = System.DateTime.Now.ToString("HH:mm:ss");
                                    worksheetFL.Cells[5, 1].Value2 = "Nr";
                                    worksheetFL.Cells[5, 2].Value2 = "Messwert";
                                    worksheetFL.Cells[5, 3].Value2 = "Einheit";
                                    // Splitting after row 5 and freezing keeps the header rows in
                                    // view while scrolling; this acts on the active window, which
                                    // shows the newly added sheet.
                                    worksheetFL.Application.ActiveWindow.SplitRow = 5;
                                    worksheetFL.Application.ActiveWindow.FreezePanes = true;

                                    // Next free data row, advanced once per matched line.
                                    int iRow = 6;
                                    // Asks the device for its stored readings, which the loop
                                    // below reads one line at a time.
                                    ser.Write("d");
                                    // A line holds a three-digit number, whitespace, C or T and a
                                    // colon, a sign, digits with an optional decimal part,
                                    // whitespace and a unit. For example, "007 T: - 12.5 kN" gives
                                    // Number 007, Sign -, Value 12.5 and Unit kN. The pattern is
                                    // not anchored, so it can match inside a longer line; lines
                                    // that don't match are read and skipped.
                                    Regex rx = new Regex(@"(?<Number>\d{3})\s[CT]:\s*(?<Sign>[+-])\s*(?<Value>[0-9]+\.?[0-9]*)\s+(?<Unit>N|kN|kgf|ozf|lbf)");
                                    // The loop ends on an empty line. If the device just falls
                                    // silent, ReadLine throws a timeout that the catch below logs,
                                    // and the rows written so far stay in the sheet.
                                    do
                                    {
                                        strResponse = ser.ReadLine();
                                        Match mx = rx.Match(strResponse);
                                        if (mx.Success)
                                        {
                                            Group grpNumber = mx.Groups[rx.GroupNumberFromName("Number")];
                                            Group grpSign = mx.Groups[rx.GroupNumberFromName("Sign")];
                                            Group grpValue = mx.Groups[rx.GroupNumberFromName("Value")];
                                            Group grpUnit = mx.Groups[rx.GroupNumberFromName("Unit")];

                                            // Parsed with the invariant culture so that "." is
                                            // always the decimal point, whatever the user's
                                            // locale.
                                            double dValue = Double.Parse(grpValue.Value, System.Globalization.CultureInfo.InvariantCulture);
                                            // The sign is a separate group because whitespace may
                                            // sit between sign and digits; "- 12.5" becomes -12.5.
                                            if (grpSign.Value == "-")
                                                dValue *= -1;

                                            // Column A takes the device's own three-digit number
                                            // rather than a counter, so gaps in its numbering show
                                            // in the sheet.
                                            worksheetFL.Cells[iRow, 1].Value2 = grpNumber.ToString();
                                            worksheetFL.Cells[iRow, 2].Value2 = dValue;
                                            // iRow is advanced only after the unit, the last cell
                                            // of the row, is written.
                                            worksheetFL.Cells[iRow++, 3].Value2 = grpUnit.ToString();
                                        }
                                    } while (strResponse.Length > 0);
                                }
                            }
                            catch (TimeoutException te)
                            {
                                // A timeout only ends this baud attempt; the port stays open for
                                // the next rate.
                                System.Diagnostics.Trace.WriteLine("FL 1: " + te.Message);
                            }
                        }
                    }
                    catch (UnauthorizedAccessException ue)
                    {
                        // Logged and counted as a failed port; the finally block still closes it.
                        System.Diagnostics.Trace.WriteLine("FL 2: " + ue.Message);
                        bSerialStatus = false;
                    }
                    catch (Exception e1)
                    {
                        // Any other exception, such as an I/O error or a malformed identification
                        // reply, ends this port's attempts in the same way.
                        System.Diagnostics.Trace.WriteLine("FL 3: " + e1.Message);
                        bSerialStatus = false;
                    }
                    finally
                    {
                        // Runs for every port, including ones that failed to open.
                        ser.Close();
                    }
                }

                // Shown once after all ports; a port that answered FL but sent no data still
                // counts as found.
                if (bFL == false)
                {
                    MessageBox.Show("Es wurde kein FL Messgerät gefunden.", "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            }
            catch (Exception e0)
            {
                // Reached only by exceptions outside the per-port handlers, such as from
                // GetPortNames or from creating the port object. The rest of the search is skipped
                // and the error text is shown.
                System.Diagnostics.Trace.WriteLine("FL 4: " + e0.Message);
                MessageBox.Show("Fehler beim Import der Messdaten: " + e0.Message, "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Flushed before removal so buffered lines reach the file; closing the writer and
                // disposing then release the file for the next click.
                System.Diagnostics.Trace.Flush();
                System.Diagnostics.Trace.Listeners.Remove(myListener);
                myListener.Writer.Close();
                myListener.Dispose();
            }
            // Placed after the finally block, so it runs both after a normal search and after the
            // outer catch.
            Globals.ThisAddIn.Application.Cursor = Excel.XlMousePointer.xlDefault;

            // Can follow the not-found warning, so one click may show two messages.
            if (bSerialStatus == false)
            {
                MessageBox.Show("Nicht alle Schnittstellen konnten geöffnet werden.", "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// The dialog that ButtonFS_Click is currently waiting on. It is static because
        /// DataReceivedHandler is static and has no other way to reach it; the field still refers
        /// to the last dialog after that dialog is disposed.
        /// </summary>
        static FSWaitForData waitDlg;

        /// <summary>
        /// DataReceived fires on a thread-pool thread, so the dialog is changed only through
        /// BeginInvoke on its own UI thread. Setting DialogResult ends ShowDialog with OK. Data
        /// that arrives while no dialog is shown (none yet, an earlier one, or the new one before
        /// its window exists) finds no window and is left alone.
        /// </summary>
        private static void DataReceivedHandler(
                        object sender,
                        SerialDataReceivedEventArgs e)
        {
            // Read once into a local so that the check and both queued calls use the same dialog,
            // even if the field is replaced in the meantime.
            FSWaitForData dlg = waitDlg;
            if (dlg == null || !dlg.IsHandleCreated)
                return;
            // BeginInvoke returns without waiting and runs queued calls in order, so DialogResult
            // is set before Close and the serial thread is never blocked by the UI.
            dlg.BeginInvoke(new MethodInvoker(() => dlg.DialogResult = DialogResult.OK));
            dlg.BeginInvoke(new MethodInvoker(dlg.Close));
            return;
        }

        /// <summary>
        /// Imports FS files. At 9600 and then 115200 baud it sends "@" with CR LF and expects "I4
        /// A" with a serial number, then sends "IBIM" and expects "IBIM A" with the model name. It
        /// then waits in a modal dialog until the device starts sending. In the stream that
        /// follows, each file name line ending in ".csv" is followed by lines starting with "LC",
        /// and those lines are copied into a sheet named after the file.
        /// </summary>
        private void ButtonFS_Click(object sender, Ribbon.RibbonControlEventArgs e)
        {
            TextWriterTraceListener myListener = new TextWriterTraceListener(logFolder + @"\AFI2.log", "traceListener");
            System.Diagnostics.Trace.Listeners.Add(myListener);
            System.Diagnostics.Trace.WriteLine(GetTimestamp(System.DateTime.Now) + "  Enter FS Macro");

            Globals.ThisAddIn.Application.Cursor = Excel.XlMousePointer.xlWait;
            bool bSerialStatus = true;
            try
            {
                string[] serialPorts = SerialPort.GetPortNames();
                int[] baudRate = { 9600, 115200 };
                SerialPort ser = new SerialPort();
                // These timeouts are longer than in the other handlers. After the last file the
                // reader waits one full second for a line that never comes, and that timeout is
                // how an import normally ends.
                ser.WriteTimeout = 1000;  //ms
                ser.ReadTimeout = 1000;   //ms
                // Set before the first Open, since SerialPort rejects a new buffer size on an open
                // port; it stays for all ports.
                ser.ReadBufferSize = 8192;
                bool bFS = false;
                foreach (string sPortName in serialPorts)
                {
                    ser.PortName = sPortName;
                    try
                    {
                        ser.Open();

                        foreach (int br in baudRate)
                        {
                            ser.BaudRate = br;
                            ser.DiscardInBuffer();
                            try
                            {
                                // Lines are read up to "\n", and Trim('\r') then removes a
                                // carriage return left before it.
                                ser.Write("@\r\n");
                                string strResponse = ser.ReadLine().Trim('\r');
                                // The reply needs at least four characters; a shorter one makes
                                // Substring throw, which the general catch counts as a failed
                                // port.
                                if (strResponse.Substring(0, 4) == "I4 A")
                                {
                                    // Skips "I4 A" and one more character, so "I4 A 12345" gives
                                    // "12345".
                                    string strSN = strResponse.Substring(5).Trim();

                                    ser.Write("IBIM\r\n");
                                    strResponse = ser.ReadLine().Trim('\r');
                                    // Only a device that answers both requests counts as FS.
                                    if (strResponse.Substring(0, 6) == "IBIM A")
                                    {
                                        // FS found
                                        bFS = true;

                                        // Skips "IBIM A " and strips surrounding double quotes, so
                                        // the line IBIM A "Model1" gives Model1.
                                        string strName = strResponse.Substring(7).Trim('\"');

                                        // Subscribe the event handler for the DataReceived event.
                                        ser.DataReceived += new SerialDataReceivedEventHandler(DataReceivedHandler);

                                        // The dialog is given model, serial number and port.
                                        // ShowDialog blocks this handler until DataReceivedHandler
                                        // ends it with OK or the user closes it.
                                        waitDlg = new FSWaitForData();
                                        waitDlg.ModelName = strName;
                                        waitDlg.SerialNumber = strSN;
                                        waitDlg.PortNumber = ser.PortName;
                                        // Both branches unsubscribe and dispose the dialog. Only
                                        // Cancel leaves the baud loop without importing; the port
                                        // is then closed and the next port probed.
                                        if (waitDlg.ShowDialog() != DialogResult.Cancel)
                                        {
                                            // A new delegate for the same static method compares
                                            // equal to the one added, so -= removes it.
                                            ser.DataReceived -= new SerialDataReceivedEventHandler(DataReceivedHandler);
                                            waitDlg.Dispose();
                                        }
                                        else
                                        {
                                            ser.DataReceived -= new SerialDataReceivedEventHandler(DataReceivedHandler);
                                            waitDlg.Dispose();
                                            break;
                                        }

                                        try
                                        {
                                            // The first line after the dialog closes must be a
                                            // file name, and the while test needs it to be at
                                            // least four characters long.
                                            strResponse = ser.ReadLine().Trim('\r');
                                            while (strResponse.Substring(strResponse.Length - 4, 4) == ".csv")
                                            {
                                                string[] strNameFile = strResponse.Split(new[] { '.' });
                                                // Only names with exactly "csv" after the first dot
                                                // are imported, into the sheet named by the part
                                                // before that dot. Any other file is skipped with its
                                                // data lines, and the line after them is tested as
                                                // the next file name.
                                                if (strNameFile[1] == "csv")
                                                {
                                                    // Searches the active workbook's sheets by exact,
                                                    // case-sensitive name; if several matched, the last
                                                    // one would win.
                                                    Excel.Worksheet worksheet = null;
                                                    foreach (Excel.Worksheet wksh in Globals.ThisAddIn.Application.Worksheets)
                                                    {
                                                        if (wksh.Name == strNameFile[0])
                                                            worksheet = wksh;
                                                    }

                                                    if (worksheet != null)
                                                    {
                                                        // Brings the existing sheet to the front so the user
                                                        // sees what the question refers to.
                                                        worksheet.Activate();

                                                        // On No, lines are discarded while they start with
                                                        // "LC0", and continue makes the outer loop test the
                                                        // first other line as the next file name.
                                                        if (MessageBox.Show("EXCEL Blatt " + strNameFile[0] + " existiert bereits, sollen die Daten überschrieben werden?", "Messdaten-Import", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                                                        {
                                                            do
                                                            {
                                                                strResponse = ser.ReadLine().Trim('\r');
                                                            } while (strResponse.Substring(0, 3) == "LC0");
                                                            continue;
                                                        }

                                                        // On Yes the old content is cleared, using a range
                                                        // that starts at A1 and spans as many rows and
                                                        // columns as UsedRange counts.
                                                        worksheet.Range[worksheet.Cells[1, 1], worksheet.Cells[worksheet.UsedRange.Rows.Count, worksheet.UsedRange.Columns.Count]].Clear();
                                                    }
                                                    else
                                                    {
                                                        // Create new worksheet
                                                        worksheet = Globals.ThisAddIn.Application.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing) as Excel.Worksheet;
                                                        // The new sheet is named after the part of the file
                                                        // name before the first dot.
                                                        worksheet.Name = strNameFile[0];
                                                    }

                                                    // Unlike the other sheets there is no header block
                                                    // here: device lines are copied from row 1.
                                                    int iRow = 1;
                                                    // Reads until a line does not start with "LC"; that
                                                    // line stays in strResponse and the outer loop tests
                                                    // it as the next file name.
                                                    while ((strResponse = ser.ReadLine().Trim('\r')).Substring(0, 2) == "LC")
                                                    {
                                                        if(strResponse.Substring(0,2) == "LC")
                                                        {
                                                            // Only lines of exactly three tab-separated fields
                                                            // are written, as text; other lines are skipped
                                                            // without using a row.
                                                            string[] strFields = strResponse.Split(new[] { '\t' });
                                                            if (strFields.Length == 3)
                                                            {
                                                                worksheet.Cells[iRow, 1].Value2 = strFields[0];
                                                                worksheet.Cells[iRow, 2].Value2 = strFields[1];
                                                                worksheet.Cells[iRow, 3].Value2 = strFields[2];
                                                                iRow++;
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Reads past the data lines of the skipped file; the
                                                    // first line not starting with "LC" is then tested
                                                    // as the next file name.
                                                    do
                                                    {
                                                        strResponse = ser.ReadLine().Trim('\r');
                                                    } while (strResponse.Substring(0, 2) == "LC");
                                                }
                                            }
                                        }
                                        catch (TimeoutException te)
                                        {
                                            // The normal end of an import: no further line arrives
                                            // within one second.
                                            System.Diagnostics.Trace.WriteLine("FS 1: " + te.Message);
                                        }
                                        // Leaves the baud loop once the device is found, so 115200
                                        // is not tried after a match at 9600; the next port is
                                        // still probed.
                                        break;
                                    }
                                }
                            }
                            catch (TimeoutException te)
                            {
                                // A silent or non-FS port at this rate; the next rate is tried.
                                System.Diagnostics.Trace.WriteLine("FS 2: " + te.Message);
                            }
                        }
                    }
                    catch (UnauthorizedAccessException ue)
                    {
                        System.Diagnostics.Trace.WriteLine("FS 3: " + ue.Message);
                        bSerialStatus = false;
                    }
                    catch (Exception e1)
                    {
                        System.Diagnostics.Trace.WriteLine("FS 4: " + e1.Message);
                        bSerialStatus = false;
                    }
                    finally
                    {
                        ser.Close();
                    }
                }
                if (bFS == false)
                {
                    MessageBox.Show("Es wurde kein FS Messgerät gefunden.", "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            }
            catch (Exception e0)
            {
                System.Diagnostics.Trace.WriteLine("FS 5: " + e0.Message);
                MessageBox.Show("Fehler beim Import der Messdaten: " + e0.Message, "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                System.Diagnostics.Trace.Flush();
                System.Diagnostics.Trace.Listeners.Remove(myListener);
                myListener.Writer.Close();
                myListener.Dispose();
            }
            Globals.ThisAddIn.Application.Cursor = Excel.XlMousePointer.xlDefault;

            if (bSerialStatus == false)
            {
                MessageBox.Show("Nicht alle Schnittstellen konnten geöffnet werden.", "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }




        /// <summary>
        /// Imports HN readings with a binary block protocol at 38400 baud. It sends a fixed 8-byte
        /// query, and if the first reply byte equals the address byte it sent, it reads blocks: a
        /// 5-byte header whose bytes 2 and 3 give the block length, followed either by readings or,
        /// for length 9, by the end of the transfer. After each block it sends the fixed next-block
        /// request. The decoded readings are collected in listHND and written to a new sheet at the
        /// end.
        /// </summary>
        private void ButtonHN_D_Click(object sender, Ribbon.RibbonControlEventArgs e)
        {
            TextWriterTraceListener myListener = new TextWriterTraceListener(logFolder + @"\AFI2.log", "traceListener");
            System.Diagnostics.Trace.Listeners.Add(myListener);
            System.Diagnostics.Trace.WriteLine(GetTimestamp(System.DateTime.Now) + "  Enter HN Macro");
        
            Globals.ThisAddIn.Application.Cursor = Excel.XlMousePointer.xlWait;
            bool bSerialStatus = true;
            // Set once the device has answered on this port. A timeout after that means the device
            // stopped mid-transfer, and it is reported to the user instead of being treated as an
            // absent device.
            bool bHN_D_Block = false;
            // Created once per click and filled while blocks arrive.
            List<HND> listHND = new List<HND>();
            try
            {
                string[] serialPorts = SerialPort.GetPortNames();
                int[] baudRate = { 38400 };
                SerialPort ser = new SerialPort();
                // 500 ms while probing; raised to 5000 ms for the transfer and set back
                // afterwards.
                ser.WriteTimeout = 500;  //ms
                ser.ReadTimeout = 500;   //ms
                bool bHN_D = false;
                foreach (string sPortName in serialPorts)
                {
                    ser.PortName = sPortName;
                    bHN_D_Block = false;
                    try
                    {
                        ser.Open();

                        foreach (int br in baudRate)
                        {
                            ser.BaudRate = br;
                            try
                            {
                                byte[] queryDevice = new byte[8];
                                queryDevice[0] = 0xFC;      //address
                                queryDevice[1] = 0x33;      //control
                                queryDevice[2] = 0x00;      //length
                                queryDevice[3] = 0x08;      //1xSOH, 1xHK_D, 6xCRC
                                queryDevice[4] = 0x3F;      //CRC
                                queryDevice[5] = 0x3F;      //CRC
                                queryDevice[6] = 0xC0;      //CRC
                                queryDevice[7] = 0x1A;      //CRC
                                byte[] nextBlock = new byte[8];
                                nextBlock[0] = 0xFC;        //address
                                nextBlock[1] = 0x33;        //control
                                nextBlock[2] = 0x00;        //length
                                nextBlock[3] = 0x08;        //1xSOH, 1xHK_D, 6xCRC
                                nextBlock[4] = 0x2B;        //CRC
                                nextBlock[5] = 0x2B;        //CRC
                                nextBlock[6] = 0xCF;        //CRC
                                nextBlock[7] = 0x15;        //CRC
                                // Drops stale bytes so that the first byte read is the reply to
                                // this query.
                                ser.DiscardInBuffer();
                                ser.Write(queryDevice, 0, 8);
                                // Set by the length-9 block, which ends the block loop.
                                bool bEOT = false;
                                // Block number used in the row labels, starting at 1.
                                int Block = 1;

                                // Holds one 5-byte block header.
                                Byte[] buffer = new Byte[5];
                                // Read blocks until at least one byte arrives or the timeout
                                // passes, so this reads exactly the first reply byte and leaves
                                // CumulativeBytes at 1. The first header read below then continues
                                // at offset 1 instead of reading that byte again.
                                Int32 CumulativeBytes = ser.Read(buffer, 0, 1);
                                if (buffer[0] == 0xFC)
                                {
                                    bSerialStatus = true;
                                    bHN_D_Block = true;
                                    bHN_D = true;
                                    // Longer timeout for the transfer itself.
                                    ser.ReadTimeout = 5000;  //ms
                                    do
                                    {
                                        // Headers after the first are read whole, from offset 0.
                                        if (Block > 1)
                                            CumulativeBytes = 0;
                                        // Reads one byte per call until the 5-byte header is
                                        // complete.
                                        do
                                        {
                                            CumulativeBytes += ser.Read(buffer, CumulativeBytes, 1);
                                        } while (CumulativeBytes < 5);

                                        // The length arrives high byte first, while BitConverter
                                        // reads low byte first on this little-endian platform, so
                                        // bytes 2 and 3 are swapped: 0x00 then 0x2A become {0x2A,
                                        // 0x00} and give 42.
                                        Byte[] byteTwo = new Byte[2];
                                        byteTwo[0] = buffer[3];
                                        byteTwo[1] = buffer[2];
                                        Int32 Length = BitConverter.ToInt16(byteTwo, 0);
                                        // The reads below add up to the whole block length. A data
                                        // block is 5 header bytes, 7 per reading and 2 closing
                                        // bytes, so 5 readings give 42 and (42 - 7) / 7 = 5. The
                                        // end block is the 5-byte header plus 4 bytes, 9 in all.
                                        if (Length != 9)
                                        {
                                            // Integer division, so any remainder is dropped; a
                                            // negative length from ToInt16 gives no readings.
                                            Int32 NoReadings = (Length - 7) / 7;
                                            Byte[] bufferReading = new Byte[7];
                                            for (int i = 0; i < NoReadings; i++)
                                            {
                                                // Each reading is 7 bytes, read one byte at a time
                                                // like the header.
                                                CumulativeBytes = 0;
                                                do
                                                {
                                                    CumulativeBytes += ser.Read(bufferReading, CumulativeBytes, 1);
                                                } while (CumulativeBytes < 7);
                                                // The value is high byte first in bytes 0 and 1 and
                                                // is read as signed, so 0xFF 0xFE gives -2.
                                                byteTwo[0] = bufferReading[1];
                                                byteTwo[1] = bufferReading[0];
                                                Int32 iReading = BitConverter.ToInt16(byteTwo, 0);

                                                HND HNDRecord = new HND()
                                                {
                                                    strRecord = Block.ToString("000") + " - " + (i + 1) + "/" + NoReadings,
                                                    iValue = iReading
                                                };
                                                // Bits 0 and 1 of byte 2. All four possible values
                                                // have a case, so iDirection is always set.
                                                Int32 iDirection = bufferReading[2] & 0x03;
                                                switch (iDirection)
                                                {
                                                    case 0x00:
                                                        HNDRecord.iDirection = 90;
                                                        break;
                                                    case 0x01:
                                                        HNDRecord.iDirection = 45;
                                                        break;
                                                    case 0x02:
                                                        HNDRecord.iDirection = 0;
                                                        break;
                                                    case 0x03:
                                                        HNDRecord.iDirection = -45;
                                                        break;
                                                }
                                                // Bits 3 to 7 of byte 2, so the codes step by 8; bit
                                                // 2 is in neither mask. Codes above 0x48 leave
                                                // strMaterial null.
                                                Int32 iMaterial = bufferReading[2] & 0xF8;
                                                switch (iMaterial)
                                                {
                                                    case 0x00:
                                                        HNDRecord.strMaterial = "Steel&Cast Steel";
                                                        break;
                                                    case 0x08:
                                                        HNDRecord.strMaterial = "Alloy Tool Steel";
                                                        break;
                                                    case 0x10:
                                                        HNDRecord.strMaterial = "Stainless Steel";
                                                        break;
                                                    case 0x18:
                                                        HNDRecord.strMaterial = "Gray Cast Iron";
                                                        break;
                                                    case 0x20:
                                                        HNDRecord.strMaterial = "Ductile Iron";
                                                        break;
                                                    case 0x28:
                                                        HNDRecord.strMaterial = "Cast Al Alloys";
                                                        break;
                                                    case 0x30:
                                                        HNDRecord.strMaterial = "Brass";
                                                        break;
                                                    case 0x38:
                                                        HNDRecord.strMaterial = "Bronze";
                                                        break;
                                                    case 0x40:
                                                        HNDRecord.strMaterial = "Copper";
                                                        break;
                                                    case 0x48:
                                                        HNDRecord.strMaterial = "Forging Steel";
                                                        break;
                                                }

                                                // The month comes from the low four bits of byte 3,
                                                // the day, hour and minute from bytes 4 to 6, and
                                                // the year from the clock. An impossible value such
                                                // as month 0 makes the DateTime constructor throw.
                                                // That is not a timeout, so the general catch counts
                                                // the port as failed and no sheet is written.
                                                HNDRecord.timeMeasurement = new DateTime(System.DateTime.Now.Year, bufferReading[3] & 0x0F, bufferReading[4], bufferReading[5], bufferReading[6], 0);

                                                listHND.Add(HNDRecord);
                                            }

                                            // Reads the 2 bytes that close each data block; they
                                            // are not checked.
                                            CumulativeBytes = 0;
                                            do
                                            {
                                                CumulativeBytes += ser.Read(bufferReading, CumulativeBytes, 1);
                                            } while (CumulativeBytes < 2);
                                        }
                                        else
                                        {
                                            // The end block holds 4 more bytes after its header;
                                            // they are read and not checked.
                                            Byte[] bufferCheck = new Byte[4];
                                            CumulativeBytes = 0;
                                            do
                                            {
                                                CumulativeBytes += ser.Read(bufferCheck, CumulativeBytes, 1);
                                            } while (CumulativeBytes < 4);
                                            bEOT = true;
                                        }
                                        // The next-block request follows every block, the end
                                        // block included.
                                        ser.Write(nextBlock, 0, 8);
                                        Block++;
                                    } while (!bEOT);

                                    // An empty transfer still counts as found, so it produces
                                    // neither a sheet nor the not-found warning.
                                    if(listHND.Count > 0)
                                    {
                                        Excel.Worksheet worksheetHND = Globals.ThisAddIn.Application.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing) as Excel.Worksheet;

                                        worksheetHND.Cells[1, 1].Font.Bold = true;
                                        worksheetHND.Cells[1, 1].Font.Size = 16;
                                        worksheetHND.Cells[1, 1].Value2 = "Messdatenimport";
                                        worksheetHND.Cells[2, 1].Value2 = "Messgerät:";
                                        worksheetHND.Cells[2, 2].Value2 = "HN-D";
                                        worksheetHND.Cells[3, 1].Value2 = "Datum:";
                                        worksheetHND.Cells[3, 2].Value2 = System.DateTime.Now.ToString("dd.MM.yyyy");
                                        worksheetHND.Cells[3, 3].Value2 = "Zeit:";
                                        worksheetHND.Cells[3, 4].Value2 = System.DateTime.Now.ToString("HH:mm:ss");
                                        worksheetHND.Cells[5, 1].Value2 = "Nr";
                                        worksheetHND.Cells[5, 2].Value2 = "Messwert";
                                        worksheetHND.Cells[5, 3].Value2 = "Einheit";
                                        worksheetHND.Cells[5, 4].Value2 = "Richtung";
                                        worksheetHND.Cells[5, 5].Value2 = "Material";
                                        worksheetHND.Cells[5, 6].Value2 = "Datum";
                                        worksheetHND.Cells[5, 7].Value2 = "Zeit";
                                        // Widens column E for the material names.
                                        worksheetHND.get_Range("E:E", Type.Missing).EntireColumn.ColumnWidth = 16;
                                        worksheetHND.Application.ActiveWindow.SplitRow = 5;
                                        worksheetHND.Application.ActiveWindow.FreezePanes = true;

                                        for (int i = 0; i < listHND.Count; i++)
                                        {
                                            // Rows start at 6, below the header block.
                                            worksheetHND.Cells[i+6, 1].Value2 = listHND[i].strRecord;
                                            // Value and unit go in as text; "HL" is written for
                                            // every row.
                                            worksheetHND.Cells[i + 6, 2].Value2 = listHND[i].iValue.ToString();
                                            worksheetHND.Cells[i + 6, 3].Value2 = "HL";
                                            worksheetHND.Cells[i + 6, 4].Value2 = listHND[i].iDirection;
                                            worksheetHND.Cells[i + 6, 5].Value2 = listHND[i].strMaterial;
                                            // The month appears as the current culture's
                                            // abbreviation; date and time go in as text.
                                            worksheetHND.Cells[i + 6, 6].Value2 = listHND[i].timeMeasurement.ToString("dd. MMM");
                                            worksheetHND.Cells[i + 6, 7].Value2 = listHND[i].timeMeasurement.ToString("HH:mm");
                                        }
                                    }
                                    // Back to the probing timeout; this is skipped when the
                                    // transfer ends in a timeout.
                                    ser.ReadTimeout = 500;  //ms
                                }
                            }
                            catch (TimeoutException te)
                            {
                                // Before identification this is only a silent port. After it, the
                                // user is told and the baud loop ends.
                                System.Diagnostics.Trace.WriteLine("HN 1: " + te.Message);
                                if (bHN_D_Block == true)
                                {
                                    MessageBox.Show("Messgerät antwortet nicht.", "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                        }
                    }
                    catch (UnauthorizedAccessException ue)
                    {
                        System.Diagnostics.Trace.WriteLine("HN 2: " + ue.Message);
                        bSerialStatus = false;
                    }
                    catch (Exception e1)
                    {
                        System.Diagnostics.Trace.WriteLine("HN 3: " + e1.Message);
                        bSerialStatus = false;
                    }
                    finally
                    {
                        ser.Close();
                    }
                }
                // Shown only if no port returned the expected first byte.
                if (bHN_D == false)
                {
                    MessageBox.Show("Es wurde kein HN Messgerät gefunden.", "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            }
            catch (Exception e0)
            {
                System.Diagnostics.Trace.WriteLine("HN 4: " + e0.Message);
                MessageBox.Show("Fehler beim Import der Messdaten: " + e0.Message, "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                System.Diagnostics.Trace.Flush();
                System.Diagnostics.Trace.Listeners.Remove(myListener);
                myListener.Writer.Close();
                myListener.Dispose();
            }
            Globals.ThisAddIn.Application.Cursor = Excel.XlMousePointer.xlDefault;

            if (bSerialStatus == false)
            {
                MessageBox.Show("Nicht alle Schnittstellen konnten geöffnet werden.", "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Adds the ASCII codes of the characters into a byte, which wraps modulo 256: "zz" gives
        /// 244, and "zzz" gives 366 - 256 = 110. Characters outside ASCII count as '?' (63), as
        /// Encoding.ASCII encodes them. Empty input gives 0.
        /// </summary>
        private Byte CalculateChecksum(String str)
        {
            Byte iCheck = 0;
            foreach (Byte bt in Encoding.ASCII.GetBytes(str))
            {
                iCheck += bt;
            }
            return iCheck;
        }

        /// <summary>
        /// Reads a 16-bit value written as four hex digits, low byte first, by swapping the two
        /// digit pairs: "3412" becomes "1234", which is 0x1234 = 4660. Only the first four
        /// characters are used. Fewer than four make Substring throw, and non-hex digits throw
        /// FormatException.
        /// </summary>
        private int GetIntFromWordString(String str)
        {
            return Convert.ToInt32(str.Substring(2, 2) + str.Substring(0, 2), 16);
        }

        /// <summary>
        /// Imports HK readings at 9600 baud over a text protocol whose lines start with ':' and
        /// carry hex digits. A system information request identifies the device, and a list request
        /// returns the number of blocks. Each block is then requested by number, and its single
        /// reply line gives the readings plus the direction, material and date they share, one row
        /// per reading.
        /// </summary>
        private void ButtonHK_Click(object sender, Ribbon.RibbonControlEventArgs e)
        {
            TextWriterTraceListener myListener = new TextWriterTraceListener(logFolder + @"\AFI2.log", "traceListener");
            System.Diagnostics.Trace.Listeners.Add(myListener);
            System.Diagnostics.Trace.WriteLine(GetTimestamp(System.DateTime.Now) + "  Enter HK Macro");

            Globals.ThisAddIn.Application.Cursor = Excel.XlMousePointer.xlWait;
            bool bSerialStatus = true;
            // Marks that the device answered on this port, so that a later timeout is reported
            // instead of being treated as no device.
            bool bHK_Block = false;
            try
            {
                string[] serialPorts = SerialPort.GetPortNames();
                int[] baudRate = { 9600 };
                SerialPort ser = new SerialPort();
                ser.WriteTimeout = 200;  //ms
                ser.ReadTimeout = 200;   //ms
                bool bHK = false;
                foreach (string sPortName in serialPorts)
                {
                    ser.PortName = sPortName;
                    // Reset for each port, so a device found on an earlier port does not turn
                    // silence on this one into an error message.
                    bHK_Block = false;
                    try
                    {
                        ser.Open();

                        foreach (int br in baudRate)
                        {
                            ser.BaudRate = br;
                            ser.DiscardInBuffer();
                            try
                            {
                                ser.Write(":4800CC\r\n"); //Read system information
                                // The reply to the identification request. The timeout is raised
                                // to 5000 ms before the reply is even checked.
                                string strBlock = ser.ReadLine();
                                ser.ReadTimeout = 5000;   //ms
                                // Length > 4 guards Substring(0, 5): a reply of four or fewer
                                // characters simply doesn't match.
                                if (strBlock.Length > 4 && strBlock.Substring(0, 5) == ":480C")
                                {
                                    bHK = true;
                                    bHK_Block = true;

                                    // Create new worksheet
                                    Excel.Worksheet worksheetHK = Globals.ThisAddIn.Application.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing) as Excel.Worksheet;

                                    worksheetHK.Cells[1, 1].Font.Bold = true;
                                    worksheetHK.Cells[1, 1].Font.Size = 16;
                                    worksheetHK.Cells[1, 1].Value2 = "Messdatenimport";
                                    worksheetHK.Cells[2, 1].Value2 = "Messgerät:";
                                    // Characters 5 to 8 of the reply, written as the device name.
                                    worksheetHK.Cells[2, 2].Value2 = strBlock.Substring(5, 4);
                                    worksheetHK.Cells[3, 1].Value2 = "Datum:";
                                    worksheetHK.Cells[3, 2].Value2 = System.DateTime.Now.ToString("dd.MM.yyyy");
                                    worksheetHK.Cells[3, 3].Value2 = "Zeit:";
                                    worksheetHK.Cells[3, 4].Value2 = System.DateTime.Now.ToString("HH:mm:ss");
                                    worksheetHK.Cells[5, 1].Value2 = "Nr";
                                    worksheetHK.Cells[5, 2].Value2 = "Messwert";
                                    worksheetHK.Cells[5, 3].Value2 = "Einheit";
                                    worksheetHK.Cells[5, 4].Value2 = "Richtung";
                                    worksheetHK.Cells[5, 5].Value2 = "Material";
                                    worksheetHK.Cells[5, 6].Value2 = "Datum";
                                    // Widens column E for the material names.
                                    worksheetHK.get_Range("E:E", Type.Missing).EntireColumn.ColumnWidth = 20;
                                    worksheetHK.Application.ActiveWindow.SplitRow = 5;
                                    worksheetHK.Application.ActiveWindow.FreezePanes = true;
                                    int iRow = 6;

                                    ser.Write(":5106010000ED\r\n"); //List measurements

                                    // Characters 7 to 10 of this reply hold the block count as a
                                    // low-byte-first word, so "0300" gives 3 blocks.
                                    strBlock = ser.ReadLine();
                                    int iBlockEntry = GetIntFromWordString(strBlock.Substring(7, 4));
                                    // Blocks are requested as 1 up to the count; a count of 0
                                    // leaves the sheet with headers only.
                                    for (int iB = 1; iB <= iBlockEntry; iB++)
                                    {
                                        // The block number as two low-byte-first bytes in hex:
                                        // block 1 gives "0100" once the dashes of
                                        // BitConverter.ToString are removed.
                                        byte[] word = BitConverter.GetBytes((Int16)iB);
                                        string fullShl = ":510601" + BitConverter.ToString(word).Replace("-", "");
                                        byte[] CRC = new byte[1];
                                        // The checksum covers everything after the leading ':' and
                                        // is appended as two upper-case hex digits, followed by CR
                                        // LF.
                                        CRC[0] = CalculateChecksum(fullShl.Substring(1));
                                        fullShl += BitConverter.ToString(CRC) + "\r\n";
                                        ser.Write(fullShl);
                                        strBlock = ser.ReadLine();
                                        // A block reply holds 4-digit words at these character
                                        // positions: block number at 7, reading count at 11, month
                                        // 15, day 19, two-digit year 23, direction 31, material
                                        // 35, and readings from 47 on.
                                        int iBlock = GetIntFromWordString(strBlock.Substring(7, 4));
                                        int iHardness = GetIntFromWordString(strBlock.Substring(11, 4));
                                        // One row per reading. With 3 readings the words at 47, 51
                                        // and 55 are used, so the reply must be at least 59
                                        // characters long.
                                        for (int i = 1; i <= iHardness; i++)
                                        {
                                            worksheetHK.Cells[iRow, 1].Value2 = iBlock.ToString("000") + " - " + i + "/" + iHardness;

                                            // The value is in tenths: the word "7201" is 0x0172 =
                                            // 370 and gives 37.0.
                                            double dHardness = GetIntFromWordString(strBlock.Substring(43 + 4 * i, 4)) / 10.0;
                                            // NumberFormatLocal reads this pattern in the notation
                                            // of the user's locale.
                                            worksheetHK.Cells[iRow, 2].NumberFormatLocal = "#0,0";
                                            worksheetHK.Cells[iRow, 2].Value2 = dHardness;
                                            worksheetHK.Cells[iRow, 3].Value2 = "HL";
                                            // Direction, material and date belong to the block, so
                                            // every reading of a block repeats the same values.
                                            int iDirection = GetIntFromWordString(strBlock.Substring(31, 4));
                                            // default shares the branch of 0, so any value above 4
                                            // also shows as Down.
                                            switch (iDirection)
                                            {
                                                default:
                                                case 0:
                                                    worksheetHK.Cells[iRow, 4].Value2 = "Down";
                                                    break;
                                                case 1:
                                                    worksheetHK.Cells[iRow, 4].Value2 = "45° Down";
                                                    break;
                                                case 2:
                                                    worksheetHK.Cells[iRow, 4].Value2 = "Horizontal";
                                                    break;
                                                case 3:
                                                    worksheetHK.Cells[iRow, 4].Value2 = "45° Up";
                                                    break;
                                                case 4:
                                                    worksheetHK.Cells[iRow, 4].Value2 = "Up";
                                                    break;
                                            }

                                            int iMaterial = GetIntFromWordString(strBlock.Substring(35, 4));
                                            // No default here: codes above 9 leave the cell empty.
                                            switch (iMaterial)
                                            {
                                                case 0:
                                                    worksheetHK.Cells[iRow, 5].Value2 = "Steel and Cast Steel";
                                                    break;
                                                case 1:
                                                    worksheetHK.Cells[iRow, 5].Value2 = "Cold Work Tool Steel";
                                                    break;
                                                case 2:
                                                    worksheetHK.Cells[iRow, 5].Value2 = "Stainless Steel";
                                                    break;
                                                case 3:
                                                    worksheetHK.Cells[iRow, 5].Value2 = "Gray Cast Iron";
                                                    break;
                                                case 4:
                                                    worksheetHK.Cells[iRow, 5].Value2 = "Nodular Cast Iron";
                                                    break;
                                                case 5:
                                                    worksheetHK.Cells[iRow, 5].Value2 = "Cast Aluminium Alloys";
                                                    break;
                                                case 6:
                                                    worksheetHK.Cells[iRow, 5].Value2 = "Copper-Zink\tAlloys";
                                                    break;
                                                case 7:
                                                    worksheetHK.Cells[iRow, 5].Value2 = "Copper Aluminium";
                                                    break;
                                                case 8:
                                                    worksheetHK.Cells[iRow, 5].Value2 = "Wrought Copper";
                                                    break;
                                                case 9:
                                                    worksheetHK.Cells[iRow, 5].Value2 = "unknown";
                                                    break;
                                            }

                                            int iMonth = GetIntFromWordString(strBlock.Substring(15, 4));
                                            int iDay = GetIntFromWordString(strBlock.Substring(19, 4));
                                            // Two-digit year plus 2000. An impossible date makes
                                            // the constructor throw, which the general catch
                                            // counts as a failed port.
                                            int iYear = GetIntFromWordString(strBlock.Substring(23, 4)) + 2000;
                                            DateTime date = new DateTime(iYear, iMonth, iDay, 0, 0, 0);
                                            // The date goes in as text, like the header date.
                                            worksheetHK.Cells[iRow, 6].Value2 = date.ToString("dd.MM.yyyy");

                                            iRow++;
                                        }
                                    }
                                    // Sent once after all blocks; no reply is read.
                                    ser.Write(":420C0028001600302D\r\n");
                                    // Back to the probing timeout for the next port.
                                    ser.ReadTimeout = 200; //ms
                                }

                            }
                            catch (TimeoutException te)
                            {
                                System.Diagnostics.Trace.WriteLine("HK 1: " + te.Message);
                                // After identification, a timeout is reported and ends the attempt
                                // on this port.
                                if (bHK_Block == true)
                                {
                                    MessageBox.Show("Messgerät antwortet nicht.", "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                        }
                    }
                    catch (UnauthorizedAccessException ue)
                    {
                        System.Diagnostics.Trace.WriteLine("HK 2: " + ue.Message);
                        bSerialStatus = false;
                    }
                    catch (Exception e1)
                    {
                        System.Diagnostics.Trace.WriteLine("HK 3: " + e1.Message);
                        bSerialStatus = false;
                    }
                    finally
                    {
                        ser.Close();
                    }
                }
                // Shown only if no port gave a matching identification reply.
                if (bHK == false)
                {
                    MessageBox.Show("Es wurde kein HK Messgerät gefunden.", "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            }
            catch (Exception e0)
            {
                System.Diagnostics.Trace.WriteLine("HK 4: " + e0.Message);
                MessageBox.Show("Fehler beim Import der Messdaten: " + e0.Message, "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                System.Diagnostics.Trace.Flush();
                System.Diagnostics.Trace.Listeners.Remove(myListener);
                myListener.Writer.Close();
                myListener.Dispose();
            }
            Globals.ThisAddIn.Application.Cursor = Excel.XlMousePointer.xlDefault;

            if (bSerialStatus == false)
            {
                MessageBox.Show("Nicht alle Schnittstellen konnten geöffnet werden.", "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// XOR of count bytes starting at index start: {0x12, 0x34} gives 0x26. A count of 0
        /// returns 0.
        /// </summary>
        private byte CalcXorChecksum(byte[] buffer, int start, int count)
        {
            byte cs = 0;
            for (int i = 0; i < count; i++)
            {
                cs ^= buffer[start + i];
            }
            return cs;
        }

        /// <summary>
        /// Imports TN readings at 9600 baud in binary frames. A short text query identifies the
        /// model from a 3-byte reply. For a known model it reads the configuration and the number
        /// of groups, then for each group its value count and its values, one row per value. A
        /// closing command is sent after any 3-byte reply.
        /// </summary>
        private void ButtonTN_Click(object sender, Ribbon.RibbonControlEventArgs e)
        {
            TextWriterTraceListener myListener = new TextWriterTraceListener(logFolder + @"\AFI2.log", "traceListener");
            System.Diagnostics.Trace.Listeners.Add(myListener);
            System.Diagnostics.Trace.WriteLine(GetTimestamp(System.DateTime.Now) + "  Enter TN Macro");

            Globals.ThisAddIn.Application.Cursor = Excel.XlMousePointer.xlWait;
            bool bSerialStatus = true;
            bool bTN_Block = false;
            try
            {
                string[] serialPorts = SerialPort.GetPortNames();
                int[] baudRate = { 9600 };
                SerialPort ser = new SerialPort();
                ser.WriteTimeout = 200;  //ms
                ser.ReadTimeout = 200;   //ms
                bool bTN = false;
                foreach (string sPortName in serialPorts)
                {
                    ser.PortName = sPortName;
                    bTN_Block = false;
                    try
                    {
                        ser.Open();

                        foreach (int br in baudRate)
                        {
                            ser.BaudRate = br;
                            ser.DiscardInBuffer();
                            try
                            {
                                // Check for type
                                byte[] querySerial = new byte[2];
                                querySerial[0] = 0x74; //'t'
                                querySerial[1] = 10;   //"\n"
                                ser.Write(querySerial, 0, 2);
                                Byte[] buffer = new Byte[128];
                                int cumulativeBytes = 0;
                                // Reads one byte per call until three have arrived.
                                do
                                {
                                    cumulativeBytes += ser.Read(buffer, cumulativeBytes, 1);
                                } while (cumulativeBytes < 3);
                                // Raised as soon as the reply is complete, for all later frames on
                                // this port.
                                ser.ReadTimeout = 5000;  //ms

                                Byte[] mess;
                                // Stays empty for any other reply, which skips the import below.
                                string strType = String.Empty;
                                if (buffer[0] == 0x32 && buffer[1] == 0x30 && buffer[2] == 0x21) //"20!"
                                    strType = "TN 80-0.01";
                                else if (buffer[0] == 0x32 && buffer[1] == 0x32 && buffer[2] == 0x21) //"22!"   
                                    strType = "TN 30-0.01";

                                if (strType.Length > 0)
                                {
                                    bTN = true;
                                    bTN_Block = true;

                                    Byte[] readConfig = { 0xAA, 0x41, 0x00, 0x00, 0x41, 0xBB }; //Read config
                                    ser.Write(readConfig, 0, 6);
                                    // The 18-byte reply is read and not used, so it doesn't sit in
                                    // front of the next reply.
                                    mess = ReadBytes(ser, 18);

                                    // Create new worksheet
                                    Excel.Worksheet worksheetTN = Globals.ThisAddIn.Application.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing) as Excel.Worksheet;

                                    worksheetTN.Cells[1, 1].Font.Bold = true;
                                    worksheetTN.Cells[1, 1].Font.Size = 16;
                                    worksheetTN.Cells[1, 1].Value2 = "Messdatenimport";
                                    worksheetTN.Cells[2, 1].Value2 = "Messgerät:";
                                    // The model text chosen from the identification reply.
                                    worksheetTN.Cells[2, 2].Value2 = strType;
                                    worksheetTN.Cells[3, 1].Value2 = "Datum:";
                                    worksheetTN.Cells[3, 2].Value2 = System.DateTime.Now.ToString("dd.MM.yyyy");
                                    worksheetTN.Cells[3, 3].Value2 = "Zeit:";
                                    worksheetTN.Cells[3, 4].Value2 = System.DateTime.Now.ToString("HH:mm:ss");
                                    worksheetTN.Cells[5, 1].Value2 = "Nr";
                                    worksheetTN.Cells[5, 2].Value2 = "Messwert";
                                    worksheetTN.Cells[5, 3].Value2 = "Einheit";
                                    worksheetTN.Application.ActiveWindow.SplitRow = 5;
                                    worksheetTN.Application.ActiveWindow.FreezePanes = true;
                                    int iRow = 6;

                                    Byte[] readAll = { 0xAA, 0x43, 0x01, 0x00, 0x30, 0x72, 0xBB }; //Read all
                                    ser.Write(readAll, 0, 7);
                                    // An 8-byte reply whose bytes 4 and 5 hold the group count,
                                    // low byte first: 0x03 0x00 gives 3 groups, numbered 0 to 2.
                                    mess = ReadBytes(ser, 8);
                                    UInt16 iGroup = BitConverter.ToUInt16(mess, 4);
                                    for (UInt16 i = 0; i < iGroup; i++)
                                    {
                                        // The group index goes into bytes 5 and 6, low byte first.
                                        Byte[] word = BitConverter.GetBytes(i);
                                        Byte[] readGroup = { 0xAA, 0x43, 0x03, 0x00, 0x31, 0x00, 0x00, 0x00, 0xBB };
                                        readGroup[5] = word[0];
                                        readGroup[6] = word[1];
                                        // The XOR covers bytes 1 to 7. Byte 7 is still 0 at that
                                        // point, so it adds nothing, and the result then takes its
                                        // place before the end byte.
                                        readGroup[7] = CalcXorChecksum(readGroup, 1, 7);
                                        ser.Write(readGroup, 0, 9);
                                        mess = ReadBytes(ser, 8);
                                        // Bytes 4 and 5 of the 8-byte reply give this group's
                                        // value count.
                                        UInt16 iValueCount = BitConverter.ToUInt16(mess, 4);
                                        Byte[] readValues = { 0xAA, 0x51, 0x02, 0x00, 0x00, 0x00, 0x00, 0xBB };
                                        readValues[4] = word[0];
                                        readValues[5] = word[1];
                                        // Here the XOR covers bytes 1 to 5 and is stored in byte
                                        // 6.
                                        readValues[6] = CalcXorChecksum(readValues, 1, 5);
                                        ser.Write(readValues, 0, 8);
                                        // The reply size depends on the model: TN 30-0.01 sends 4
                                        // bytes per value and TN 80-0.01 sends 2, each plus 6
                                        // bytes, so 10 values give 46 or 26 bytes.
                                        if (strType == "TN 30-0.01")
                                            mess = ReadBytes(ser, 6 + 4 * iValueCount);
                                        else if (strType == "TN 80-0.01")
                                            mess = ReadBytes(ser, 6 + 2 * iValueCount);

                                        for (UInt16 j = 0; j < iValueCount; j++)
                                        {
                                            // Labels count groups from F00 and values from 1, so
                                            // the third of 10 values in group 1 is "F01 - 3/10".
                                            worksheetTN.Cells[iRow, 1].Value2 = "F" + i.ToString("00") + " - " + (j + 1) + "/" + iValueCount;
                                            double dValue = 0;
                                            // Values start at byte 4: a 4-byte float for TN
                                            // 30-0.01, or an unsigned 16-bit count of hundredths
                                            // for TN 80-0.01, so 1234 gives 12.34.
                                            if (strType == "TN 30-0.01")
                                                dValue = BitConverter.ToSingle(mess, 4 + 4 * j);
                                            else if (strType == "TN 80-0.01")
                                                dValue = BitConverter.ToUInt16(mess, 4 + 2 * j) / 100.0;

                                            // Two decimals in the user's local notation; the unit
                                            // is always mm.
                                            worksheetTN.Cells[iRow, 2].NumberFormatLocal = "#0,00";
                                            worksheetTN.Cells[iRow, 2].Value2 = dValue;
                                            worksheetTN.Cells[iRow, 3].Value2 = "mm";
                                            iRow++;
                                        }
                                    }
                                }
                                // Sent after every 3-byte reply, matched or not, and its 7-byte
                                // reply is read and dropped. If no model matched, a timeout here
                                // is only logged.
                                Byte[] deselectAll = { 0xAA, 0x42, 0x00, 0x00, 0x42, 0xBB }; //Deselect select all
                                ser.Write(deselectAll, 0, 6);
                                mess = ReadBytes(ser, 7);

                                // Back to the probing timeout; skipped when a timeout ends the
                                // attempt.
                                ser.ReadTimeout = 200; //ms
                            }
                            catch (TimeoutException te)
                            {
                                System.Diagnostics.Trace.WriteLine("TN 1: " + te.Message);
                                // After identification, a timeout is reported and ends the attempt
                                // on this port.
                                if (bTN_Block == true)
                                {
                                    MessageBox.Show("Messgerät antwortet nicht.", "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                        }
                    }
                    catch (UnauthorizedAccessException ue)
                    {
                        System.Diagnostics.Trace.WriteLine("TN 2: " + ue.Message);
                        bSerialStatus = false;
                    }
                    catch (Exception e1)
                    {
                        System.Diagnostics.Trace.WriteLine("TN 3: " + e1.Message);
                        bSerialStatus = false;
                    }
                    finally
                    {
                        ser.Close();
                    }
                }
                // Shown only if no port returned one of the two known identification replies.
                if (bTN == false)
                {
                    MessageBox.Show("Es wurde kein TN Messgerät gefunden.", "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            }
            catch (Exception e0)
            {
                System.Diagnostics.Trace.WriteLine("TN 4: " + e0.Message);
                MessageBox.Show("Fehler beim Import der Messdaten: " + e0.Message, "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                System.Diagnostics.Trace.Flush();
                System.Diagnostics.Trace.Listeners.Remove(myListener);
                myListener.Writer.Close();
                myListener.Dispose();
            }
            Globals.ThisAddIn.Application.Cursor = Excel.XlMousePointer.xlDefault;

            if (bSerialStatus == false)
            {
                MessageBox.Show("Nicht alle Schnittstellen konnten geöffnet werden.", "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Probes ports at 2400 baud with a one-byte query. When the reply byte is one of the two
        /// accepted values, it shows a countdown form owned by Excel's window for about five
        /// seconds while it reads status bytes and 10-byte frames from the device. The form is
        /// disposed and Excel's window released before the next port.
        /// </summary>
        private void ButtonSU_Click(object sender, Ribbon.RibbonControlEventArgs e)
        {
            TextWriterTraceListener myListener = new TextWriterTraceListener(logFolder + @"\AFI2.log", "traceListener");
            System.Diagnostics.Trace.Listeners.Add(myListener);
            System.Diagnostics.Trace.WriteLine(GetTimestamp(System.DateTime.Now) + "  Enter SU Macro");

            Globals.ThisAddIn.Application.Cursor = Excel.XlMousePointer.xlWait;
            bool bSerialStatus = true;
            // Marks that the device answered, so a later timeout is reported to the user.
            bool bSU_Block = false;
            try
            {
                string[] serialPorts = SerialPort.GetPortNames();
                int[] baudRate = { 2400 };
                SerialPort ser = new SerialPort();
                ser.WriteTimeout = 200;  //ms
                ser.ReadTimeout = 200;   //ms
                bool bSU = false;
                foreach (string sPortName in serialPorts)
                {
                    ser.PortName = sPortName;
                    bSU_Block = false;
                    try
                    {
                        ser.Open();

                        foreach (int br in baudRate)
                        {
                            ser.BaudRate = br;
                            // Created for each attempt, before the try, so that the catch and
                            // finally blocks can dispose both.
                            FormMsg frmMsg = new FormMsg();
                            var wrapper = new NativeWindow();
                            // Wraps Excel's main window handle so the form can be shown with Excel
                            // as its owner; ReleaseHandle detaches it again without closing
                            // Excel's window.
                            wrapper.AssignHandle((IntPtr)Globals.ThisAddIn.Application.Hwnd);

                            try
                            {
                                Byte[] queryDevice = { 0x20 }; //' '
                                ser.Write(queryDevice, 0, 1);
                                // Exactly one reply byte; a timeout here means no device and is
                                // only logged.
                                Byte[] buffer = ReadBytes(ser, 1);
                                // Longer timeout for the countdown reads.
                                ser.ReadTimeout = 5000;  //ms

                                if (buffer[0] == 0x10 || buffer[0] == 0x08)  //0x10 - Temperature !! 0x08 - Sound level
                                {
                                    bSU = true;
                                    bSU_Block = true;

                                    // Shown non-modally. Refresh paints it at once because this
                                    // thread then blocks in reads and Sleep and processes no
                                    // window messages.
                                    frmMsg.Show(wrapper);
                                    frmMsg.Refresh();
                                 
                                    // Five passes of about one second each, with the label
                                    // counting down 5, 4, 3, 2, 1.
                                    for (int i = 0; i < 5; i++)
                                    {
                                        frmMsg.labelCountdown.Text = (5 - i).ToString();
                                        frmMsg.Refresh();
                                 
                                        // Drops bytes received during the previous pass so that
                                        // the byte read next is current.
                                        ser.DiscardInBuffer();
                                        buffer = ReadBytes(ser, 1);
                                        if (buffer[0] == 0x10)
                                        {
                                            // A status byte is answered with the same query and
                                            // followed by a 10-byte frame.
                                            ser.Write(queryDevice, 0, 1);
                                            buffer = ReadBytes(ser, 10);
                                            if (buffer[0] == 0x08)   //Display
                                            {
                                                if (buffer[1] == 0x04)  //Temperature
                                                {
                                                    if (buffer[2] == 0x09)  //Measurement
                                                    {
                                                        buffer = ReadBytes(ser, 1);
                                                        if (buffer[0] == 0x10)  //Flags
                                                        {
                                                            ser.Write(queryDevice, 0, 1);
                                                            buffer = ReadBytes(ser, 10);
                                                            if (buffer[0] == 0x08)   //Display
                                                            {
                                                                if (buffer[1] == 0x04)  //Temperature
                                                                {
                                                                    // On this value the form is closed early, but the
                                                                    // remaining passes of the countdown still run.
                                                                    if (buffer[2] == 0x08)
                                                                    {
                                                                        frmMsg.Dispose();
                                                                        wrapper.ReleaseHandle();
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Paces the passes at about one second plus read time.
                                        System.Threading.Thread.Sleep(1000);
                                        // The last pass closes the form.
                                        if(i == 4)
                                        {
                                            frmMsg.Dispose();
                                            wrapper.ReleaseHandle();
                                        }
                                    }
                                }
                                ser.ReadTimeout = 200; //ms
                            }
                            catch (TimeoutException te)
                            {
                                frmMsg.Dispose();
                                wrapper.ReleaseHandle();
                                System.Diagnostics.Trace.WriteLine("SU 1: " + te.Message);
                                // After identification, a timeout is reported and ends the attempt
                                // on this port.
                                if (bSU_Block == true)
                                {
                                    MessageBox.Show("Messgerät antwortet nicht.", "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                            finally
                            {
                                // Whatever the reply or the failure, the form and Excel's window
                                // are let go before the next port.
                                frmMsg.Dispose();
                                wrapper.ReleaseHandle();
                            }
                        }
                    }
                    catch (UnauthorizedAccessException ue)
                    {
                        System.Diagnostics.Trace.WriteLine("SU 2: " + ue.Message);
                        bSerialStatus = false;
                    }
                    catch (Exception e1)
                    {
                        System.Diagnostics.Trace.WriteLine("SU 3: " + e1.Message);
                        bSerialStatus = false;
                    }
                    finally
                    {
                        ser.Close();
                    }
                }
                // Shown only if no port returned one of the two accepted reply bytes.
                if (bSU == false)
                {
                    MessageBox.Show("Es wurde kein SU Messgerät gefunden.", "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            }
            catch (Exception e0)
            {
                System.Diagnostics.Trace.WriteLine("SU 4: " + e0.Message);
                MessageBox.Show("Fehler beim Import der Messdaten: " + e0.Message, "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                System.Diagnostics.Trace.Flush();
                System.Diagnostics.Trace.Listeners.Remove(myListener);
                myListener.Writer.Close();
                myListener.Dispose();
            }
            Globals.ThisAddIn.Application.Cursor = Excel.XlMousePointer.xlDefault;

            if (bSerialStatus == false)
            {
                MessageBox.Show("Nicht alle Schnittstellen konnten geöffnet werden.", "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Imports DA readings at 9600 baud with the same "!" and "d" exchange as the FL handler.
        /// Here each line carries a mode and a torque unit, the sheet numbers the rows itself, and
        /// the sign also sets a turning direction.
        /// </summary>
        private void ButtonDA_Click(object sender, Ribbon.RibbonControlEventArgs e)
        {
            TextWriterTraceListener myListener = new TextWriterTraceListener(logFolder + @"\AFI2.log", "traceListener");
            System.Diagnostics.Trace.Listeners.Add(myListener);
            System.Diagnostics.Trace.WriteLine(GetTimestamp(System.DateTime.Now) + "  Enter DA Macro");

            Globals.ThisAddIn.Application.Cursor = Excel.XlMousePointer.xlWait;
            bool bSerialStatus = true;
            try
            {
                string[] serialPorts = SerialPort.GetPortNames();
                int[] baudRate = { 9600 };
                SerialPort ser = new SerialPort();
                ser.WriteTimeout = 200;  //ms
                ser.ReadTimeout = 200;   //ms
                bool bDA = false;
                foreach (string sPortName in serialPorts)
                {
                    ser.PortName = sPortName;
                    try
                    {
                        ser.Open();

                        foreach (int br in baudRate)
                        {
                            ser.BaudRate = br;
                            // Drops stale bytes so the next line read answers this request.
                            ser.DiscardInBuffer();
                            try
                            {
                                ser.Write("!");
                                string strResponse = ser.ReadLine();
                                string[] strDevicePortType = strResponse.Split(new[] { ' ' });
                                // Only the first word is compared; the second word becomes part of
                                // the device cell, so the reply needs at least two words.
                                if (strDevicePortType[0] == "DA")
                                {
                                    bDA = true;

                                    // Create new worksheet
                                    Excel.Worksheet worksheetDA = Globals.ThisAddIn.Application.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing) as Excel.Worksheet;

                                    worksheetDA.Cells[1, 1].Font.Bold = true;
                                    worksheetDA.Cells[1, 1].Font.Size = 16;
                                    worksheetDA.Cells[1, 1].Value2 = "Messdatenimport";
                                    worksheetDA.Cells[2, 1].Value2 = "Messgerät:";
                                    worksheetDA.Cells[2, 2].Value2 = strDevicePortType[0] + " " + strDevicePortType[1];
                                    worksheetDA.Cells[3, 1].Value2 = "Datum:";
                                    worksheetDA.Cells[3, 2].Value2 = System.DateTime.Now.ToString("dd.MM.yyyy");
                                    worksheetDA.Cells[3, 3].Value2 = "Zeit:";
                                    worksheetDA.Cells[3, 4].Value2 = System.DateTime.Now.ToString("HH:mm:ss");
                                    worksheetDA.Cells[5, 1].Value2 = "Nr";
                                    // The header has two more columns than the FL sheet: mode and
                                    // direction.
                                    worksheetDA.Cells[5, 2].Value2 = "Modus";
                                    worksheetDA.Cells[5, 3].Value2 = "Messwert";
                                    worksheetDA.Cells[5, 4].Value2 = "Einheit";
                                    worksheetDA.Cells[5, 5].Value2 = "Richtung";
                                    worksheetDA.Application.ActiveWindow.SplitRow = 5;
                                    worksheetDA.Application.ActiveWindow.FreezePanes = true;

                                    int iRow = 6;
                                    // Asks for the stored readings, one per line, ended by an
                                    // empty line or a timeout.
                                    ser.Write("d");
                                    // A line holds the mode (" Peak" with a leading space, Track
                                    // or Fpeak), a colon, the sign, the value and the unit. For
                                    // example, "Track: + 3.25 N- cm" gives Track, +, 3.25 and N-
                                    // cm.
                                    Regex rx = new Regex(@"(?<Mode> Peak|Track|Fpeak):\s*(?<Sign>[+-])\s*(?<Value>[0-9]+\.?[0-9]*)\s+(?<Unit>N-m|N- mm|N- cm|kgf-m|kgf-cm|in-lbf|ft-lbf)");
                                    do
                                    {
                                        strResponse = ser.ReadLine();
                                        Match mx = rx.Match(strResponse);
                                        if (mx.Success)
                                        {
                                            Group grpMode = mx.Groups[rx.GroupNumberFromName("Mode")];
                                            Group grpSign = mx.Groups[rx.GroupNumberFromName("Sign")];
                                            Group grpValue = mx.Groups[rx.GroupNumberFromName("Value")];
                                            Group grpUnit = mx.Groups[rx.GroupNumberFromName("Unit")];

                                            // Parsed with the invariant culture so that "." is
                                            // always the decimal point.
                                            double dValue = Double.Parse(grpValue.Value, System.Globalization.CultureInfo.InvariantCulture);
                                            if (grpSign.Value == "-")
                                                dValue *= -1;

                                            // Sequence number taken from the row, so row 6 is 1
                                            // and lines that didn't match leave no gaps.
                                            worksheetDA.Cells[iRow, 1].Value2 = (iRow-5).ToString();
                                            worksheetDA.Cells[iRow, 2].Value2 = grpMode.ToString();
                                            worksheetDA.Cells[iRow, 3].Value2 = dValue;
                                            // Spaces are removed from the unit, so "N- cm" is
                                            // written as "N-cm".
                                            worksheetDA.Cells[iRow, 4].Value2 = grpUnit.ToString().Replace(" ","");
                                            // The sign also names the turning direction: minus
                                            // gives CCW, anything else CW.
                                            if (grpSign.Value == "-")
                                                worksheetDA.Cells[iRow, 5].Value2 = "CCW";
                                            else
                                                worksheetDA.Cells[iRow, 5].Value2 = "CW";
                                            iRow++;
                                        }
                                    } while (strResponse.Length > 0);
                                }
                            }
                            catch (TimeoutException te)
                            {
                                // A silent port or a stop in the data ends this attempt; rows
                                // already written stay.
                                System.Diagnostics.Trace.WriteLine("DA 1: " + te.Message);
                            }
                        }
                    }
                    catch (UnauthorizedAccessException ue)
                    {
                        System.Diagnostics.Trace.WriteLine("DA 2: " + ue.Message);
                        bSerialStatus = false;
                    }
                    catch (Exception e1)
                    {
                        System.Diagnostics.Trace.WriteLine("DA 3: " + e1.Message);
                        bSerialStatus = false;
                    }
                    finally
                    {
                        ser.Close();
                    }
                }

                // Shown only if no port answered "DA".
                if (bDA == false)
                {
                    MessageBox.Show("Es wurde kein DA Messgerät gefunden.", "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            }
            catch (Exception e0)
            {
                System.Diagnostics.Trace.WriteLine("DA 4: " + e0.Message);
                MessageBox.Show("Fehler beim Import der Messdaten: " + e0.Message, "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                System.Diagnostics.Trace.Flush();
                System.Diagnostics.Trace.Listeners.Remove(myListener);
                myListener.Writer.Close();
                myListener.Dispose();
            }
            Globals.ThisAddIn.Application.Cursor = Excel.XlMousePointer.xlDefault;

            if (bSerialStatus == false)
            {
                MessageBox.Show("Nicht alle Schnittstellen konnten geöffnet werden.", "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Uses the same exchange, pattern and sheet layout as the DA handler; only the
        /// identification word "DB" and the log tags differ.
        /// </summary>
        private void ButtonDB_Click(object sender, Ribbon.RibbonControlEventArgs e)
        {
            TextWriterTraceListener myListener = new TextWriterTraceListener(logFolder + @"\AFI2.log", "traceListener");
            System.Diagnostics.Trace.Listeners.Add(myListener);
            System.Diagnostics.Trace.WriteLine(GetTimestamp(System.DateTime.Now) + "  Enter DB Macro");

            Globals.ThisAddIn.Application.Cursor = Excel.XlMousePointer.xlWait;
            bool bSerialStatus = true;
            try
            {
                string[] serialPorts = SerialPort.GetPortNames();
                int[] baudRate = { 9600 };
                SerialPort ser = new SerialPort();
                ser.WriteTimeout = 200;  //ms
                ser.ReadTimeout = 200;   //ms
                bool bDB = false;
                foreach (string sPortName in serialPorts)
                {
                    ser.PortName = sPortName;
                    try
                    {
                        ser.Open();

                        foreach (int br in baudRate)
                        {
                            ser.BaudRate = br;
                            ser.DiscardInBuffer();
                            try
                            {
                                ser.Write("!");
                                string strResponse = ser.ReadLine();
                                string[] strDevicePortType = strResponse.Split(new[] { ' ' });
                                // Only the first word is compared; the second becomes part of the
                                // device cell.
                                if (strDevicePortType[0] == "DB")
                                {
                                    bDB = true;

                                    // Create new worksheet
                                    Excel.Worksheet worksheetDB = Globals.ThisAddIn.Application.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing) as Excel.Worksheet;

                                    worksheetDB.Cells[1, 1].Font.Bold = true;
                                    worksheetDB.Cells[1, 1].Font.Size = 16;
                                    worksheetDB.Cells[1, 1].Value2 = "Messdatenimport";
                                    worksheetDB.Cells[2, 1].Value2 = "Messgerät:";
                                    worksheetDB.Cells[2, 2].Value2 = strDevicePortType[0] + " " + strDevicePortType[1];
                                    worksheetDB.Cells[3, 1].Value2 = "Datum:";
                                    worksheetDB.Cells[3, 2].Value2 = System.DateTime.Now.ToString("dd.MM.yyyy");
                                    worksheetDB.Cells[3, 3].Value2 = "Zeit:";
                                    worksheetDB.Cells[3, 4].Value2 = System.DateTime.Now.ToString("HH:mm:ss");
                                    worksheetDB.Cells[5, 1].Value2 = "Nr";
                                    worksheetDB.Cells[5, 2].Value2 = "Modus";
                                    worksheetDB.Cells[5, 3].Value2 = "Messwert";
                                    worksheetDB.Cells[5, 4].Value2 = "Einheit";
                                    worksheetDB.Cells[5, 5].Value2 = "Richtung";
                                    worksheetDB.Application.ActiveWindow.SplitRow = 5;
                                    worksheetDB.Application.ActiveWindow.FreezePanes = true;

                                    int iRow = 6;
                                    ser.Write("d");
                                    // The same line pattern as the DA handler, including " Peak"
                                    // with its leading space.
                                    Regex rx = new Regex(@"(?<Mode> Peak|Track|Fpeak):\s*(?<Sign>[+-])\s*(?<Value>[0-9]+\.?[0-9]*)\s+(?<Unit>N-m|N- mm|N- cm|kgf-m|kgf-cm|in-lbf|ft-lbf)");
                                    do
                                    {
                                        strResponse = ser.ReadLine();
                                        Match mx = rx.Match(strResponse);
                                        if (mx.Success)
                                        {
                                            Group grpMode = mx.Groups[rx.GroupNumberFromName("Mode")];
                                            Group grpSign = mx.Groups[rx.GroupNumberFromName("Sign")];
                                            Group grpValue = mx.Groups[rx.GroupNumberFromName("Value")];
                                            Group grpUnit = mx.Groups[rx.GroupNumberFromName("Unit")];

                                            double dValue = Double.Parse(grpValue.Value, System.Globalization.CultureInfo.InvariantCulture);
                                            if (grpSign.Value == "-")
                                                dValue *= -1;

                                            // Row-based numbering, as in the DA handler: row 6 is
                                            // reading 1.
                                            worksheetDB.Cells[iRow, 1].Value2 = (iRow - 5).ToString();
                                            worksheetDB.Cells[iRow, 2].Value2 = grpMode.ToString();
                                            worksheetDB.Cells[iRow, 3].Value2 = dValue;
                                            worksheetDB.Cells[iRow, 4].Value2 = grpUnit.ToString().Replace(" ", "");
                                            // Minus gives CCW, any other sign CW.
                                            if (grpSign.Value == "-")
                                                worksheetDB.Cells[iRow, 5].Value2 = "CCW";
                                            else
                                                worksheetDB.Cells[iRow, 5].Value2 = "CW";
                                            iRow++;
                                        }
                                    } while (strResponse.Length > 0);
                                }
                            }
                            catch (TimeoutException te)
                            {
                                // A timeout ends this attempt and is only logged; rows already
                                // written stay in the sheet.
                                System.Diagnostics.Trace.WriteLine("DB 1: " + te.Message);
                            }
                        }
                    }
                    catch (UnauthorizedAccessException ue)
                    {
                        System.Diagnostics.Trace.WriteLine("DB 2: " + ue.Message);
                        bSerialStatus = false;
                    }
                    catch (Exception e1)
                    {
                        System.Diagnostics.Trace.WriteLine("DB 3: " + e1.Message);
                        bSerialStatus = false;
                    }
                    finally
                    {
                        ser.Close();
                    }
                }

                // Shown only if no port answered "DB".
                if (bDB == false)
                {
                    MessageBox.Show("Es wurde kein DB Messgerät gefunden.", "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            }
            catch (Exception e0)
            {
                System.Diagnostics.Trace.WriteLine("DB 4: " + e0.Message);
                MessageBox.Show("Fehler beim Import der Messdaten: " + e0.Message, "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                System.Diagnostics.Trace.Flush();
                System.Diagnostics.Trace.Listeners.Remove(myListener);
                myListener.Writer.Close();
                myListener.Dispose();
            }
            Globals.ThisAddIn.Application.Cursor = Excel.XlMousePointer.xlDefault;

            if (bSerialStatus == false)
            {
                MessageBox.Show("Nicht alle Schnittstellen konnten geöffnet werden.", "Messdaten-Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        #endregion Buttons
    }
}
