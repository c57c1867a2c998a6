/*
 * Shows the Windows services whose names match a fixed prefix and suffix in a grid, and lets the
 * user start, stop, install, uninstall and inspect them while the form stays in the notification
 * area. The Load event and each timer tick call RefreshControls, which rebuilds the ServiceInfo
 * list through GetServiceInfoList from the service controller, the registry and each service's
 * .config file, rebinds it and sets which toolbar and context menu items are enabled. Every
 * single-service command acts on CurrentService, the binding source's current row, so the
 * selection that RefreshControls restores decides the target. Install and uninstall run the
 * program found by ServiceInstallUtil as a hidden child process and wait for it to exit. When the
 * user closes the form, it is minimized and hidden; only Exit_Click ends the program.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.ServiceProcess;

namespace Allabex.WindowsServiceManager.Forms
{
    /// <summary>
    /// Форма MainForm.
    /// </summary>
    public partial class MainForm : Form
    {
        #region Constructors ***********************************************************

        /// <summary>
        /// Создаёт и инициализирует экземпляр класса.
        /// </summary>
        public MainForm()
        {
            // Besides building the controls, this wires every event handler below and creates the
            // timer already enabled, so refreshes begin as soon as the message loop runs.
            InitializeComponent();
        }

        #endregion

        #region Properties *************************************************************

        /// <summary>
        /// Returns null when the bound list is empty or has no current row; every command handler
        /// checks for this before it touches the service.
        /// </summary>
        private ServiceInfo CurrentService
        {
            // The cast works because RefreshControls always binds a List<ServiceInfo>, so each
            // item is a ServiceInfo.
            get { return (ServiceInfo)serviceBindingSource.Current; }
        }

        /// <summary>
        /// Looks up the installer executable again on every read, returning the first existing path
        /// or null. Callers pass the result to File.Exists, which returns false for null, and that
        /// makes them show the "not found" warning.
        /// </summary>
        private string ServiceInstallUtil
        {
            get
            {
                // First candidate: the machine-level windir variable joined with the framework
                // folder and file name from Constants. If windir is missing, "" is used and
                // Path.Combine returns only the relative part, which is then resolved against the
                // current directory.
                string result = Path.Combine((Environment.GetEnvironmentVariable("windir",
                    EnvironmentVariableTarget.Machine) ?? ""),
                    (Constants.dotNetFrameworkDir + Constants.installUtilFile));

                if (!File.Exists(result))
                {
                    // Second candidate is the SERVICE_INSTALLER setting; any exception while
                    // reading settings is swallowed, so result keeps the windir path and the next
                    // check moves on to the third candidate.
                    try
                    {
                        result = global::Allabex.WindowsServiceManager.Properties.Settings.
                            Default.SERVICE_INSTALLER;
                    }
                    catch
                    {

                    }
                    if (!File.Exists(result))
                    {
                        // Last candidate sits under the application's startup folder; when this
                        // file is also missing, the property yields null.
                        result = Path.Combine(Application.StartupPath, Constants.installUtilPath);
                        if (!File.Exists(result)) { result = null; }
                    }
                }
                return result;
            }
        }
        #endregion

        #region Events *****************************************************************

        /// <summary>
        /// Fills the grid once at load so the list is visible before the first 500 ms timer tick.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            RefreshControls();
        }

        private void MainForm_Closing(object sender, FormClosingEventArgs e)
        {
            // Only a user close (title bar, Alt+F4) is cancelled and turned into minimizing, which
            // MainForm_Resize then turns into hiding. Application.Exit from Exit_Click gives a
            // different close reason, so it is not cancelled.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                WindowState = FormWindowState.Minimized;
            }
        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
            switch (WindowState)
            {
                // Hiding on minimize together with ShowInTaskbar = false leaves the tray icon as
                // the only way back, through ShowMainForm.
                case FormWindowState.Minimized:
                    this.Hide();
                    break;
                case FormWindowState.Normal:
                    break;
                case FormWindowState.Maximized:
                    break;
            }
        }

        /// <summary>
        /// Installs a service from an executable the user picks. The steps are: find the installer,
        /// open the file dialog in GetServicesDir, reject a duplicate, run the installer hidden
        /// with the quoted path, wait, then report. Any exception thrown inside the try, including
        /// the duplicate check, becomes a single error box.
        /// </summary>
        private void tbiServiceAdd_Click(object sender, EventArgs e)
        {
            string AssemblyPath, ParamString, Title;
            ProcessStartInfo StartInfo;
            Process InstallAssembly;
            String ExceptionMessage;

            // Each read of ServiceInstallUtil searches the candidate paths again; the value is
            // read once here and once more when the process is built.
            if (File.Exists(ServiceInstallUtil))
            {
                try
                {
                    this.Cursor = Cursors.WaitCursor;

                    serviceFileDialog.InitialDirectory = GetServicesDir();

                    if (serviceFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        AssemblyPath = serviceFileDialog.FileName;
                        // The file name without extension is the key for the duplicate check. For
                        // example, C:\Svc\Allabex.WCFOrderService.exe gives
                        // Allabex.WCFOrderService.
                        Title = Path.GetFileNameWithoutExtension(AssemblyPath);

                        foreach (ServiceInfo item in serviceBindingSource.List)
                        {
                            // Compared against Brief of each listed service, ignoring case; a
                            // match throws before the installer is started.
                            if (item.Brief.Equals(Title, 
                                StringComparison.CurrentCultureIgnoreCase))
                            {
                                throw new Exception(String.Format(
                                    "Сервис '{0}' уже установлен.", Title));
                            }
                        }

                        // The path is wrapped in quotes so that a path containing spaces reaches
                        // the installer as one argument.
                        ParamString = String.Format("\"{0}\"", AssemblyPath);
                        StartInfo = new ProcessStartInfo(ServiceInstallUtil, ParamString);
                        StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                        InstallAssembly = new Process();
                        InstallAssembly.StartInfo = StartInfo;

                        // WaitForExit blocks the UI thread until the installer finishes; the wait
                        // cursor set above is the only feedback during that time.
                        InstallAssembly.Start(); InstallAssembly.WaitForExit();

                        // Only a negative exit code counts as failure here; zero and positive
                        // codes both lead to the success message.
                        if (InstallAssembly.ExitCode < 0)
                        {
                            throw new Exception("Программа инсталляции завершила свою работу с ошибкой.");
                        }

                        MessageBox.Show(String.Format("Сервис '{0}' успешно установлен.", Title),
                            "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionMessage = "Возникла ошибка при инсталляции сервиса." + 
                        Environment.NewLine + GetExceptionMessage(ex);
                    MessageBox.Show(ExceptionMessage, "Внимание!",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally { Cursor = Cursors.Default; }
            }
            else
            {
                // Reached when ServiceInstallUtil found no file; the message names the file from
                // Constants, not a searched path.
                Title = String.Format(
                    "Не найдена инсталляционная программа: {0}.", 
                    Constants.installUtilFile);

                MessageBox.Show(Title, "Внимание!", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Sends Start to every listed service. Each call has its own empty catch, so a service
        /// that is already running or fails to start is skipped and the loop continues.
        /// ServiceController.Start returns without waiting, and the grid shows the new states on
        /// later ticks.
        /// </summary>
        private void tbiStartAll_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            foreach (ServiceInfo item in serviceBindingSource.List)
            {
                try
                {
                    item.Controller.Start();
                }
                catch { }
            }
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Same pattern as tbiStartAll_Click with Stop: per-service failures are swallowed so the
        /// remaining services still receive the request.
        /// </summary>
        private void tbiStopAll_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            foreach (ServiceInfo item in serviceBindingSource.List)
            {
                try
                {
                    item.Controller.Stop();
                }
                catch { }
            }
            this.Cursor = Cursors.Default;
        }

        private void tbiAbout_Click(object sender, EventArgs e)
        {
            // The using block disposes the modal About form after it closes; passing this makes
            // the main form its owner.
            using (AboutForm af = new AboutForm())
            {
                af.ShowDialog(this);
            }
        }

        private void ServiceShow_Click(object sender, EventArgs e)
        {
            try
            {
                if (CurrentService != null)
                {
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// A double click on any cell, header included, is routed to the show-form handler, which
        /// acts on CurrentService rather than on the clicked row.
        /// </summary>
        private void gridServiceList_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            ServiceShow_Click(sender, e);
        }

        /// <summary>
        /// Toggles the selected service based on its Status: Running is stopped and Stopped is
        /// started. Pending or paused states fall through the switch and nothing happens. A failure
        /// is shown as a warning instead of propagating.
        /// </summary>
        private void ServiceStartStop_Click(object sender, EventArgs e)
        {
            if (CurrentService != null)
            {
                switch (CurrentService.Status)
                {
                    case ServiceControllerStatus.Running:
                        try
                        {
                            // ServiceController.Stop only sends the request; the status change
                            // shows up in the grid on a later refresh.
                            CurrentService.Controller.Stop();
                        }
                        catch (Exception ex)
                        {
                            String msgEx = "Не удалось остановить сервис." +
                                Environment.NewLine + GetExceptionMessage(ex);
                            MessageBox.Show(msgEx, "Внимание!", 
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        break;
                    case ServiceControllerStatus.Stopped:
                        try
                        {
                            CurrentService.Controller.Start();
                        }
                        catch (Exception ex)
                        {
                            String msgEx = "Не удалось запустить сервис." +
                                Environment.NewLine + GetExceptionMessage(ex);
                            MessageBox.Show(msgEx, "Внимание!",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Runs every 500 ms (timer interval set in InitializeComponent), even while the form is
        /// hidden, so the list and item states stay current.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            RefreshControls();
        }

        private void gridServiceList_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only the right button is handled: the clicked row becomes current first, so the
            // context menu commands act on that row, and the menu opens at the screen position of
            // the mouse.
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                serviceBindingSource.Position = e.RowIndex;
                serviceContextMenu.Show(System.Windows.Forms.Control.MousePosition);
            }
        }

        /// <summary>
        /// Opens the selected service's .config file in an external editor. The editor path comes
        /// from the SERVICE_CONFIG_EDITOR setting, falling back to a folder next to this program.
        /// The editor's own path and the quoted config path are passed as start info.
        /// </summary>
        private void cmiServiceConnectionSettings_Click(object sender, EventArgs e)
        {
            if (CurrentService != null)
            {
                String EditorPath = global::Allabex.WindowsServiceManager.Properties.Settings.Default.SERVICE_CONFIG_EDITOR;
                Boolean EditorExists = File.Exists(EditorPath);

                if (!EditorExists)
                {
                    EditorPath = Path.Combine(Application.StartupPath, "SvcConfigEditor\\SvcConfigEditor.exe");
                    EditorExists = File.Exists(EditorPath);
                }

                if (EditorExists)
                {
                    try
                    {
                        String msgArgument = String.Format("\"{0}\"", CurrentService.ConfigFileName);
                        ProcessStartInfo msgInfo = new ProcessStartInfo(EditorPath, msgArgument);
                        // The Process object is disposed right away without waiting; disposing it
                        // does not end the editor, which keeps running on its own.
                        using (Process msgProcess = Process.Start(msgInfo)) { }
                    }
                    catch (Exception ex)
                    {
                        String msgEx = "Не удалось запустить редактор настроек." +
                            Environment.NewLine + GetExceptionMessage(ex);
                        MessageBox.Show(msgEx, "Внимание!", 
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    String msgCE = "Редактор настроек не найден.";
                    MessageBox.Show(msgCE, "Внимание!",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private void cmiServiceSettings_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Uninstalls the selected service after two Yes/No prompts, each defaulting to No. It
        /// stops the service if needed, then runs the installer with /u and the quoted executable
        /// path, hidden, and waits for it.
        /// </summary>
        private void cmiServiceDelete_Click(object sender, EventArgs e)
        {
            String msgFirstPart = "Для сервисов, установленных через программу установки setup.exe," +
                Environment.NewLine + "воспользуйтесь средством: Панель управления -> Установка и удаление программ" +
                Environment.NewLine + Environment.NewLine + "Продолжить?";

            DialogResult msgFP = MessageBox.Show(msgFirstPart, "Внимание!",
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

            if (msgFP == DialogResult.Yes)
            {
                // A service with no FileName (no ImagePath read from the registry) cannot be
                // uninstalled this way, and the handler silently does nothing.
                if (CurrentService != null && !String.IsNullOrEmpty(CurrentService.FileName))
                {
                    if (File.Exists(ServiceInstallUtil))
                    {
                        msgFP = MessageBox.Show("Остановить и деисталлировать сервис?",
                            "Внимание!", MessageBoxButtons.YesNo,
                            MessageBoxIcon.Error, MessageBoxDefaultButton.Button2);
                        if (msgFP == DialogResult.Yes)
                        {
                            try
                            {
                                this.Cursor = Cursors.WaitCursor;

                                // Stop is requested only when the status is not Stopped;
                                // ServiceController.Stop returns without waiting for the Stopped
                                // state before the uninstaller starts.
                                if (CurrentService.Status != ServiceControllerStatus.Stopped)
                                    CurrentService.Controller.Stop();

                                String ParamString = String.Format("/u \"{0}\"", CurrentService.FileName);
                                ProcessStartInfo StartInfo = new ProcessStartInfo(ServiceInstallUtil, ParamString);
                                StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                                Process InstallAssembly = Process.Start(StartInfo);
                                InstallAssembly.WaitForExit();

                                // As with installing, only a negative exit code is treated as
                                // failure.
                                if (InstallAssembly.ExitCode < 0)
                                {
                                    throw new Exception("Программа инсталляции завершила свою работу с ошибкой.");
                                }

                                // CurrentService is still the same object here because the list is
                                // replaced only on the next timer tick.
                                MessageBox.Show(
                                    String.Format("Сервис '{0}' успешно деинсталлирован.", CurrentService.Brief),
                                    "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                            catch (Exception ex)
                            {
                                String msgException = "Возникла ошибка при деинсталляции сервиса." +
                                    Environment.NewLine + GetExceptionMessage(ex);
                                MessageBox.Show(msgException, "Внимание!",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            finally { Cursor = Cursors.Default; }
                        }
                    }
                    else
                    {
                        String msgNoAssembly = String.Format(
                            "Не найдена инсталляционная программа: {0}", Constants.installUtilFile);
                        MessageBox.Show(msgNoAssembly, "Внимание!",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                 }
            }
        }

        private void cmiServiceInfo_Click(object sender, EventArgs e)
        {
            if (CurrentService != null)
            {
                string servFileName = CurrentService.FileName;

                Version servVersion = GetServiceVersion(servFileName);
                // A null version is shown as "Не определена" by the ?? in the message below.
                string msgVersion = servVersion != null ? servVersion.ToString() : null;
                string msgCopyright = GetServiceCopyright(servFileName);
                string msgDeveloper = GetServiceDeveloper(servFileName);

                string msgTotal;
                try
                {
                    msgTotal = String.Format("Описание: {0}", CurrentService.Description) + System.Environment.NewLine + System.Environment.NewLine +
                        String.Format("Версия: {0}", msgVersion ?? "Не определена") + System.Environment.NewLine + System.Environment.NewLine +
                        String.Format("Разработчик: {0}", msgDeveloper) + System.Environment.NewLine + System.Environment.NewLine +
                        String.Format("Права: {0}", msgCopyright) + System.Environment.NewLine + System.Environment.NewLine +
                        String.Format("Расположение: {0}", System.Environment.NewLine + servFileName) + System.Environment.NewLine;
                }
                catch (Exception ex)
                {
                    msgTotal = GetExceptionMessage(ex);
                }

                MessageBox.Show(msgTotal, "Информация о сервисе",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// Hidden forms are shown and visible ones brought to front. WindowState is then set to
        /// Normal because the form was hidden while minimized, and Show alone would bring it back
        /// minimized.
        /// </summary>
        private void ShowMainForm(object sender, EventArgs e)
        {
            if (this.Visible) this.Activate();
            else this.Show();
            WindowState = FormWindowState.Normal;
        }
        /// <summary>
        /// Shows the form first so the confirmation appears over it, asks with No as the default,
        /// and on Yes hides the tray icon before Application.Exit so no stale icon is left.
        /// Services are not stopped.
        /// </summary>
        private void Exit_Click(object sender, EventArgs e)
        {
            this.ShowMainForm(sender, e);

            String msgExitFirst = "Выйти из программы?" + Environment.NewLine + "(Сервисы продолжат свою работу)";
            DialogResult msgExitFirstResult = MessageBox.Show(msgExitFirst, "Внимание!",
                MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button2);

            if (msgExitFirstResult == DialogResult.Yes)
            {
                this.Cursor = Cursors.WaitCursor;
                notifyIcon.Visible = false;
                Application.Exit();
            }
        }
        #endregion

        #region Methods ***************************************************************

        private void RefreshControls()
        {
            // The list is rebuilt from the registry and the config files on every tick of the 500
            // ms timer, so each tick replaces the binding source's data and the whole refresh runs
            // on the UI thread. The selected service is found again by name, so the commands keep
            // acting on the row that the user chose.
            String currentName = CurrentService != null ? CurrentService.Name : null;
            // Replacing DataSource with a new list causes the grid to rebind on every call.
            List<ServiceInfo> serviceList = GetServiceInfoList();
            serviceBindingSource.DataSource = serviceList;
            // FindIndex gives -1 when no row has the remembered name, for example when nothing was
            // selected before, since currentName is null then.
            serviceBindingSource.Position = serviceList.FindIndex(s => s.Name == currentName);

            // The all-services buttons depend only on whether any service is listed, not on the
            // selection.
            if (serviceBindingSource.Count == 0)
            {
                tbiStartAll.Enabled = false;
                tbiStopAll.Enabled = false;
                tbiShowAll.Enabled = false;
            }
            else
            {
                tbiStartAll.Enabled = true;
                tbiStopAll.Enabled = true;
                tbiShowAll.Enabled = true;
            }

            // With no current row, every single-service toolbar button and context menu item is
            // disabled, so the handlers are normally reached only with a selection.
            if (CurrentService == null)
            {
                tbiServiceStartStop.Enabled = false;
                tbiServiceShow.Enabled = false;

                cmiServiceInfo.Enabled = false;
                cmiServiceStartStop.Enabled = false;
                cmiServiceShow.Enabled = false;
                cmiServiceConnectionSettings.Enabled = false;
                cmiServiceDelete.Enabled = false;
            }
            else
            {
                tbiServiceStartStop.Enabled = true;
                tbiServiceShow.Enabled = true;

                cmiServiceInfo.Enabled = true;
                cmiServiceStartStop.Enabled = true;
                cmiServiceShow.Enabled = true;
                cmiServiceConnectionSettings.Enabled = true;
                cmiServiceDelete.Enabled = true;

                // Only Running and Stopped change the caption and image; any other state keeps
                // what the previous refresh set.
                switch (CurrentService.Status)
                {
                    case ServiceControllerStatus.Running:
                        cmiServiceStartStop.Text = "Остановить";
                        cmiServiceStartStop.Image = global::Allabex.WindowsServiceManager.Properties.Resources.ServiceStop;

                        tbiServiceStartStop.ToolTipText = "Остановить сервис";
                        tbiServiceStartStop.Image = global::Allabex.WindowsServiceManager.Properties.Resources.ServiceStop;
                        break;
                    case ServiceControllerStatus.Stopped:
                        cmiServiceStartStop.Text = "Запустить";
                        cmiServiceStartStop.Image = global::Allabex.WindowsServiceManager.Properties.Resources.ServiceStart;

                        tbiServiceStartStop.ToolTipText = "Запустить сервис";
                        tbiServiceStartStop.Image = global::Allabex.WindowsServiceManager.Properties.Resources.ServiceStart;
                        break;
                }
                // This runs after the block above has enabled everything, so for a service whose
                // IsVisual is false the show items end up disabled.
                if (CurrentService.IsVisual)
                {
                    cmiServiceShow.Enabled = true;
                    tbiServiceShow.Enabled = true;
                }
                else
                {
                    cmiServiceShow.Enabled = false;
                    tbiServiceShow.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Получает информацию о сервисах.
        /// </summary>
        /// <returns>Возвращает список сведений сервисов.</returns>
        private List<ServiceInfo> GetServiceInfoList()
        {
            List<ServiceInfo> result = new List<ServiceInfo>();

            ServiceController[] services = ServiceController.GetServices();
            // Only services whose name starts with "Allabex.WCF" and ends with "Service" are
            // listed, both compared ignoring case; any other service stays invisible to every
            // action on this form, including start all and stop all.
            var filteredList = from sc in services
                               where sc.ServiceName.
                               StartsWith("Allabex.WCF", StringComparison.CurrentCultureIgnoreCase)
                               && sc.ServiceName.
                               EndsWith("Service", StringComparison.CurrentCultureIgnoreCase)
                               select sc;

            // Every filtered service is added to the result even when the registry or config steps
            // below fail; the fields those steps set then stay unset.
            foreach (ServiceController sc in filteredList)
            {
                ServiceInfo svc = new ServiceInfo();
                svc.Controller = sc;
                svc.Name = sc.ServiceName;
                svc.Description = sc.DisplayName;

                try
                {
                    Microsoft.Win32.RegistryKey servicesKey = Microsoft.Win32.Registry.LocalMachine.
                        OpenSubKey("SYSTEM\\CurrentControlSet\\Services");
                    // Names are read from the Services key and compared ignoring case, so a
                    // difference in case between the controller's name and the registry key still
                    // matches.
                    string[] names = servicesKey.GetSubKeyNames();
                    servicesKey.Close();
                    foreach (string name in names)
                    {
                        if (svc.Name.Equals(name,
                            StringComparison.CurrentCultureIgnoreCase))
                        {
                            Microsoft.Win32.RegistryKey key =
                                Microsoft.Win32.Registry.LocalMachine.
                                OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\" + name);
                            string[] valueNames = key.GetValueNames();
                            foreach (string vn in valueNames)
                            {
                                if (vn.Equals("ImagePath",
                                    StringComparison.CurrentCultureIgnoreCase))
                                {
                                    // Quotes around ImagePath are removed, and the config path is
                                    // the executable path plus ".config". For example,
                                    // "C:\S\A.exe" becomes C:\S\A.exe and C:\S\A.exe.config.
                                    svc.FileName = ((string)key.GetValue(vn)).Replace("\"", "");
                                    svc.ConfigFileName = svc.FileName + ".config";
                                }
                                if (vn.Equals("Description",
                                    StringComparison.CurrentCultureIgnoreCase))
                                {
                                    // When a Description value exists, its text becomes
                                    // DisplayName and Description is replaced by the assembly
                                    // description. That call uses the FileName set so far, so it
                                    // depends on ImagePath coming earlier in GetValueNames order;
                                    // otherwise it gets null and returns an empty string.
                                    svc.DisplayName = (string)key.GetValue(vn);
                                    svc.Description = GetServiceDescription(svc.FileName);
                                }
                            }
                            key.Close();
                        }
                    }
                }
                catch { }

                try
                {
                    System.Configuration.ExeConfigurationFileMap configFile =
                        new System.Configuration.ExeConfigurationFileMap();

                    // Opens the service's own .config as a configuration file by mapping,
                    // independent of this program's configuration.
                    configFile.ExeConfigFilename = svc.ConfigFileName;

                    System.Configuration.Configuration config =
                        System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(
                        configFile, System.Configuration.ConfigurationUserLevel.None);

                    global::System.ServiceModel.Configuration.ServicesSection servicesSection =
                        global::System.ServiceModel.Configuration.ServiceModelSectionGroup.GetSectionGroup(config).Services;

                    global::System.ServiceModel.Configuration.ServiceElementCollection
                        servicesCollection = servicesSection.Services;

                    foreach (System.ServiceModel.Configuration.ServiceElement se in servicesCollection)
                    {
                        // The first <service> element whose name starts with the service name,
                        // ignoring case, supplies Address from its first base address. A missing
                        // file, section or base address throws, and the empty catch leaves Address
                        // unset.
                        if (se.Name.StartsWith(svc.Name, StringComparison.
                            CurrentCultureIgnoreCase))
                        {
                            svc.Address = se.Host.BaseAddresses[0].BaseAddress;
                            break;
                        }
                    }
                }
                catch { }
                result.Add(svc);
            }
            return result;
        }

        /// <summary>
        /// Получает версию файла сервиса.
        /// </summary>
        /// <param name="serviceFileName">Имя файла сервиса.</param>
        /// <returns>Возвращает версию файла сервиса.</returns>
        private Version GetServiceVersion(string serviceFileName)
        {
            Version result = null;

            if (!string.IsNullOrEmpty(serviceFileName))
            {
                try
                {
                    // The executable is first loaded reflection-only to read its assembly version.
                    // A native executable fails here, and the file version resource is used
                    // instead.
                    Assembly assembly = Assembly.ReflectionOnlyLoadFrom(serviceFileName);
                    result = assembly.GetName().Version;
                }
                catch (Exception)
                {
                    try
                    {
                        FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(serviceFileName);
                        result = new Version(fvi.FileVersion);
                    }
                    catch (Exception) { }
                }
            }
            return result;
        }

        /// <summary>
        /// Получает описание файла сервиса.
        /// </summary>
        /// <param name="serviceFileName">Имя файла сервиса.</param>
        /// <returns>Возвращает описание файла сервиса.</returns>
        private string GetServiceDescription(string serviceFileName)
        {
            string result = string.Empty;

            if (!string.IsNullOrEmpty(serviceFileName))
            {
                try
                {
                    Assembly assembly = Assembly.ReflectionOnlyLoadFrom(serviceFileName);
                    // In the reflection-only context attributes cannot be instantiated, so they
                    // are read through CustomAttributeData and matched by full type name. If the
                    // attribute is absent, attributes[0] throws and the catch falls back to
                    // FileVersionInfo.Comments.
                    CustomAttributeData[] attributes = CustomAttributeData.GetCustomAttributes(assembly).Where(a =>
                        a.AttributeType.FullName == typeof(AssemblyDescriptionAttribute).FullName).ToArray();
                    result = (string)attributes[0].ConstructorArguments[0].Value;
                }
                catch (Exception)
                {
                    try
                    {
                        FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(serviceFileName);
                        result = fvi.Comments;
                    }
                    catch (Exception) { }
                }
            }
            return result;
        }

        /// <summary>
        /// Получает информацию об авторских правах файла сервиса.
        /// </summary>
        /// <param name="serviceFileName">Имя файла сервиса.</param>
        /// <returns>Возвращает информацию об авторских правах файла сервиса.</returns>
        private string GetServiceCopyright(string serviceFileName)
        {
            string result = string.Empty;

            if (!string.IsNullOrEmpty(serviceFileName))
            {
                try
                {
                    Assembly assembly = Assembly.ReflectionOnlyLoadFrom(serviceFileName);
                    // Same lookup as GetServiceDescription with AssemblyCopyrightAttribute; the
                    // fallback is the LegalCopyright field of the version resource.
                    CustomAttributeData[] attributes = CustomAttributeData.GetCustomAttributes(assembly).Where(a =>
                        a.AttributeType.FullName == typeof(AssemblyCopyrightAttribute).FullName).ToArray();
                    result = (string)attributes[0].ConstructorArguments[0].Value;
                }
                catch (Exception)
                {
                    try
                    {
                        FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(serviceFileName);
                        result = fvi.LegalCopyright;
                    }
                    catch (Exception) { }
                }
            }
            return result;
        }

        /// <summary>
        /// Получает информацию о разработчике файла сервиса.
        /// </summary>
        /// <param name="serviceFileName">Имя файла сервиса.</param>
        /// <returns>Возвращает информацию о разработчике файла сервиса.</returns>
        private string GetServiceDeveloper(string serviceFileName)
        {
            string result = string.Empty;

            if (!string.IsNullOrEmpty(serviceFileName))
            {
                try
                {
                    Assembly assembly = Assembly.ReflectionOnlyLoadFrom(serviceFileName);
                    // Same lookup with AssemblyCompanyAttribute; the fallback is the CompanyName
                    // field. An empty string is returned when both sources fail.
                    CustomAttributeData[] attributes = CustomAttributeData.GetCustomAttributes(assembly).Where(a =>
                        a.AttributeType.FullName == typeof(AssemblyCompanyAttribute).FullName).ToArray();
                    result = (string)attributes[0].ConstructorArguments[0].Value;
                }
                catch (Exception)
                {
                    try
                    {
                        FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(serviceFileName);
                        result = fvi.CompanyName;
                    }
                    catch (Exception) { }
                }
            }
            return result;
        }

        /// <summary>
        /// Picks the file dialog's start folder in this order: the SERVICES_DIR setting if that
        /// folder exists, otherwise Program Files joined with Constants.defaultServicesDir,
        /// otherwise the parent of the startup folder.
        /// </summary>
        private string GetServicesDir()
        {
            String AssumeDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                Constants.defaultServicesDir);

            try
            {
                if (Directory.Exists(global::Allabex.WindowsServiceManager.Properties.Settings.Default.SERVICES_DIR))
                    AssumeDir = global::Allabex.WindowsServiceManager.Properties.Settings.Default.SERVICES_DIR;
            }
            catch { }

            if (!Directory.Exists(AssumeDir))
                AssumeDir = Directory.GetParent(Application.StartupPath).FullName;

            return AssumeDir;
        }

        /// <summary>
        /// Scans the *.exe files in dir, loads each one and returns a type that derives from
        /// ServiceBase. break leaves only the inner loop, so a later file with such a type replaces
        /// the result, and the last one in GetFiles order wins.
        /// </summary>
        private Type FindServiceType(string dir)
        {
            Type result = null;

            try
            {
                string[] files = Directory.GetFiles(dir, "*.exe");
                foreach (string file in files)
                {
                    FileInfo fi = new FileInfo(file);
                    Assembly assembly = Assembly.LoadFile(fi.FullName);

                    Type[] types = assembly.GetTypes();
                    foreach (Type type in types)
                    {
                        if (IsService(type))
                        {
                            result = type;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Walks the BaseType chain recursively. A class derived from ServiceBase returns true at
        /// its base step; object reaches a null base and returns false. ServiceBase itself also
        /// counts as a service.
        /// </summary>
        private bool IsService(Type type)
        {
            if (type != null)
            {
                if (type.Equals(typeof(ServiceBase))) return true;
                else return IsService(type.BaseType);
            }
            else return false;
        }

        /// <summary>
        /// Joins the message of the exception and of each inner exception, each followed by a new
        /// line. For example, outer "A" with inner "B" gives "A", newline, "B", newline; null gives
        /// an empty string.
        /// </summary>
        private static string GetExceptionMessage(Exception ex)
        {
            if (ex == null) return string.Empty;
            else return ex.Message + Environment.NewLine + GetExceptionMessage(ex.InnerException);
        }
        #endregion
    }
}
