// Stand-in for the measuring devices that the add-in reads: each device gets a pseudo-terminal,
// linked as its serial port, answers the requests that the add-in sends at its own baud rate
// only, and sends the readings kept in a text file (its stored memory). It is no real device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Devices
{
    public abstract class Device : IDisposable
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private static readonly Dictionary<int, int> Speeds = new Dictionary<int, int> { { 11, 2400 }, { 13, 9600 }, { 15, 38400 }, { 4098, 115200 } };
        private const int O_RDWR = 2, O_NOCTTY = 0x100, POLLIN = 1, FIONREAD = 0x541B;

        /// <summary>The device falls silent once it has given this many replies.</summary>
        public int RepliesLeft = int.MaxValue;

        /// <summary>The file's lines, blank ones left out.</summary>
        protected readonly string[] Lines;

        /// <summary>The only baud rate at which the device answers.</summary>
        protected int Rate;

        private readonly StringBuilder request = new StringBuilder();
        private int master = -1, slave = -1;
        private string port;
        private Thread thread;
        private volatile bool stop;

        protected Device(string file)
        {
            Lines = File.ReadAllLines(file).Where(l => l.Trim().Length > 0).ToArray();
        }

        public static Device Create(string type, string file)
        {
            switch (type)
            {
                case "FL": return new FLDevice(file);
                case "FS": return new FSDevice(file);
                case "HN": return new HNDevice(file);
                case "HK": return new HKDevice(file);
                case "TN": return new TNDevice(file);
                case "SU": return new SUDevice(file);
                case "DA": case "DB": return new TorqueDevice(type, file);
                default: throw new ArgumentException("Unknown device type " + type);
            }
        }

        /// <summary>The reply to what has arrived since the last reply, or null while it ends in no request that the device knows.</summary>
        protected abstract byte[] Answer(string received);

        /// <summary>What the device sends by itself while its line is quiet, at its rate.</summary>
        protected virtual byte[] Idle(int queued) => null;

        /// <summary>Opens a pseudo-terminal and links its slave as the port, such as /dev/ttyUSB0.</summary>
        public void Start(string portName)
        {
            master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
                throw new IOException("No pseudo-terminal: " + Marshal.GetLastWin32Error());
            string name = Marshal.PtrToStringAnsi(ptsname(master));
            // The device keeps the slave open, so that the master sees no hang-up when the add-in closes the port.
            slave = open(name, O_RDWR | O_NOCTTY);
            byte[] termios = new byte[64];
            tcgetattr(slave, termios);
            cfmakeraw(termios);
            tcsetattr(slave, 0, termios);
            File.Delete(portName);
            if (symlink(name, portName) != 0)
                throw new IOException("Can't link " + portName + ": " + Marshal.GetLastWin32Error());
            port = portName;
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        private void Run()
        {
            byte[] buffer = new byte[4096];
            PollFd[] fds = { new PollFd { fd = master, events = POLLIN } };
            while (!stop)
            {
                fds[0].revents = 0;
                if (poll(fds, 1, 200) > 0)
                {
                    int count = (int)read(master, buffer, (IntPtr)buffer.Length);
                    if (count <= 0)
                        continue;
                    if (LineRate() != Rate)
                    {
                        request.Clear();
                        continue;
                    }
                    request.Append(Latin1.GetString(buffer, 0, count));
                    byte[] reply = Answer(request.ToString());
                    if (reply != null)
                    {
                        request.Clear();
                        Send(reply);
                    }
                }
                else if (LineRate() == Rate)
                {
                    int queued = 0;
                    ioctl(slave, FIONREAD, ref queued);
                    Send(Idle(queued));
                }
            }
        }

        private void Send(byte[] reply)
        {
            if (reply == null || RepliesLeft <= 0)
                return;
            RepliesLeft--;
            for (int sent = 0; sent < reply.Length;)
            {
                int count = (int)write(master, reply.Skip(sent).ToArray(), (IntPtr)(reply.Length - sent));
                if (count <= 0)
                    return;
                sent += count;
            }
        }

        /// <summary>The baud rate that the add-in set on the line.</summary>
        private int LineRate()
        {
            byte[] termios = new byte[64];
            tcgetattr(slave, termios);
            return Speeds.TryGetValue((int)cfgetospeed(termios), out int rate) ? rate : 0;
        }

        protected static byte[] Ascii(string text) => Latin1.GetBytes(text);

        protected static string Text(params byte[] bytes) => Latin1.GetString(bytes);

        public void Dispose()
        {
            stop = true;
            thread?.Join();
            close(slave);
            close(master);
            if (port != null)
                File.Delete(port);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int fd;
            public short events, revents;
        }

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc")] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int symlink(string target, string link);
        [DllImport("libc")] private static extern int poll([In, Out] PollFd[] fds, ulong count, int timeout);
        [DllImport("libc")] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern int ioctl(int fd, ulong request, ref int value);
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int when, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")] private static extern uint cfgetospeed(byte[] termios);

        /// <summary>Devices.exe TYPE FILE [TYPE FILE]...: each device gets the next port, /dev/ttyUSB0, /dev/ttyUSB1 and so on, and serves until the process is ended.</summary>
        private static void Main(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i += 2)
                Create(args[i], args[i + 1]).Start("/dev/ttyUSB" + i / 2);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
