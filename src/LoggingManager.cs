using System.Collections.Generic;

namespace NorsaVio
{
    /// <summary>
    /// The log lines the logs panel lists; static, so they outlive a scene reload.
    /// </summary>
    public static class LoggingManager
    {
        public static readonly List<string> ListLogs = new List<string>();

        public static void AddLog(string log) => ListLogs.Add(log);
    }
}
