using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace CalteLio.Style
{
    public class SizeLocationEventArgs : EventArgs
    {
        public SizeLocationEventArgs(System.Drawing.Rectangle bounds)
        {
            Bounds = bounds;
        }

        public System.Drawing.Rectangle Bounds { get; private set; }
    }

    /// <summary>
    /// The Windows Forms surface whose Handle the engine draws into. The main window is layered
    /// (AllowsTransparency), where a child window cannot show, so this borderless form is owned by
    /// it and kept over the border, in the video's aspect ratio.
    /// </summary>
    public class PlayerForm : System.Windows.Forms.Form
    {
        private Border border;
        private double ratioWidth = 16, ratioHeight = 9;
        private bool followsWindow = false;

        public event EventHandler<SizeLocationEventArgs> SizeLocationChanged;

        public PlayerForm(Border border)
        {
            this.border = border;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            BackColor = System.Drawing.Color.Black;
            border.LayoutUpdated += (sender, e) => Follow();
            border.IsVisibleChanged += (sender, e) => Follow();
        }

        //显示时不抢主窗口的焦点
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        /// <summary>The video's width and height, or any two numbers of its aspect ratio.</summary>
        public void SetWidthHeight(double width, double height)
        {
            ratioWidth = width;
            ratioHeight = height;
            Follow();
        }

        private void Follow()
        {
            Window window = Window.GetWindow(border);
            if (window == null || !border.IsVisible || window.WindowState == System.Windows.WindowState.Minimized)
            {
                Hide();
                return;
            }
            if (!followsWindow)
            {
                window.LocationChanged += (sender, e) => Follow();
                window.StateChanged += (sender, e) => Follow();
                followsWindow = true;
            }
            if (!Visible)
            {
                var owner = new System.Windows.Forms.NativeWindow();
                owner.AssignHandle(new WindowInteropHelper(window).Handle);
                Show(owner);
                owner.ReleaseHandle();
            }
            // The border's corners on the screen, in device pixels.
            Point topLeft = border.PointToScreen(new Point(0, 0));
            Point bottomRight = border.PointToScreen(new Point(border.ActualWidth, border.ActualHeight));
            double width = bottomRight.X - topLeft.X, height = bottomRight.Y - topLeft.Y;
            double scale = Math.Min(width / ratioWidth, height / ratioHeight);
            if (double.IsNaN(scale) || double.IsInfinity(scale)) return;
            var bounds = new System.Drawing.Rectangle(
                (int)(topLeft.X + (width - ratioWidth * scale) / 2), (int)(topLeft.Y + (height - ratioHeight * scale) / 2),
                (int)(ratioWidth * scale), (int)(ratioHeight * scale));
            if (bounds != Bounds)
            {
                Bounds = bounds;
                SizeLocationChanged?.Invoke(this, new SizeLocationEventArgs(bounds));
            }
        }
    }
}
