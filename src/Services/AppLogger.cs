/*
 * Writes each line to the Unity console and also keeps it in LoggingManager.
 */
using UnityEngine;

namespace NorsaVio.Services
{
    public class AppLogger : IAppLogger
    {
        public void Log(string message)
        {
            Debug.Log(message);
            LoggingManager.AddLog(message);
        }
    }
}
