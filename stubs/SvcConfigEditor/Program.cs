// Stand-in for the Windows SDK's WCF configuration editor SvcConfigEditor.exe: a plain window that
// shows the .config file it is given, read-only, with the file's path as its title.
using System;
using System.IO;
using System.Windows.Forms;

namespace SvcConfigEditor
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string path = args.Length > 0 ? args[0] : "";
            Form form = new Form { Text = path, Width = 640, Height = 480 };
            form.Controls.Add(new TextBox
            {
                Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill,
                Text = File.Exists(path) ? File.ReadAllText(path) : "Файл не найден: " + path
            });
            Application.Run(form);
        }
    }
}
