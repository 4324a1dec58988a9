/*
 * Writes timestamped log lines for the wrappers to one file per process, under a MediaCorelog
 * folder in the current directory. The file is named log plus the date of first use, formatted
 * yyyy-MM-dd with no extension. It is opened in append mode and kept for the life of the
 * singleton, so a process running past midnight keeps writing to the first day's file.
 */
using System;
using System.IO;

namespace MediaCoreWapper
{
    class MessageLogger : IDisposable
    {
        public enum MessageLevel { Normal, Warnning, Error }
        private static MessageLogger instance = null;

        private static object _lock = new object();
        StreamWriter sw;
        private MessageLogger()
        {
            String dir = Environment.CurrentDirectory + @"/MediaCorelog";
            Directory.CreateDirectory(dir);
            String path = dir + @"/log" + DateTime.Now.ToString("yyyy-MM-dd");
            sw = new StreamWriter(path, true);
        }

        static public MessageLogger GetInstance()
        {
            if (instance == null)
            {
                lock (_lock)
                {
                    if (instance == null)
                        instance = new MessageLogger();
                }
            }
            return instance;
        }

        public void  LogMessage(string module, string msg, MessageLevel level =  MessageLevel.Normal)
        {           
            // Each line reads [yyyy-MM-dd HH:mm:ss.fff] [module] [level] message, and the Flush
            // after every line leaves nothing buffered in the writer.
            String text = String.Format("[{0}] [{1}] [{2}] {3}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), module, level.ToString(), msg);
            sw.WriteLine(text);
            sw.Flush();
        }

        #region IDisposable Support
        private bool disposedValue = false; // 要检测冗余调用

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (sw != null)
                    sw.Close();
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
