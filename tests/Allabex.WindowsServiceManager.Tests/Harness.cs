using System;
using System.Collections.Generic;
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

        protected T Field<T>(string name)
        {
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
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
            WhileModal(action, box =>
            {
                FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text == null || texts.Count == results.Length) return false;
                texts.Add((string)text.GetValue(box));
                box.DialogResult = results[texts.Count - 1];
                return true;
            });
            return texts;
        }
    }
}
