// Stand-in for the host framework's serial device base (Aurora.Api.Devices). The device part
// (id, simulation switch, activation) is what the host drives; the serial part does real I/O
// with System.IO.Ports.
using System;
using System.IO.Ports;
using System.Text;
using Aurora.Api.Utils;

namespace Aurora.Api.Devices
{
    public class SerialConnConfig : IConnConfig
    {
        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public Parity Parity { get; set; }
        public StopBits StopBits { get; set; }
        public int DataBits { get; set; }
    }

    public abstract class SerialPortDevice
    {
        #region Variable
        private SerialPort _Port;
        #endregion

        #region Property
        public string DeviceId { get; }

        /// <summary>
        /// The host's simulation switch: set before Activate.
        /// </summary>
        public bool IsSimul { get; set; }

        public bool IsActivated { get; private set; }

        protected object LockThis { get; } = new object();

        protected Logger Log { get; }
        #endregion

        protected SerialPortDevice(string deviceId)
        {
            DeviceId = deviceId;
            Log = new Logger(deviceId);
        }

        #region Activate & deactivate
        /// <summary>
        /// Activated when DoActivate returns 0; its code is returned either way.
        /// </summary>
        public int Activate(IDeviceConfig config)
        {
            int ret = DoActivate(config);
            IsActivated = ret == 0;
            return ret;
        }

        public int Deactivate()
        {
            int ret = DoDeactivate();
            IsActivated = false;
            return ret;
        }

        protected abstract int DoActivate(IDeviceConfig config);

        protected abstract int DoDeactivate();
        #endregion

        #region Serial port
        /// <summary>
        /// Opens the named port with the config's settings and a 1 s read timeout.
        /// </summary>
        protected int Open(SerialConnConfig config)
        {
            try
            {
                var port = new SerialPort(config.PortName, config.BaudRate, config.Parity, config.DataBits, config.StopBits)
                {
                    ReadTimeout = 1000,
                };
                port.Open();
                _Port = port;
                return Error.Success;
            }
            catch (Exception ex)
            {
                Log.E("Can't open {0}: {1}", config?.PortName, ex.Message);
                return Error.SerialPortOpenFail;
            }
        }

        protected int Close()
        {
            _Port?.Close();
            _Port = null;
            return Error.Success;
        }

        protected bool IsPortOpen()
        {
            return _Port != null && _Port.IsOpen;
        }

        protected bool Write(byte[] data)
        {
            return Write(data, 0);
        }

        /// <summary>
        /// Writes data from offset to its end.
        /// </summary>
        protected bool Write(byte[] data, int offset)
        {
            if (!IsPortOpen())
            {
                return false;
            }
            try
            {
                _Port.DiscardInBuffer();
                _Port.Write(data, offset, data.Length - offset);
                return true;
            }
            catch (Exception ex)
            {
                Log.E("Write failed: {0}", ex.Message);
                return false;
            }
        }

        protected bool Write(string data)
        {
            return Write(Encoding.ASCII.GetBytes(data));
        }

        /// <summary>
        /// Skips bytes until start, stores start through end, then the bytes that have already
        /// arrived after end while the buffer has room. Returns the count stored, 0 when no whole
        /// frame came in time.
        /// </summary>
        protected int ReadMessage(byte[] buffer, byte start, byte end)
        {
            if (!IsPortOpen())
            {
                return 0;
            }
            int count = 0;
            try
            {
                int b;
                while ((b = _Port.ReadByte()) != start)
                {
                }
                buffer[count++] = (byte)b;
                while (count < buffer.Length && (b = _Port.ReadByte()) != end)
                {
                    buffer[count++] = (byte)b;
                }
                if (b != end)
                {
                    return 0;
                }
                buffer[count++] = end;
                while (count < buffer.Length && _Port.BytesToRead > 0)
                {
                    buffer[count++] = (byte)_Port.ReadByte();
                }
                return count;
            }
            catch (TimeoutException)
            {
                return 0;
            }
        }
        #endregion
    }
}
