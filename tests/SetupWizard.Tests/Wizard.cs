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

        private readonly ManualResetEventSlim m_ended = new ManualResetEventSlim();

        /// <summary>
        /// Starts the program with args and waits for its first page.
        /// </summary>
        public static Wizard Start(params string[] args)
        {
            Wizard wizard = new Wizard();
            Global.MainForm = null;
            Global.MainPanel = null;
            // Each start of the program is a new process: the switches' settings start unset.
            Settings.SetupWizard.HideExtras = Settings.SetupWizard.ArcadeMode = Settings.SetupWizard.EnableHTML = false;
            Settings.SetupWizard.TextColor = System.Drawing.Color.Black;
            Settings.SetupWizard.LinkColor = System.Drawing.Color.Blue;
            Thread thread = new Thread(() =>
            {
                try { Main(args); }
                catch (Exception e) { wizard.m_error = e; }
                wizard.m_ended.Set();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            for (int i = 0; i < 600 && !wizard.m_ended.IsSet; i++)
            {
                frmMain form = Global.MainForm;
                if (form != null && form.IsHandleCreated && wizard.Do(() => form.Visible && Global.MainPanel != null))
                    return wizard.Idle();
                Thread.Sleep(50);
            }
            throw new Exception("the wizard did not start; it ended: " + wizard.m_ended.IsSet, wizard.m_error);
        }

        /// <summary>
        /// Waits for the message loop to idle: Mono pumps messages while it maps windows, so the
        /// form is visible before Load has ended.
        /// </summary>
        private Wizard Idle()
        {
            ManualResetEvent idle = new ManualResetEvent(false);
            EventHandler onIdle = (sender, e) => idle.Set();
            Application.Idle += onIdle;
            Assert.True(idle.WaitOne(10000), "the wizard did not idle");
            Application.Idle -= onIdle;
            return this;
        }

        public T Do<T>(Func<T> func) => (T)Global.MainForm.Invoke(func);

        public void Do(Action action) => Global.MainForm.Invoke(action);

        /// <summary>
        /// Starts an action that opens a modal dialog, without waiting for it.
        /// </summary>
        public IAsyncResult Post(Action action) => m_post = Global.MainForm.BeginInvoke(action);

        private IAsyncResult m_post;

        public T Field<T>(string name) => (T)typeof(frmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(Global.MainForm);

        public XmlSectionArray Sections => Field<XmlSectionArray>("SectionArray");

        public void Click(string button) => Do(() => Field<ToolStripButton>(button).PerformClick());

        /// <summary>
        /// The title of the page shown.
        /// </summary>
        public string Title => Do(() => Global.MainPanel.Controls[0].Text);

        /// <summary>
        /// Clicks Home, then Next until the page of that title shows.
        /// </summary>
        public void GoTo(string title)
        {
            Click("butHome");
            for (int i = 0; i < 40 && Title != title; i++)
                Click("butNext");
            Assert.Equal(title, Title);
        }

        /// <summary>
        /// Raises a control's event as the user's action does, e.g. "OnClick", or "OnKeyPress" with
        /// its KeyPressEventArgs.
        /// </summary>
        public void Raise(Control control, string method = "OnClick", EventArgs args = null) =>
            Do(() => control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { (args ?? EventArgs.Empty).GetType() }, null).Invoke(control, new object[] { args ?? EventArgs.Empty }));

        /// <summary>
        /// Adds lines to a file of the laid installation before the start, e.g. "[SetupWizard]", "WizardMode=1".
        /// </summary>
        public static void Append(string file, params string[] lines) => File.AppendAllLines(Path.Combine(App, file), new[] { "" }.Concat(lines));

        public static string Read(string file, string section, string key)
        {
            using (IniFile ini = new IniFile(Path.Combine(App, file)))
                return ini.ReadString(section, key);
        }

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
            for (int i = 0; i < 200 && Do(() => !dialog.IsDisposed && dialog.Visible); i++)
                Thread.Sleep(50);
            // Then the posted action goes on: it ends, or opens its next dialog.
            for (int i = 0; i < 200 && !m_post.IsCompleted && Do(() => !Application.OpenForms.Cast<Form>().Any(f => f != Global.MainForm && f.Visible)); i++)
                Thread.Sleep(20);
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
            // The form of this run; a close that Mono drops, say while a dialog ends, is asked again.
            frmMain form = Global.MainForm;
            for (int i = 0; i < 20 && !m_ended.Wait(i == 0 ? 0 : 1000); i++)
            {
                try { form.BeginInvoke(new Action(() => form.Close())); }
                catch (InvalidOperationException) { }
            }
            Join();
        }

        public void Join()
        {
            Assert.True(m_ended.Wait(20000), "the wizard did not end");
            if (m_error != null)
                throw m_error;
        }
    }
}
