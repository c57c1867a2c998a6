/*
 * Checks the information and connection-settings commands on the registered sample service: the
 * information box's text, and the editor being started on the service's .config file.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Allabex.WindowsServiceManager.Tests
{
    public class ServiceCommandTests : Harness
    {
        private string ShowInformation(string imagePath)
        {
            RegisterSample(imagePath);
            return Assert.Single(Answer(() => Click("cmiServiceInfo"), DialogResult.OK));
        }

        [Fact]
        public void InformationIsReadFromTheServiceFile()
        {
            string text = ShowInformation(SampleExe);
            Assert.Contains("Описание: Тестовый сервис\n", text);
            Assert.Contains("Версия: 1.2.3.4\n", text);
            Assert.Contains("Разработчик: Allabex Test\n", text);
            Assert.Contains("Права: © Allabex Test\n", text);
            Assert.Contains("Расположение: \n" + SampleExe, text);
        }

        [Fact]
        public void InformationWithoutVersion()
        {
            // With the .config file registered as the service file there is no version to read.
            Assert.Contains("Версия: Не определена\n", ShowInformation(SampleExe + ".config"));
        }

        [Fact]
        public void SettingsOpenTheConfigInTheEditor()
        {
            RegisterSample(SampleExe);
            Click("cmiServiceConnectionSettings");

            string pid = null;
            // Scans /proc for a process whose command line, arguments separated by NUL, holds the
            // editor's file with the config path as the next argument.
            Assert.True(WaitFor(() => (pid = Directory.GetDirectories("/proc").Select(Path.GetFileName).FirstOrDefault(p =>
            {
                try { return File.ReadAllText("/proc/" + p + "/cmdline").Contains("SvcConfigEditor.exe\0" + SampleExe + ".config"); }
                catch (IOException) { return false; }
            })) != null));
            // Kills the editor so its window does not outlive the test.
            Process.GetProcessById(int.Parse(pid)).Kill();
        }

        [Fact]
        public void SettingsWarnWhenNoEditorIsFound()
        {
            // An empty setting leaves the program without the editor path.
            Settings["SERVICE_CONFIG_EDITOR"] = "";
            RegisterSample(SampleExe);
            Assert.Equal(new[] { "Редактор настроек не найден." }, Answer(() => Click("cmiServiceConnectionSettings"), DialogResult.OK));
        }
    }
}
