using System;

namespace Homebrewery.Code.Enums
{
    /// <summary>
    /// These are bit flags, so destinations combine with |. For example, ChatBox | BepinConsole is
    /// 5 and logs to both.
    /// </summary>
    [Flags]
    internal enum CmdLogsIn
    {
        /// Logs in no specific place
        Nowhere = 0,
        /// Logs in the chat box
        ChatBox = (1 << 0),
        /// Logs with Logic messages (for developer commands, disable in release code!)
        LogicMessage = (1 << 1),
        /// Logs with Bepin Logger LogInfo
        BepinConsole = (1 << 2)
    }
}
