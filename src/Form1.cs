/*
 * Drives a single Windows dial-up VPN entry through DotRas from a WinForms window and a tray icon.
 * On load the form installs an embedded root certificate, rebuilds a hidden phonebook file holding
 * one entry, and restores encrypted credentials from HKLM. A connect click checks the input, saves
 * credentials, and starts backgroundWorker1, which checks connectivity, checks for updates, checks
 * the account over HTTP POSTs, sets the VPN strategy from settings and dials asynchronously.
 * Dialer events update the UI, and a 10-second timer watches active connections and redials when
 * auto-connect is on. Work on background threads reaches the controls only through BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Collections.Specialized;
using DotRas;
using SystemTraySample;
using System.IO;
using System.Reflection;
using VPN_CONNECTOR_APP.Properties;
using Microsoft.Win32;
using System.Timers;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;
using System.Net.Security;

namespace vpn_connector_app
{
    public class Form1 : Form
    {
        /// <summary>
        /// Two P/Invoke overloads of the same wininet function: HasConnection reads the flags as
        /// the typed enum, and AmIConnected reads them as a raw int and uses only the boolean
        /// result.
        /// </summary>
        [DllImport("wininet", CharSet = CharSet.Auto)]
        private static extern bool InternetGetConnectedState(ref ConnectionStatusEnum flags, int dw);
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int Description, int ReservedValue);

        /// <summary>
        /// Bit flags, so several can be set at once (LAN plus RAS installed gives 0x12). Only
        /// HasConnection reads them, and it tests only the OFFLINE bit.
        /// </summary>
        [Flags]
        private enum ConnectionStatusEnum : int
        {
            INTERNET_CONNECTION_MODEM = 0x1,
            INTERNET_CONNECTION_LAN = 0x2,
            INTERNET_CONNECTION_PROXY = 0x4,
            INTERNET_RAS_INSTALLED = 0x10,
            INTERNET_CONNECTION_OFFLINE = 0x20,
            INTERNET_CONNECTION_CONFIGURED = 0x40
        }
        /// <summary>
        /// Adds this executable to the machine-wide Run key, so it starts at every logon. Opening
        /// HKLM for writing needs administrative rights. Form1_Load writes its own Run value under
        /// a different value name.
        /// </summary>
        private void SetStartup()
        {
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            key.SetValue("vpn_connector.exe", Application.ExecutablePath);

        }
        /// <summary>
        /// Version 6.1 is the NT version number Windows 7 reports. Form1_Load uses this to choose
        /// the plain-HTTP base URL over HTTPS.
        /// </summary>
        public bool IsWindows7
        {
            get
            {
                return (Environment.OSVersion.Version.Major == 6) && (Environment.OSVersion.Version.Minor == 1);
            }
        }
        /// <summary>
        /// Set true when the VPN entry is found active or a dial succeeds, and false on every
        /// disconnect path. Both the UI thread and worker threads write it, and it decides whether
        /// context-menu item 0 (Disconnect) is enabled.
        /// </summary>
        bool connected = false;
        /// <summary>
        /// Copied from the text boxes when connect is clicked, before the worker starts, so
        /// backgroundWorker1 never reads the controls for credentials.
        /// </summary>
        string username = "", password = "";
         String entry_name;
        /// <summary>
        /// RAS handle of the current connection, from DialAsync or taken from an already active
        /// connection. A non-null value makes the exit menu hang up through worker_exit before
        /// quitting, and the disconnect worker does nothing while it is null.
        /// </summary>
        RasHandle handle = null;
        SystemTraySample.SystemTray stray;
        /// <summary>
        /// Created only in Form1_Load with a 10-second interval. System.Timers.Timer raises Elapsed
        /// on a thread-pool thread, which is why timer_Elapsed posts each control change through
        /// BeginInvoke.
        /// </summary>
        System.Timers.Timer timer;
        int is_first = 0;
        /// <summary>
        /// Base URL for every portal request. Form1_Load replaces it with an HTTP or HTTPS form
        /// depending on the OS version.
        /// </summary>
        public string url_cloud = "http://portal.example";
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Wires the connect worker, the disconnect and exit workers, and the tray icon. The timer
        /// and phonebook are left to Form1_Load, so nothing here touches RAS or the network.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            // WorkerReportsProgress must be true before DoWork calls ReportProgress(100), or that
            // call throws InvalidOperationException.
            backgroundWorker1.DoWork += new DoWorkEventHandler(backgroundWorker1_DoWork);
            backgroundWorker1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker1_RunWorkerCompleted);
            backgroundWorker1.WorkerReportsProgress = true;
            backgroundWorker1.WorkerSupportsCancellation = true;

            // Left-clicking the tray icon restores the hidden window through SysTrayIcon_Click.
            stray = new SystemTray("ClouldTech Vpn", null, true);
            stray.MouseClick += new MouseEventHandler(SysTrayIcon_Click);
            // The address-change callback only writes a debug line. Reconnection is driven by the
            // timer, not by this event.
            NetworkChange.NetworkAddressChanged +=
               new NetworkAddressChangedEventHandler(AddressChangedCallback);
            worker_disconnect = new BackgroundWorker();
            worker_disconnect.DoWork += worker_DoWork_disconnect;
            worker_disconnect.RunWorkerCompleted += worker_RunWorkerCompleted_disconnect;
            worker_exit = new BackgroundWorker();
            worker_exit.DoWork += worker_DoWork_exit;
            worker_exit.RunWorkerCompleted += worker_RunWorkerCompleted_exit;
            // The bar runs 0–100: perform_click sets 10, Dialer_StateChanged moves it through
            // 20/40/60/80, and a completed dial or update sets 100.
            progressBar1.Maximum = 100;
            progressBar1.Step = 1;
            progressBar1.Value = 0;
        }

        /// <summary>
        /// Runs on the UI thread after worker_DoWork_exit. It hangs up any connection that is still
        /// using the app's entry, disposes the stored handle, and quits. A RasException is
        /// swallowed, so a failed hang-up leaves the application running.
        /// </summary>
        private void worker_RunWorkerCompleted_exit(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                foreach (RasConnection connection in RasConnection.GetActiveConnections())
                {

                    if ("tallevik-vpn" == connection.EntryName)
                    {
                        connection.HangUp();
                    }
                }
                handle.Dispose();
                Application.Exit();
            }
            catch (RasException)
            {
            }
        }

        /// <summary>
        /// Background part of Exit: disposes the dialer, keeps its EntryName, creates a new
        /// RasDialer, and hangs up every active connection with that entry name. e.Result is true
        /// when at least one matched. A RasException is shown in a message box and the completion
        /// handler still runs.
        /// </summary>
        private void worker_DoWork_exit(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (dialer != null)
                {
                    dialer.Dispose();
                }
                entry_name = dialer.EntryName;
                dialer = new RasDialer();

                foreach (RasConnection connection in RasConnection.GetActiveConnections())
                {
                    if (entry_name == connection.EntryName)
                    {
                        e.Result = true;
                        connection.HangUp();
                    }
                }
                dialer.Dispose();
            }
            catch (RasException ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

       
        private void worker_RunWorkerCompleted_disconnect(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        /// <summary>
        /// Background part of Disconnect. It does nothing while handle is null. A dial still in
        /// progress is cancelled; otherwise every active connection on the app's entry is hung up
        /// and the handle disposed. Control changes are posted with BeginInvoke because DoWork runs
        /// on a pool thread, and any exception is swallowed, so the UI then keeps its previous
        /// state.
        /// </summary>
        private void worker_DoWork_disconnect(object sender, DoWorkEventArgs e)
        {
            if (handle != null) {
                try
            {
                    
                // IsBusy is true only while DialAsync is still negotiating. In that case there is
                // no finished connection to hang up, only the pending dial to cancel.
                if (dialer.IsBusy)
                {
                    dialer.DialAsyncCancel();
                    this.BeginInvoke((MethodInvoker)(() =>
                    {

                        btn_disconnect.Enabled = false;
                        btn_connect.Enabled = true;
                        status.Text = ("DisConnected");
                        status.ForeColor = Color.Red;
                        progressBar1.Style = ProgressBarStyle.Blocks;
                        progressBar1.Value = 0;
                        connected = false;
                        stray.SetIconRange(new object[] { Path.GetDirectoryName(Application.ExecutablePath) + "/OFF.ico" });
                        stray.TrayText = "DisConnected";
                        stray.StartAnimation(1);
                    }));
                }
                else
                {
                    // Matches by entry name rather than by the stored handle, so a connection
                    // started outside this dialer but using the same entry is also hung up.
                    foreach (RasConnection connection in RasConnection.GetActiveConnections())
                    {

                        if ("tallevik-vpn" == connection.EntryName)
                        {
                            connection.HangUp();
                        }
                    }
                    handle.Dispose();
                    this.BeginInvoke((MethodInvoker)(() =>
                    {

                        btn_disconnect.Enabled = false;
                        btn_connect.Enabled = true;
                        status.Text = ("DisConnected");
                        status.ForeColor = Color.Red;
                        progressBar1.Style = ProgressBarStyle.Blocks;
                        progressBar1.Value = 0;
                        connected = false;
                        stray.SetIconRange(new object[] { Path.GetDirectoryName(Application.ExecutablePath) + "/OFF.ico" });
                        stray.StartAnimation(10);
                        stray.TrayText = "DisConnected";
                        // connected was set false a few lines above, so this always disables item
                        // 0, the Disconnect entry of the tray menu.
                        if (!connected)
                            contextMenuStrip1.Items[0].Enabled = false;
                        else
                            contextMenuStrip1.Items[0].Enabled = true;

                        txt_user.Enabled = true;
                        txt_pass.Enabled = true;
                        save_login.Enabled = true;
                        auto_login.Enabled = true;
                        // Shows the window again so the user can reconnect, since connect_button
                        // hid it.
                        Show();
                    }));
                }
            }
            catch (Exception ex)
            {

            }
            }
        }
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        /// <summary>
        /// Resolves a host name and returns the first address DNS lists. A SocketException gives
        /// null. The ref argument is never reassigned.
        /// </summary>
        private static IPAddress GetIpFromHost(ref string host)
        {
            string strDNSError = string.Empty;
            IPAddress ipAddress = null;

            try
            {
                // An empty address list throws IndexOutOfRangeException here, which is not caught
                // in this method. PingHost's outer catch turns it into false.
                ipAddress = Dns.GetHostEntry(host).AddressList[0];
            }
            catch (SocketException ex)
            {
                strDNSError = string.Format("DNS Error: {0}", ex.Message);
            }

            return ipAddress;
        }

        /// <summary>
        /// Only the OFFLINE bit decides the result, and the API's own boolean return is not read.
        /// For example, flags 0x02 (LAN) give true, 0x22 (LAN plus offline) give false, and flags
        /// left at 0 also give true.
        /// </summary>
        private static bool HasConnection()
        {
            ConnectionStatusEnum flags = 0;
            InternetGetConnectedState(ref flags, 0);
            if ((flags & ConnectionStatusEnum.INTERNET_CONNECTION_OFFLINE) != 0)
            {
                return false;
            }
            else
                return true;
        }
        /// <summary>
        /// Checks reachability in three stages: DNS through GetIpFromHost, the wininet offline flag
        /// through HasConnection, then one ICMP echo. Only an echo reply with Success gives true; a
        /// null address, offline state, timeout, other status or any exception gives false.
        /// </summary>
        public bool PingHost(string host)
        {
            try
            {
                string strPingError = string.Empty;
                System.Net.IPAddress ipAddress = GetIpFromHost(ref host);
                // TTL 128 with the don't-fragment bit set. Together with the 32-byte zero buffer
                // and the 5000 ms timeout below, these fix the shape of the echo.
                PingOptions objPingOpt = new PingOptions(128, true);
                Ping objPing = new Ping();
                byte[] buffer = new byte[32]; //just a simple array we'll send

                //Ensure we got a good IP address...
                if (ipAddress == null)
                {
                    return false;
                }
                //Ping the IP for the response...
                if (HasConnection())
                {

                    // The loop allows four tries, but every branch inside it returns, so exactly
                    // one echo is sent. A second attempt would need the failure branches to
                    // continue instead of returning.
                    for (int i = 0; i <= 3; i++)
                    {
                        try
                        {
                            PingReply objPingReply = objPing.Send(ipAddress, 5000, buffer, objPingOpt);

                            //Did we actually ping them...?
                            if (objPingReply != null)
                            {
                                switch (objPingReply.Status)
                                {
                                    case IPStatus.Success:
                                        return true;
                                    case IPStatus.TimedOut:
                                        // 'hostname timeout
                                        return false;
                                    default:
                                        // 'handle all other ping messages to reduce crash potential                            
                                        return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        catch (PingException ex)
                        {
                            return false;
                        }
                        catch (SocketException ex)
                        {
                            return false;
                        }
                    }
                }
                else
                    return false;
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
       
        /// <summary>
        /// Runs every 10 seconds on a pool thread. With active RAS connections it looks at each
        /// one: a connection under another entry name cancels a pending dial or resets the UI and,
        /// when auto-connect is checked, redials through perform_click. The app's own entry is
        /// confirmed by a ping. With no active connection it redials when the internet answers and
        /// auto-connect is checked, and otherwise resets to the disconnected state.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // GetActiveConnections is called again for the loop, so a connection that drops
            // between the two calls is simply not visited.
            if (RasConnection.GetActiveConnections().Count > 0)
            {
                foreach (RasConnection connection in RasConnection.GetActiveConnections())
                {
                    // Each connection is judged on its own, so another RAS connection under a
                    // different entry name takes this branch even while the VPN entry is also up.
                    if ("tallevik-vpn" != connection.EntryName)
                    {
                        try
                        {
                            if (dialer.IsBusy)
                            {
                                dialer.DialAsyncCancel();
                                this.BeginInvoke((MethodInvoker)(() =>
                                {
                                    progressBar1.Value = 0;
                                    btn_disconnect.Enabled = false;
                                    btn_connect.Enabled = true;
                                    stray.SetIconRange(new object[] { Path.GetDirectoryName(Application.ExecutablePath) + "/OFF.ico" });
                                    stray.SetContextMenuOrStrip(contextMenuStrip1);
                                    stray.StartAnimation(1);
                                    if (auto_login.Checked)
                                    {
                                        status.Text = ("Reconnecting .........");
                                        status.ForeColor = Color.Green;
                                        if (timer == null)
                                            timer.Start();
                                    }
                                    else
                                    {
                                        status.Text = ("Disconnected");
                                        status.ForeColor = Color.Red;
                                        btn_connect.Enabled = true;
                                        btn_disconnect.Enabled = false;
                                    }
                                }));
                            }
                            else
                            {
                                this.BeginInvoke((MethodInvoker)(() =>
                                {
                                    stray.SetIconRange(new object[] { Path.GetDirectoryName(Application.ExecutablePath) + "/OFF.ico" });
                                    stray.SetContextMenuOrStrip(contextMenuStrip1);
                                    stray.StartAnimation(1);
                                    connected = false;
                                    if (!connected)
                                        contextMenuStrip1.Items[0].Enabled = false;
                                    else
                                        contextMenuStrip1.Items[0].Enabled = true;

                                    txt_user.Enabled = true;
                                    txt_pass.Enabled = true;
                                    save_login.Enabled = true;
                                    auto_login.Enabled = true;
                                    if (auto_login.Checked)
                                    {
                                        btn_disconnect.Enabled = false;
                                        btn_connect.Enabled = true;
                                        status.Text = ("Reconnecting .........");
                                        stray.TrayText = "Reconnecting....";
                                        progressBar1.Value = 5;
                                        status.ForeColor = Color.Green;
                                        Debug.WriteLine("Reconnecting");
                                        if (timer == null)
                                            timer.Start();
                                        // perform_click repeats the whole connect flow from the UI
                                        // thread: it checks the input, saves credentials and
                                        // starts backgroundWorker1 if that worker is idle.
                                        perform_click();
                                    }
                                    else
                                    {
                                        progressBar1.Value = 0;
                                        status.Text = ("Disconnected");
                                        status.ForeColor = Color.Red;
                                        btn_connect.Enabled = true;
                                        btn_disconnect.Enabled = false;
                                        Show();
                                    }
                                }));
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    else
                    {
                        // The VPN entry is up. A successful ping re-applies the connected UI on
                        // each tick. A failed ping switches the tray to the network-off icon but
                        // does not hang up.
                        if (PingHost("google.com"))
                        {
                            this.BeginInvoke((MethodInvoker)(() =>
                            {
                                connect_button();
                            }));
                        }
                        else
                        {
                            this.BeginInvoke((MethodInvoker)(() =>
                            {
                                stray.SetIconRange(new object[] { Path.GetDirectoryName(Application.ExecutablePath) + "/NETOFF.ico" });
                                stray.StartAnimation(1);
                                status.Text = ("Reconnecting.....");
                                stray.TrayText = "Reconnecting.....";

                            }));
                        }

                    }
                }
            }
            else
            {
                // The reset is queued, not run at once, so the connected check below reads
                // whatever value the field has at that moment.
                this.BeginInvoke((MethodInvoker)(() =>
                {
                    stray.SetIconRange(new object[] { Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "/OFF.ico" });
                    stray.StartAnimation(1);
                    connected = false;
                }));
                // The internet is reachable but no RAS connection is active. With auto-connect
                // checked this starts a new connect, with the progress bar reset and the status
                // set to reconnecting.
                if (PingHost("google.com"))
                {
                    if (auto_login.Checked)
                    {
                        if (!connected)
                        {
                            this.BeginInvoke((MethodInvoker)(() =>
                            {
                                progressBar1.Value = 0;
                                btn_disconnect.Enabled = false;

                                status.Text = ("Reconnecting .........");
                                status.ForeColor = Color.Green;
                                Debug.WriteLine("pinging-11");

                                btn_connect.Enabled = true;

                                perform_click();
                            }));
                        }
                    }
                }
                else
                {
                    // The internet is not reachable. A dial in progress is cancelled; otherwise
                    // the form returns to its disconnected state and is shown again only when
                    // auto-connect is off.
                    try
                    {
                        if (dialer.IsBusy)
                        {
                            dialer.DialAsyncCancel();
                            this.BeginInvoke((MethodInvoker)(() =>
                            {
                                progressBar1.Value = 0;
                                btn_disconnect.Enabled = false;
                                btn_connect.Enabled = true;
                                stray.SetIconRange(new object[] { Path.GetDirectoryName(Application.ExecutablePath) + "/OFF.ico" });
                                
                                if (auto_login.Checked)
                                {
                                    status.Text = ("Reconnecting .........");
                                    status.ForeColor = Color.Green;
                                    if (timer == null)
                                        timer.Start();
                                }
                                else
                                {
                                    status.Text = ("Disconnected");
                                    status.ForeColor = Color.Red;
                                    btn_connect.Enabled = true;
                                    btn_disconnect.Enabled = false;
                                    Show();
                                }
                            }));
                        }
                        else
                        {
                            this.BeginInvoke((MethodInvoker)(() =>
                            {
                                stray.SetIconRange(new object[] { Path.GetDirectoryName(Application.ExecutablePath) + "/OFF.ico" });
                                stray.SetContextMenuOrStrip(contextMenuStrip1);
                                connected = false;
                                if (!connected)
                                    contextMenuStrip1.Items[0].Enabled = false;
                                else
                                    contextMenuStrip1.Items[0].Enabled = true;

                                txt_user.Enabled = true;
                                txt_pass.Enabled = true;
                                save_login.Enabled = true;
                                auto_login.Enabled = true;
                                if (auto_login.Checked)
                                {
                                    btn_disconnect.Enabled = false;
                                    btn_connect.Enabled = true;
                                    status.Text = ("Reconnecting .........");
                                    progressBar1.Value = 5;
                                    status.ForeColor = Color.Green;
                                    Debug.WriteLine("Reconnecting");
                                    if (timer == null)
                                        timer.Start();
                                }
                                else
                                {
                                    progressBar1.Value = 0;
                                    status.Text = ("Disconnected");
                                    status.ForeColor = Color.Red;
                                    btn_connect.Enabled = true;
                                    btn_disconnect.Enabled = false;
                                    Show();
                                }
                                stray.StartAnimation(1);
                            }));

                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Puts only the buttons and the tray into the disconnected look. It leaves the connected
        /// flag, the status label and the input controls untouched.
        /// </summary>
        public void disconnect_button()
        {
            btn_connect.Enabled = true;
            btn_disconnect.Enabled = false;
            stray.TrayText = "DisConnected";
            stray.SetIconRange(new object[] { Path.GetDirectoryName(Application.ExecutablePath) + "/OFF.ico" });
            stray.SetContextMenuOrStrip(contextMenuStrip1);
        }
        /// <summary>
        /// Applies the connected state: sets the flag, swaps the buttons, loads the 15-frame icon
        /// animation p1–p15 and hides the window. It must run on the UI thread, so worker and timer
        /// code reach it through BeginInvoke. Because connected was just set true, the menu check
        /// below always enables item 0.
        /// </summary>
        private void connect_button()
        {
            connected = true;
            btn_disconnect.Enabled = true;
            btn_connect.Enabled = false;
            status.Text = ("Connected");
            status.ForeColor = Color.Green;
            status.BackColor = Color.Transparent;

            stray.SetIconRange(new object[] {
                 Path.GetDirectoryName(Application.ExecutablePath) + "/p1.ico",
                 Path.GetDirectoryName(Application.ExecutablePath) + "/p2.ico",
                 Path.GetDirectoryName(Application.ExecutablePath) + "/p3.ico",
                 Path.GetDirectoryName(Application.ExecutablePath) + "/p4.ico",
                 Path.GetDirectoryName(Application.ExecutablePath) + "/p5.ico",
                 Path.GetDirectoryName(Application.ExecutablePath) + "/p6.ico",
                 Path.GetDirectoryName(Application.ExecutablePath) + "/p7.ico",
                  Path.GetDirectoryName(Application.ExecutablePath) + "/p8.ico",
                  Path.GetDirectoryName(Application.ExecutablePath) + "/p9.ico",
                  Path.GetDirectoryName(Application.ExecutablePath) + "/p10.ico",
                  Path.GetDirectoryName(Application.ExecutablePath) + "/p11.ico",
                  Path.GetDirectoryName(Application.ExecutablePath) + "/p12.ico",
                  Path.GetDirectoryName(Application.ExecutablePath) + "/p13.ico",
                  Path.GetDirectoryName(Application.ExecutablePath) + "/p14.ico",
                  Path.GetDirectoryName(Application.ExecutablePath) + "/p15.ico"  });
            stray.SetContextMenuOrStrip(contextMenuStrip1);

            stray.StartAnimation();
            stray.TrayText = "Connected";
            if (!connected)
                contextMenuStrip1.Items[0].Enabled = false;
            else
                contextMenuStrip1.Items[0].Enabled = true;
            this.Hide();
        }
        /// <summary>
        /// Returns the raw boolean of the wininet call without looking at the flags, unlike
        /// HasConnection. An exception from the call, such as a missing DLL, gives false.
        /// </summary>
        public static bool AmIConnected()
        {
            try
            {
                int Description;
                return InternetGetConnectedState(out Description, 0);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// POSTs the form field update=update and returns the response body decoded with the system
        /// default code page. Any failure, including a 404, a TLS error or DNS, logs the error and
        /// retries once against the update endpoint under url_cloud; if that also fails the result
        /// is null.
        /// </summary>
        public string get_update(string url)
        {
            try
            {
                // This callback and the SecurityProtocol settings below are process-wide
                // ServicePointManager state, so they also apply to every later WebClient request
                // in Get_request and DownloadFile.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ServerCertificateValidationCallback);

                using (var client = new WebClient())
                {
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 |
     SecurityProtocolType.Tls |
     SecurityProtocolType.Tls11 |
     SecurityProtocolType.Tls12;

                    // This second assignment replaces the first, so only TLS 1.1 and 1.2 remain
                    // enabled for the request.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 |
SecurityProtocolType.Tls12;

                    var values = new NameValueCollection();
                    values["update"] = "update";


                    // UploadValues sends the collection as an application/x-www-form-urlencoded
                    // POST and blocks until the whole response arrives.
                    var response = client.UploadValues(url, values);

                    var responseString = Encoding.Default.GetString(response);

                    return responseString;
                }
            }
            catch (Exception ex)
            {

                Debug.WriteLine("DownloadSite - error Lin = " + ex.Message);
                try
                {
                    using (var client = new WebClient())
                    {
                        ServicePointManager.Expect100Continue = true;
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 |
         SecurityProtocolType.Tls |
         SecurityProtocolType.Tls11 |
         SecurityProtocolType.Tls12;

                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 |
    SecurityProtocolType.Tls12;
                        var values = new NameValueCollection();
                        values["update"] = "update";


                        var response = client.UploadValues(url_cloud + "/get_new_update.php", values);

                        var responseString = Encoding.Default.GetString(response);

                        return responseString;
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine("DownloadSite - error Lin = " + e.Message);
                    return null;
                }
            }


        }
        /// <summary>
        /// Writes the certificate embedded in the resources to sstp.crt next to the entry assembly
        /// and opens the LocalMachine Root store. It adds the certificate only when no certificate
        /// with the matching issuer name is already there, then deletes the temporary file. Writing
        /// to that store needs administrative rights. Any error is printed to the console and
        /// startup carries on.
        /// </summary>
        private void InstallSstpCert()
        {

            try
            {
                Assembly assembly = Assembly.GetEntryAssembly();
                string directory = Path.GetDirectoryName(assembly.Location);
                // FileMode.Create overwrites a leftover sstp.crt from an earlier run instead of
                // failing.
                using (FileStream stream = new FileStream(directory + "/sstp.crt", FileMode.Create, FileAccess.Write))
                {
                    stream.Write(Resources.sstp, 0, Resources.sstp.Length);

                }
                if (File.Exists(directory + "/sstp.crt"))
                {
                    X509Store store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                    store.Open(OpenFlags.ReadWrite);
                    // validOnly is false, so an expired or untrusted copy with the same issuer
                    // also counts as present and blocks adding a new one.
                    X509Certificate2Collection smartCert = store.Certificates.Find(X509FindType.FindByIssuerName, "sstp-gateway.example", false);
                    if (smartCert != null && smartCert.Count > 0)
                    {
                        Console.WriteLine("Certificate already exists");
                    }
                    else
                    {
                        store.Add(new X509Certificate2(X509Certificate.CreateFromCertFile(directory + "/sstp.crt")));
                    }
                    File.Delete(directory + "/sstp.crt");
                    store.Close();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception caught in process: {0}", e);
            }
        }
        /// <summary>
        /// Phonebook path built in Form1_Load and given to the dialer as PhoneBookPath. Completed
        /// and backgroundWorker1_DoWork each declare a local with the same name, which hides this
        /// field inside those methods.
        /// </summary>
        string destinationFile;
        /// <summary>
        /// volatile because Completed writes it on the thread that raises the download event while
        /// DownloadCompleted may be read from another thread.
        /// </summary>
        public volatile bool _completed;
        /// <summary>
        /// Starts an asynchronous download and returns at once. The WebClient is disposed in
        /// Completed, which also performs the executable swap. _completed is reset first so a poll
        /// of DownloadCompleted does not see a previous download's result.
        /// </summary>
        public void DownloadFile(string address, string location)
        {

            WebClient webClient = new WebClient();

            Uri url = new Uri(address);
            _completed = false;
            webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(Completed);
            webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgress);
            webClient.DownloadFileAsync(url, location);
        }
        public bool DownloadCompleted
        {
            get { return _completed; }
        }
        void DownloadProgress(object sender, DownloadProgressChangedEventArgs e)
        {
            Console.WriteLine("{0}    downloaded {1} of {2} bytes. {3} % complete...",
                            e.UserState,
                            e.BytesReceived,
                            e.TotalBytesToReceive,
                            e.ProgressPercentage);
        }
        /// <summary>
        /// On success it swaps executables beside the entry assembly. For app.exe in directory D it
        /// deletes any D\app_OldVersion.exe, renames D\app.exe to that name, copies the downloaded
        /// D\appP.exe onto D\app.exe, then restarts on the UI thread. A cancelled or failed
        /// download only logs, and _completed becomes true in both cases.
        /// </summary>
        void Completed(object sender, AsyncCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();
            if (e.Cancelled || e.Error != null)
            {
                Console.WriteLine("Download has been canceled.");
            }
            else
            {
                Assembly assembly = Assembly.GetEntryAssembly();
                string directory = Path.GetDirectoryName(assembly.Location);
                string fileName = Path.GetFileNameWithoutExtension(assembly.Location);
                string fileEx = Path.GetExtension(assembly.Location);
                string archivePath = Path.Combine(directory, fileName + "_OldVersion" + fileEx);
                string destinationFile = Path.Combine(directory, fileName + "P" + fileEx);
                string file = Path.Combine(directory, fileName + "" + fileEx);
                if (File.Exists(archivePath))
                    File.Delete(archivePath);
                File.Move(file, archivePath);

                File.Copy(destinationFile, file, true); //overwite = true

                this.BeginInvoke((MethodInvoker)(() =>
                {
                    status.Text = ("Update Done");
                    status.ForeColor = Color.Green;
                    progressBar1.Style = ProgressBarStyle.Blocks;
                    progressBar1.Value = 100;
                    // The connect click is queued before Restart launches a fresh process.
                    // Environment.Exit(0) then ends this process at once without running the
                    // normal form closing.
                    btn_connect.PerformClick();
                    Console.WriteLine("Download completed!");
                    Application.Restart();
                    Environment.Exit(0);


                }));
            }
            _completed = true;


        }
        /// <summary>
        /// The same rename-then-copy swap with caller-supplied paths: destinationFile here is the
        /// file being replaced and sourcefile is the new copy. A missing destinationFile makes
        /// File.Move throw.
        /// </summary>
        public void UpdateApp(string archivePath, string destinationFile, string sourcefile)
        {

            if (File.Exists(archivePath))
                File.Delete(archivePath);
            File.Move(destinationFile, archivePath);

            File.Copy(sourcefile, destinationFile, true);
        }

        /// <summary>
        /// The main connect sequence, on a pool thread: internet check, version check and optional
        /// update, account check, MAC binding, phonebook strategy, then adopting an existing
        /// connection or dialing. Each rejection re-enables the inputs through BeginInvoke and
        /// returns early. Any exception ends in the invalid-credentials message.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {

            if (PingHost("google.com"))
            {

                try
                {
                    // Takes the part of the username before the first hyphen, for example
                    // "abc-123" gives "abc". The click handlers reject names without a hyphen, so
                    // IndexOf does not return -1 here.
                    String user = username.Substring(0, username.IndexOf("-")).Trim();
                    string version_client;

                    // Both reachable branches call the same update URL. With neither host
                    // reachable the local version label is used, so the comparison below sees no
                    // update.
                    if (PingHost("portal.example"))
                    {
                        version_client = get_update(url_cloud + "/get_new_update.php");
                    }
                    else if (PingHostValid("mirror.example"))
                    {
                        version_client = get_update(url_cloud + "/get_new_update.php");
                    }
                    else
                    {
                        version_client = version.Text;
                    }
                    // An exact string comparison with the version label. Any other reply,
                    // including null from a failed request, is treated as a newer version and
                    // triggers the prompt.
                    if (version.Text != version_client)
                    {
                        DialogResult result = MessageBox.Show("There is a new version of vpn connector !!", "Download Update Now ?", MessageBoxButtons.YesNo);
                        if (result == DialogResult.Yes)
                        {
                            try
                            {

                                this.BeginInvoke((MethodInvoker)(() =>
                                {

                                    status.Text = ("Updating... Please wait");
                                    status.ForeColor = Color.Green;
                                    progressBar1.Style = ProgressBarStyle.Blocks;
                                    progressBar1.Value = 30;
                                }));
                                Assembly assembly = Assembly.GetEntryAssembly();
                                string directory = Path.GetDirectoryName(assembly.Location);
                                string fileName = Path.GetFileNameWithoutExtension(assembly.Location);
                                string fileEx = Path.GetExtension(assembly.Location);
                                string archivePath = Path.Combine(directory, fileName + "_OldVersion" + fileEx);
                                string destinationFile = Path.Combine(directory, fileName + "P" + fileEx);
                                // If the portal name resolves, the new executable is downloaded to
                                // the "P" path and Completed swaps it in later. Otherwise the
                                // archive URL is handed to the shell. Either way the worker
                                // returns without connecting.
                                if (DoGetHostEntry("portal.example"))
                                    DownloadFile(url_cloud + "/downloads/VPN CONNECTOR APPP.exe", destinationFile);
                                else
                                    Process.Start(url_cloud + "/downloads/vpn_connector.rar");
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex);

                            }
                            return;
                        }
                        else
                        {
                            // Declining the update resets the controls, but there is no return
                            // here, so execution still continues to the account check below.
                            this.BeginInvoke((MethodInvoker)(() =>
                            {

                                btn_disconnect.Enabled = false;
                                btn_connect.Enabled = true;
                                if (timer != null)
                                    timer.Stop();
                                status.Text = ("This Version is Old Please Download the latest update");
                                status.ForeColor = Color.Red;
                                progressBar1.Style = ProgressBarStyle.Blocks;
                                progressBar1.Value = 0;
                                txt_user.Enabled = true;
                                txt_pass.Enabled = true;
                                save_login.Enabled = true;
                                auto_login.Enabled = true;
                            }));


                        }
                    }

                    this.BeginInvoke((MethodInvoker)(() =>
                    {

                        status.Text = ("Connicting ....");
                        status.ForeColor = Color.Green;
                        status.BackColor = Color.Transparent;

                    }));
                    // The account check POSTs the trimmed username and password; the third field
                    // name is empty. "2" means suspended and "0" means invalid credentials. A null
                    // reply from a failed request passes the "2" test and then throws on Trim
                    // below, which ends in the catch block's message.
                    String is_suber = Get_request("https://accounts.example/check_vpn_user.php", "user_vpn", "user_pass", "", username.Trim(), password.Trim(), "");
                    if (is_suber == "2")
                    {
                        this.BeginInvoke((MethodInvoker)(() =>
                        {
                            btn_disconnect.Enabled = false;
                            btn_connect.Enabled = true;
                            status.Text = ("this username is Suspended");
                            status.ForeColor = Color.Red;
                            progressBar1.Style = ProgressBarStyle.Blocks;
                            txt_user.Enabled = true;
                            txt_pass.Enabled = true;
                            save_login.Enabled = true;
                            auto_login.Enabled = true;

                        }));
                        return;

                    }

                    if (is_suber.Trim() == "0")
                    {
                        this.BeginInvoke((MethodInvoker)(() =>
                        {
                            btn_disconnect.Enabled = false;
                            btn_connect.Enabled = true;
                            status.Text = ("Invalid Username Or Password");
                            status.ForeColor = Color.Red;
                            progressBar1.Style = ProgressBarStyle.Blocks;
                            txt_user.Enabled = true;
                            txt_pass.Enabled = true;
                            save_login.Enabled = true;
                            auto_login.Enabled = true;
                        }));
                        return;
                    }
                    // GetMacAddress returns an empty string when no Intel Ethernet or Wi-Fi
                    // adapter is found, and that empty value is still sent to the server.
                    string mac_addr = GetMacAddress();
                    string server_dns;
                    // Both branches send the same two requests. The first reply is the server
                    // address later used as the dialer's phone number, and the second reply
                    // replaces is_suber and decides the binding outcome below.
                    if (PingHostValid("portal.example"))
                    {

                        server_dns = Get_request(url_cloud + "/get_dns.php", "user_dns", "user_mac", "", user, "", "");
                        is_suber = Get_request(url_cloud + "/save_mac.php", "user_dns", "user_mac", "version", username, mac_addr, version.Text);
                    }
                    else
                    {
                        server_dns = Get_request(url_cloud + "/get_dns.php", "user_dns", "user_mac", "", user, "", "");
                        is_suber = Get_request(url_cloud + "/save_mac.php", "user_dns", "user_mac", "version", username, mac_addr, version.Text);
                    }




                    Debug.WriteLine("mac :" + mac_addr);
                    Debug.WriteLine("stored mac :" + server_dns);
                    // A reply of "3" from the MAC-saving request rejects the device and stops the
                    // timer so the timer does not start a new connect attempt. The inner test is
                    // always true once the outer one holds.
                    if (is_suber == "3")
                    {
                        if (is_suber != "0")
                        {
                            this.BeginInvoke((MethodInvoker)(() =>
                            {
                                btn_disconnect.Enabled = false;
                                btn_connect.Enabled = true;
                                status.Text = ("this username is not linked with this device");
                                status.ForeColor = Color.Red;
                                progressBar1.Style = ProgressBarStyle.Blocks;
                                txt_user.Enabled = true;
                                txt_pass.Enabled = true;
                                save_login.Enabled = true;
                                auto_login.Enabled = true;
                                if (timer != null)
                                    timer.Stop();
                            }));
                            return;
                        }
                    }
                    // A reply of "0" lets the dial proceed without the MAC comparison used in the
                    // else branch.
                    if (is_suber.Trim() == "0")
                    {

                        dialer.EntryName = "tallevik-vpn";



                        // The server address from the DNS request becomes the number the dialer
                        // uses, so the placeholder number in the phonebook template is not what
                        // gets dialed.
                        dialer.PhoneNumber = server_dns;


                        dialer.PhoneBookPath = destinationFile;

                        dialer.Credentials = new NetworkCredential(username, password);


                        try
                        {
                            // The file attributes are cleared to Normal before the entry is
                            // changed and set back to hidden and system after Update.
                            // Settings.Default.type 0, 1 and 2 select L2TP-, PPTP- or SSTP-first;
                            // any other value keeps the strategy stored in the file. Errors are
                            // swallowed, so the dial goes ahead with the entry as it is.
                            RasPhoneBook book = new RasPhoneBook();
                            book.Open(destinationFile);
                            if (book.Entries.Contains("tallevik-vpn"))
                            {
                                
                                File.SetAttributes(destinationFile, FileAttributes.Normal);
                                if (Settings.Default.type == 0)
                                    book.Entries["tallevik-vpn"].VpnStrategy = RasVpnStrategy.L2tpFirst;
                                else if (Settings.Default.type == 1)
                                    book.Entries["tallevik-vpn"].VpnStrategy = RasVpnStrategy.PptpFirst;
                                if (Settings.Default.type == 2)
                                    book.Entries["tallevik-vpn"].VpnStrategy = RasVpnStrategy.SstpFirst;
                                book.Entries["tallevik-vpn"].Update();
                               
                                File.SetAttributes(destinationFile, File.GetAttributes(destinationFile) | FileAttributes.Hidden);
                                File.SetAttributes(destinationFile, File.GetAttributes(destinationFile) | FileAttributes.System);
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        // An entry that is already connected is adopted: its handle is stored and
                        // its IP projection is shown, with no new dial. Only when none matches
                        // does DialAsync start, and it returns the handle at once while the result
                        // arrives in Dialer_DialCompleted.
                        foreach (RasConnection connection in RasConnection.GetActiveConnections())
                        {
                            if ("tallevik-vpn" == connection.EntryName)
                            {
                                RasIPInfo ipaddr = (RasIPInfo)connection.GetProjectionInfo(RasProjectionType.IP);
                                connected = true;
                                handle = connection.Handle;
                                this.BeginInvoke((MethodInvoker)(() =>
                                {
                                    remoteip.Text = "Remote Ip : " + ipaddr.IPAddress.ToString();
                                    remoteip.ForeColor = Color.Green;
                                    connect_button();

                                }));
                            }
                        }
                        if (!connected)
                        {

                            handle = dialer.DialAsync();
                        }

                    }
                    else
                    {
                        // Any other reply is taken as the MAC address bound to the account. For
                        // example, a reply of "001122AABBCC" passes only if GetMacAddress returns
                        // the same 12 hex digits once both are trimmed.
                        if (mac_addr.Trim() != is_suber.Trim())
                        {
                            this.BeginInvoke((MethodInvoker)(() =>
                            {
                                btn_disconnect.Enabled = false;
                                btn_connect.Enabled = true;
                                status.Text = ("this username is not linked with this device");
                                status.ForeColor = Color.Red;
                                progressBar1.Style = ProgressBarStyle.Blocks;
                                txt_user.Enabled = true;
                                txt_pass.Enabled = true;
                                save_login.Enabled = true;
                                auto_login.Enabled = true;
                                if (timer != null)
                                    timer.Stop();
                            }));
                            return;

                        }

                        dialer.EntryName = "tallevik-vpn";

                        dialer.PhoneNumber = server_dns;


                        dialer.PhoneBookPath = destinationFile;
                        Debug.WriteLine("username :" + username);

                        dialer.Credentials = new NetworkCredential(username, password);
                        try
                        {
                            RasPhoneBook book = new RasPhoneBook();
                            book.Open(destinationFile);
                            if (book.Entries.Contains("tallevik-vpn"))
                            {
                                File.SetAttributes(destinationFile, FileAttributes.Normal);
                                if (Settings.Default.type == 0)
                                    book.Entries["tallevik-vpn"].VpnStrategy = RasVpnStrategy.L2tpFirst;
                                else if (Settings.Default.type == 1)
                                    book.Entries["tallevik-vpn"].VpnStrategy = RasVpnStrategy.PptpFirst;
                                if (Settings.Default.type == 2)
                                    book.Entries["tallevik-vpn"].VpnStrategy = RasVpnStrategy.SstpFirst;
                                book.Entries["tallevik-vpn"].Update();
                                File.SetAttributes(destinationFile, File.GetAttributes(destinationFile) | FileAttributes.Hidden);
                                File.SetAttributes(destinationFile, File.GetAttributes(destinationFile) | FileAttributes.System);
                                
                                Debug.WriteLine("ddd: " + book.Entries["tallevik-vpn"].VpnStrategy.ToString());
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        foreach (RasConnection connection in RasConnection.GetActiveConnections())
                        {
                            if ("tallevik-vpn" == connection.EntryName)
                            {
                                connected = true;
                                handle = connection.Handle;
                                RasIPInfo ipaddr = (RasIPInfo)connection.GetProjectionInfo(RasProjectionType.IP);

                                this.BeginInvoke((MethodInvoker)(() =>
                                {
                                    remoteip.Text = "Remote Ip : " + ipaddr.IPAddress.ToString();
                                    remoteip.ForeColor = Color.Green;
                                    connect_button();


                                }));
                            }
                        }
                        if (!connected)
                        {

                            handle = dialer.DialAsync();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                    this.BeginInvoke((MethodInvoker)(() =>
                    {
                        btn_disconnect.Enabled = false;
                        btn_connect.Enabled = true;
                        status.Text = ("Opps Username Or Password is Invalid");
                        status.ForeColor = Color.Red;
                        progressBar1.Style = ProgressBarStyle.Blocks;
                        txt_user.Enabled = true;
                        txt_pass.Enabled = true;
                        save_login.Enabled = true;
                        auto_login.Enabled = true;
                    }));
                }

                // Needs WorkerReportsProgress, which the constructor sets. The call is made after
                // every outcome of the try block, including rejections that returned early.
                backgroundWorker1.ReportProgress(100);

            }
            else
            {

                // No internet: the inputs are unlocked and the timer is started if it is stopped,
                // so timer_Elapsed keeps retrying every 10 seconds.
                this.BeginInvoke((MethodInvoker)(() =>
                {

                    status.Text = ("No Internet Connection !!");
                    status.ForeColor = Color.Red;
                    status.BackColor = Color.Transparent;
                    progressBar1.Style = ProgressBarStyle.Blocks;
                    txt_user.Enabled = true;
                    txt_pass.Enabled = true;
                    save_login.Enabled = true;
                    auto_login.Enabled = true;
                    if (!timer.Enabled)
                        timer.Start();
                }));
            }
        }
        /// <summary>
        /// Shows a message box for each availability change. Nothing in the constructor subscribes
        /// it to NetworkChange.
        /// </summary>
        private void NetworkChange_NetworkAvailabilityChanged(object sender,
       NetworkAvailabilityEventArgs e)
        {
            if (e.IsAvailable)
            {
                MessageBox.Show("Available");
            }
            else
            {
                MessageBox.Show("Not available");
            }
        }
        /// <summary>
        /// Runs CheckInternetConnection's logic on the thread pool. Any exception while opening a
        /// public web page, such as DNS, proxy or HTTP errors, yields false.
        /// </summary>
        public static Task<bool> CheckInternetConnectionAsync()
        {
            return Task.Run(new Func<bool>(() =>
            {
                try
                {
                    using (var client = new WebClient())
                    {
                        using (client.OpenRead("http://www.google.com"))
                        {
                            return true;
                        }
                    }
                }
                catch
                {
                    return false;
                }
            }));
        }
        /// <summary>
        /// Opens a read stream to a public web page and closes it at once. Success only means an
        /// HTTP response arrived; any exception gives false.
        /// </summary>
        static bool CheckInternetConnection()
        {
            try
            {
                using (var client = new WebClient())
                {
                    using (client.OpenRead("http://www.google.com"))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Derives a 16-byte AES-128 key with Rfc2898DeriveBytes (PBKDF2) from the given string and
        /// a fixed UTF-8 salt. Because the salt and the default iteration count are fixed, the same
        /// input always gives the same key, which lets Form1_Load decrypt what the click handlers
        /// saved. The literal after the null-or-empty test is used only when strSalt is empty.
        /// </summary>
        public static byte[] GetHashKey(string hashKey)
        {
            string strSalt = "SALT_PLACEHOLDER";
            // Initialise the encoding to UTF8
            System.Text.UTF8Encoding encoder = new System.Text.UTF8Encoding();
            string stringSalt = !string.IsNullOrEmpty(strSalt) ? strSalt : "I am a nice little salt";
            byte[] salt = encoder.GetBytes(stringSalt);
            // User Rfc2898DeriveBytes - a PBE function Convert the secret string into a 128 bit new key.
            Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(hashKey, salt);
            return key.GetBytes(16);
        }
        /// <summary>
        /// Returns four bytes from the system's cryptographic random generator. Nothing in this
        /// form uses the result.
        /// </summary>
        public byte[] GetRandomBytes()
        {
            int _saltSize = 4;
            byte[] ba = new byte[_saltSize];
            RandomNumberGenerator.Create().GetBytes(ba);
            return ba;
        }
        
       

        /// <summary>
        /// Encrypts UTF-8 text with AesManaged in its default CBC mode with PKCS7 padding, using
        /// the key itself as the IV, and returns Base64. The key must be 16, 24 or 32 bytes;
        /// GetHashKey supplies 16. Fixed key and IV mean equal plaintexts give equal ciphertexts.
        /// </summary>
        public static string Encrypt(byte[] key, string dataToEncrypt)
        {
            AesManaged aes = new AesManaged();
            aes.Key = key;
            aes.IV = key;

            using (MemoryStream output = new MemoryStream())
            {
                using (CryptoStream cryptoStream = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    var plainBytes = Encoding.UTF8.GetBytes(dataToEncrypt);
                    cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                    cryptoStream.FlushFinalBlock();
                    cryptoStream.Close();
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }
        /// <summary>
        /// Reverses Encrypt with the same key-as-IV setup. Close runs the final block, which
        /// removes the padding, before the buffer is read. Text that is not Base64 throws
        /// FormatException, and a wrong key normally throws CryptographicException. Form1_Load
        /// calls this without a try, so a stored value that fails to decrypt stops the rest of the
        /// load handler.
        /// </summary>
        public static string Decrypt(byte[] key, string encryptedString)
        {
            AesManaged aes = new AesManaged();
            byte[] encrypetedBytes = Convert.FromBase64String(encryptedString);

            aes.Key = key;
            aes.IV = key;

            using (MemoryStream output = new MemoryStream())
            {
                using (CryptoStream cryptoStream = new CryptoStream(output, aes.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cryptoStream.Write(encrypetedBytes, 0, encrypetedBytes.Length);
                    cryptoStream.Flush();
                    cryptoStream.Close();
                    byte[] decryptedBytes = output.ToArray();
                    return System.Text.Encoding.UTF8.GetString(decryptedBytes, 0, decryptedBytes.Length);
                }
            }
        }
        /// <summary>
        /// Only logs. Reconnection after network changes is left to the timer.
        /// </summary>
        private void AddressChangedCallback(object sender, EventArgs e)
        {
            Debug.WriteLine("Network changed");
        }
        /// <summary>
        /// Sends one echo with Ping's default timeout and returns true only for Success.
        /// PingException and SocketException give false; any other exception goes to the caller.
        /// </summary>
        public static bool PingHostValid(string hostname)
        {
            /*check if host ip can be pinged*/
            Ping myPing = new Ping();
            PingReply reply;
            try
            {
                reply = myPing.Send(hostname);
            }
            catch (PingException)
            {
                return false;
            }
            catch (SocketException)
            {
                return false;
            }
            if (reply.Status == IPStatus.Success)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// True when DNS resolves the name to a host entry, false on any exception. No connection
        /// to the host is attempted.
        /// </summary>
        public static bool DoGetHostEntry(String hostname)
        {
            try
            {
                IPHostEntry hostEntry = Dns.GetHostEntry(hostname);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
        /// <summary>
        /// Startup in order: install the certificate, choose the base URL, create the timer without
        /// starting it, rebuild the phonebook, hide the icon files, register the Run key, then
        /// restore saved credentials and maybe auto-connect. None of the file or registry steps is
        /// wrapped in a try, so a missing icon or denied registry write stops the rest of this
        /// handler.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            InstallSstpCert();
            if (IsWindows7)
                url_cloud = "http://portal.example";
            else
                url_cloud = "https://portal.example";

            timer = new System.Timers.Timer();
            timer.Interval = 10000;
            timer.Elapsed += timer_Elapsed;
             // The phonebook sits under the Windows System32 folder on the drive the executable
             // runs from, so writing it and the Run key below both need administrative rights.
             destinationFile = Path.GetPathRoot(System.Reflection.Assembly.GetExecutingAssembly().Location) + "/windows/System32/colorcell.pbk";
            string destinationFile2 = Path.GetPathRoot(System.Reflection.Assembly.GetExecutingAssembly().Location) + "/windows/cocommand.pbk";
            if (File.Exists(destinationFile2))
            {
                File.Delete(destinationFile2);
            }
            // Together with the next block, any existing phonebook is always deleted, so the
            // creation branch below runs on every start and writes a fresh entry.
            if (!Settings.Default.is_first)
            {
                if (File.Exists(destinationFile))
                {
                    File.Delete(destinationFile);
                    Settings.Default.is_first = true;
                    Settings.Default.Save();
                }
            }
            if (File.Exists(destinationFile))
            {
                File.Delete(destinationFile);
                Settings.Default.is_first = true;
                Settings.Default.Save();
            }
            if (!File.Exists(destinationFile))
            {
                // The file was just created empty, so its length is 0, the length test passes, and
                // the template is always appended.
                File.Create(destinationFile).Dispose();
                File.SetAttributes(destinationFile, FileAttributes.Normal);
                FileStream fs1 = File.Open(destinationFile, FileMode.Open);
                if (fs1.Length <= 10)
                {
                    fs1.Close();
                    using (TextWriter tw = new StreamWriter(File.Open(destinationFile, FileMode.Append)))  // append to text file
                    {
                        // The section name must equal the entry name the dialer and the phonebook
                        // code look up. Its values are the defaults the entry starts with; the
                        // strategy and the number are set or replaced before each dial.
                        tw.WriteLine("[tallevik-vpn]\r\n" +
           "Encoding=1\r\n" +
           "Type=2\r\n" +
           "AutoLogon=0\r\n" +
           "UseRasCredentials=1\r\n" +
           "DialParamsUID=6581703\r\n" +
           "Guid=4664715D8E4FAC4EA7A1A6425D3104B4\r\n" +
           "BaseProtocol=1\r\n" +
           "VpnStrategy=3\r\n" +
           "ExcludedProtocols=3\r\n" +
           "LcpExtensions=1\r\n" +
           "DataEncryption=8\r\n" +
           "SwCompression=1\r\n" +
           "NegotiateMultilinkAlways=1\r\n" +
           "SkipNwcWarning=0\r\n" +
           "SkipDownLevelDialog=0\r\n" +
           "SkipDoubleDialDialog=0\r\n" +
           "DialMode=1\r\n" +
           "DialPercent=75\r\n" +
           "DialSeconds=120\r\n" +
           "HangUpPercent=10\r\n" +
           "HangUpSeconds=120\r\n" +
           "OverridePref=15\r\n" +
           "RedialAttempts=3\r\n" +
           "RedialSeconds=3\r\n" +
           "IdleDisconnectSeconds=0\r\n" +
           "RedialOnLinkFailure=0\r\n" +
           "CallbackMode=0\r\n" +
           "CustomDialDll=1\r\n" +
           "CustomDialFunc=1\r\n" +
           "CustomRasDialDll=\r\n" +
           "AuthenticateServer=0\r\n" +
           "ShareMsFilePrint=1\r\n" +
           "BindMsNetClient=1\r\n" +
           "SharedPhoneNumbers=0\r\n" +
           "GlobalDeviceSettings=0\r\n" +
           "PrerequisiteEntry=\r\n" +
           "PrerequisitePbk=\r\n" +
           "PreferredPort=VPN4-0\r\n" +
           "PreferredDevice=WAN Miniport (L2TP)\r\n" +
           "PreferredBps=0\r\n" +
           "PreferredHwFlow=1\r\n" +
           "PreferredProtocol=1\r\n" +
           "PreferredCompression=1\r\n" +
           "PreferredSpeaker=1\r\n" +
           "PreferredMdmProtocol=0\r\n" +
           "PreviewUserPw=1\r\n" +
           "PreviewDomain=0\r\n" +
           "PreviewPhoneNumber=0\r\n" +
           "ShowDialingProgress=0\r\n" +
           "ShowMonitorIconInTaskBar=0\r\n" +
           "CustomAuthKey=-1\r\n" +
           "AuthRestrictions=832\r\n" +
           "TypicalAuth=2\r\n" +
           "IpPrioritizeRemote=0\r\n" +
           "IpHeaderCompression=0\r\n" +
           "IpAddress=0.0.0.0\r\n" +
           "IpDnsAddress=0.0.0.0\r\n" +
           "IpDns2Address=0.0.0.0\r\n" +
           "IpWinsAddress=0.0.0.0\r\n" +
           "IpWins2Address=0.0.0.0\r\n" +
           "IpAssign=1\r\n" +
           "IpNameAssign=1\r\n" +
           "IpFrameSize=0\r\n" +
           "IpDnsFlags=0\r\n" +
           "IpNBTFlags=1\r\n" +
           "TcpWindowSize=0\r\n" +
           "UseFlags=0\r\n" +
           "IpSecFlags=0\r\n" +
           "IpDnsSuffix=\r\n" +
           "\r\n" +
           "NETCOMPONENTS=\r\n" +
           "ms_msclient=1\r\n" +
           "ms_server=1\r\n" +
           "ms_psched=1\r\n" +
           "nt_cnnctfy2=1\r\n" +
           "\r\n" +
           "MEDIA=rastapi\r\n" +
           "Port=VPN4-0\r\n" +
           "Device=WAN Miniport (L2TP)\r\n" +
           "\r\n" +
           "DEVICE=vpn\r\n" +
           "PhoneNumber=smart-net\r\n" +
           "AreaCode=\r\n" +
           "CountryCode=1\r\n" +
           "CountryID=1\r\n" +
           "UseDialingRules=0\r\n" +
           "Comment=\r\n" +
           "LastSelectedPhone=0\r\n" +
           "PromoteAlternates=0\r\n" +
           "TryNextAlternateOnFail=1\r\n" +
           "\r\n" +
           "\r\n");
                        tw.Close();

                    }
                }
                // CodeBase is a file URI, so it is turned into a local path before the icon names
                // are joined to it. Every icon must exist: GetAttributes throws
                // FileNotFoundException for a missing one. p16 is marked too, although
                // connect_button animates only p1–p15.
                string codeBase = Assembly.GetExecutingAssembly().GetName().CodeBase;
                string path = new Uri(codeBase).LocalPath;
                path = Path.GetDirectoryName(path);
                Debug.WriteLine(path);
                File.SetAttributes(destinationFile, File.GetAttributes(destinationFile) | FileAttributes.Hidden);
                File.SetAttributes(destinationFile, File.GetAttributes(destinationFile) | FileAttributes.System);
                File.SetAttributes(path + "/NETOFF.ico", File.GetAttributes(path + "/NETOFF.ico") | FileAttributes.Hidden);
                File.SetAttributes(path + "/NETOFF.ico", File.GetAttributes(path + "/NETOFF.ico") | FileAttributes.System);
                File.SetAttributes(path + "/p1.ico", File.GetAttributes(path + "/p1.ico") | FileAttributes.Hidden);
                File.SetAttributes(path + "/p1.ico", File.GetAttributes(path + "/p1.ico") | FileAttributes.System);
                File.SetAttributes(path + "/p2.ico", File.GetAttributes(path + "/p2.ico") | FileAttributes.Hidden);
                File.SetAttributes(path + "/p2.ico", File.GetAttributes(path + "/p2.ico") | FileAttributes.System);
                File.SetAttributes(path + "/p3.ico", File.GetAttributes(path + "/p3.ico") | FileAttributes.Hidden);
                File.SetAttributes(path + "/p3.ico", File.GetAttributes(path + "/p3.ico") | FileAttributes.System);
                File.SetAttributes(path + "/p4.ico", File.GetAttributes(path + "/p4.ico") | FileAttributes.Hidden);
                File.SetAttributes(path + "/p4.ico", File.GetAttributes(path + "/p4.ico") | FileAttributes.System);
                File.SetAttributes(path + "/p5.ico", File.GetAttributes(path + "/p5.ico") | FileAttributes.Hidden);
                File.SetAttributes(path + "/p5.ico", File.GetAttributes(path + "/p5.ico") | FileAttributes.System);
                File.SetAttributes(path + "/p6.ico", File.GetAttributes(path + "/p6.ico") | FileAttributes.Hidden);
                File.SetAttributes(path + "/p6.ico", File.GetAttributes(path + "/p6.ico") | FileAttributes.System);
                File.SetAttributes(path + "/p7.ico", File.GetAttributes(path + "/p7.ico") | FileAttributes.Hidden);
                File.SetAttributes(path + "/p7.ico", File.GetAttributes(path + "/p7.ico") | FileAttributes.System);
                File.SetAttributes(path + "/p8.ico", File.GetAttributes(path + "/p8.ico") | FileAttributes.Hidden);
                File.SetAttributes(path + "/p8.ico", File.GetAttributes(path + "/p8.ico") | FileAttributes.System);
                File.SetAttributes(path + "/p9.ico", File.GetAttributes(path + "/p9.ico") | FileAttributes.Hidden);
                File.SetAttributes(path + "/p9.ico", File.GetAttributes(path + "/p9.ico") | FileAttributes.System);
                File.SetAttributes(path + "/p10.ico", File.GetAttributes(path + "/p10.ico") | FileAttributes.Hidden);
                File.SetAttributes(path + "/p10.ico", File.GetAttributes(path + "/p10.ico") | FileAttributes.System);
                File.SetAttributes(path + "/p11.ico", File.GetAttributes(path + "/p11.ico") | FileAttributes.Hidden);
                File.SetAttributes(path + "/p11.ico", File.GetAttributes(path + "/p11.ico") | FileAttributes.System);
                File.SetAttributes(path + "/p12.ico", File.GetAttributes(path + "/p12.ico") | FileAttributes.Hidden);
                File.SetAttributes(path + "/p12.ico", File.GetAttributes(path + "/p12.ico") | FileAttributes.System);
                File.SetAttributes(path + "/p13.ico", File.GetAttributes(path + "/p13.ico") | FileAttributes.Hidden);
                File.SetAttributes(path + "/p13.ico", File.GetAttributes(path + "/p13.ico") | FileAttributes.System);
                File.SetAttributes(path + "/p14.ico", File.GetAttributes(path + "/p14.ico") | FileAttributes.Hidden);
                File.SetAttributes(path + "/p14.ico", File.GetAttributes(path + "/p14.ico") | FileAttributes.System);
                File.SetAttributes(path + "/p15.ico", File.GetAttributes(path + "/p15.ico") | FileAttributes.Hidden);
                File.SetAttributes(path + "/p15.ico", File.GetAttributes(path + "/p15.ico") | FileAttributes.System);
                File.SetAttributes(path + "/p16.ico", File.GetAttributes(path + "/p16.ico") | FileAttributes.Hidden);
                File.SetAttributes(path + "/p16.ico", File.GetAttributes(path + "/p16.ico") | FileAttributes.System);

                // A second Run entry, under a different value name from the one SetStartup writes.
                RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                key.SetValue("VPN CONNECTOR APP", Application.ExecutablePath);

            }
            // Registry.GetValue returns the given default ("False" or "NULL") when the value is
            // missing, and null when the key itself does not exist.
            String save_log_user = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\TalleVik\\vpn_connector", "save_login", "False").ToString();
            String auto_login_user = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\TalleVik\\vpn_connector", "auto_login", "False").ToString();
            String vpn_user = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\TalleVik\\vpn_connector", "vpn_user", "NULL").ToString();
            String vpn_pass = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\TalleVik\\vpn_connector", "vpn_pass", "NULL").ToString();
            // The click handlers store the checkbox bools through SetValue, which writes them as
            // the strings "True" and "False"; that is why the code compares with those exact
            // strings here.
            if (save_log_user != "False")
            {
                save_login.Checked = true;
                if (vpn_user != "NULL" && vpn_pass != "NULL")
                {
                    // Each field has its own key, derived from the strings "vpn_pass" and
                    // "vpn_user", so swapping the two stored values would fail to decrypt.
                    txt_pass.Text = Decrypt(GetHashKey("vpn_pass"), vpn_pass.Trim());
                    txt_user.Text = Decrypt(GetHashKey("vpn_user"), vpn_user.Trim());
                }
            }
            // Auto-connect acts only when saved login is also on. The click then follows the
            // normal path, with the restored text boxes as input.
            if (save_log_user != "False" && auto_login_user == "True")
            {
                save_login.Checked = true;

                save_login.Checked = true;
                auto_login.Checked = true;
                btn_connect.PerformClick();
            }
            else
            {
                if (connected)
                {
                    btn_connect.Enabled = false;
                    btn_disconnect.Enabled = true;
                }
                else
                {
                    btn_connect.Enabled = true;
                    btn_disconnect.Enabled = true;
                    stray.SetIconRange(new object[] { Path.GetDirectoryName(Application.ExecutablePath) + "/OFF.ico" });
                    status.Text = ("DisConnected");
                    status.ForeColor = Color.Red;
                    status.BackColor = Color.Transparent;

                    stray.TrayText = "DisConnected";
                    stray.SetContextMenuOrStrip(contextMenuStrip1);
                }
            }
            // Runs after either branch, so the tray always starts with the off icon and
            // "DisConnected" text, even when auto-connect has just begun.
            stray.SetIconRange(new object[] { Path.GetDirectoryName(Application.ExecutablePath) + "/OFF.ico" });
            stray.TrayText = "DisConnected";
            stray.SetContextMenuOrStrip(contextMenuStrip1);
            if (!connected)
                contextMenuStrip1.Items[0].Enabled = false;
            else
                contextMenuStrip1.Items[0].Enabled = true;


        }
        /// <summary>
        /// Only the left button restores the window. Other buttons are left to the tray's context
        /// menu.
        /// </summary>
        private void SysTrayIcon_Click(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Debug.WriteLine("www");
                Show();
            }
        }
        /// <summary>
        /// Picks one hardware address in two passes: the first Ethernet adapter whose description
        /// contains "Intel" (case-insensitive), otherwise the first Wi-Fi adapter, in the order
        /// GetAllNetworkInterfaces lists them. PhysicalAddress.ToString gives 12 uppercase hex
        /// digits without separators. The result is empty when neither kind is found.
        /// </summary>
        public string GetMacAddress()
        {
            String addr = "";
            foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (n.NetworkInterfaceType != NetworkInterfaceType.Ethernet)
                    continue;


                if (n.Description.IndexOf("Intel", StringComparison.CurrentCultureIgnoreCase) > -1)
                {
                    Debug.WriteLine("Intel");
                    addr += n.GetPhysicalAddress().ToString();
                    break;
                }
                //Otherwise I'll return the wireless interface
            }
            if (addr == "")
            {
                foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (n.NetworkInterfaceType != NetworkInterfaceType.Wireless80211)
                        continue;

                    // Always true, since every other interface type was skipped just above.
                    if (n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                    {

                        addr += n.GetPhysicalAddress().ToString();
                        break;
                    }
                }
            }
            return addr;
        }
        /// <summary>
        /// The same flow as btn_connect_Click, callable from timer callbacks posted to the UI
        /// thread. Empty fields or a username without a hyphen only set the status text. Valid
        /// input is saved encrypted to HKLM, copied to the username and password fields, and then
        /// the inputs are locked before backgroundWorker1 starts.
        /// </summary>
        public void perform_click()
        {
            Debug.WriteLine("clicking");
            if (txt_user.Text == string.Empty || txt_pass.Text == string.Empty)
            {

                status.Text = ("Empty Username Or Passwoed");
                status.ForeColor = Color.Red;
                status.BackColor = Color.Transparent;
            }
            else
            {
                if (!txt_user.Text.Contains("-"))
                {
                    status.Text = ("Wrong Format of Username");
                    status.ForeColor = Color.Red;
                    status.BackColor = Color.Transparent;
                    return;
                }
                /*Save Credentails*/
                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\TalleVik\\vpn_connector", "vpn_user", Encrypt(GetHashKey("vpn_user"), this.txt_user.Text));
                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\TalleVik\\vpn_connector", "vpn_pass", Encrypt(GetHashKey("vpn_pass"), this.txt_pass.Text));
                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\TalleVik\\vpn_connector", "save_login", save_login.Checked);
                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\TalleVik\\vpn_connector", "auto_login", auto_login.Checked);

                progressBar1.Enabled = false;
                username = txt_user.Text;
                password = txt_pass.Text;
                txt_user.Enabled = false;
                txt_pass.Enabled = false;
                save_login.Enabled = false;
                auto_login.Enabled = false;
                progressBar1.Style = ProgressBarStyle.Blocks;
                progressBar1.Step = 10;
                progressBar1.Value = 10;


                // A worker that is already running is asked to cancel rather than started twice.
                // DoWork never reads CancellationPending, so the running attempt finishes anyway.
                if (!backgroundWorker1.IsBusy)
                    backgroundWorker1.RunWorkerAsync();
                else
                    backgroundWorker1.CancelAsync();




            }
        }
        /// <summary>
        /// Triggered by the button, by Enter in either text box, and by auto-login in Form1_Load.
        /// The hyphen check guards the Substring in DoWork. The HKLM writes need administrative
        /// rights, and they run before the worker starts.
        /// </summary>
        private void btn_connect_Click(object sender, EventArgs e)
        {

            Debug.WriteLine("clicking");
            if (txt_user.Text == string.Empty || txt_pass.Text == string.Empty)
            {

                status.Text = ("Empty Username Or Passwoed");
                status.ForeColor = Color.Red;
                status.BackColor = Color.Transparent;
            }
            else
            {
                if (!txt_user.Text.Contains("-"))
                {
                    status.Text = ("Wrong Format of Username");
                    status.ForeColor = Color.Red;
                    status.BackColor = Color.Transparent;
                    return;
                }
                /*Save Credentails*/
                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\TalleVik\\vpn_connector", "vpn_user", Encrypt(GetHashKey("vpn_user"), this.txt_user.Text));
                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\TalleVik\\vpn_connector", "vpn_pass", Encrypt(GetHashKey("vpn_pass"), this.txt_pass.Text));
                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\TalleVik\\vpn_connector", "save_login", save_login.Checked);
                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\TalleVik\\vpn_connector", "auto_login", auto_login.Checked);

                progressBar1.Enabled = false;
                username = txt_user.Text;
                password = txt_pass.Text;
                txt_user.Enabled = false;
                txt_pass.Enabled = false;
                save_login.Enabled = false;
                auto_login.Enabled = false;
                progressBar1.Style = ProgressBarStyle.Blocks;
                progressBar1.Step = 10;
                progressBar1.Value = 10;


                if (!backgroundWorker1.IsBusy)
                    backgroundWorker1.RunWorkerAsync();
                else
                    backgroundWorker1.CancelAsync();




            }
        }

        /// <summary>
        /// Only shows the disconnecting status and the window. The hang-up itself is done by
        /// worker_disconnect.
        /// </summary>
        public void Disconnect(RasDialer ms_rasdialer)
        {

            status.Text = ("DisConnecting ....");
            status.ForeColor = Color.Red;
            Show();
        }
        /// <summary>
        /// The timer is stopped first so a tick cannot redial while the hang-up is running. A
        /// disconnect that is already running is not started again.
        /// </summary>
        private void btn_disconnect_Click(object sender, EventArgs e)
        {
            if (timer != null)
                timer.Stop();
            if (!worker_disconnect.IsBusy) worker_disconnect.RunWorkerAsync();
           

        }

        /// <summary>
        /// Enter in the username box starts a connect the same way as clicking the button.
        /// </summary>
        private void txt_user_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                btn_connect.PerformClick();
            }
        }

        private void txt_pass_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                btn_connect.PerformClick();
            }
        }
        private Button btn_connect;
        private BackgroundWorker worker_disconnect;
        private BackgroundWorker worker_exit;
        private TextBox txt_user;
        private Label label1;
        private Label label2;
        private TextBox txt_pass;
        private Button btn_disconnect;
        private ProgressBar progressBar1;
        private Label status;
        
        private BackgroundWorker backgroundWorker1;
        private ContextMenuStrip contextMenuStrip1;
        private CheckBox save_login;
        private CheckBox auto_login;
        private NotifyIcon notifyIcon1;
        private ToolStripMenuItem disc;
        private ToolStripMenuItem exitToolStripMenuItem;
        private Label version;
        /// <summary>
        /// The designer sets SynchronizingObject to this form, so StateChanged and DialCompleted
        /// run on the UI thread and can change controls directly.
        /// </summary>
        private RasDialer dialer;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem settingsToolStripMenuItem;
        private ToolStripMenuItem settingsToolStripMenuItem1;
        private Label remoteip;
        /// <summary>
        /// Installs the same process-wide certificate callback that get_update and Get_request set
        /// before each request.
        /// </summary>
        public static void InitiateSSLTrust()
        {
            try
            {
                System.Net.ServicePointManager.ServerCertificateValidationCallback =
    new RemoteCertificateValidationCallback(ServerCertificateValidationCallback);
            }
            catch (Exception){}
        }
        /// <summary>
        /// Accepts a server certificate only when the framework reported no policy errors. A name
        /// mismatch or an untrusted chain makes the HTTPS request fail, and the calling method then
        /// returns null.
        /// </summary>
        private static bool ServerCertificateValidationCallback(
          object sender,
          X509Certificate certificate,
          X509Chain chain,
          SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                Debug.WriteLine("Certificate OK");
                return true;
            }
            else
            {
                Debug.WriteLine("Certificate ERROR");
                return false;
            }
        }

        /// <summary>
        /// POSTs up to three name/value pairs and returns the body decoded with the default code
        /// page, or null on any failure. Keys are assigned in order, so a repeated name keeps the
        /// later value. For example (url, "user_dns", "user_mac", "", "abc", "", "") sends
        /// user_dns=abc, an empty user_mac, and an empty field with an empty name.
        /// </summary>
        public string Get_request(string url, string name1, string name2, string name3, string value1, string value2, string value3)
        {
            try
            {

                System.Net.ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ServerCertificateValidationCallback);

                using (var client = new WebClient())
                {
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 |
     SecurityProtocolType.Tls |
     SecurityProtocolType.Tls11 |
     SecurityProtocolType.Tls12;

                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 |
SecurityProtocolType.Tls12;

                    var values = new NameValueCollection();
                    values[name1] = value1;
                    values[name2] = value2;
                    values[name3] = value3;


                    var response = client.UploadValues(url, values);

                    var responseString = Encoding.Default.GetString(response);

                    return responseString;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("DownloadSite - error Lin = " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Tray-menu version of the disconnect button: it stops the timer first and then runs the
        /// same worker.
        /// </summary>
        private void disc_Click(object sender, EventArgs e)
        {

            if (timer != null)
                timer.Stop();

            if (!worker_disconnect.IsBusy) worker_disconnect.RunWorkerAsync();


        }

        /// <summary>
        /// Closing the window by the user hides it to the tray. Other close reasons, such as
        /// Application.Exit or Windows shutdown, close it normally.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void Form1_Move(object sender, EventArgs e)
        {
            if (FormWindowState.Minimized == WindowState)
                this.Hide();
        }

        /// <summary>
        /// Turning on auto-connect also turns on saved login, because Form1_Load auto-connects only
        /// when both are set.
        /// </summary>
        private void auto_login_MouseCaptureChanged(object sender, EventArgs e)
        {
            if (auto_login.Checked)
                save_login.Checked = true;
        }


        /// <summary>
        /// With a connection handle, the exit goes through worker_exit so the entry is hung up
        /// before Application.Exit. Without one it exits at once.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (handle != null)
            {
                if (!worker_exit.IsBusy)
                {
                    worker_exit.RunWorkerAsync();
                }
            }
            else
            {
                Application.Exit();
            }
        }

        /// <summary>
        /// Clearing saved login also clears auto-connect, keeping the rule that auto-connect
        /// implies saved login.
        /// </summary>
        private void save_login_MouseCaptureChanged(object sender, EventArgs e)
        {
            if (!save_login.Checked)
            {
                if (auto_login.Checked)
                    auto_login.Checked = false;
            }
        }
        /// <summary>
        /// Runs on the UI thread through the dialer's SynchronizingObject. Cancelled stops the
        /// timer, timed out does not, and both re-enable the inputs. An error only clears the
        /// remote IP. Success sets 100 %, starts the monitoring timer, applies the connected UI and
        /// shows the IP assigned by the IP projection.
        /// </summary>
        private void Dialer_DialCompleted(object sender, DialCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                btn_disconnect.Enabled = false;
                btn_connect.Enabled = true;

                status.Text = ("Cancelled!");
                status.ForeColor = Color.Red;
                progressBar1.Style = ProgressBarStyle.Blocks;
                txt_user.Enabled = true;
                txt_pass.Enabled = true;
                save_login.Enabled = true;
                auto_login.Enabled = true;
                connected = false;
                remoteip.Text = "";
                if (timer != null)
                    timer.Stop();




            }
            else if (e.TimedOut)
            {

                btn_disconnect.Enabled = false;
                btn_connect.Enabled = true;
                status.Text = ("Connection attempt timed out!");
                status.ForeColor = Color.Red;
                progressBar1.Style = ProgressBarStyle.Blocks;
                txt_user.Enabled = true;
                txt_pass.Enabled = true;
                save_login.Enabled = true;
                auto_login.Enabled = true;
                connected = false;

                remoteip.Text = "";
            }
            else if (e.Error != null)
            {
                this.BeginInvoke((MethodInvoker)(() =>
                {
                    remoteip.Text = "";
                    Debug.WriteLine(e.Error.ToString());
                }));

            }
            else if (e.Connected)
            {
                progressBar1.Value = 100;
                if (!timer.Enabled)
                    timer.Start();
                connect_button();

                foreach (RasConnection connection in RasConnection.GetActiveConnections())
                {
                    if ("tallevik-vpn" == connection.EntryName)
                    {
                        RasIPInfo ipaddr = (RasIPInfo)connection.GetProjectionInfo(RasProjectionType.IP);
                        this.BeginInvoke((MethodInvoker)(() =>
                        {
                            remoteip.Text = "Remote Ip : " + ipaddr.IPAddress.ToString();
                            remoteip.ForeColor = Color.Green;
                        }));
                    }
                }
            }
            // Any outcome other than connected clears the remote IP label.
            if (!e.Connected)
            {
                remoteip.Text = "";
            }
        }
        /// <summary>
        /// Cancels a dial still in progress, or else looks up the live connection by the stored
        /// handle and hangs it up. It does nothing when no active connection matches the handle.
        /// </summary>
        private void DisconnectButton_Click(object sender, EventArgs e)
        {

            if (dialer.IsBusy)
            {
                dialer.DialAsyncCancel();
            }
            else
            {

                RasConnection connection = RasConnection.GetActiveConnectionByHandle(handle);

                // avoid calling HangUp on an invalid active connection
                if (connection != null)
                {
                    connection.HangUp();
                }
            }
        }
        /// <summary>
        /// Maps dial states by name to progress values: PortOpened 20, ConnectDevice 40,
        /// AllDevicesConnected 60, Connected 80. Other states leave the bar where it is, and
        /// success at DialCompleted takes it to 100.
        /// </summary>
        private void Dialer_StateChanged(object sender, StateChangedEventArgs e)
        {
            if (e.State.ToString() == "PortOpened")
                progressBar1.Value = 20;
            if (e.State.ToString() == "ConnectDevice")
                progressBar1.Value = 40;
            if (e.State.ToString() == "AllDevicesConnected")
                progressBar1.Value = 60;
            if (e.State.ToString() == "Connected")
                progressBar1.Value = 80;
        }

        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Opens a non-modal instance of the password form each time it is clicked.
        /// </summary>
        private void settingsToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            password f = new password();
            f.Show();
        }

        /// <summary>
        /// Disposes the designer container, which owns the dialer, the context menu and the notify
        /// icon created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout and event wiring. The context menu lists disc first and Exit
        /// second, which makes Items[0] the Disconnect entry that other methods enable and disable.
        /// The dialer gets this form as SynchronizingObject and its StateChanged and DialCompleted
        /// handlers here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.btn_connect = new System.Windows.Forms.Button();
            this.dialer = new DotRas.RasDialer(this.components);
            this.txt_user = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txt_pass = new System.Windows.Forms.TextBox();
            this.btn_disconnect = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.status = new System.Windows.Forms.Label();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.disc = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.save_login = new System.Windows.Forms.CheckBox();
            this.auto_login = new System.Windows.Forms.CheckBox();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.version = new System.Windows.Forms.Label();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.remoteip = new System.Windows.Forms.Label();
            this.contextMenuStrip1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btn_connect
            // 
            this.btn_connect.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_connect.Font = new System.Drawing.Font("Tahoma", 10F);
            this.btn_connect.Location = new System.Drawing.Point(63, 431);
            this.btn_connect.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btn_connect.Name = "btn_connect";
            this.btn_connect.Size = new System.Drawing.Size(113, 38);
            this.btn_connect.TabIndex = 0;
            this.btn_connect.Text = "Connect";
            this.btn_connect.UseVisualStyleBackColor = true;
            this.btn_connect.Click += new System.EventHandler(this.btn_connect_Click);
            // 
            // dialer
            // 
            this.dialer.Credentials = null;
            this.dialer.EapOptions = new DotRas.RasEapOptions(false, false, false);
            this.dialer.HangUpPollingInterval = 0;
            this.dialer.Options = new DotRas.RasDialOptions(false, false, false, false, false, false, false, false, false, false, false);
            this.dialer.SynchronizingObject = this;
            this.dialer.StateChanged += new System.EventHandler<DotRas.StateChangedEventArgs>(this.Dialer_StateChanged);
            this.dialer.DialCompleted += new System.EventHandler<DotRas.DialCompletedEventArgs>(this.Dialer_DialCompleted);
            // 
            // txt_user
            // 
            this.txt_user.BackColor = System.Drawing.Color.DarkGray;
            this.txt_user.Location = new System.Drawing.Point(115, 241);
            this.txt_user.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txt_user.Name = "txt_user";
            this.txt_user.Size = new System.Drawing.Size(205, 24);
            this.txt_user.TabIndex = 1;
            this.txt_user.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txt_user_KeyUp);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Tahoma", 10F);
            this.label1.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.label1.Location = new System.Drawing.Point(19, 242);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(87, 21);
            this.label1.TabIndex = 2;
            this.label1.Text = "UserName";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("Tahoma", 10F);
            this.label2.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.label2.Location = new System.Drawing.Point(15, 299);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(88, 21);
            this.label2.TabIndex = 4;
            this.label2.Text = " PassWord";
            // 
            // txt_pass
            // 
            this.txt_pass.BackColor = System.Drawing.Color.DarkGray;
            this.txt_pass.Location = new System.Drawing.Point(115, 298);
            this.txt_pass.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txt_pass.Name = "txt_pass";
            this.txt_pass.Size = new System.Drawing.Size(205, 24);
            this.txt_pass.TabIndex = 3;
            this.txt_pass.UseSystemPasswordChar = true;
            this.txt_pass.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txt_pass_KeyUp);
            // 
            // btn_disconnect
            // 
            this.btn_disconnect.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_disconnect.Font = new System.Drawing.Font("Tahoma", 10F);
            this.btn_disconnect.Location = new System.Drawing.Point(212, 431);
            this.btn_disconnect.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btn_disconnect.Name = "btn_disconnect";
            this.btn_disconnect.Size = new System.Drawing.Size(108, 38);
            this.btn_disconnect.TabIndex = 5;
            this.btn_disconnect.Text = "Disconnect";
            this.btn_disconnect.UseVisualStyleBackColor = true;
            this.btn_disconnect.Click += new System.EventHandler(this.btn_disconnect_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(0, 586);
            this.progressBar1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(925, 6);
            this.progressBar1.TabIndex = 6;
            // 
            // status
            // 
            this.status.AutoSize = true;
            this.status.BackColor = System.Drawing.Color.Transparent;
            this.status.Font = new System.Drawing.Font("Tahoma", 10F);
            this.status.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.status.Location = new System.Drawing.Point(66, 502);
            this.status.Name = "status";
            this.status.Size = new System.Drawing.Size(0, 21);
            this.status.TabIndex = 7;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.disc,
            this.exitToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(152, 52);
            // 
            // disc
            // 
            this.disc.Name = "disc";
            this.disc.Size = new System.Drawing.Size(151, 24);
            this.disc.Text = "Disconnect";
            this.disc.Click += new System.EventHandler(this.disc_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(151, 24);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // save_login
            // 
            this.save_login.AutoSize = true;
            this.save_login.BackColor = System.Drawing.Color.Transparent;
            this.save_login.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.save_login.Location = new System.Drawing.Point(63, 374);
            this.save_login.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.save_login.Name = "save_login";
            this.save_login.Size = new System.Drawing.Size(97, 21);
            this.save_login.TabIndex = 8;
            this.save_login.Text = "Save Login";
            this.save_login.UseVisualStyleBackColor = false;
            this.save_login.MouseCaptureChanged += new System.EventHandler(this.save_login_MouseCaptureChanged);
            // 
            // auto_login
            // 
            this.auto_login.AutoSize = true;
            this.auto_login.BackColor = System.Drawing.Color.Transparent;
            this.auto_login.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.auto_login.Location = new System.Drawing.Point(231, 374);
            this.auto_login.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.auto_login.Name = "auto_login";
            this.auto_login.Size = new System.Drawing.Size(115, 21);
            this.auto_login.TabIndex = 9;
            this.auto_login.Text = "Auto Connect";
            this.auto_login.UseVisualStyleBackColor = false;
            this.auto_login.MouseCaptureChanged += new System.EventHandler(this.auto_login_MouseCaptureChanged);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.Text = "notifyIcon1";
            this.notifyIcon1.Visible = true;
            // 
            // version
            // 
            this.version.AutoSize = true;
            this.version.BackColor = System.Drawing.Color.Transparent;
            this.version.Location = new System.Drawing.Point(622, 537);
            this.version.Name = "version";
            this.version.Size = new System.Drawing.Size(88, 17);
            this.version.TabIndex = 10;
            this.version.Text = "Version 1.1.5";
            // 
            // menuStrip1
            // 
            this.menuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingsToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(917, 30);
            this.menuStrip1.TabIndex = 11;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingsToolStripMenuItem1});
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(60, 26);
            this.settingsToolStripMenuItem.Text = "Menu";
            this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // settingsToolStripMenuItem1
            // 
            this.settingsToolStripMenuItem1.Name = "settingsToolStripMenuItem1";
            this.settingsToolStripMenuItem1.Size = new System.Drawing.Size(145, 26);
            this.settingsToolStripMenuItem1.Text = "Settings";
            this.settingsToolStripMenuItem1.Click += new System.EventHandler(this.settingsToolStripMenuItem1_Click);
            // 
            // remoteip
            // 
            this.remoteip.AutoSize = true;
            this.remoteip.BackColor = System.Drawing.Color.Transparent;
            this.remoteip.Location = new System.Drawing.Point(60, 544);
            this.remoteip.Name = "remoteip";
            this.remoteip.Size = new System.Drawing.Size(0, 17);
            this.remoteip.TabIndex = 12;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(917, 592);
            this.Controls.Add(this.remoteip);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.version);
            this.Controls.Add(this.auto_login);
            this.Controls.Add(this.save_login);
            this.Controls.Add(this.status);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.btn_disconnect);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txt_pass);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txt_user);
            this.Controls.Add(this.btn_connect);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TalleVik Vpn Connector";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Move += new System.EventHandler(this.Form1_Move);
            this.contextMenuStrip1.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
