// Stand-in for the host framework's logger (Aurora.Api.Utils).
using System;

namespace Aurora.Api.Utils
{
    public class Logger
    {
        private readonly string _Name;

        public Logger(string name)
        {
            _Name = name;
        }

        /// <summary>
        /// Writes one error line to standard error: the message, formatted with args.
        /// </summary>
        public void E(string format, params object[] args)
        {
            Console.Error.WriteLine("[E] " + _Name + ": " + string.Format(format, args));
        }
    }
}
