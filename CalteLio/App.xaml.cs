/*
 * Lets only one copy of the app run unless it is launched with a first argument of Restart, then
 * sets up process-wide services. When another instance is found, MultProcessUtil decides whether
 * this process exits or the old one is killed. Startup then opens a daily log writer and hooks
 * UI-thread unhandled exceptions so that they are appended to it. It also initializes
 * DispatcherHelper, raises the HTTP connection limit and loads language files. OnExit closes the
 * writer.
 */
using CalteLio.Manager;
using System;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Windows;

namespace CalteLio
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Stays null if startup exits early, which is why both users check it.
        /// </summary>
        StreamWriter sw;
        protected override void OnStartup(StartupEventArgs e)
        {
            Process lastinstanceProcess = MultProcessUtil.RunningInstance();
            if (null != lastinstanceProcess)
            {
                //检查并处理正在运行的实例 
                if (null == e.Args || e.Args.Length==0 ||!e.Args[0].Equals("Restart"))
                {
                    // True ends this process; false kills the older instance so this one
                    // continues.
                    if (MultProcessUtil.HandleRunningInstance(lastinstanceProcess))
                    {
                        // 用户取消执行
                        Environment.Exit(0);
                        return;
                    }
                    else
                    {
                        lastinstanceProcess.Kill();
                    }
                }
                
            }

            this.DispatcherUnhandledException += App_DispatcherUnhandledException;

            // Name is log plus the date in yyyy-MM-dd form, with no extension; append mode makes
            // all runs on one day share the file.
            string file = Environment.CurrentDirectory + "/log" + DateTime.Now.ToString("yyyy-MM-dd");
        
            sw = new StreamWriter(file, true);

            DispatcherHelper.Initialize();

            //修改WebClient并发数
            ServicePointManager.DefaultConnectionLimit = 200;

            LanguageHelper.GetInstance().LoadLanguageFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language"));
        }

        /// <summary>
        /// 程序异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            if (sw != null)
            {
                // Handled is never set, so WPF's default unhandled-exception behavior still
                // follows this logging.
                sw.WriteLine(DateTime.Now.ToLongTimeString() +
                    "[Exception]:" + e.Exception.ToString() +
                    " [Message]:" + e.Exception.Message +
                    " [StackTrace]:" + e.Exception.StackTrace);
                sw.Flush();
            }
        }


        protected override void OnExit(ExitEventArgs e)
        {
            if (sw != null)
            {
                sw.Close();
            }
        }

    }
}
