// Stand-in for the .NET Framework's InstallUtil.exe, whose service installers need the Windows
// Service Control Manager: "InstallUtil path" registers the services that the assembly's
// [RunInstaller(true)] installers describe, "InstallUtil /u path" removes them, both in the SCM's
// registry key HKLM\SYSTEM\CurrentControlSet\Services. Exits 0 on success, -1 on any failure.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using Microsoft.Win32;

namespace InstallUtil
{
    static class Program
    {
        private const string servicesKey = "SYSTEM\\CurrentControlSet\\Services\\";

        static int Main(string[] args)
        {
            try
            {
                // Takes exactly one assembly path, with /u before it for removal; the real
                // InstallUtil also accepts several assemblies and options such as /LogFile.
                bool uninstall = args.Length == 2 && args[0].Equals("/u", StringComparison.OrdinalIgnoreCase);
                if (args.Length != (uninstall ? 2 : 1))
                    throw new ArgumentException("Использование: InstallUtil [/u] путь_к_сборке");

                string path = System.IO.Path.GetFullPath(args[args.Length - 1]);
                // The installers are only read, never run: unlike the real tool, there is no
                // Install or Uninstall call, rollback, log or service account.
                List<ServiceInstaller> serviceInstallers = Assembly.LoadFrom(path).GetTypes()
                    .Where(t => typeof(Installer).IsAssignableFrom(t) && !t.IsAbstract)
                    .Where(t => t.GetCustomAttributes(typeof(RunInstallerAttribute), false)
                        .Cast<RunInstallerAttribute>().Any(a => a.RunInstaller))
                    .SelectMany(t => Flatten((Installer)Activator.CreateInstance(t)))
                    .OfType<ServiceInstaller>().ToList();
                if (serviceInstallers.Count == 0)
                    throw new InvalidOperationException("В сборке нет установщиков сервисов: " + path);

                foreach (ServiceInstaller si in serviceInstallers)
                {
                    if (uninstall)
                    {
                        Registry.LocalMachine.DeleteSubKeyTree(servicesKey + si.ServiceName);
                    }
                    else
                    {
                        if (Registry.LocalMachine.OpenSubKey(servicesKey + si.ServiceName) != null)
                            throw new InvalidOperationException("Сервис уже существует: " + si.ServiceName);
                        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(servicesKey + si.ServiceName))
                        {
                            key.SetValue("ImagePath", "\"" + path + "\"");
                            key.SetValue("DisplayName", si.DisplayName ?? si.ServiceName);
                            key.SetValue("Description", si.Description ?? "");
                        }
                    }
                    Console.WriteLine("{0}: {1}", uninstall ? "Удалён" : "Установлен", si.ServiceName);
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                return -1;
            }
        }

        private static IEnumerable<Installer> Flatten(Installer installer)
        {
            return new[] { installer }.Concat(installer.Installers.Cast<Installer>().SelectMany(Flatten));
        }
    }
}
