/*
 * Checks that the shared logger, once its level is set, writes an error line to the hourly log
 * file but leaves out the debug line.
 */
using System;
using System.IO;
using BkLogger;
using Xunit;

namespace STMiddleBoxLabel.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void ErrorLevelWritesErrorAndSkipsDebug()
        {
            Logger logger = Logger.Instance;
            string logFile = Environment.CurrentDirectory + "\\Logs\\" + DateTime.Now.ToString("yyyyMMdd-HH") + ".log";
            // A fresh mark stops lines from earlier runs in the same file from affecting the
            // asserts.
            string mark = Guid.NewGuid().ToString();

            logger.SetLogLevel(8);
            logger.Error("error " + mark);
            logger.Debug("debug " + mark);

            string text = File.ReadAllText(logFile);
            Assert.Contains("[Error] error " + mark, text);
            Assert.DoesNotContain("debug " + mark, text);
        }
    }
}
