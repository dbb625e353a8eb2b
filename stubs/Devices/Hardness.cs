// Stand-ins for the HN and HK hardness testers (see Device.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Devices
{
    /// <summary>
    /// File: one reading a line: value, direction (90, 45, 0 or -45), material code (0 to 9),
    /// date and time, such as "512 45 3 03-14 10:22". It sends them in binary blocks of three.
    /// </summary>
    public class HNDevice : Device
    {
        private static readonly string Query = Text(0xFC, 0x33, 0x00, 0x08, 0x3F, 0x3F, 0xC0, 0x1A), NextBlock = Text(0xFC, 0x33, 0x00, 0x08, 0x2B, 0x2B, 0xCF, 0x15);
        private static readonly int[] Directions = { 90, 45, 0, -45 };
        private int sent = -1;

        public HNDevice(string file) : base(file)
        {
            Rate = 38400;
        }

        /// <summary>A block: 0xFC, 0x33, its length high byte first, its number, 7 bytes a reading and a 2-byte sum. The final block is 9 bytes long.</summary>
        protected override byte[] Answer(string received)
        {
            if (received.EndsWith(Query))
                sent = 0;
            else if (!received.EndsWith(NextBlock) || sent < 0)
                return null;
            List<string> readings = Lines.Skip(sent).Take(3).ToList();
            if (readings.Count == 0)
            {
                sent = -1;
                return new byte[] { 0xFC, 0x33, 0x00, 0x09, 0x04, 0x00, 0x00, 0x00, 0x00 };
            }
            int length = 7 + 7 * readings.Count;
            List<byte> block = new List<byte> { 0xFC, 0x33, (byte)(length >> 8), (byte)length, (byte)(sent / 3 + 1) };
            foreach (string[] f in readings.Select(line => line.Split(' ')))
            {
                int value = int.Parse(f[0]);
                DateTime at = DateTime.ParseExact(f[3] + " " + f[4], "MM-dd HH:mm", CultureInfo.InvariantCulture);
                block.AddRange(new[] { (byte)(value >> 8), (byte)value, (byte)(Array.IndexOf(Directions, int.Parse(f[1])) | int.Parse(f[2]) << 3), (byte)at.Month, (byte)at.Day, (byte)at.Hour, (byte)at.Minute });
            }
            sent += readings.Count;
            int sum = block.Sum(b => b);
            block.Add((byte)(sum >> 8));
            block.Add((byte)sum);
            return block.ToArray();
        }
    }

    /// <summary>
    /// File: "MODEL" (4 characters), then one block a line: date, direction code, material code
    /// and the readings, such as "2026-03-14 2 5 512.3 498.0". It speaks in lines of hex
    /// words, low byte first, each line ending in the sum of its characters.
    /// </summary>
    public class HKDevice : Device
    {
        public HKDevice(string file) : base(file)
        {
            Rate = 9600;
        }

        /// <summary>A request with a wrong checksum gets no answer.</summary>
        protected override byte[] Answer(string received)
        {
            int start = received.LastIndexOf(':');
            if (start < 0 || !received.EndsWith("\r\n") || received.Length - start < 9)
                return null;
            string body = received.Substring(start + 1, received.Length - start - 5);
            if (Sum(body) != received.Substring(received.Length - 4, 2))
                return null;
            if (body == "4800")
                return Frame("480C" + Lines[0]);
            if (!body.StartsWith("510601") || body.Length != 10)
                return null;
            int block = int.Parse(body.Substring(8, 2) + body.Substring(6, 2), NumberStyles.HexNumber);
            if (block == 0)
                return Frame("510601" + Word(Lines.Length - 1));
            if (block >= Lines.Length)
                return null;
            string[] f = Lines[block].Split(' ');
            DateTime date = DateTime.ParseExact(f[0], "yyyy-MM-dd", CultureInfo.InvariantCulture);
            return Frame("510601" + Word(block) + Word(f.Length - 3) + Word(date.Month) + Word(date.Day) + Word(date.Year - 2000) + Word(0) + Word(int.Parse(f[1])) + Word(int.Parse(f[2])) + Word(0) + Word(0)
                + string.Concat(f.Skip(3).Select(r => Word((int)Math.Round(double.Parse(r, CultureInfo.InvariantCulture) * 10)))));
        }

        private static string Word(int value) => (value & 0xFF).ToString("X2") + ((value >> 8) & 0xFF).ToString("X2");

        private static string Sum(string text) => ((byte)text.Sum(c => c)).ToString("X2");

        private static byte[] Frame(string body) => Ascii(":" + body + Sum(body) + "\r\n");
    }
}
