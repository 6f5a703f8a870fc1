// Stand-in for SystemTraySample.SystemTray, the animated tray icon the program drives:
// a NotifyIcon whose icon steps through a range of .ico files on a timer.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SystemTraySample
{
    public class SystemTray
    {
        private readonly NotifyIcon notifyIcon = new NotifyIcon();
        private readonly Timer timer = new Timer();
        private Icon[] frames = { null };
        private int frame;
        private int loopsLeft;

        public event MouseEventHandler MouseClick;

        public SystemTray(string text, Icon icon, bool visible)
        {
            notifyIcon.Text = text;
            notifyIcon.Icon = icon;
            notifyIcon.Visible = visible;
            notifyIcon.MouseClick += (sender, e) => { if (MouseClick != null) MouseClick(this, e); };
            timer.Interval = 100;
            timer.Tick += NextFrame;
            // Under Mono an icon left to its finalizer talks to X11 after X11 has closed.
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => notifyIcon.Dispose();
        }

        // A NotifyIcon's tooltip takes at most 63 characters.
        public string TrayText
        {
            set { notifyIcon.Text = value.Length > 63 ? value.Substring(0, 63) : value; }
        }

        // Each item is the path of an .ico file; a missing file shows as no icon.
        public void SetIconRange(object[] icons)
        {
            timer.Stop();
            frames = Array.ConvertAll(icons, path => File.Exists((string)path) ? new Icon((string)path) : null);
            frame = 0;
            notifyIcon.Icon = frames[0];
        }

        // Cycles the frames until the range is set again.
        public void StartAnimation()
        {
            StartAnimation(0);
        }

        // Cycles the frames that many times, then stays on the first; 0 cycles until the range is set again.
        public void StartAnimation(int loops)
        {
            loopsLeft = loops;
            frame = 0;
            timer.Start();
        }

        private void NextFrame(object sender, EventArgs e)
        {
            frame = (frame + 1) % frames.Length;
            if (frame == 0 && loopsLeft > 0 && --loopsLeft == 0)
                timer.Stop();
            notifyIcon.Icon = frames[frame];
        }

        public void SetContextMenuOrStrip(object menu)
        {
            if (menu is ContextMenuStrip)
                notifyIcon.ContextMenuStrip = (ContextMenuStrip)menu;
            else
                notifyIcon.ContextMenu = (ContextMenu)menu;
        }
    }
}
