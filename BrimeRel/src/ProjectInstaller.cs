using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace BrimeRel
{
    /// <summary>
    /// Registers the service with the service manager for "--install" and removes it for
    /// "--uninstall" (ManagedInstallerClass finds this class by its RunInstaller attribute).
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private ServiceProcessInstaller serviceProcessInstaller;
        private ServiceInstaller serviceInstaller;

        public ProjectInstaller()
        {
            IDComponent.AppResource.ResourceDictionary.Resources.LoadResources(1);
            serviceProcessInstaller = new ServiceProcessInstaller();
            serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
            serviceInstaller = new ServiceInstaller();
            serviceInstaller.ServiceName = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("ServiceName");
            serviceInstaller.DisplayName = serviceInstaller.ServiceName;
            serviceInstaller.StartType = ServiceStartMode.Automatic;
            Installers.AddRange(new Installer[] { serviceProcessInstaller, serviceInstaller });
        }
    }
}
