/*
 * Writes error entries to the log4net logger named after the given type. One overload attaches an
 * exception, and the other logs a plain message, both at Error level.
 */
using System;
using log4net;
using log4net.Config;
using System.Windows;

namespace GCS.Models
{
    public class LogHelper
    {
        public static void WriteLog(Type t, Exception ex)
        {
            ILog log = LogManager.GetLogger(t);
            log.Error("Error", ex);
        }

        public static void WriteLog(Type t, string msg)
        {
            ILog log = LogManager.GetLogger(t);
            log.Error(msg);
        }
    }
}
