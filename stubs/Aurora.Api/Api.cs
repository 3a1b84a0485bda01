// Stand-in for the host framework's Aurora.Api namespace: the config interfaces and the error
// codes the devices return. Only the members this project uses.
namespace Aurora.Api
{
    /// <summary>
    /// A device's settings, as the host stores them and hands them to Activate.
    /// </summary>
    public interface IDeviceConfig
    {
    }

    /// <summary>
    /// The connection part of a device's settings.
    /// </summary>
    public interface IConnConfig
    {
    }

    /// <summary>
    /// One entry of the host's settings.
    /// </summary>
    public interface ISettingItem
    {
    }

    public static class Err
    {
        public const int NONE = 0;
    }

    public static class ErrorCodeEnum
    {
        public const int ERR_NOERROR = 0;
    }

    public static class Error
    {
        public const int Success = 0;
        public const int SerialPortOpenFail = -2000001;
        public const int SerialPortWriteFail = -2000002;
        public const int SMCChillerSlaveAddressError = -3000001;
        public const int SMCChillerRegisterReadError = -3000002;
    }
}
