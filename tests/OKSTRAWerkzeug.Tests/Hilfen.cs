using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OKSTRAWerkzeug.Tests
{
    /// <summary>What the tests share: the main window as Tools.cs creates it, its menus by caption, the sample files.</summary>
    internal static class Hilfen
    {
        /// <summary>Settings go to a file of the test run, not to the one beside the programs.</summary>
        static Hilfen()
        {
            Environment.SetEnvironmentVariable("OKLABI_EINSTELLUNGEN", Path.Combine(Path.GetTempPath(), "okstra-test-" + Guid.NewGuid().ToString("N") + ".ini"));
        }

        internal static string Programmverzeichnis { get { return Path.GetDirectoryName(new Uri(typeof(OKSTRAWerkzeug).Assembly.CodeBase).LocalPath); } }

        internal static string Testdatei(string name) { return Path.Combine(Programmverzeichnis, "testdaten", name); }

        /// <summary>The main window of the tool, created and shown as Tools.Main does.</summary>
        internal static OKSTRAWerkzeug Werkzeug()
        {
            OKSTRAWerkzeug w = new OKSTRAWerkzeug(false);
            w.Show();
            Application.DoEvents();
            return w;
        }

        /// <summary>
        /// A menu entry reached through its captions, e.g. "Bearbeiten", "Migrieren...", opening each
        /// drop-down on the way; a hidden entry (a plug-in that is not shown) is reached without opening it.
        /// </summary>
        internal static ToolStripMenuItem Menue(Form form, params string[] pfad)
        {
            ToolStripItemCollection items = form.MainMenuStrip.Items;
            ToolStripMenuItem m = null;
            foreach (string text in pfad)
            {
                m = items.OfType<ToolStripMenuItem>().FirstOrDefault(i => i.Text.Replace("&", "") == text);
                Assert.True(m != null, "Menüeintrag fehlt: " + text + " in " + string.Join(" > ", pfad));
                if (m.Available) { m.ShowDropDown(); m.HideDropDown(); }
                items = m.DropDownItems;
            }
            return m;
        }
    }
}
