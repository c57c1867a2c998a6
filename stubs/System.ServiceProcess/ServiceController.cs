// Stand-in for the Windows Service Control Manager (SCM), with only what the program calls.
// Its database is the SCM's own registry key HKLM\SYSTEM\CurrentControlSet\Services; a service is
// run with mono-service, whose lock file holds the pid of the running service.
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    /// <summary>
    /// The base type of a service; the program only compares types with it.
    /// </summary>
    public class ServiceBase
    {
    }

    public class ServiceController
    {
        private const string servicesKey = "SYSTEM\\CurrentControlSet\\Services";

        private ServiceController(string serviceName, string displayName)
        {
            ServiceName = serviceName;
            DisplayName = displayName;
        }

        public string ServiceName { get; private set; }

        public string DisplayName { get; private set; }

        public ServiceControllerStatus Status
        {
            get { return Pid() != null ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped; }
        }

        public static ServiceController[] GetServices()
        {
            using (RegistryKey services = Registry.LocalMachine.OpenSubKey(servicesKey))
            {
                if (services == null) return new ServiceController[0];
                // Ordered by name, as the SCM lists them.
                return services.GetSubKeyNames().OrderBy(name => name).Select(name =>
                {
                    using (RegistryKey key = services.OpenSubKey(name))
                        return new ServiceController(name, (string)key.GetValue("DisplayName", name));
                }).ToArray();
            }
        }

        /// <summary>
        /// Runs the service's ImagePath with mono-service. Mono's registry gives key names in lower
        /// case and mono-service's -n: is case sensitive, so the first service that the file
        /// defines is run.
        /// </summary>
        public void Start()
        {
            if (Status != ServiceControllerStatus.Stopped)
                throw new InvalidOperationException(String.Format("Служба {0} уже запущена.", ServiceName));

            string imagePath;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(servicesKey + "\\" + ServiceName))
                imagePath = key == null ? null : (string)key.GetValue("ImagePath");
            if (String.IsNullOrEmpty(imagePath))
                throw new InvalidOperationException(String.Format("Служба {0} не установлена.", ServiceName));

            // mono-service refuses to start while a lock file is left from a process that has ended.
            File.Delete(LockFile);
            ProcessStartInfo startInfo = new ProcessStartInfo("mono-service",
                String.Format("-l:\"{0}\" {1}", LockFile, imagePath));
            startInfo.UseShellExecute = false;
            // Mono looks in the working directory for assemblies, where the SCM's stand-in may lie.
            startInfo.WorkingDirectory = Path.GetDirectoryName(imagePath.Replace("\"", ""));
            Process.Start(startInfo).WaitForExit();
            WaitFor(() => Pid() != null);
        }

        /// <summary>
        /// Ends the service as mono-service expects: SIGTERM to the pid in its lock file.
        /// </summary>
        public void Stop()
        {
            int? pid = Pid();
            if (pid == null)
                throw new InvalidOperationException(String.Format("Служба {0} не запущена.", ServiceName));

            ProcessStartInfo startInfo = new ProcessStartInfo("kill", "-TERM " + pid);
            startInfo.UseShellExecute = false;
            Process.Start(startInfo).WaitForExit();
            WaitFor(() => !Directory.Exists("/proc/" + pid));
        }

        /// <summary>
        /// Waits, as the SCM does for a service's answer, at most ten seconds.
        /// </summary>
        private static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++) Threading.Thread.Sleep(100);
        }

        private string LockFile
        {
            get { return Path.Combine(Path.GetTempPath(), ServiceName + ".lock"); }
        }

        /// <summary>
        /// The pid of the service's running process, or null when it does not run.
        /// </summary>
        private int? Pid()
        {
            int pid;
            try
            {
                if (!Int32.TryParse(File.ReadAllText(LockFile).Trim(), out pid)) return null;
            }
            catch (IOException) { return null; }
            return Directory.Exists("/proc/" + pid) ? pid : (int?)null;
        }
    }
}
