// Stand-ins for the FL and FS force gauges and the DA and DB torque meters (see Device.cs).
using System.Linq;
using System.Text;

namespace Devices
{
    /// <summary>File: "MODEL RATE" (9600 or 38400), then one reading a line, such as "-3.75 N".</summary>
    public class FLDevice : Device
    {
        private readonly string model;

        public FLDevice(string file) : base(file)
        {
            string[] head = Lines[0].Split(' ');
            model = head[0];
            Rate = int.Parse(head[1]);
        }

        protected override byte[] Answer(string received)
        {
            if (received.EndsWith("!"))
                return Ascii("FL " + model + "\n");
            if (received.EndsWith("d"))
                return Ascii(string.Concat(Lines.Skip(1).Select(line => line.Split(' ')).Select((r, i) => (i + 1).ToString("000") + " C: " + Signed(r[0]) + " " + r[1] + "\n")) + "\n");
            return null;
        }

        /// <summary>"-3.75" becomes "- 3.75", and "12.5" becomes "+ 12.5".</summary>
        internal static string Signed(string value) => value.StartsWith("-") ? "- " + value.Substring(1) : "+ " + value;
    }

    /// <summary>
    /// File: "RATE SERIAL MODEL" (rate 9600 or 115200), then its stored files: a line "NAME.csv"
    /// that starts each, then one reading a line, such as "12.50 N".
    /// </summary>
    public class FSDevice : Device
    {
        private readonly string serial, model;

        public FSDevice(string file) : base(file)
        {
            string[] head = Lines[0].Split(' ');
            Rate = int.Parse(head[0]);
            serial = head[1];
            model = head[2];
        }

        /// <summary>The files follow the model at once; each reading is sent as "LC0001", value and unit, apart by tabs.</summary>
        protected override byte[] Answer(string received)
        {
            if (received.EndsWith("@\r\n"))
                return Ascii("I4 A " + serial + "\r\n");
            if (!received.EndsWith("IBIM\r\n"))
                return null;
            StringBuilder reply = new StringBuilder("IBIM A \"" + model + "\"\r\n");
            int row = 0;
            foreach (string line in Lines.Skip(1))
            {
                if (line.EndsWith(".csv"))
                    row = 0;
                reply.Append(line.EndsWith(".csv") ? line : "LC" + (++row).ToString("0000") + "\t" + line.Replace(' ', '\t')).Append("\r\n");
            }
            return Ascii(reply.ToString());
        }
    }

    /// <summary>File: "MODEL", then one reading a line: mode (Peak, Track or Fpeak), value and unit, such as "Track -0.80 N-mm".</summary>
    public class TorqueDevice : Device
    {
        private readonly string type;

        public TorqueDevice(string type, string file) : base(file)
        {
            this.type = type;
            Rate = 9600;
        }

        protected override byte[] Answer(string received)
        {
            if (received.EndsWith("!"))
                return Ascii(type + " " + Lines[0] + "\n");
            if (received.EndsWith("d"))
                return Ascii(string.Concat(Lines.Skip(1).Select(line => line.Split(' ')).Select(r =>
                    r[0].PadLeft(5) + ": " + FLDevice.Signed(r[1]) + " " + (r[2] == "N-mm" || r[2] == "N-cm" ? r[2].Insert(2, " ") : r[2]) + "\n")) + "\n");
            return null;
        }
    }
}
