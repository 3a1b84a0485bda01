// A plain stand-in chiller, not a real one: it opens a serial port and answers the frames the
// drivers send (Modbus ASCII for the SMC models, the SMC simple protocol, the DongShin frames)
// from tables that a test or the command line sets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace ChillerStandIn
{
    public class StandInChiller : IDisposable
    {
        private const byte STX = 0x02;
        private const byte ETX = 0x03;
        private const byte ACK = 0x06;
        private const byte NAK = 0x15;
        private const byte CR = 0x0D;
        private const byte LF = 0x0A;

        private readonly SerialPort _Port;
        private readonly Thread _Thread;
        private volatile bool _Running = true;

        /// <summary>
        /// Modbus registers 0x0000..0xFFFF, read by functions 03 and 04 and written by 06.
        /// </summary>
        public ushort[] Registers { get; } = new ushort[65536];

        /// <summary>
        /// The Modbus slave address it answers to.
        /// </summary>
        public byte Address { get; set; } = 1;

        /// <summary>
        /// SMC simple-protocol values by command ("LOC", the key-lock setting), sent as 4 integer
        /// digits and 1 fraction digit.
        /// </summary>
        public Dictionary<string, double> SimpleValues { get; } = new Dictionary<string, double>
        {
            { "LOC", 0 },
        };

        /// <summary>
        /// DongShin values by read code: 1 cooling, 2 target, 3/4 low 1/2, 5/6 high 1/2,
        /// 7 current temperature, 8 error. Cooling and error go out as whole numbers, the others
        /// with their sign and one decimal, such as "+25.5".
        /// </summary>
        public double[] DongShinValues { get; } = new double[9];

        /// <summary>
        /// When set, sent once in place of the next answer (empty: no answer), for a test to
        /// give a reply the tables would not.
        /// </summary>
        public byte[] NextReply { get; set; }

        /// <summary>
        /// Gets one line for each frame answered.
        /// </summary>
        public Action<string> Log { get; set; }

        public StandInChiller(string portName)
        {
            _Port = new SerialPort(portName, 9600) { ReadTimeout = 100 };
            _Port.Open();
            _Thread = new Thread(Run) { IsBackground = true };
            _Thread.Start();
        }

        public void Dispose()
        {
            _Running = false;
            _Thread.Join();
            _Port.Close();
        }

        private void Run()
        {
            while (_Running)
            {
                int b = Next(true);
                if (b == ':')
                {
                    Reply(AnswerModbus(ReadUntil(b, LF, LF)));
                }
                else if (b == STX)
                {
                    var frame = ReadUntil(b, ETX, CR);
                    if (frame[frame.Count - 1] == ETX)
                    {
                        int bcc = Next(false);
                        Reply(AnswerSimple(frame, bcc));
                    }
                    else
                    {
                        Reply(AnswerDongShin(frame));
                    }
                }
            }
        }

        /// <summary>
        /// The next byte; -1 when none came, after one timeout unless wait is set.
        /// </summary>
        private int Next(bool wait)
        {
            while (_Running)
            {
                try
                {
                    return _Port.ReadByte();
                }
                catch (TimeoutException)
                {
                    if (!wait) return -1;
                }
            }
            return -1;
        }

        private List<byte> ReadUntil(int first, byte end1, byte end2)
        {
            var frame = new List<byte> { (byte)first };
            int b;
            do
            {
                b = Next(true);
                if (b < 0) break;
                frame.Add((byte)b);
            } while (b != end1 && b != end2);
            return frame;
        }

        private void Reply(byte[] reply)
        {
            if (NextReply != null)
            {
                reply = NextReply;
                NextReply = null;
            }
            if (reply != null && _Running)
            {
                _Port.Write(reply, 0, reply.Length);
            }
        }

        private void Print(string line)
        {
            Log?.Invoke(line);
        }

        #region Modbus ASCII
        /// <summary>
        /// ':' SS FF RRRR VVVV LL CR LF. 03 and 04 read VVVV registers from RRRR, 06 writes VVVV
        /// to RRRR and echoes the frame. A wrong length or LRC, or another slave address, gets no
        /// answer.
        /// </summary>
        private byte[] AnswerModbus(List<byte> frame)
        {
            string text = Encoding.ASCII.GetString(frame.ToArray());
            if (text.Length != 17 || !text.EndsWith("\r\n"))
                return null;
            byte[] data = new byte[7];
            for (int i = 0; i < data.Length; i++)
            {
                if (!byte.TryParse(text.Substring(1 + i * 2, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out data[i]))
                    return null;
            }
            if (Lrc(data, data.Length) != 0 || data[0] != Address)
                return null;

            int function = data[1];
            int register = (data[2] << 8) | data[3];
            int value = (data[4] << 8) | data[5];
            if (function == 0x06)
            {
                Registers[register] = (ushort)value;
                Print(string.Format("modbus 06 write 0x{0:X4} = 0x{1:X4}", register, value));
                return frame.ToArray();
            }
            if (function != 0x03 && function != 0x04)
                return null;

            var reply = new List<byte> { data[0], data[1], (byte)(value * 2) };
            for (int i = 0; i < value; i++)
            {
                ushort r = Registers[(register + i) & 0xFFFF];
                reply.Add((byte)(r >> 8));
                reply.Add((byte)r);
            }
            reply.Add(Lrc(reply.ToArray(), reply.Count));
            Print(string.Format("modbus {0:X2} read 0x{1:X4} x{2}", function, register, value));

            var sb = new StringBuilder(":");
            foreach (byte b in reply)
                sb.Append(b.ToString("X2"));
            sb.Append("\r\n");
            return Encoding.ASCII.GetBytes(sb.ToString());
        }

        /// <summary>
        /// Two's complement of the byte sum; over a whole frame with its LRC it gives 0.
        /// </summary>
        private static byte Lrc(byte[] data, int count)
        {
            int sum = 0;
            for (int i = 0; i < count; i++)
                sum += data[i];
            return (byte)(-sum & 0xFF);
        }
        #endregion

        #region SMC simple protocol
        /// <summary>
        /// STX SS 'R' CCC ETX [BCC] -> STX SS ACK CCC DDDDD ETX [BCC]; an unknown command gets
        /// NAK '3' and a wrong BCC NAK '5', in place of ACK and CCC.
        /// </summary>
        private byte[] AnswerSimple(List<byte> frame, int bcc)
        {
            string text = Encoding.ASCII.GetString(frame.ToArray());
            if (text.Length != 8 || text[3] != 'R')
                return null;
            string address = text.Substring(1, 2);
            string command = text.Substring(4, 3);

            string body;
            if (bcc >= 0 && Bcc(frame) != bcc)
                body = address + (char)NAK + "5";
            else if (!SimpleValues.TryGetValue(command, out double value))
                body = address + (char)NAK + "3";
            else
                body = address + (char)ACK + command + ((int)Math.Round(value * 10)).ToString("00000", CultureInfo.InvariantCulture);
            Print("simple R " + command);

            var reply = new List<byte> { STX };
            reply.AddRange(Encoding.ASCII.GetBytes(body));
            reply.Add(ETX);
            if (bcc >= 0)
                reply.Add(Bcc(reply));
            return reply.ToArray();
        }

        private static byte Bcc(List<byte> bytes)
        {
            byte bcc = 0;
            foreach (byte b in bytes)
                bcc ^= b;
            return bcc;
        }
        #endregion

        #region DongShin
        /// <summary>
        /// Sets: STX '1' '1' '1' '0'|'1' CR, and STX '1' n '5' sign dd.d CR; no reply. Reads:
        /// STX '0' '1' '1' code CR -> STX value CR.
        /// </summary>
        private byte[] AnswerDongShin(List<byte> frame)
        {
            string text = Encoding.ASCII.GetString(frame.ToArray());
            if (text.Length == 6 && text.StartsWith("\u0002111"))
            {
                DongShinValues[1] = text[4] - '0';
                Print("dongshin set 1 " + text[4]);
                return null;
            }
            if (text.Length == 10 && text[1] == '1' && text[3] == '5' && text[2] >= '2' && text[2] <= '6'
                && double.TryParse(text.Substring(4, 5), NumberStyles.Float, CultureInfo.InvariantCulture, out double set))
            {
                DongShinValues[text[2] - '0'] = set;
                Print("dongshin set " + text[2] + " " + text.Substring(4, 5));
                return null;
            }
            if (text.Length == 6 && text.StartsWith("\u0002011") && text[4] >= '1' && text[4] <= '8')
            {
                int code = text[4] - '0';
                string value = DongShinValues[code].ToString(code == 1 || code == 8 ? "0" : "+0.0;-0.0", CultureInfo.InvariantCulture);
                Print("dongshin read " + code + " " + value);
                return Encoding.ASCII.GetBytes("\u0002" + value + "\r");
            }
            return null;
        }
        #endregion
    }
}
