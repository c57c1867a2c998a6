/*
 * Holds one row of the service list: a ServiceController plus names, description, file paths and
 * address, all set by the code that fills the list; Brief is Name again.
 */
using System.ServiceProcess;

namespace Allabex.WindowsServiceManager
{
    /// <summary>
    /// Сведения о сервисе.
    /// </summary>
    public class ServiceInfo
    {
        public ServiceController Controller { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string DisplayName { get; set; }

        public string FileName { get; set; }

        public string ConfigFileName { get; set; }

        public string Address { get; set; }

        /// <summary>
        /// Собственное имя сервиса.
        /// </summary>
        public string Brief
        {
            get { return Name; }
        }

        public ServiceControllerStatus Status
        {
            // Needs Controller to be set first, and reads through it on each access.
            get { return Controller.Status; }
        }

        public bool IsVisual { get; set; }
    }
}
