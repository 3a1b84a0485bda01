// Stand-in for the host framework's device manager interface (Aurora.Api.Manager). The host
// implements it; this project only calls it.
using Aurora.Api;

namespace Aurora.Api.Manager
{
    public interface IDeviceManager
    {
        /// <summary>
        /// The device created for this id.
        /// </summary>
        object this[string deviceId] { get; }

        IDeviceConfig GetDeviceConfig(string deviceId);
    }
}
