/*
 * Registers the program as a Windows service when run by the .NET installer tooling and starts it
 * once installation completes. The constructor builds a process installer and a service installer
 * and hooks AfterInstall, whose handler starts the service under the same name the service
 * installer registered.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;

namespace POPconService
{
    /// <summary>
    /// RunInstaller(true) makes the installer utility create this class during install and
    /// uninstall.
    /// </summary>
    [RunInstaller(true)]
    public class PServiceInstaller : System.Configuration.Install.Installer
    {
        private IContainer components = null;

        public PServiceInstaller()
        {
            POPconLogWriter.debuglog("PServiceInstaller start");

            try
            {
                System.ServiceProcess.ServiceProcessInstaller spInstaller = new System.ServiceProcess.ServiceProcessInstaller();
                System.ServiceProcess.ServiceInstaller sInstaller = new System.ServiceProcess.ServiceInstaller();

                // LocalSystem is a built-in account with no password, so Username and Password
                // stay null.
                spInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
                spInstaller.Username = null;
                spInstaller.Password = null;

                sInstaller.DisplayName = "POPcon service";
                sInstaller.Description = "Downloads emails from POP3 and IMAP servers and forwards to a local Exchange server";
                // Automatic start makes the service control manager start the service at boot.
                sInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
                sInstaller.ServiceName = "POPconService";

                this.Installers.Add(spInstaller);
                this.Installers.Add(sInstaller);
                this.AfterInstall += new InstallEventHandler(ServiceInstaller_AfterInstall);
            }
            catch (Exception e)
            {
                POPconLogWriter.debuglog("Exception in PServiceInstaller:\n" + e.ToString());
            }
        }

        private void ServiceInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            POPconLogWriter.debuglog("ServiceInstaller_AfterInstall:");

            try
            {
                // This name must equal the ServiceName set above or the controller cannot find the
                // service; a failed start is only logged and does not undo the installation.
                System.ServiceProcess.ServiceController sc = new System.ServiceProcess.ServiceController("POPconService");
                sc.Start();
            }
            catch (Exception ex)
            {
                POPconLogWriter.debuglog("Exception in ServiceInstaller_AfterInstall:\n" + ex.ToString());
            }

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
