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
}
