// Stand-in for the SU sound level meter, read by the ribbon's SW button (see Device.cs).
using System.Linq;

namespace Devices
{
    /// <summary>
    /// File: one displayed reading a line, such as "45.3". While its line is quiet it sends the
    /// flag byte 0x10, unless an earlier one is still unread. A space (0x20) gets the display:
    /// 0x08, 0x04, 0x09 (a measurement) and the next reading in 7 characters.
    /// </summary>
    public class SUDevice : Device
    {
        private int shown;

        public SUDevice(string file) : base(file)
        {
            Rate = 2400;
        }

        protected override byte[] Answer(string received)
        {
            if (!received.EndsWith(" "))
                return null;
            return new byte[] { 0x08, 0x04, 0x09 }.Concat(Ascii(Lines[shown++ % Lines.Length].PadLeft(7).Substring(0, 7))).ToArray();
        }

        protected override byte[] Idle(int queued) => queued == 0 ? new byte[] { 0x10 } : null;
    }
}
