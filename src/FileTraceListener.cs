/*
 * A trace listener that appends each message to a log file, creating the file's folder when it is
 * constructed; WriteLine adds a local timestamp with milliseconds in front. The static helpers
 * call Trace with a category such as Info, Error or LevelN, and that output reaches this listener
 * when it is registered.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace TeltaTia
{
    /// <summary>
    /// Writes the program's trace to a log file, one time-stamped line per message.
    /// </summary>
    public class FileTraceListener : TraceListener
    {
        /// <summary>
        /// Static, so every instance in the process serialises its appends on one lock rather than
        /// one lock per instance.
        /// </summary>
        private static readonly object WriteLock = new object();

        public FileTraceListener(string logFileName)
        {
            this.LogFileName = logFileName;
            Directory.CreateDirectory(Path.GetDirectoryName(logFileName));
        }

        public string LogFileName { get; private set; }

        public override void Write(string message)
        {
            lock (WriteLock)
            {
                File.AppendAllText(LogFileName, message);
            }
        }

        public override void WriteLine(string message)
        {
            // When Trace.WriteLine is given a category, the base listener has already put the
            // category in front of the message.
            Write(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}{2}", DateTime.Now, message, Environment.NewLine));
        }

        public static void WriteLineInfo(string format, params object[] args)
        {
            Trace.WriteLine(args.Length == 0 ? format : string.Format(format, args), "Info");
        }

        public static void WriteLine(string message, int level)
        {
            Trace.WriteLine(message, "Level" + level);
        }

        public static void WriteLineException(string message)
        {
            Trace.WriteLine(message, "Error");
        }
    }
}
