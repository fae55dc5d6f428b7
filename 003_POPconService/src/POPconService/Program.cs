/*
 * Entry point of the service process: it installs global exception handlers, sets the working
 * directory to the executable's folder so relative paths resolve there, and hands control to the
 * service runtime with one PService instance. Exceptions reaching the handlers are written to the
 * log file, and non-UI ones also to the Windows Application event log; if logging itself throws,
 * Application.Exit is called.
 */
using System;
using System.Threading;
using System.Net.Http;
using System.ServiceProcess;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Windows.Forms;
using Chilkat;
using Newtonsoft.Json;
using POPcon;

namespace POPconService
{
    static class Program
    {
        [System.Security.Permissions.SecurityPermission(
            System.Security.Permissions.SecurityAction.Demand,
            Flags = System.Security.Permissions.SecurityPermissionFlag.ControlAppDomain)]

        static void Main()
        {
            Application.ThreadException += new ThreadExceptionEventHandler(ThreadException);
            // CatchException sends UI-thread exceptions to ThreadException instead of the
            // unhandled-exception path; this mode must be set before any window is created.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            // Add the event handler for handling non-UI thread exceptions to the event. 
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            // set the current directory to where this application started
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            // ServiceBase.Run blocks until the service stops, so Main returns only at shutdown.
            ServiceBase[] ServicesToRun = new ServiceBase[] { new PService() };
            ServiceBase.Run(ServicesToRun);
        }

        public static void ThreadException(object sender, ThreadExceptionEventArgs t)
        {
            try
            {
                POPconLogWriter.debuglog("ThreadException:" + "\n" + t.Exception.Message + "\n\nStack Trace:\n" + t.Exception.StackTrace);
            }
            catch
            {
                Application.Exit();
            }
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Exception ex = (Exception)e.ExceptionObject;

                string msg = "An application error occurred in POPconService. " +
                             "Please contact support@seldenix.com with the following information:\n\n";

                // Creating an event source needs administrative rights; it is registered once
                // under the Application log and reused afterwards.
                if (!EventLog.SourceExists("POPconService")) EventLog.CreateEventSource("POPconService", "Application");
                EventLog eventLog = new EventLog { Source = "POPconService" };
                eventLog.WriteEntry(msg + ex.Message + "\n\nStack Trace:\n" + ex.StackTrace);

                POPconLogWriter.debuglog("Unhandled Exception:" + "\n" + ex.Message + "\n\nStack Trace:\n" + ex.StackTrace);
            }
            catch (Exception exception)
            {
                try
                {
                    POPconLogWriter.debuglog("Fatal Non-UI Error:" + "\n" + exception.Message + "\n\nStack Trace:\n" + exception.StackTrace);
                }
                finally
                {
                    // Exit sits in finally so it runs even when logging the secondary error
                    // throws.
                    Application.Exit();
                }
            }
        }
    }
}
