using System;
using System.Windows.Forms;
using Styx.Controls.ContainerView;

namespace ContainerViewExample
{
    /// <summary>
    /// Shows the container file named by the first argument (.p7s signed, .p7c encrypted).
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var form = new Form { Text = args[0], ClientSize = new System.Drawing.Size(640, 480) };
            var view = new ContainerViewControl { Dock = DockStyle.Fill };
            form.Controls.Add(view);
            form.Load += (sender, e) => view.View(args[0]);
            Application.Run(form);
        }
    }
}
