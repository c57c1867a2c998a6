/*
 * Checks the list, its counter and the start and stop commands. Each test starts with
 * Allabex.WCF.Other and the sample registered; RegisterSample waits for a count of one, so Other
 * is left out of the list.
 */
using System.ServiceProcess;
using System.Windows.Forms;
using Xunit;

namespace Allabex.WindowsServiceManager.Tests
{
    public class ServiceListTests : Harness
    {
        public ServiceListTests()
        {
            Register("Allabex.WCF.Other", SampleExe, "Не из семейства");
            RegisterSample(SampleExe);
        }

        [Fact]
        public void ListsTheFamilyWithAddressAndStatus()
        {
            ServiceInfo sample = Services[0];
            // Compared ignoring case: Mono's registry gives key names in lower case.
            Assert.Equal(SampleName, sample.Name, true);
            // The row's DisplayName equals the registry's Description value, not its DisplayName,
            // which Register sets to the name.
            Assert.Equal("Тестовый сервис Allabex", sample.DisplayName);
            Assert.Equal("Тестовый сервис", sample.Description);
            Assert.Equal("http://localhost:8731/SampleService/", sample.Address);
            Assert.Equal(ServiceControllerStatus.Stopped, sample.Status);
            Assert.Equal("из 1", Field<ToolStripLabel>("tbiCount").Text);
        }

        [Fact]
        public void StartsAndStopsTheSelectedService()
        {
            Click("tbiServiceStartStop");
            // The menu text and toolbar tooltip follow the status after the refresh.
            Assert.True(WaitFor(() => Services[0].Status == ServiceControllerStatus.Running
                && Field<ToolStripMenuItem>("cmiServiceStartStop").Text == "Остановить"));
            Assert.Equal("Остановить сервис", Field<ToolStripButton>("tbiServiceStartStop").ToolTipText);

            Click("cmiServiceStartStop");
            Assert.True(WaitFor(() => Services[0].Status == ServiceControllerStatus.Stopped
                && Field<ToolStripMenuItem>("cmiServiceStartStop").Text == "Запустить"));
            Assert.Equal("Запустить сервис", Field<ToolStripButton>("tbiServiceStartStop").ToolTipText);
        }

        [Fact]
        public void TheSelectedServiceOutlivesTheRefresh()
        {
            Register("Allabex.WCF.SecondService", SampleExe, "Второй сервис");
            Assert.True(WaitFor(() => Services.Count == 2));
            // Sorted by name, the list is SampleService, SecondService; position 1 selects
            // SecondService.
            Field<BindingSource>("serviceBindingSource").Position = 1;
            Register("Allabex.WCF.AService", SampleExe, "Новый сервис перед выбранным");
            // AService sorts first, so SecondService moves to index 2; the selection must follow
            // it there, not stay at index 1.
            Assert.True(WaitFor(() => Services.Count == 3));

            Click("tbiServiceStartStop");
            Assert.True(WaitFor(() => Services[2].Status == ServiceControllerStatus.Running));
            Assert.Equal("allabex.wcf.secondservice", Services[2].Name, true);
            // SampleService, now at index 1, was not started.
            Assert.Equal(ServiceControllerStatus.Stopped, Services[1].Status);
        }

        [Fact]
        public void StartsAndStopsAll()
        {
            Click("tbiStartAll");
            Assert.True(WaitFor(() => Services[0].Status == ServiceControllerStatus.Running));
            Click("tbiStopAll");
            Assert.True(WaitFor(() => Services[0].Status == ServiceControllerStatus.Stopped));
        }
    }
}
