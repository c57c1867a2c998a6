/*
 * A minimal service for the tests, with an installer that InstallUtil finds through
 * RunInstaller(true) and whose child ServiceInstaller names the service.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Allabex.WCF.SampleService
{
    public class SampleService : ServiceBase
    {
        public SampleService()
        {
            // Matches the ServiceInstaller's ServiceName, which InstallUtil uses as the service's
            // registry key.
            ServiceName = "Allabex.WCF.SampleService";
        }

        static void Main()
        {
            Run(new SampleService());
        }
    }

    [RunInstaller(true)]
    public class SampleServiceInstaller : Installer
    {
        public SampleServiceInstaller()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller
            {
                ServiceName = "Allabex.WCF.SampleService",
                DisplayName = "Allabex.WCF.SampleService",
                Description = "Тестовый сервис Allabex"
            });
        }
    }
}
