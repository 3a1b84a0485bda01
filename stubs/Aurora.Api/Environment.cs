// Stand-in for the host framework's environment (namespace Aurora). The host hands it to the
// panels: interfaces only, no implementation here.
using System;
using Aurora.Api.Manager;

namespace Aurora
{
    public interface IAuroraEnvironment
    {
        IDeviceManager DeviceManager { get; }

        ISettingEntry SettingEntry { get; }

        IEventObservable EventObservable { get; }
    }

    public interface ISettingEntry
    {
        /// <summary>
        /// The setting item stored under this id.
        /// </summary>
        object this[string settingId] { get; }
    }

    public interface IEventObservable
    {
        /// <summary>
        /// The host's messages of one event, such as "AURORA_SYS_DEVICE_ACTIVATED".
        /// </summary>
        IObservable<IEventMessage> AsObservable(string eventName);
    }

    public interface IEventMessage
    {
        object Param { get; }
    }
}
