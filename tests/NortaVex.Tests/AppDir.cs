using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace NortaVex.Tests
{
    /// <summary>
    /// A folder made for one test and made the current directory: the program's Config.ini, and
    /// the database the main form creates there.
    /// </summary>
    internal sealed class AppDir : IDisposable
    {
        public readonly string Dir;
        private readonly string m_old;

        public AppDir()
        {
            Dir = Path.Combine(Path.GetTempPath(), "nortavex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.ini"), Path.Combine(Dir, "Config.ini"));
            m_old = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Dir;
            Config.WriteString("Comm", "PortName", Path.Combine(Dir, "no-port"));
        }

        public IniFile.IniFile Config => new IniFile.IniFile(Path.Combine(Dir, "Config.ini"));

        public void Dispose()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                (Ui.Field(f, "dba") as dba)?.Dispose();
                f.Dispose();
            }
            SerialPortclass.SPClass.serialPort.Close();
            Environment.CurrentDirectory = m_old;
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// The tester stand-in (stubs/Tester) on one end of a socat pseudo-terminal pair; the other
    /// end becomes the program's port. The test host runs with the ptyshim LD_PRELOAD.
    /// </summary>
    internal sealed class TesterLink : IDisposable
    {
        private readonly Process m_socat;
        private readonly Process m_tester;

        public TesterLink(AppDir _dir)
        {
            string com = Path.Combine(_dir.Dir, "com"), dev = Path.Combine(_dir.Dir, "tester");
            m_socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + com + " pty,raw,echo=0,link=" + dev) { UseShellExecute = false });
            Ui.Pump(() => File.Exists(dev), 5000);
            m_tester = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tester.exe") + "\" " + dev + " 1")
                { UseShellExecute = false, RedirectStandardError = true });
            m_tester.StandardError.ReadLine();
            _dir.Config.WriteString("Comm", "PortName", com);
        }

        public void Dispose()
        {
            m_tester.Kill();
            m_socat.Kill();
        }
    }

    internal static class Ui
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static object Field(object _target, string _name)
        {
            return _target.GetType().GetField(_name, Any)?.GetValue(_target);
        }

        public static void Call(object _target, string _method, EventArgs _e = null)
        {
            _target.GetType().GetMethod(_method, Any).Invoke(_target, new object[] { null, _e ?? EventArgs.Empty });
        }

        /// <summary>
        /// Runs _open, which shows a modal dialog, and _act on that dialog once it is up.
        /// </summary>
        public static void OnModal<T>(Action _open, Action<T> _act) where T : Form
        {
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f.Modal);
                    if (dialog == null) return;
                    timer.Stop();
                    _act(dialog);
                };
                timer.Start();
                _open();
            }
        }

        /// <summary>
        /// Lets the form's timers run until _done is true or _ms pass.
        /// </summary>
        public static bool Pump(Func<bool> _done, int _ms)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!_done() && sw.ElapsedMilliseconds < _ms)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return _done();
        }

        public static Form2 OpenMain()
        {
            Form2 form = new Form2();
            form.Show();
            return form;
        }

        /// <summary>
        /// Opens the main form with the sample plan chosen.
        /// </summary>
        public static Form2 OpenMainWithPlan()
        {
            Form2 form = OpenMain();
            form.AFFName.SelectedIndex = 0;
            return form;
        }
    }
}
