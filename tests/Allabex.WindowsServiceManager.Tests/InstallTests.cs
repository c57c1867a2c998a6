/*
 * Drives the install and uninstall commands through their dialogs. Install presets the form's
 * OpenFileDialog, clicks the toolbar button and, while the click runs, a timer presses Open on the
 * file dialog and answers OK to each message box, returning their texts. Uninstall is answered
 * through Answer in order, and each result is read back from the bound list that the form's
 * refresh fills.
 */
using System.Collections.Generic;
using System.IO;
using System.ServiceProcess;
using System.Windows.Forms;
using Xunit;

namespace Allabex.WindowsServiceManager.Tests
{
    public class InstallTests : Harness
    {
        private string initialDirectory;

        /// <summary>
        /// Presses "Инсталлировать сервис", chooses the file in the dialog and answers OK.
        /// </summary>
        private List<string> Install(string file)
        {
            OpenFileDialog dialog = Field<OpenFileDialog>("serviceFileDialog");
            List<string> texts = new List<string>();
            dialog.FileName = file;
            WhileModal(() => Click("tbiServiceAdd"), form =>
            {
                // A modal form other than the file dialog's own form is a message box; for the
                // dialog, its initial folder is recorded before Open accepts the preset FileName.
                if (form != Private(dialog, typeof(FileDialog), "form")) return AnswerBox(form, texts, DialogResult.OK);
                initialDirectory = dialog.InitialDirectory;
                ((Button)Private(dialog, typeof(FileDialog), "openSaveButton")).PerformClick();
                return true;
            });
            return texts;
        }

        [Fact]
        public void InstallsTheChosenService()
        {
            Assert.Equal(new[] { "Сервис 'Allabex.WCF.SampleService' успешно установлен." }, Install(SampleExe));
            Assert.Equal(Directory.GetParent(Application.StartupPath).FullName, initialDirectory);
            Assert.True(WaitFor(() => Services.Count == 1));
            Assert.Equal("http://localhost:8731/SampleService/", Services[0].Address);
            Assert.Equal(ServiceControllerStatus.Stopped, Services[0].Status);
        }

        [Fact]
        public void RefusesAListedService()
        {
            RegisterSample(Path.Combine(Dir, "elsewhere.exe"));
            string text = Assert.Single(Install(SampleExe));
            Assert.Contains("Сервис 'Allabex.WCF.SampleService' уже установлен.", text);
            // The registered entry is left as it was: its file is still elsewhere.exe.
            Assert.EndsWith("elsewhere.exe", Services[0].FileName);
        }

        [Fact]
        public void WarnsWhenNoInstallerIsFound()
        {
            Settings["SERVICE_INSTALLER"] = "";
            Assert.Equal(new[] { "Не найдена инсталляционная программа: InstallUtil.exe." },
                Answer(() => Click("tbiServiceAdd"), DialogResult.OK));
        }

        [Fact]
        public void UninstallStopsAndRemovesTheServiceAfterTwoYes()
        {
            RegisterSample(SampleExe);
            Click("tbiServiceStartStop");
            Assert.True(WaitFor(() => Services[0].Status == ServiceControllerStatus.Running));

            ServiceController sample = Services[0].Controller;
            // No to the first question leaves the service listed and running.
            Assert.Single(Answer(() => Click("cmiServiceDelete"), DialogResult.No));
            Assert.True(WaitFor(() => Services.Count == 1 && Services[0].Status == ServiceControllerStatus.Running));

            // Two confirmations, then the result box; texts[2] is the result text, compared
            // ignoring case since Mono's registry gives key names in lower case.
            List<string> texts = Answer(() => Click("cmiServiceDelete"), DialogResult.Yes, DialogResult.Yes, DialogResult.OK);
            Assert.Equal("Сервис 'allabex.wcf.sampleservice' успешно деинсталлирован.", texts[2], true);
            Assert.True(WaitFor(() => Services.Count == 0));
            // The controller kept from before removal still reads the lock file, so Stopped shows
            // that the process ended.
            Assert.Equal(ServiceControllerStatus.Stopped, sample.Status);
        }
    }
}
