/*
 * Console logger shared through one lazily created instance; each message prints as "[tag]
 * message" when the current level lets it through. Lower levels are more verbose, and MUTE (1000)
 * silences all three methods.
 */
using System;

namespace GCS.General
{
    public class Logger
    {
        private static Logger instance;
        public static String LANGUAGE_GENERATOR = "LanGen";
        public static int LOG_DEBUG = 0;
        public static int LOG_INFO = 1;
        public static int LOG_ERROR = 2;
        public static int MUTE = 1000;

        private int currentLevel = LOG_DEBUG;
        private Logger()
        {

        }

        public static Logger Instance
        {
            get
            {
                // Created on first access.
                if (instance == null)
                {
                    instance = new Logger();
                }
                return instance;
            }
        }

        public void logDebug(String tag, String message)
        {
            // Debug lines print only at exactly LOG_DEBUG.
            if (currentLevel != LOG_DEBUG)
                return;
            Console.WriteLine("[" + tag + "] " + message);
        }
        public void logInfo(String tag, String message)
        {
            // Info prints at levels 0 and 1; error prints at levels 0 to 2.
            if (currentLevel > LOG_INFO)
                return;
            Console.WriteLine("[" + tag + "] " + message);
        }
        public void logError(String tag, String message)
        {
            if (currentLevel > LOG_ERROR)
                return;
            Console.WriteLine("[" + tag + "] " + message);
        }

        public int CurrentLevel { get => currentLevel; set => currentLevel = value; }
    }
}
