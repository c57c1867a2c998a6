using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Allabex.WindowsServiceManager.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Allabex.WindowsServiceManager.Tests
{
    /// <summary>
    /// Each test gets a private registry with no services and a shown MainForm; services left
    /// running are stopped afterwards.
    /// </summary>
    public abstract class Harness : IDisposable
    {
        protected const string ServicesKey = "SYSTEM\\CurrentControlSet\\Services";
        protected const string SampleName = "Allabex.WCF.SampleService";
        protected static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        protected static readonly string SampleExe = Path.Combine(Dir, "SampleService", SampleName + ".exe");
        protected readonly MainForm Form;

        static Harness()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
        }

        protected Harness()
        {
            Registry.LocalMachine.DeleteSubKeyTree(ServicesKey, false);
            Registry.LocalMachine.CreateSubKey(ServicesKey).Close();
            // The test host's Application.StartupPath is its own folder, so the tools are given
            // through the program's settings.
            Settings["SERVICE_INSTALLER"] = Path.Combine(Dir, "InstallUtil", "InstallUtil.exe");
            Settings["SERVICE_CONFIG_EDITOR"] = Path.Combine(Dir, "SvcConfigEditor", "SvcConfigEditor.exe");
            Form = new MainForm();
            Form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            foreach (ServiceController sc in ServiceController.GetServices().Where(s => s.Status == ServiceControllerStatus.Running))
                sc.Stop();
            Form.Dispose();
        }

        /// <summary>
        /// Writes what the service's installer writes.
        /// </summary>
        protected static void Register(string name, string imagePath, string description)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ServicesKey + "\\" + name))
            {
                key.SetValue("ImagePath", "\"" + imagePath + "\"");
                key.SetValue("DisplayName", name);
                key.SetValue("Description", description);
            }
        }

        /// <summary>
        /// Registers the sample service as its installer does and waits until the list shows it.
        /// </summary>
        protected void RegisterSample(string imagePath)
        {
            Register(SampleName, imagePath, "Тестовый сервис Allabex");
            Assert.True(WaitFor(() => Services.Count == 1));
        }

        protected static SettingsBase Settings
        {
            get { return (SettingsBase)typeof(MainForm).Assembly.GetType("Allabex.WindowsServiceManager.Properties.Settings").GetProperty("Default").GetValue(null); }
        }

        protected T Field<T>(string name)
        {
            return (T)Private(Form, typeof(MainForm), name);
        }

        protected List<ServiceInfo> Services
        {
            get { return Field<BindingSource>("serviceBindingSource").List.Cast<ServiceInfo>().ToList(); }
        }

        protected void Click(string item)
        {
            Field<ToolStripItem>(item).PerformClick();
        }

        /// <summary>
        /// Pumps the form's messages, its refresh timer included, until the condition holds.
        /// </summary>
        protected static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return condition();
        }

        /// <summary>
        /// Runs the action while a timer hands each new modal form to answer, once.
        /// </summary>
        protected static void WhileModal(Action action, Func<Form, bool> answer)
        {
            HashSet<Form> answered = new HashSet<Form>();
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault();
                    if (top != null && top.Modal && !answered.Contains(top) && answer(top)) answered.Add(top);
                };
                timer.Start();
                action();
            }
        }

        /// <summary>
        /// Runs the action, answering its message boxes in turn; returns their texts.
        /// </summary>
        protected static List<string> Answer(Action action, params DialogResult[] results)
        {
            List<string> texts = new List<string>();
            WhileModal(action, box => texts.Count < results.Length && AnswerBox(box, texts, results[texts.Count]));
            return texts;
        }

        /// <summary>
        /// Answers a message box and records its text; false for any other form.
        /// </summary>
        protected static bool AnswerBox(Form box, List<string> texts, DialogResult result)
        {
            FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            if (text == null) return false;
            texts.Add((string)text.GetValue(box));
            box.DialogResult = result;
            return true;
        }

        protected static object Private(object owner, Type type, string name)
        {
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }
}
