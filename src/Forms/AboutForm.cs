using System;
using System.Reflection;
using System.Windows.Forms;

namespace Allabex.WindowsServiceManager.Forms
{
    /// <summary>
    /// Форма "О программе".
    /// </summary>
    public partial class AboutForm : Form
    {
        /// <summary>
        /// Создаёт и инициализирует экземпляр класса.
        /// </summary>
        public AboutForm()
        {
            // Must come first: it creates the labels the next lines write to.
            InitializeComponent();

            Assembly assembly = Assembly.GetExecutingAssembly();
            lblProduct.Text = ((AssemblyProductAttribute)Attribute.GetCustomAttribute(
                assembly, typeof(AssemblyProductAttribute))).Product;
            lblVersion.Text = String.Format("Версия {0}", assembly.GetName().Version);
            lblCopyright.Text = ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(
                assembly, typeof(AssemblyCopyrightAttribute))).Copyright;
        }
    }
}
