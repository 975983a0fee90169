/*
 * Registers the service program with Windows through the standard installer classes: the
 * constructor lists a process installer and a service installer, and Install runs them against
 * this assembly.
 */
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace VPNExpresUpdater.Helpers
{
    /// <summary>
    /// Registers the service program as the automatic service VExpressService, running as
    /// LocalSystem.
    /// </summary>
    [RunInstaller(true)]
    public class OpenVPNManagerServiceInstaller : Installer
    {
        public OpenVPNManagerServiceInstaller()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller
            {
                ServiceName = "VExpressService",
                DisplayName = "VExpressService",
                StartType = ServiceStartMode.Automatic
            });
        }

        public static void Install(bool uninstall)
        {
            // UseNewContext gives the run its own install context, and the null argument passes no
            // command-line options.
            using (var installer = new AssemblyInstaller(typeof(OpenVPNManagerServiceInstaller).Assembly, null) { UseNewContext = true })
            {
                var state = new Hashtable();
                if (uninstall)
                {
                    installer.Uninstall(state);
                }
                else
                {
                    installer.Install(state);
                    // Commit runs only once Install has returned without throwing, with the same
                    // state table Install filled.
                    installer.Commit(state);
                }
            }
        }
    }
}
