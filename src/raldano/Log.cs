/*
 * Static logger with four levels: d, i and w are dropped when log_level is above their own level,
 * and e always passes. Each prints through Debug.Log, and each level except d also appends to
 * report.log under the persistent data path while ENABLE_FILE_LOG is set.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
// Log.e() => UnityEngine.Debug.Log()

namespace raldano
{
    public class Log
    {
        public enum LogLevel { Debug, Info, Warning, Error }
        public static bool ENABLE_FILE_LOG = true;
        /// <summary>
        /// The default of Info silences d until the level is lowered to Debug.
        /// </summary>
        public static LogLevel log_level = LogLevel.Info;
        private static StreamWriter log_stream = null;
        private static string LOG_PATH{
            get { return Application.persistentDataPath + "/report.log"; }
        }
        
        public static void d(object o)
        {
            if (log_level > LogLevel.Debug)
                return;

            UnityEngine.Debug.Log(o);
        }

        public static void i(object o)
        {
            if (log_level > LogLevel.Info)
                return;

            UnityEngine.Debug.Log(o);

            if (ENABLE_FILE_LOG)
                file_Log(o);
        }

        public static void w(object o)
        {
            if (log_level > LogLevel.Warning)
                return;

            UnityEngine.Debug.Log(o);
            if (ENABLE_FILE_LOG)
                file_Log(o);
        }

        public static void e(object o)
        {
            UnityEngine.Debug.Log(o);
            if (ENABLE_FILE_LOG)
                file_Log(o);
        }

        static void file_Log(object o)
        {
            StreamWriter sw =  open();
            sw.WriteLine(o.ToString());
            sw.Flush();
        }

        /// <summary>
        /// Opens the file once, in append mode, and reuses it; file_Log flushes each line so it
        /// reaches the file without waiting for close.
        /// </summary>
        static StreamWriter open()
        {
            if (log_stream == null)
            {
                log_stream = new StreamWriter(LOG_PATH, true, System.Text.Encoding.UTF8);
            }
            return log_stream;
        }

        public static void clear()
        {
            try
            {
                close();
                // Any failure while closing or deleting is swallowed.
                File.Delete(LOG_PATH);

            }
            catch (Exception e)
            {

            }
                
        }

        public static void close()
        {
            if (log_stream != null)
                log_stream.Close();
            // Clearing the field makes the next write reopen the file.
            log_stream = null;
        }
    }
}
