using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using OrderServer;
using VIPOrders;
using VIPOrders.Common;
using VIPOrders.GUI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VIPOrders.Tests
{
    /// <summary>
    /// Runs the program's forms against the order server stand-in on a free loopback port, and
    /// answers the message boxes they open (Mono's message box is a form) with the answer given.
    /// </summary>
    public class Ui : IDisposable
    {
        static Ui()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "viporders-tests-registry-" + Guid.NewGuid()));
        }

        public readonly Server Server;
        public readonly clsConfiguration Config = new clsConfiguration();
        public readonly List<string> Messages = new List<string>();
        public DialogResult Answer = DialogResult.OK;
        readonly Timer timer = new Timer { Interval = 100 };
        // The Arabic menu sets the thread's culture; the next test starts with the one it had.
        readonly System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;

        public Ui()
        {
            DeleteFavourites();
            Server = new Server(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.xml"));
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Config.strURLOrder = "http://127.0.0.1:" + port + "/";
            Server.Start(Config.strURLOrder);
            timer.Tick += (s, e) => AnswerMessageBoxes();
            timer.Start();
        }

        public void Dispose()
        {
            timer.Stop();
            // Let the forms' timers and queued messages run before the forms go.
            System.Threading.Thread.Sleep(300);
            Application.DoEvents();
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
            Server.Stop();
            DeleteFavourites();
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }

        /// <summary>The watch lists that refreshFavourites saves beside the program.</summary>
        static void DeleteFavourites()
        {
            foreach (string file in Directory.GetFiles(Application.StartupPath, "*_favourites.txt")) File.Delete(file);
        }

        readonly List<KeyValuePair<Type, Action<Form>>> dialogs = new List<KeyValuePair<Type, Action<Form>>>();

        /// <summary>When a form of type T shows, action reads or drives it; the form is then closed.</summary>
        public void OnDialog<T>(Action<T> action) where T : Form
        {
            dialogs.Add(new KeyValuePair<Type, Action<Form>>(typeof(T), form => action((T)form)));
        }

        void AnswerMessageBoxes()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                int dialog = form.Visible ? dialogs.FindIndex(d => d.Key.IsInstanceOfType(form)) : -1;
                if (dialog >= 0)
                {
                    // Run from the message queue, not from this tick: the action may open a dialog
                    // of its own, which this timer answers only once its tick has returned.
                    Action<Form> action = dialogs[dialog].Value;
                    dialogs.RemoveAt(dialog);
                    form.BeginInvoke((MethodInvoker)delegate
                    {
                        action(form);
                        if (!form.IsDisposed && form.Visible) form.Close();
                    });
                    continue;
                }
                if (!form.GetType().Name.Contains("MessageBox") || !form.Visible) continue;
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                Messages.Add(text != null ? (string)text.GetValue(form) : form.Text);
                // Mono's message box buttons carry their answer in their text, not in DialogResult.
                Button button = Controls(form).OfType<Button>().FirstOrDefault(b => b.Text == Answer.ToString()) ?? Controls(form).OfType<Button>().First();
                button.PerformClick();
            }
        }

        static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in Controls(c)) yield return child;
            }
        }

        /// <summary>Shows the login dialog, types user and password and presses the button (or Enter), as often as given.</summary>
        public frmLogin Login(string user, string password, int attempts = 1)
        {
            frmLogin login = new frmLogin(Config);
            login.Shown += (s, e) => login.BeginInvoke((MethodInvoker)delegate
            {
                for (int i = 0; i < attempts && !login.IsDisposed && login.Visible; i++)
                {
                    login.txtUserName.Text = user;
                    login.txtPassword.Text = password;
                    if (Config.strChkPsword == "true") login.btnGO.PerformClick();
                    else login.GetType().GetMethod("txtPassword_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(login, new object[] { login.txtUserName, new KeyEventArgs(Keys.Return) });
                }
                if (!login.IsDisposed && login.Visible) login.Close();
            });
            login.ShowDialog();
            return login;
        }

        /// <summary>Logs in and opens the main window as Program does.</summary>
        public frmMain Main(string user, string password)
        {
            Login(user, password);
            frmMain main = new frmMain(Config);
            main.Show();
            Application.DoEvents();
            return main;
        }

        public static T Get<T>(object form, string field)
        {
            return (T)form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>Runs a handler or method of the form that no control of the test reaches (timers, keys).</summary>
        public static object Call(object form, string method, params object[] args)
        {
            return form.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        /// <summary>Lets the form's timers and queued messages run and their work show.</summary>
        public static void Settle()
        {
            for (int i = 0; i < 5; i++)
            {
                System.Threading.Thread.Sleep(100);
                Application.DoEvents();
            }
        }
    }
}
