/*
 * Runs as a Windows service or installs or removes it, depending on the command line. With no
 * arguments, Main hands control to the service control manager, which runs VEServiceController.
 * With exactly one argument, INSTALL installs and then starts the service named "VExpressService",
 * and UNINSTALL stops it and then removes it; any other argument count does nothing. Exceptions
 * that escape these paths are written to the Windows event log, and unhandled exceptions on other
 * threads go to HelperFunctions.LogException.
 */
using System;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Diagnostics;
using BrivaTia.Helpers;
using VPNExpresUpdater.Helpers;
using VPNExpresUpdater;

namespace NortaNiaService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // The handlers are attached before any work starts, so failures during service startup
            // or setup also reach them.
            System.Windows.Forms.Application.SetUnhandledExceptionMode(System.Windows.Forms.UnhandledExceptionMode.CatchException);
            System.Windows.Forms.Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            try
            {
                //Service Start
                if (args.Length == 0)
                {
                    ServiceBase.Run(new ServiceBase[]
                    { 
	                    new VEServiceController()
                    });
                }
                else if (args.Length == 1)
                {
                    RunSetup(args);                    
                }
            }
            catch (Exception ex)
            {
                // Errors from the service run or from setup are logged here with event ID 0.
                string ServiceEventLogSourceName = "VExpressService";

                if (!EventLog.SourceExists(ServiceEventLogSourceName))
                {
                    EventLog.CreateEventSource(ServiceEventLogSourceName, "Application");
                }
                // Use this to log errors that occur before the TraceListener is properly setup.
                EventLog.WriteEntry(ServiceEventLogSourceName, ex.ToString(), EventLogEntryType.Error, 0);
            }
        }

        /// <summary>
        /// Runs the setup, exists the code if already installed
        /// </summary>
        private static void RunSetup(string[] args)
        {
            // Main calls this only when there is exactly one argument, so args[0] always exists;
            // the comparison ignores case.
            string Mode = args[0];
            if (Mode.Equals("INSTALL", StringComparison.InvariantCultureIgnoreCase))
            {
                // Running INSTALL when the service is already installed does nothing.
                if (HelperFunctions.IsServiceInstalled("VExpressService"))
                    return;

                // The same installer call removes the service when passed true in the UNINSTALL
                // branch.
                OpenVPNManagerServiceInstaller.Install(false);
                StartService();
            }
            else if (Mode.Equals("UNINSTALL", StringComparison.InvariantCultureIgnoreCase))
            {
                if (!HelperFunctions.IsServiceInstalled("VExpressService"))
                    return;

                // The service is stopped before it is removed.
                StopService();
                OpenVPNManagerServiceInstaller.Install(true);
            }
        }
        public static void StartService()
        {
            try
            {
                using (ServiceController sc = new ServiceController("VExpressService"))
                {
                    // The service is started only from Stopped. A failure to start, or a start
                    // that takes longer than 10 seconds, is swallowed by the empty catch.
                    if (sc.Status == ServiceControllerStatus.Stopped)
                    {
                        sc.Start();
                        sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
                    }
                }
            }
            catch (Exception) { }
        }
        public static void StopService()
        {
            using (ServiceController sc = new ServiceController())
            {
                sc.ServiceName = "VExpressService";
                // Only a Running service is stopped. A timeout from the 60-second wait is not an
                // InvalidOperationException, so it reaches Main's catch block.
                if (sc.Status == ServiceControllerStatus.Running)
                {
                    try
                    {
                        sc.Stop();
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(60));                    
                    }
                    catch (System.InvalidOperationException)
                    {
                    }
                }
            }
        }

        #region App Callbacks

        private static void Application_ThreadException(object sender,
                                  System.Threading.ThreadExceptionEventArgs e)
        {
            HelperFunctions.LogException(e.Exception, "", false);
        }

        private static void CurrentDomain_UnhandledException(object sender,
                                                          UnhandledExceptionEventArgs e)
        {
            HelperFunctions.LogException((Exception)e.ExceptionObject, "", false);
        }
        #endregion
    }
}
