using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SetupWizard;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SetupWizard.Tests
{
    /// <summary>
    /// Runs the wizard as its users do: frmMain.Main in the folder of the program, which holds a
    /// fresh copy of the sample installation in stubs/. The form runs on a thread of its own; the
    /// test reaches it through Invoke.
    /// </summary>
    public class Wizard
    {
        public static readonly string App = Application.StartupPath;
        public static readonly string Repo = FindRepo();

        private Thread m_thread;
        private Exception m_error;

        private static string FindRepo()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        public static string Config(string name) => Path.Combine(App, "CONFIG", name);

        /// <summary>
        /// Lays the sample installation and the wizard's definition into the program's folder.
        /// </summary>
        public static void Lay()
        {
            foreach (string folder in new[] { "CONFIG", "DATA", "THEMES" })
            {
                if (Directory.Exists(Path.Combine(App, folder)))
                    Directory.Delete(Path.Combine(App, folder), true);
                Copy(Path.Combine(Repo, "stubs", folder), Path.Combine(App, folder));
            }
            Copy(Path.Combine(Repo, "002_SetupWizard", "CONFIG"), Path.Combine(App, "CONFIG"));
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            foreach (string dir in Directory.GetDirectories(from))
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        /// <summary>
        /// frmMain.Main; the command-line switches that act return before the form opens.
        /// </summary>
        public static void Main(params string[] args)
        {
            typeof(frmMain).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
        }

        /// <summary>
        /// Starts the program with args on a thread of its own and waits for its first page.
        /// </summary>
        public static Wizard Start(params string[] args)
        {
            Wizard wizard = new Wizard();
            Global.MainForm = null;
            wizard.m_thread = new Thread(() =>
            {
                try { Main(args); }
                catch (Exception e) { wizard.m_error = e; }
            });
            wizard.m_thread.SetApartmentState(ApartmentState.STA);
            wizard.m_thread.Start();

            for (int i = 0; i < 600 && wizard.m_error == null; i++)
            {
                frmMain form = Global.MainForm;
                // Mono runs an Invoke on the calling thread while the form is still taking its
                // handle, and on the form's thread also in the pumps nested in frmMain_Load: the
                // first page is shown once the call comes from the form's loop alone.
                if (form != null && form.IsHandleCreated && wizard.Do(() => Thread.CurrentThread == wizard.m_thread && form.Visible && Global.MainPanel != null
                    && !new System.Diagnostics.StackTrace().ToString().Contains("frmMain_Load")))
                    return wizard;
                Thread.Sleep(50);
            }
            throw new Exception("the wizard did not start", wizard.m_error);
        }

        public T Do<T>(Func<T> func) => (T)Global.MainForm.Invoke(func);

        public void Do(Action action) => Global.MainForm.Invoke(action);

        /// <summary>
        /// Starts an action that opens a modal dialog, without waiting for it.
        /// </summary>
        public void Post(Action action) => Global.MainForm.BeginInvoke(action);

        public T Field<T>(string name) => (T)typeof(frmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(Global.MainForm);

        public XmlSectionArray Sections => Field<XmlSectionArray>("SectionArray");

        public void Click(string button) => Do(() => Field<ToolStripButton>(button).PerformClick());

        /// <summary>
        /// The title of the page shown.
        /// </summary>
        public string Title => Do(() => Global.MainPanel.Controls[0].Text);

        public T Control<T>(string name) where T : Control =>
            Do(() => Global.MainPanel.Controls.OfType<T>().First(c => c.Name == name));

        /// <summary>
        /// Waits for an open dialog other than the main form.
        /// </summary>
        public Form Dialog()
        {
            for (int i = 0; i < 200; i++)
            {
                Form form = Do(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Global.MainForm && f.Visible));
                if (form != null)
                    return form;
                Thread.Sleep(50);
            }
            throw new Exception("no dialog opened");
        }

        /// <summary>
        /// Clicks the button of the open dialog whose text is given, as a user answers a question.
        /// </summary>
        public void Answer(string button)
        {
            Form dialog = Dialog();
            Do(() => Find<Button>(dialog, button).PerformClick());
        }

        public static T Find<T>(Control parent, string text) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T && (c.Text == text || c.Name == text))
                    return (T)c;
                T found = Find<T>(c, text);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Closes the window as a user does and waits for the program to end.
        /// </summary>
        public void Close()
        {
            Post(() => Global.MainForm.Close());
            Join();
        }

        public void Join()
        {
            Assert.True(m_thread.Join(20000), "the wizard did not end");
            if (m_error != null)
                throw m_error;
        }
    }
}
