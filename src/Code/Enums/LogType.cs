namespace Homebrewery.Code.Enums
{
    /// <summary>
    /// Level names that log calls use. Each value is the HB.Log level it logs at: 0 info, 1 debug,
    /// 2 message, 3 warning, 4 error.
    /// </summary>
    internal enum LogType
    {
        Success = 1,
        Warn = 3,
        Failed = 4,
    }

    internal enum LogLevel
    {
        Info = 0,
        Debug = 1,
        Warning = 3,
        Error = 4,
    }

    internal enum Level
    {
        Warn = 3,
        Warning = 3,
        Error = 4,
    }

    internal enum Verbosity
    {
        Err = 4,
    }
}

namespace Homebrewery
{
    internal enum HBLogType
    {
        Warning = 3,
        Error = 4,
    }
}
