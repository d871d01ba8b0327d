using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The control keeps its state in static fields, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Styx.Tests
{
    /// <summary>
    /// The test data (made by data/make.sh) and a user store of its own: the certificate and its
    /// key are put into the "My" store of a temporary XDG_CONFIG_HOME before any store is opened.
    /// </summary>
    internal static class TestData
    {
        public static readonly string Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

        static TestData()
        {
            string config = Path.Combine(Path.GetTempPath(), "styx-tests-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            Certmgr("-add -c My " + PathOf("cert.cer"));
            Certmgr("-importKey -c -p \"\" My " + PathOf("key.pfx"));
            AppDomain.CurrentDomain.DomainUnload += (s, e) => Directory.Delete(config, true);
        }

        public static string PathOf(string name)
        {
            return Path.Combine(Folder, name);
        }

        public static string Base64(string name)
        {
            return Convert.ToBase64String(File.ReadAllBytes(PathOf(name)));
        }

        private static void Certmgr(string arguments)
        {
            var start = new ProcessStartInfo("certmgr", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0) throw new InvalidOperationException("certmgr " + arguments);
            }
        }
    }

    /// <summary>
    /// Answers the modal boxes that open while it lives: a timer in the test's thread finds each
    /// new one, records its text and hands it to the answer.
    /// </summary>
    internal sealed class ModalBoxes : IDisposable
    {
        public readonly List<string> Texts = new List<string>();
        private readonly HashSet<Form> _seen = new HashSet<Form>();
        private readonly Timer _timer = new Timer { Interval = 50 };

        public ModalBoxes(Action<Form> answer)
        {
            _timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!form.Modal || !form.Visible || !_seen.Add(form)) continue;
                    Texts.Add(TextOf(form));
                    answer(form);
                }
            };
            _timer.Start();
        }

        /// <summary>Clicks the button of that text, as a user answering a message box.</summary>
        public static Action<Form> Press(string button)
        {
            return form => Click(form, button);
        }

        public static void Click(Control form, string text)
        {
            Ui.All<Button>(form).First(b => b.Text == text).PerformClick();
        }

        /// <summary>A message box's text (Mono keeps it in a field), else the window's title.</summary>
        private static string TextOf(Form form)
        {
            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return text != null ? (string)text.GetValue(form) : form.Text;
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }

    internal static class Ui
    {
        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        public static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T) yield return (T)child;
                foreach (T inner in All<T>(child)) yield return inner;
            }
        }

        /// <summary>The texts of all the tree's nodes, depth first.</summary>
        public static List<string> Tree(Control parent)
        {
            var texts = new List<string>();
            Walk(Find<TreeView>(parent, "twContainer").Nodes, texts);
            return texts;
        }

        private static void Walk(TreeNodeCollection nodes, List<string> texts)
        {
            foreach (TreeNode node in nodes)
            {
                texts.Add(node.Text);
                Walk(node.Nodes, texts);
            }
        }

        public static ToolStripItem ExportButton(Control parent)
        {
            return Find<ToolStrip>(parent, "toolStrip1").Items["btExportContent"];
        }

        /// <summary>A right click on the first sender's "Сертификат" node, then the menu item.</summary>
        public static void CertificateMenu(Control parent, string item)
        {
            TreeView tree = Find<TreeView>(parent, "twContainer");
            TreeNode node = tree.Nodes[0].Nodes[3].Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "Сертификат");
            typeof(TreeView).GetMethod("OnNodeMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Right, 1, 0, 0) });
            node.ContextMenuStrip.Items[item].PerformClick();
        }
    }
}
