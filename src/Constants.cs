namespace Allabex.WindowsServiceManager
{
    /// <summary>
    /// Константы программы.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// Папка .NET Framework 4 относительно папки Windows.
        /// </summary>
        public const string dotNetFrameworkDir = "Microsoft.NET\\Framework\\v4.0.30319\\";

        public const string installUtilFile = "InstallUtil.exe";

        /// <summary>
        /// Программа инсталляции относительно папки программы. The separator is the system's: Mono
        /// takes the folder of a program started by a path with a backslash for the parent folder.
        /// </summary>
        public static readonly string installUtilPath = System.IO.Path.Combine("InstallUtil", installUtilFile);

        /// <summary>
        /// Папка сервисов относительно Program Files.
        /// </summary>
        public const string defaultServicesDir = "Allabex";
    }
}
