/*
 * Drives Form1 from outside: each test builds an App, which creates and shows the form on one
 * shared STA thread, then types credentials and clicks buttons or menu items through Invoke.
 * Results are checked on the status label, other controls, private fields, the registry, the phone
 * book file and the stub RAS connection list. App logs every text the status label takes, and
 * WaitFor consumes that log up to the awaited text, so successive waits must name statuses in the
 * order they appear. The constructor and App.Dispose reset the login values, the VPN type, the
 * timer and the connections between tests.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DotRas;
using Microsoft.Win32;
using vpn_connector_app;
using Xunit;

namespace VpnConnector.Tests
{
    // The program's jobs through Form1 under Xvfb, with stubs/host.sh's stand-ins and the portal stand-in.
    // One class, so the tests, which share the registry, the settings and RAS, run one at a time.
    public class FormTests
    {
        /// <summary>
        /// Read after a connect to see which VpnStrategy the form wrote, and deleted before the
        /// start test so that test proves the start writes it.
        /// </summary>
        const string PhoneBook = "/windows/System32/colorcell.pbk";
        const string LoginKey = @"SOFTWARE\Wow6432Node\TalleVik\vpn_connector";

        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test.
        /// </summary>
        public FormTests()
        {
            // DeleteValue with false does not throw when a value is absent, so a clean key is
            // fine.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(LoginKey))
                foreach (string name in new[] { "vpn_user", "vpn_pass", "save_login", "auto_login" })
                    key.DeleteValue(name, false);
            // Type 0 is L2TP, which is why a plain connect expects VpnStrategy=4.
            SetVpnType(0);
        }

        /// <summary>
        /// Reflection is needed because Settings is internal to the program's assembly; only the
        /// in-memory value of the shared Default instance changes, and nothing is saved.
        /// </summary>
        static void SetVpnType(int type)
        {
            Type settings = typeof(Form1).Assembly.GetType("VPN_CONNECTOR_APP.Properties.Settings");
            ((ApplicationSettingsBase)settings.GetProperty("Default").GetValue(null))["type"] = type;
        }

        [Fact]
        public void StartWritesThePhoneBookRegistersAtStartupAndShowsDisconnected()
        {
            // The Run value is removed first, so the later NotNull proves that this start wrote
            // it.
            using (RegistryKey run = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
                run.DeleteValue("VPN CONNECTOR APP", false);
            File.Delete(PhoneBook);
            using (App app = new App())
            {
                Assert.Equal("DisConnected", app.Status);
                Assert.Contains("[tallevik-vpn]", File.ReadAllText(PhoneBook));
                using (RegistryKey run = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"))
                    Assert.NotNull(run.GetValue("VPN CONNECTOR APP"));
                // The tray menu's first item stays disabled until a connect succeeds; the connect
                // test expects it enabled afterwards.
                Assert.False(app.Field<ContextMenuStrip>("contextMenuStrip1").Items[0].Enabled);

                // Closing the window only hides it: the form is neither disposed nor is the loop
                // ended.
                app.Do(() => app.Form.Close());
                Assert.False(app.Form.IsDisposed);
                Assert.False(app.Form.Visible);
            }
        }

        [Fact]
        public void ConnectDialsTheAccountsServerAndHidesToTheTray()
        {
            using (App app = new App())
            {
                app.Connect("demo-good", "good-pass");
                app.WaitFor("Connected");
                Assert.Equal("Remote Ip : 127.0.0.1", app.Control<Label>("remoteip").Text);
                // 4 is L2tpFirst, matching the type 0 set by the constructor.
                Assert.Contains("VpnStrategy=4", File.ReadAllLines(PhoneBook));
                Assert.Equal(100, app.Control<ProgressBar>("progressBar1").Value);
                Assert.False(app.Form.Visible);
                Assert.True(app.Field<ContextMenuStrip>("contextMenuStrip1").Items[0].Enabled);
                Assert.Equal("tallevik-vpn", RasConnection.GetActiveConnections().Single().EntryName);
                // The mirror, tried when the portal does not answer a ping, may not resolve: that is no ping, not an error.
                Assert.False(Form1.PingHostValid("mirror.invalid"));
            }
        }

        [Fact]
        public void ConnectRefusesBadInputAndAccountsTheServersTurnDown()
        {
            using (App app = new App())
            {
                // Each case is user, password and the status expected; "demogood" differs from the
                // good account only by the missing hyphen.
                var cases = new[]
                {
                    new[] { "", "x", "Empty Username Or Passwoed" },
                    new[] { "demogood", "good-pass", "Wrong Format of Username" },
                    new[] { "demo-good", "wrong-pass", "Invalid Username Or Password" },
                    new[] { "demo-held", "held-pass", "this username is Suspended" },
                    new[] { "demo-other", "other-pass", "this username is not linked with this device" },
                };
                foreach (string[] c in cases)
                {
                    app.Connect(c[0], c[1]);
                    // Settle, not WaitFor, because a refused input may never start the worker;
                    // either way the status is read once any worker and its queued UI work are
                    // done.
                    app.Settle();
                    Assert.Equal(c[2], app.Status);
                    // The fields must be usable again so the next case can type into them.
                    Assert.True(app.Control<TextBox>("txt_user").Enabled);
                }
                // No refused case may leave a connection behind.
                Assert.Empty(RasConnection.GetActiveConnections());
            }
        }

        [Fact]
        public void SettingsChoosesTheVpnTypeOfTheNextConnect()
        {
            using (App app = new App())
            {
                app.Do(() => ((ToolStripMenuItem)app.Form.MainMenuStrip.Items[0]).DropDownItems[0].PerformClick());
                password dialog = app.Get(() => Application.OpenForms.OfType<password>().Single());
                ComboBox type = (ComboBox)dialog.Controls.Find("vpn_type", true)[0];
                // Shows L2TP because the constructor set type 0 and the dialog's constructor
                // selects that index.
                Assert.Equal("L2TP", app.Get(() => type.Text));
                app.Do(() =>
                {
                    // SSTP is index 2, which Save stores, so the next connect must write
                    // VpnStrategy=6, SstpFirst.
                    type.SelectedItem = "SSTP";
                    ((Button)dialog.Controls.Find("btn_save", true)[0]).PerformClick();
                });
                Assert.True(dialog.IsDisposed);

                app.Connect("demo-good", "good-pass");
                app.WaitFor("Connected");
                Assert.Contains("VpnStrategy=6", File.ReadAllLines(PhoneBook));
            }
        }

        [Fact]
        public void DisconnectHangsUpAndShowsTheWindow()
        {
            using (App app = new App())
            {
                app.Connect("demo-good", "good-pass");
                app.WaitFor("Connected");
                // A connect hides the form, so it is shown again here to let the later Visible
                // check prove that disconnecting shows it.
                app.Do(() => app.Form.Show());
                app.Click("btn_disconnect");
                app.WaitFor("DisConnected");
                Assert.Empty(RasConnection.GetActiveConnections());
                Assert.True(app.Form.Visible);
                Assert.True(app.Control<TextBox>("txt_user").Enabled);
            }
        }

        [Fact]
        public void ExitFromTheTrayHangsUpAndEndsTheProgram()
        {
            using (App app = new App())
            {
                app.Connect("demo-good", "good-pass");
                app.WaitFor("Connected");
                // Counted before the exit, so a rise proves the click ended the message loop,
                // which StartUi then restarts.
                int loopsEnded = App.LoopsEnded;
                // The tray menu's second item is the one that exits the program.
                app.Do(() => app.Field<ContextMenuStrip>("contextMenuStrip1").Items[1].PerformClick());
                Assert.True(SpinWait.SpinUntil(() => App.LoopsEnded > loopsEnded, 20000));
                Assert.Empty(RasConnection.GetActiveConnections());
            }
        }

        [Fact]
        public void SavedLoginIsEncryptedAndAutoConnectsTheNextStart()
        {
            using (App app = new App())
            {
                app.Do(() =>
                {
                    // Both boxes are set before connecting so the login is stored and used on the
                    // next start.
                    app.Control<CheckBox>("save_login").Checked = true;
                    app.Control<CheckBox>("auto_login").Checked = true;
                });
                app.Connect("demo-good", "good-pass");
                app.WaitFor("Connected");
            }
            // The stored values must not contain the plain user name or password.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(LoginKey))
            {
                Assert.DoesNotContain("demo-good", (string)key.GetValue("vpn_user"));
                Assert.DoesNotContain("good-pass", (string)key.GetValue("vpn_pass"));
            }
            // A second App plays the next start: the fields are filled from the registry and it
            // connects without a click.
            using (App app = new App())
            {
                Assert.Equal("demo-good", app.Control<TextBox>("txt_user").Text);
                Assert.Equal("good-pass", app.Control<TextBox>("txt_pass").Text);
                app.WaitFor("Connected");
                Assert.Single(RasConnection.GetActiveConnections());
                Assert.Empty(app.Messages); // the account is bound to this device by now: nothing to answer
            }
        }

        [Fact]
        public void TheTimerRedialsALineDroppedWithAutoConnect()
        {
            using (App app = new App())
            {
                app.Do(() => app.Control<CheckBox>("auto_login").Checked = true);
                app.Connect("demo-good", "good-pass");
                app.WaitFor("Connected");
                // Hanging up behind the form's back plays a dropped line, which the form's timer
                // must notice and redial.
                RasConnection.GetActiveConnections().Single().HangUp();
                app.WaitFor("Reconnecting .........");
                app.WaitFor("Connected");
                Assert.Single(RasConnection.GetActiveConnections());
            }
        }

        [Fact]
        public void ANewerVersionOnThePortalAsksToUpdate()
        {
            string data = Path.Combine(App.RepoRoot, "stubs", "portal", "data.json");
            string original = File.ReadAllText(data);
            try
            {
                File.WriteAllText(data, original.Replace("\"Version 1.1.5\"", "\"Version 1.1.6\""));
                using (App app = new App())
                {
                    app.Connect("demo-good", "good-pass");
                    app.WaitFor("This Version is Old Please Download the latest update");
                    Assert.Contains("Download Update Now ?", app.Questions);
                    app.Settle();
                }
            }
            finally
            {
                // Restored whatever happens, so later tests see the portal's usual version.
                File.WriteAllText(data, original);
            }
        }

        // A Form1 shown on the tests' one UI thread, whose message loop starts again when the program
        // ends it: Mono posts every BackgroundWorker's completion to the first thread that ran Windows Forms.
        sealed class App : IDisposable
        {
            /// <summary>
            /// Lazy makes the UI thread start once, on first use, and every App of the run shares
            /// it.
            /// </summary>
            static readonly Lazy<Control> ui = new Lazy<Control>(StartUi);
            /// <summary>
            /// Raised each time Application.Run returns on the UI thread; Interlocked because the
            /// exit test reads it from another thread.
            /// </summary>
            public static int LoopsEnded;
            public Form1 Form;
            public readonly List<string> Questions = new List<string>();
            public readonly List<string> Messages = new List<string>();
            /// <summary>
            /// Written on the UI thread and consumed by WaitFor on the test thread, hence the lock
            /// around every use.
            /// </summary>
            readonly List<string> statuses = new List<string>();

            // Started on first use, not by a static initializer, which would lock the thread out of this class.
            static Control StartUi()
            {
                Control control = null;
                ManualResetEvent made = new ManualResetEvent(false);
                Thread thread = new Thread(() =>
                {
                    control = new Control();
                    // Reading Handle creates the window on this thread, so Invoke on the control
                    // runs here; without a handle Invoke would throw.
                    IntPtr handle = control.Handle;
                    made.Set();
                    // Application.Run without a form runs until the program ends the loop; the
                    // while restarts it so later tests still have a UI thread.
                    while (true)
                    {
                        Application.Run();
                        Interlocked.Increment(ref LoopsEnded);
                    }
                });
                // A background thread does not keep the test process alive once the tests end.
                thread.IsBackground = true;
                // Windows Forms needs a single-threaded apartment.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                made.WaitOne();
                return control;
            }

            public App()
            {
                // The form is built on the UI thread so its controls and timers belong there, and
                // the status handler is attached before Show so statuses from the start are logged
                // too.
                ui.Value.Invoke((Action)(() =>
                {
                    Form = new Form1();
                    Form.Controls.Find("status", true)[0].TextChanged += (s, e) => { lock (statuses) statuses.Add(((Label)s).Text); };
                    Form.Show();
                }));
            }

            public static string RepoRoot
            {
                get
                {
                    string dir = AppDomain.CurrentDomain.BaseDirectory;
                    // Walks up from the test binaries to the first folder holding stubs; if none
                    // is found the directory becomes null and Path.Combine throws.
                    while (!Directory.Exists(Path.Combine(dir, "stubs")))
                        dir = Path.GetDirectoryName(dir);
                    return dir;
                }
            }

            public string Status
            {
                get { return Get(() => Control<Label>("status").Text); }
            }

            /// <summary>
            /// Searches nested controls too; an unknown name throws on the [0] index.
            /// </summary>
            public T Control<T>(string name) where T : Control
            {
                return (T)Form.Controls.Find(name, true)[0];
            }

            /// <summary>
            /// Reads a private instance field of Form1; a wrong name makes GetField return null and
            /// the call throw.
            /// </summary>
            public T Field<T>(string name)
            {
                return (T)typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);
            }

            /// <summary>
            /// Invoke blocks until the action has run on the UI thread.
            /// </summary>
            public void Do(Action action)
            {
                Form.Invoke(action);
            }

            public T Get<T>(Func<T> read)
            {
                return (T)Form.Invoke(read);
            }

            public void Click(string button)
            {
                Do(() => Control<Button>(button).PerformClick());
            }

            /// <summary>
            /// Returns once the click handler returns, not when the connect ends; waits come after.
            /// </summary>
            public void Connect(string user, string pass)
            {
                Do(() =>
                {
                    Control<TextBox>("txt_user").Text = user;
                    Control<TextBox>("txt_pass").Text = pass;
                });
                Click("btn_connect");
            }

            // Waits until the status has shown the text.
            public void WaitFor(string status)
            {
                Until(() =>
                {
                    lock (statuses)
                    {
                        // With ["Connecting", "Connected", "X"] and "Connected" awaited, seen is 1
                        // and the first two entries go, leaving ["X"] for the next wait.
                        int seen = statuses.IndexOf(status);
                        // When the text is missing, seen is -1 and RemoveRange(0, 0) removes
                        // nothing, so the log is kept for the next poll.
                        statuses.RemoveRange(0, seen + 1);
                        return seen >= 0;
                    }
                }, () => "status never showed " + status + "; showed " + string.Join(" | ", statuses));
            }

            // Waits until the connect worker is done and the window has run what it left behind.
            public void Settle()
            {
                Until(() => !Field<System.ComponentModel.BackgroundWorker>("backgroundWorker1").IsBusy, () => "the connect worker never ended");
                // The empty Invoke returns only after the UI thread has handled the messages
                // posted ahead of it.
                Do(() => { });
            }

            // Waits until done, answering message boxes as a user would.
            void Until(Func<bool> done, Func<string> failure)
            {
                // Polls every 100 ms for up to 40 seconds; Assert.Fail throws, ending the test
                // with the failure text.
                DateTime end = DateTime.Now.AddSeconds(40);
                while (!done())
                {
                    if (DateTime.Now > end)
                        Assert.Fail(failure());
                    AnswerMessageBoxes();
                    Thread.Sleep(100);
                }
            }

            // "No" to a question, "OK" to a message.
            void AnswerMessageBoxes()
            {
                List<Form> boxes;
                try
                {
                    // OpenForms is read from the test thread, so its enumeration can fail while
                    // the UI thread opens or closes forms.
                    boxes = Application.OpenForms.Cast<Form>().Where(f => !(f is Form1)).ToList();
                }
                catch (InvalidOperationException)
                {
                    return; // the forms changed meanwhile: look again next time
                }
                foreach (Form box in boxes)
                {
                    List<Button> buttons = box.Controls.OfType<Button>().ToList();
                    // Any form other than Form1 counts, but one with neither button, such as the
                    // settings dialog with only Save, is left alone.
                    Button answer = buttons.FirstOrDefault(b => b.Text == "No") ?? buttons.FirstOrDefault(b => b.Text == "OK");
                    if (answer == null)
                        continue;
                    if (answer.Text == "No")
                        lock (Questions) Questions.Add(box.Text);
                    else
                        lock (Messages) Messages.Add(box.Text);
                    // The click runs on the box's own thread, which closes the box and lets its
                    // caller go on.
                    box.Invoke((Action)answer.PerformClick);
                }
            }

            public void Dispose()
            {
                // The timer stops first so it cannot redial while the connections are being hung
                // up.
                Field<System.Timers.Timer>("timer").Stop();
                foreach (RasConnection connection in RasConnection.GetActiveConnections())
                    connection.HangUp();
                // The form is disposed on the thread that created it.
                ui.Value.Invoke((Action)(() => Form.Dispose()));
            }
        }
    }
}
