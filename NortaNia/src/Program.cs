/*
 * Runs the app as a single instance: a named mutex guards startup, and only the first instance
 * builds the shared logger, makes sure the data folder exists and shows the main form. Exceptions
 * from the UI thread and from other threads both reach that logger.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using NortaNia.Properties;
using System.IO;
using NortaNia.Utilities;
using System.Threading;

namespace NortaNia
{
    static class Program
    {

        public static ExceptionLogger logger;

        private static string appGuid = "c0a76b5a-12ab-45c5-b9d9-d693faa6e7b9";
        /// <summary>
        /// Point d'entrée principal de l'application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            bool createdNew = true;
            // The UI culture comes from the saved Language setting and is set before any form
            // exists, so forms load resources in that language.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(Settings.Default.Language);


            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);

            // Gestionnaire des exceptions pas les threads pour l'UI
            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                var exception = (Exception)args.ExceptionObject;
                logger.LogException(exception, "", "");
            };

            // createdNew is false when another process already holds this name, so a second launch
            // skips the block and exits at once.
            using (var mutex = new Mutex(true, appGuid, out createdNew))
            {
                if (createdNew)
                {
                    logger = new ExceptionLogger();

                    logger.NotificationType = NotificationType.Silent;
                    // Each logged exception goes to a local text file and also to the web endpoint
                    // built from UrlApi.
                    logger.AddLogger(new TextFileLogger());
                    logger.AddLogger(new WebsiteLogger()
                    {
                        QueryString = "log={0}",
                        Url = Settings.Default.UrlApi + "store/logs"
                    });

                    if (!Directory.Exists(Application.UserAppDataPath + @"\data"))
                    {


                        Directory.CreateDirectory(Application.UserAppDataPath + @"\data");
                    }

                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    // Run blocks until the main form closes, so the mutex stays held for the whole
                    // session.
                    Application.Run(new MainFrm());
                }
            }
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            logger.LogException(e.Exception, "", "");
        }
    }
}
