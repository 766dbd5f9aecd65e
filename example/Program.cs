using System;
using System.Windows.Forms;

using pelmefen.GardaZo.Events;

namespace pelmefen.GardaZo.Example
{
    /// <summary>
    /// Hosts a FileExplorer and a FileListView side by side on the folder named on the command
    /// line, or on the current folder.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string path = args.Length > 0 ? args[0] : Environment.CurrentDirectory;

            Form form = new Form();
            form.Size = new System.Drawing.Size(1000, 500);

            FileExplorer explorer = new FileExplorer();
            explorer.Dock = DockStyle.Fill;

            FileListView listView = new FileListView();
            listView.View = View.Details;
            listView.Dock = DockStyle.Right;
            listView.Width = 480;

            PathChanged showPath = delegate(object sender, FileSystemPathEventArgs e) { form.Text = e.Path; };
            explorer.PathChanged += showPath;
            listView.PathChanged += showPath;

            form.Controls.Add(explorer);
            form.Controls.Add(listView);

            explorer.Path = path;
            listView.Path = path;

            Application.Run(form);
        }
    }
}
