/*
 * Writes timestamped, level-tagged lines to an hourly-named file and to the console through one
 * shared instance. The instance is built on first access, and its constructor fixes the file path
 * once from the current directory and the hour at that moment. Later lines keep going to that same
 * file even after the hour changes. Each public level method tests one bit of a mask before
 * handing the tagged text to Log.
 */
using System;
using System.IO;

namespace BkLogger
{
    public sealed class Logger
    {
        static readonly Logger _instance = new Logger();

        string LogFile;

        public static Logger Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Bit 0 is Debug, bit 1 Info, bit 2 Warn and bit 3 Error. The default value 15 enables all
        /// four.
        /// </summary>
        int LogLevel = ((1 << 0) | (1 << 1) | (1 << 2) | (1 << 3)); // all trace

        static Logger()
        {
        }

        private Logger()
        {
            Create();
        }

        private bool Create()
        {
            string pathLogs = System.Environment.CurrentDirectory + "\\Logs";



            // The name comes from the date and hour at construction, so a first use during hour 14
            // gives a file name ending in -14.log.
            LogFile = pathLogs + "\\" + DateTime.Now.ToString("yyyyMMdd-HH") + ".log";
            FileInfo logFileInfo = new FileInfo(LogFile);
            DirectoryInfo logFileDir = new DirectoryInfo(pathLogs);
            // The Hidden attribute is set only when the folder is created here. An existing folder
            // keeps its attributes.
            if (!logFileDir.Exists)
            {
                logFileDir.Create();

                // set the attributes of the new directory.
                if ((logFileDir.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                {
                    logFileDir.Attributes |= FileAttributes.Hidden;
                }
                logFileDir = new DirectoryInfo(pathLogs);
            }

            return true;
        }

        /// <summary>
        /// Replaces the whole mask: SetLogLevel(12) enables only Warn and Error, and 0 silences all
        /// output.
        /// </summary>
        public void SetLogLevel(int level)
        {
            LogLevel = level;
        }

        public void Debug(string log)
        {
            if ((LogLevel & (1 << 0)) == (1 << 0))
            {
                Log("[Debug] " + log);
            }
        }

        public void Info(string log)
        {
            if ((LogLevel & (1 << 1)) == (1 << 1))
            {
                Log("[Info] " + log);
            }
        }

        public void Warn(string log)
        {
            if ((LogLevel & (1 << 2)) == (1 << 2))
            {
                Log("[Warn] " + log);
            }
        }

        public void Error(string log)
        {
            if ((LogLevel & (1 << 3)) == (1 << 3))
            {
                Log("[Error] " + log);
            }
        }

        /// <summary>
        /// Opens the file in append mode for each line and closes it again. Any failure, such as a
        /// locked file, is swallowed, so logging never throws to callers and that line is lost.
        /// </summary>
        private void Log(string log)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(LogFile, true))
                {
                    string logLine = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + log;

                    sw.WriteLine(logLine);

                    Console.WriteLine(logLine);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
