// Stand-in for the TN coating thickness gauges, models TN 80-0.01 and TN 30-0.01 (see Device.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Devices
{
    /// <summary>
    /// File: the model, then one group of readings in mm a line, such as "0.12 0.15". Frames
    /// are 0xAA, command, payload length (low byte first), payload, the XOR of command, length
    /// and payload, and 0xBB. A frame with a wrong XOR gets no answer.
    /// </summary>
    public class TNDevice : Device
    {
        private readonly bool tn30;

        public TNDevice(string file) : base(file)
        {
            Rate = 9600;
            tn30 = Lines[0] == "TN 30-0.01";
        }

        protected override byte[] Answer(string received)
        {
            if (received.EndsWith("t\n"))
                return Ascii(tn30 ? "22!" : "20!");
            foreach (int length in new[] { 6, 7, 8, 9 }.Where(l => l <= received.Length))
            {
                byte[] f = Ascii(received.Substring(received.Length - length));
                if (f[0] != 0xAA || f[length - 1] != 0xBB || 6 + f[2] + (f[3] << 8) != length || Xor(f.Skip(1).Take(length - 3)) != f[length - 2])
                    continue;
                int group = length == 9 ? f[5] | f[6] << 8 : f[4] | f[5] << 8;
                if (f[1] == 0x41)
                    return Frame(0x41, Ascii(Lines[0].PadRight(12, '\0')));
                if (f[1] == 0x42)
                    return Frame(0x42, new byte[1]);
                if (f[1] == 0x43 && length == 7 && f[4] == 0x30)
                    return Frame(0x43, BitConverter.GetBytes((ushort)(Lines.Length - 1)));
                if (group + 1 >= Lines.Length)
                    return null;
                double[] values = Lines[group + 1].Split(' ').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                if (f[1] == 0x43 && length == 9 && f[4] == 0x31)
                    return Frame(0x43, BitConverter.GetBytes((ushort)values.Length));
                if (f[1] == 0x51 && length == 8)
                    return Frame(0x51, values.SelectMany(v => tn30 ? BitConverter.GetBytes((float)v) : BitConverter.GetBytes((ushort)Math.Round(v * 100))).ToArray());
            }
            return null;
        }

        private static byte Xor(IEnumerable<byte> bytes) => bytes.Aggregate((byte)0, (x, b) => (byte)(x ^ b));

        private static byte[] Frame(byte command, byte[] payload)
        {
            List<byte> frame = new List<byte> { command, (byte)payload.Length, (byte)(payload.Length >> 8) };
            frame.AddRange(payload);
            frame.Add(Xor(frame));
            frame.Insert(0, 0xAA);
            frame.Add(0xBB);
            return frame.ToArray();
        }
    }
}
