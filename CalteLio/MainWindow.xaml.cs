/*
 * Runs the main window of a video trimming tool: it opens a file, plays it through a
 * `PlayerManager` drawn into a hosted `PlayerForm`, and lets the user mark a begin/end range on
 * `m_ProgressBar`. The range is kept as fractions from 0 to 1 of the video duration, and
 * `SetBeginValue` and `SetEndValue` turn those fractions into seek times and the `hh:mm:ss.t`
 * labels. A 100 ms `DispatcherTimer` follows playback and pauses it once it reaches the range end.
 * Mode 1 edits each edge separately, while mode 2 slides a fixed-length window. `Window_Loaded`
 * must run before anything that touches `player`, and most handlers return early until
 * `OpenAndPlay` has set `isOpen`.
 */
using CalteLio.Manager;
using CalteLio.Style;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CalteLio
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        //媒体任务处理
        private PlayerManager player;
        //播放工具
        private System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
        //同步标志
        private bool isOpen = false;
        //文件名
        private string filename = "";
        //原始支持的格式
        private static string supportFormatString = "*.m4v;*.mp4;*.avi;*.ts;*.mpg;*.3gp;*.wmv;*.rm;*.rmvb;*.mov;*.flv;*.f4v;*.mkv;*.dv;";

        //调整大小窗口
        private PlayerForm m_playerForm;
        //系统状态变更，边框宽度
        private Thickness? oldthickness;
        //是否显示过帮助
        private bool isShowHelp = false;
        //是否显示过截屏消息
        private bool isShowScreenShotMessage = false;

        //构造函数
        public MainWindow()
        {
            // Only builds the XAML tree here. The player, the size limits and the mode layout are
            // set up later in Window_Loaded, so no handler that uses `player` can run before that
            // event.
            InitializeComponent();
        }


        //设置模式
        private void SetMode(int mode)
        {
            // Any value other than 1 gives the mode 2 layout, so it is not limited to 2.
            // ProcessKey tells the modes apart only by whether m_Mode1Left1Btn is visible, so that
            // button has to stay part of the mode 1 set.
            if (mode == 1)
            {
                //设置模式一
                m_Mode1Left1Btn.Visibility = Visibility.Visible;
                // Mode 1 shows six buttons, which move each range edge by 0.1 s or pin it to the
                // playhead, and hides the two buttons that slide the whole window.
                m_Mode1Left2Btn.Visibility = Visibility.Visible;
                m_Mode1Right1Btn.Visibility = Visibility.Visible;
                m_Mode1Right2Btn.Visibility = Visibility.Visible;
                m_Mode1LeftLocBtn.Visibility = Visibility.Visible;
                m_Mode1RightLocBtn.Visibility = Visibility.Visible;
                m_Mode2LeftBtn.Visibility = Visibility.Collapsed;
                m_Mode2RightBtn.Visibility = Visibility.Collapsed;

            }
            else
            {
                //设置模式二
                m_Mode1Left1Btn.Visibility = Visibility.Collapsed;
                // Mode 2 reverses the set: only the two buttons that shift both edges together
                // stay visible.
                m_Mode1Left2Btn.Visibility = Visibility.Collapsed;
                m_Mode1Right1Btn.Visibility = Visibility.Collapsed;
                m_Mode1Right2Btn.Visibility = Visibility.Collapsed;
                m_Mode1LeftLocBtn.Visibility = Visibility.Collapsed;
                m_Mode1RightLocBtn.Visibility = Visibility.Collapsed;
                m_Mode2LeftBtn.Visibility = Visibility.Visible;
                m_Mode2RightBtn.Visibility = Visibility.Visible;

            }
        }
        //关闭窗口
        private void Close_Btn_Click(object sender, RoutedEventArgs e)
        {
            (this.TryFindResource("CloseStoryboard") as System.Windows.Media.Animation.Storyboard).Begin();
        }
        //状态更改时处理边框的规则
        private void m_window_StateChanged(object sender, EventArgs e)
        {
            // A maximized window drops its border and remembers the old thickness in oldthickness.
            // Any later state that isn't maximized puts that thickness back, but only once.
            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                //处于最大化状态
                if (this.ResizeMode != System.Windows.ResizeMode.CanMinimize)
                {
                    // Setting WindowState inside this handler raises StateChanged again. On the
                    // nested call ResizeMode is already CanMinimize, so this branch is skipped and
                    // the nesting stops after one level.
                    this.WindowState = System.Windows.WindowState.Normal;
                    this.ResizeMode = System.Windows.ResizeMode.CanMinimize;
                    this.WindowState = System.Windows.WindowState.Maximized;
                }
                //记录旧的边框
                oldthickness = this.BorderThickness;
                //设置边框规则
                this.BorderThickness = new Thickness(0, 0, 0, 0);
            }
            else if (oldthickness.HasValue)
            {
                // Only a window that was maximized gets back the border it had before.
                this.BorderThickness = oldthickness.Value;
                // Clearing the saved value means later Normal/Minimized changes that don't come
                // from a maximized state leave the border alone.
                oldthickness = null;
            }
            // The hosted player surface changes size with the window, so the current frame is
            // redrawn. This is skipped before the first file is opened because `player` then has
            // nothing loaded.
            if (isOpen)
            {
                player.UpdateVideoFrame();
            }
        }
        //最大化点击时处理
        private void Max_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Restoring goes back to CanResizeWithGrip, the mode Window_Loaded sets. Maximizing
            // uses the same Normal, CanMinimize, Maximized sequence as m_window_StateChanged, so
            // that handler finds CanMinimize already set and doesn't repeat it.
            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                this.ResizeMode = System.Windows.ResizeMode.CanResizeWithGrip;
                this.WindowState = System.Windows.WindowState.Normal;
            }
            else
            {
                // The window drops to Normal first so the ResizeMode change is applied to a
                // restored window before it becomes maximized again.
                this.WindowState = System.Windows.WindowState.Normal;
                this.ResizeMode = System.Windows.ResizeMode.CanMinimize;
                this.WindowState = System.Windows.WindowState.Maximized;
            }
        }
        //最小化点击时处理
        private void Min_Btn_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void Menu_Btn_Click(object sender, RoutedEventArgs e)
        {
            // The offsets are measured from where the button was clicked. If the menu opens at the
            // mouse point, they move its top to the button's bottom edge and its left edge 5 px
            // left of the button. For example, a click at (12, 8) on a 30 px high button gives
            // VerticalOffset 22 and HorizontalOffset -17.
            Point p = Mouse.GetPosition(e.Source as FrameworkElement);
            m_ContextMenu.VerticalOffset = this.m_Btn_Menu.ActualHeight - p.Y;
            m_ContextMenu.HorizontalOffset = -5 - p.X;
            m_ContextMenu.IsOpen = true;
        }

        //当前模式设定改变后处理
        private void ApplyMode2Config(Config cfg)
        {
            // Only mode 2 with an open video changes anything. The range is set to Mode2_Minutes
            // and Mode2_Seconds of video, starting at the current BeginValue when it fits.
            if (cfg.Mode == 2)
            {
                if (isOpen)
                {
                    TimeSpan totalTimeSpan = player.GetDuration();
                    TimeSpan fixedLength = TimeSpan.FromMinutes(cfg.Mode2_Minutes) + TimeSpan.FromSeconds(cfg.Mode2_Seconds);
                    // If the whole video is no longer than the fixed length, the range becomes the
                    // full 0..1 span.
                    if (totalTimeSpan <= fixedLength)
                    {
                        m_ProgressBar.BeginValue = 0;
                        m_ProgressBar.EndValue = 1;
                    }
                    else
                    {
                        double begin = m_ProgressBar.BeginValue;
                        // Length as a fraction: with a 100 s video and a 30 s window the width is
                        // 0.3. With begin 0.8 that gives end 1.1, which is past the end, so the
                        // window is moved left to begin 0.7, end 1.0 and the width is kept.
                        double end = begin + fixedLength.TotalMilliseconds / totalTimeSpan.TotalMilliseconds;
                        if (end > 1)
                        {
                            //超出，要向左边如何
                            m_ProgressBar.BeginValue = begin - end + 1;
                            m_ProgressBar.EndValue = 1;
                        }
                        else
                        {
                            m_ProgressBar.BeginValue = begin;
                            m_ProgressBar.EndValue = end;
                        }
                    }
                    // Both calls pass isPause=false and isSeek=false, so they only refresh the
                    // left/right labels and m_Duration. Playback and the playhead are left as they
                    // are.
                    SetEndValue(m_ProgressBar.EndValue, false, false);
                    SetBeginValue(m_ProgressBar.BeginValue, false, false);
                }
            }
        }
        //打开设置对话框
        private void Setting_Btn_Click(object sender, RoutedEventArgs e)
        {
            // When a video is open, the dialog is given its length in seconds. After OK, mode and
            // range are read again from the Config singleton, so the settings take effect without
            // reopening the file.
            SettingDialog dialog = new SettingDialog();
            dialog.Owner = this;
            if (isOpen)
            {
                dialog.SetVideoSeconds(player.GetDuration().TotalSeconds);
            }
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                Config cfg = Config.GetInstance();
                // The window buttons, the progress bar's own mode and the mode 2 range are all
                // refreshed, because each one reads cfg.Mode separately.
                SetMode(cfg.Mode);
                m_ProgressBar.SetMode(cfg.Mode);
                ApplyMode2Config(cfg);//如果是模式二，设定范围
            }
        }

        //用于在最大化状态与还原状态的鼠标作用
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click toggles maximize through the same path as the button.
            if (e.ClickCount == 2)
            {
                Max_Btn_Click(null, null);
            }
            // DragMove is only valid while the left button is down, which is why the single-click
            // test checks both ButtonState and ChangedButton.
            if (e.ClickCount == 1 && e.ButtonState == System.Windows.Input.MouseButtonState.Pressed && e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                this.DragMove();
            }
        }
        //从最大化出来后，鼠标相对位置
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            // Dragging the title area of a maximized window restores it first, then starts a
            // normal drag.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && this.WindowState == System.Windows.WindowState.Maximized)
            {
                Point currentMousePoint = e.GetPosition(this);
                Max_Btn_Click(null, null);
                this.Top = 0;
                // Keeps the cursor at the same fraction across the window. With MaxWidth 1920 (the
                // work-area width set in Window_Loaded), cursor X 960 and a restored width of 800,
                // Left = 960 - 800 * 0.5 = 560, so the cursor stays at the window's middle.
                this.Left = currentMousePoint.X - ((this.Width) * (currentMousePoint.X / this.MaxWidth));
                this.DragMove();
            }
        }

        //设置视频跳转位置
        private void m_ProgressBar_DragOverRouted(object sender, RoutedEventArgs e)
        {
            // Called during a drag of the playhead. It seeks with false as the second argument,
            // while the value-changed handler below passes true; both then redraw the frame.
            double value = m_ProgressBar.Value;
            TimeSpan time = TimeSpan.FromMilliseconds(player.GetDuration().TotalMilliseconds * value);
            player.Seek(time, false);
            player.UpdateVideoFrame();
        }
        private void CustomProgressBar_ValueChangedRouted(object sender, RoutedEventArgs e)
        {
            // The bar's Value is a 0..1 fraction of the duration, so 0.25 of a 2 h video seeks to
            // 30 min.
            double value = m_ProgressBar.Value;
            TimeSpan time = TimeSpan.FromMilliseconds(player.GetDuration().TotalMilliseconds * value);
            // Hours come from (int)TotalHours, so lengths over a day keep counting up instead of
            // wrapping: 25 h 3 min 9 s shows as "25:03:09".
            this.m_PlayTime.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)time.TotalHours, time.Minutes, time.Seconds);
            player.Seek(time, true);
            player.UpdateVideoFrame();
        }
        //设置开始位置
        private void SetBeginValue(double value, bool isPause, bool isSeek, bool isFastSeek=true)
        {
            // `value` is the begin position as a fraction of the duration. isPause stops playback
            // first, and isSeek also moves the playhead and the player there. isFastSeek is passed
            // on to player.Seek and is false for the 0.1 s nudge buttons.
            if (isPause)
            {
                Pause_Btn_Click(null, null);
            }
            // Example: value 0.5 on a 166.9 s video gives 83.45 s.
            TimeSpan time = TimeSpan.FromMilliseconds(player.GetDuration().TotalMilliseconds * value);
            if (isSeek)
            {

                // The playhead follows the begin marker, so after a begin change playback resumes
                // from the new start.
                m_ProgressBar.Value = value;
                player.Seek(time, isFastSeek);
                player.UpdateVideoFrame();
                m_PlayTime.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)time.TotalHours, time.Minutes, time.Seconds);
            }
            // Tenths come from Milliseconds / 100, so 83.45 s is shown as "00:01:23.4", cut off
            // rather than rounded.
            m_ProgressBar.LeftText = string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D1}", (int)time.TotalHours, time.Minutes, time.Seconds, time.Milliseconds / 100);
            // The range length is read from the bar's current EndValue and BeginValue, not from
            // `value`, so the caller must have stored the new edge on the bar first. Every caller
            // here does so.
            TimeSpan duration = TimeSpan.FromMilliseconds((m_ProgressBar.EndValue - m_ProgressBar.BeginValue) * player.GetDuration().TotalMilliseconds);
            m_Duration.Text = string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D1}", (int)duration.TotalHours, duration.Minutes, duration.Seconds, duration.Milliseconds / 100);
        }
        private void m_ProgressBar_BeginValueChangedEvent(object sender, RoutedEventArgs e)
        {
            // The user moved the begin handle: playback pauses and the player seeks to the new
            // start.
            double value = m_ProgressBar.BeginValue;
            SetBeginValue(value, true, true);
        }
        //设置结束位置
        private void SetEndValue(double value, bool isPause, bool isSeek, bool isFastSeek=true)
        {
            // Works like SetBeginValue for the end edge, with one difference: with isSeek it shows
            // the end frame and then puts the player back at the range start.
            if (isPause)
            {
                Pause_Btn_Click(null, null);
            }
            double totalMilliseconds = player.GetDuration().TotalMilliseconds;
            TimeSpan time = TimeSpan.FromMilliseconds(totalMilliseconds * value);
            // The right label always gets the end time in tenths, even when nothing is seeked.
            m_ProgressBar.RightText = string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D1}", (int)time.TotalHours, time.Minutes, time.Seconds, time.Milliseconds / 100);
            if (isSeek)
            {
                // The end frame is drawn so the user can see where the cut ends. The playhead
                // Value is moved to the end fraction at the same time.
                player.Seek(time, isFastSeek);
                player.UpdateVideoFrame();
                m_ProgressBar.Value = time.TotalMilliseconds / totalMilliseconds;
                m_PlayTime.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)time.TotalHours, time.Minutes, time.Seconds);
            }
            TimeSpan duration = TimeSpan.FromMilliseconds((m_ProgressBar.EndValue - m_ProgressBar.BeginValue) * player.GetDuration().TotalMilliseconds);
            m_Duration.Text = string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D1}", (int)duration.TotalHours, duration.Minutes, duration.Seconds, duration.Milliseconds / 100);
            // The player is sent back to BeginValue while Value stays at the end. Play_Btn_Click
            // then sees Value >= EndValue and seeks to BeginValue again, so playing after an end
            // change starts at the beginning of the range.
            if (isSeek)
            {
                TimeSpan timeClick = TimeSpan.FromMilliseconds(totalMilliseconds * m_ProgressBar.BeginValue);
                player.Seek(timeClick, isFastSeek);
            }
        }
        private void m_ProgressBar_EndValueChangedEvent(object sender, RoutedEventArgs e)
        {
            SetEndValue(m_ProgressBar.EndValue, true, true);
        }

        //鼠标停留处理
        private void m_ProgressBar_ProgressMouseOverEvent(object sender, RoutedEventArgs e)
        {
            // The hover position comes as a 0..1 fraction in the event args, and the player
            // produces a thumbnail of the frame at that time for the bar's tooltip.
            double value = ((DoubleValueRoutedEventArgs)e).Value;
            TimeSpan time = TimeSpan.FromMilliseconds(player.GetDuration().TotalMilliseconds * value);
            m_ProgressBar.ToolTipImageSource = player.GetVideoImage(time);
        }

        //打开并且播放
        private void OpenAndPlay()
        {
            // Any playing file is paused first through the normal pause path, so the button state
            // and the timer match the new file.
            if (player.IsPlaying())
            {
                Pause_Btn_Click(null, null);
            }
            // isOpen is set right after Open and stays true for the rest of the window's life;
            // every later file just replaces the old one.
            player.Open(filename);
            isOpen = true;
            TimeSpan totalTimeSpan = player.GetDuration();
            m_TotalTime.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)totalTimeSpan.TotalHours, totalTimeSpan.Minutes, totalTimeSpan.Seconds);
            m_Duration.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)totalTimeSpan.TotalHours, totalTimeSpan.Minutes, totalTimeSpan.Seconds);

            //获取视频尺寸
            Size size = player.GetVideoSize();
            //存储gif参数
            Config.GetInstance().Gif_VideoWidth = (uint)size.Width;
            // The video's pixel size is stored in Config as uint, and the size fields are cut to
            // whole numbers by the cast.
            Config.GetInstance().Gif_VideoHeight = (uint)size.Height;
            // Files whose lower-cased name ends in "3gp" get a fixed 4:3 aspect on the player
            // surface; all others use the reported pixel size.
            if (filename.ToLower().EndsWith("3gp"))
            {
                m_playerForm.SetWidthHeight(4, 3);
            }
            else
            {
                m_playerForm.SetWidthHeight(size.Width, size.Height);
            }

            //设置窗口大小实现视频自适应
            double MaxWidth = this.MaxWidth;
            // Limits start at the work-area size set in Window_Loaded. On Windows NT 5.1 they are
            // replaced by fixed 960 x 700 values.
            double MaxHeight = this.MaxHeight;
            if (System.Environment.OSVersion.Platform == PlatformID.Win32NT && System.Environment.OSVersion.Version.Major == 5 && System.Environment.OSVersion.Version.Minor == 1)
            {
                MaxWidth = 960;
                MaxHeight = 700;
            }
            // The window is sized to the video plus 30 px of width and 185 px of height for the
            // controls. A 1280x720 video gives 1310 x 905. With a 1920x1040 work area neither
            // limit is hit (1340 and 935 are within it), and the window is centered at Left 305,
            // Top 67.5.
            this.Width = size.Width + 30;
            this.Height = size.Height + 185;
            // When the size plus 30 px would pass a limit, the window is capped and loses its
            // border. After that it is raised back to MinWidth/MinHeight if it came out too small.
            if (this.Width + 30 > MaxWidth)
            {
                this.BorderThickness = new System.Windows.Thickness(0, 0, 0, 0);
                this.Width = MaxWidth;
            }
            if (this.Width < this.MinWidth)
                this.Width = this.MinWidth;
            if (this.Height + 30 > MaxHeight)
            {
                this.BorderThickness = new System.Windows.Thickness(0, 0, 0, 0);
                this.Height = MaxHeight;
            }
            if (this.Height < this.MinHeight)
                this.Height = this.MinHeight;
            // Centering uses only the work area's width and height, which assumes the work area
            // starts at (0,0).
            this.Left = (System.Windows.SystemParameters.WorkArea.Width - this.Width) / 2;
            this.Top = (System.Windows.SystemParameters.WorkArea.Height - this.Height) / 2;


            //设置时间变化插件
            this.timer.Interval = TimeSpan.FromMilliseconds(100);
            // Removing the handler before adding it keeps one Tick subscription however many files
            // are opened.
            this.timer.Tick -= Timer_Tick;
            this.timer.Tick += new EventHandler(Timer_Tick);
            // The PlayerForm handle is where the video is drawn. m_PlayerBorder_Loaded must have
            // created m_playerForm before any file can be opened.
            IntPtr handleWindow = m_playerForm.Handle;
            //设置播放
            player.Play(handleWindow);
            this.timer.Start();

            //设置按钮
            m_PlayerBorder.Visibility = Visibility.Visible;
            // Swaps the empty drop/open placeholder for the video surface and shows Pause, because
            // playback has already started.
            m_PlayerDefaultBorder.Visibility = Visibility.Collapsed;
            m_Btn_Play.Visibility = Visibility.Collapsed;
            m_Btn_Pause.Visibility = Visibility.Visible;

            //进度条允许编辑
            m_ProgressBar.IsOpenVideo = true;

            // The mode 2 range is applied only now, because it needs the duration of the new file.
            Config cfg = Config.GetInstance();
            //设置mode2设置范围
            ApplyMode2Config(cfg);

            //显示帮助
            if (Config.GetInstance().Open_Count <= 3)
            {
                // For the first three opens counted in Config, the help message is shown at most
                // once per window session.
                if (!isShowHelp)
                {
                    MessageBoxDialog.Show(this, MessageDialogType.InformationWithOKTemplate, CalteLio.Manager.LanguageHelper.GetInstance().GetString("string_mainwindow_helpmessage"));
                    isShowHelp = true;
                }               
            }

            // If the configured mode 2 length is longer than the video, ApplyMode2Config has
            // already widened the range to the whole file. The user is warned and the settings
            // dialog is opened so they can pick a shorter length.
            if (cfg.Mode == 2 && cfg.Mode2_Minutes * 60 + cfg.Mode2_Seconds > totalTimeSpan.TotalSeconds)
            {
                MessageBoxDialog.Show(this, MessageDialogType.WarningWithOKTemplate, CalteLio.Manager.LanguageHelper.GetInstance().GetString("string_mainwindow_cut_too_long"));
                Setting_Btn_Click(null, null);
            }
        }

        private void OpenFileBtn_Click(object sender, RoutedEventArgs e)
        {
            // The same list that the drop handler checks against becomes the dialog's filter.
            // Cancelling leaves the current file and filename unchanged.
            System.Windows.Forms.OpenFileDialog openfiledialog = new System.Windows.Forms.OpenFileDialog();
            openfiledialog.Filter = "MediaFile|" + supportFormatString;
            if (openfiledialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            this.filename = openfiledialog.FileName;

            System.IO.FileInfo file = new System.IO.FileInfo(filename);
            // The log entry holds a source tag plus the file size and extension: "3:" from this
            // button, "1:" from the placeholder panel, "2:" from drag-and-drop.
            string fileinfo = "3: " + Common.GetStringFromSize(file.Length) + " " + file.Extension;

            UserOperationLog.LogMessage(UserOperationEx.USER_OPERATION_OPENFILE, fileinfo);

            OpenAndPlay();
        }
        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openfiledialog = new System.Windows.Forms.OpenFileDialog();
            openfiledialog.Filter = "MediaFile|" + supportFormatString;
            if (openfiledialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            this.filename = openfiledialog.FileName;

            System.IO.FileInfo file = new System.IO.FileInfo(filename);
            // Same flow as OpenFileBtn_Click, but runs when the empty placeholder panel is
            // clicked, so the log tag differs.
            string fileinfo = "1: " + Common.GetStringFromSize(file.Length) + " " + file.Extension;

            UserOperationLog.LogMessage(UserOperationEx.USER_OPERATION_OPENFILE, fileinfo);

            OpenAndPlay();
        }
        //定时器处理
        private void Timer_Tick(object sender, EventArgs e)
        {
            // Runs every 100 ms while the timer is enabled. At the end of the file the playhead is
            // parked on the range end and playback is paused, which also stops the timer.
            if (player.IsCompleted())
            {
                m_ProgressBar.Value = m_ProgressBar.EndValue;
                Pause_Btn_Click(null, null);
                return;
            }
            // While playing, the position label and playhead follow the player. If playback
            // stopped some other way, the timer stops itself so ticks don't keep running.
            if (player.IsPlaying())
            {
                TimeSpan timeSpan = player.GetPlayingTime();
                m_PlayTime.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
                TimeSpan TotalTime = player.GetDuration();
                // A duration of zero or less would make the fraction below divide by zero, so the
                // tick does nothing.
                if (TotalTime.TotalMilliseconds <= 0) return;
                double percent = timeSpan.TotalMilliseconds / TotalTime.TotalMilliseconds;
                // When playback reaches the range end, the playhead is shown at EndValue, the
                // player is sent back to BeginValue and paused. Pressing Play again then replays
                // the selected range.
                if (percent >= m_ProgressBar.EndValue)
                {
                    TimeSpan timeClick = TimeSpan.FromMilliseconds(TotalTime.TotalMilliseconds * m_ProgressBar.BeginValue);
                    m_ProgressBar.Value = m_ProgressBar.EndValue;
                    player.Seek(timeClick, true);
                    Pause_Btn_Click(null, null);
                }
                else if (percent > (0.0000001))
                {
                    // Positions below 1e-7 of the duration are skipped, so a player still
                    // reporting 0 right after a seek doesn't jump the playhead back to the start.
                    m_ProgressBar.Value = percent;
                }
            }
            else
            {
                (sender as System.Windows.Threading.DispatcherTimer).Stop();
            }


        }
        //载入窗体
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The player and the work-area size limits are created here rather than in the
            // constructor. OpenAndPlay and Grid_MouseMove read MaxWidth and MaxHeight as set here.
            this.ResizeMode = System.Windows.ResizeMode.CanResizeWithGrip;
            player = new PlayerManager();
            this.MaxWidth = System.Windows.SystemParameters.WorkArea.Width;
            this.MaxHeight = System.Windows.SystemParameters.WorkArea.Height;

            Config cfg = Config.GetInstance();
            SetMode(cfg.Mode);
            //设置进度条里面的模式
            m_ProgressBar.SetMode(cfg.Mode);
            // Without an open video, ApplyMode2Config changes nothing at this point; the call only
            // matters if isOpen is already true.
            ApplyMode2Config(cfg);

            (this.TryFindResource("OpenStoryboard") as System.Windows.Media.Animation.Storyboard).Begin();

            // Unsubscribing first prevents a double subscription if Loaded fires more than once.
            // The check runs on a pool thread, which is why the handler marshals back to the UI
            // thread.
            UpdateManager.GetInstance().NewVersionEvent -= UpdateManager_NewVersionEvent;
            UpdateManager.GetInstance().NewVersionEvent += UpdateManager_NewVersionEvent;
            Task task = new Task(() =>
            {
                //异步查新版本
                UpdateManager.GetInstance().CheckNewVersion(true);
            });
            task.Start();

            //购买状态更改
            RegisterManager.GetInstance().RegistrationStateChangeEvent -= MainWindow_RegistrationStateChangeEvent;
            // The handler is attached before VerifyCode so that a state change raised by the check
            // reaches this window.
            RegisterManager.GetInstance().RegistrationStateChangeEvent += MainWindow_RegistrationStateChangeEvent;
            //验证购买状态
            RegisterManager.GetInstance().VerifyCode();

            // The shadow grid is shown only once loading is done and the opening storyboard has
            // started.
            m_Grid_Shadow.Visibility = Visibility.Visible;
        }

        //显示注册状态
        private void MainWindow_RegistrationStateChangeEvent(object sender, RegistrationStateChangeEventArgs args)
        {
            // The buy and register items are collapsed in every registered state and shown in
            // the unregistered state.
            if (args.State != WebLogWrapper.RegistrationState.REGISTRATION_STATE_UNREGISTERED)
            {
                // The event can arrive off the UI thread, so the menu visibility is changed
                // through the dispatcher helper.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    this.menu_buy.Visibility = System.Windows.Visibility.Collapsed;
                    this.menu_register.Visibility = System.Windows.Visibility.Collapsed;
                });
            }
            else
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    this.menu_buy.Visibility = System.Windows.Visibility.Visible;
                    this.menu_register.Visibility = System.Windows.Visibility.Visible;
                });               
            }
        }

        //新版本事件处理
        private void UpdateManager_NewVersionEvent(object sender, CalteLio.Manager.Version args)
        {
            //先取消事件侦听
            UpdateManager.GetInstance().NewVersionEvent -= UpdateManager_NewVersionEvent;
            // The handler removes itself first, so one subscription shows the update dialog at
            // most once. A null version means no update, and no dialog is shown.
            if (args != null)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    UpdateDialog dialog = new UpdateDialog();
                    dialog.Owner = this;
                    dialog.setNewVersionInfo(args);
                    dialog.ShowDialog();
                });
            }
        }

        private void Mode1Left1_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (!isOpen) return;
            // One step is 0.1 s as a fraction of the duration: for a 50 s video that is 0.002. The
            // begin edge moves left by one step and stops at 0.
            TimeSpan totalTimeSpan = player.GetDuration();
            double add = 0.1 / totalTimeSpan.TotalSeconds;
            double begin = this.m_ProgressBar.BeginValue - add;
            if (begin < 0) begin = 0;
            m_ProgressBar.BeginValue = begin;
            SetBeginValue(m_ProgressBar.BeginValue, true, true, false);
        }
        private void Mode1Left2_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (!isOpen) return;
            TimeSpan totalTimeSpan = player.GetDuration();
            double add = 0.1 / totalTimeSpan.TotalSeconds;
            double begin = this.m_ProgressBar.BeginValue + add;
            // Moving the begin edge right stops at EndValue, so begin never goes past end; a
            // zero-length range is possible.
            if (begin > this.m_ProgressBar.EndValue) begin = this.m_ProgressBar.EndValue;
            this.m_ProgressBar.BeginValue = begin;
            SetBeginValue(this.m_ProgressBar.BeginValue,  true, true, false);
        }
        //播放按钮
        private void Play_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (!isOpen) return;
            TimeSpan totalTimeSpan = player.GetDuration();
            // At or past the range end, playback starts again from BeginValue; otherwise it
            // continues from the playhead.
            if (m_ProgressBar.Value >= m_ProgressBar.EndValue)
            {
                TimeSpan time = TimeSpan.FromMilliseconds(totalTimeSpan.TotalMilliseconds * m_ProgressBar.BeginValue);
                player.Seek(time, false);

            }
            else
            {
                TimeSpan time = TimeSpan.FromMilliseconds(totalTimeSpan.TotalMilliseconds * m_ProgressBar.Value);
                player.Seek(time, false);
            }
            this.m_Btn_Play.Visibility = System.Windows.Visibility.Collapsed;
            this.m_Btn_Pause.Visibility = System.Windows.Visibility.Visible;
            // The timer is started after Play, so the first tick reads the position of the player
            // that is now running.
            player.Play();
            timer.Start();
        }

        //暂停按钮
        private void Pause_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Pausing also stops the timer, which freezes the playhead and time label where they
            // are.
            if (!isOpen) return;
            this.m_Btn_Play.Visibility = System.Windows.Visibility.Visible;
            this.m_Btn_Pause.Visibility = System.Windows.Visibility.Collapsed;
            player.Pause();
            timer.Stop();
        }

        private void Mode1Right1_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (!isOpen) return;
            TimeSpan totalTimeSpan = player.GetDuration();
            // Pulls the end edge left by 0.1 s, stopping at BeginValue, then shows the new end
            // frame and puts the player back at the range start.
            double add = 0.1 / totalTimeSpan.TotalSeconds;
            double end = m_ProgressBar.EndValue - add;
            if (end < m_ProgressBar.BeginValue) end = m_ProgressBar.BeginValue;
            m_ProgressBar.EndValue = end;
            SetEndValue(m_ProgressBar.EndValue, true, true, false);
        }
        private void Mode1Right2_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (!isOpen) return;
            TimeSpan totalTimeSpan = player.GetDuration();
            double add = 0.1 / totalTimeSpan.TotalSeconds;
            double end = m_ProgressBar.EndValue + add;
            // Pushes the end edge right by 0.1 s, stopping at 1.
            if (end > 1) end = 1;
            m_ProgressBar.EndValue = end;
            SetEndValue(m_ProgressBar.EndValue, true, true, false);
        }
        private void Mode2Right_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Mode 2 slides the whole window by 0.1 s. Near the end the step is shortened so
            // EndValue lands exactly on 1, which keeps the window length.
            if (!isOpen) return;
            TimeSpan totalTimeSpan = this.player.GetDuration();
            double add = 0.1 / totalTimeSpan.TotalSeconds;
            if ((m_ProgressBar.EndValue + add) > 1)
            {
                add = 1 - m_ProgressBar.EndValue;
            }
            // Both edges move by the same amount. The end labels are refreshed first, and the
            // begin refresh that follows pauses and seeks, so the player ends up on the new start.
            m_ProgressBar.EndValue += add;
            m_ProgressBar.BeginValue += add;
            SetEndValue(m_ProgressBar.EndValue, false, false);
            SetBeginValue(m_ProgressBar.BeginValue, true, true, false);

        }
        private void Mode2Left_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (!isOpen) return;
            TimeSpan totalTimeSpan = player.GetDuration();
            double add = 0.1 / totalTimeSpan.TotalSeconds;
            // Moving left, the step is cut to BeginValue when needed, so begin stops at 0 and the
            // window keeps its length.
            if ((this.m_ProgressBar.BeginValue - add) < 0)
            {
                add = this.m_ProgressBar.BeginValue;
            }
            this.m_ProgressBar.EndValue -= add;
            this.m_ProgressBar.BeginValue -= add;
            SetEndValue(this.m_ProgressBar.EndValue, false, false, true);
            SetBeginValue(this.m_ProgressBar.BeginValue, true, true, false);
        }

        private void m_PlayerBorder_Loaded(object sender, RoutedEventArgs e)
        {
            // The WinForms PlayerForm is created only once and placed in m_PlayerBorder. The null
            // check stops a repeated Loaded event from creating a second surface or subscribing
            // twice.
            if (m_playerForm == null)
            {
                m_playerForm = new Style.PlayerForm(m_PlayerBorder);
                m_playerForm.SizeLocationChanged += M_playerForm_SizeLocationChanged;
                m_playerForm.KeyDown += M_playerForm_KeyDown;
                m_playerForm.MouseClick += M_playerForm_MouseClick;
            }
        }

        private void M_playerForm_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            //鼠标点击
            if (this.m_Btn_Play.Visibility == System.Windows.Visibility.Visible)
            {
                // A click on the video toggles play/pause, using the Play button's visibility as
                // the current state.
                this.Play_Btn_Click(null, null);
            }
            else
            {
                Pause_Btn_Click(null, null);
            }
        }
        /// <summary>
        /// While the hosted WinForms surface has focus, WPF key events don't arrive, so its keys
        /// are converted to WPF Keys and passed to ProcessKey. A modifier counts only when it is
        /// the sole modifier held; Ctrl+Shift gives all three flags false.
        /// </summary>
        private void M_playerForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            //如果焦点直接在播放器上，则借助此方法捕捉按键
            ProcessKey(KeyInterop.KeyFromVirtualKey((int)e.KeyCode),
                e.Modifiers == (System.Windows.Forms.Keys.Control),
                e.Modifiers == (System.Windows.Forms.Keys.Shift),
                e.Modifiers == (System.Windows.Forms.Keys.Alt));
        }
        //调整大小处理
        private void M_playerForm_SizeLocationChanged(object sender, SizeLocationEventArgs e)
        {
            //调整大小时
            if (isOpen)
            {
                // Redraws the current frame whenever the hosted surface moves or changes size,
                // once a video is open.
                this.player.UpdateVideoFrame();
            }
        }
        //关闭动画时
        private void CloseStoryboard_Completed(object sender, EventArgs e)
        {
            // Closes the window only after the closing animation started by Close_Btn_Click has
            // finished.
            this.Close();
        }

        //关于按钮
        private void menu_about_Click(object sender, RoutedEventArgs e)
        {
            AboutDialog dialog = new AboutDialog();
            dialog.Owner = this;
            dialog.ShowDialog();
            // A positive result from the about dialog opens the update dialog.
            if (dialog.DialogResult == true)
            {
                UpdateDialog updateDialog = new UpdateDialog();
                updateDialog.Owner = this;
                updateDialog.ShowDialog();
            }
        }
        //更新按钮
        private void menu_check_Click(object sender, RoutedEventArgs e)
        {
            UpdateDialog dialog = new UpdateDialog();
            dialog.Owner = this;
            dialog.ShowDialog();
        }
        //帮助按钮
        private void menu_help_Click(object sender, RoutedEventArgs e)
        {
            // Help, buy and home open product links through CBSHelper with different link types.
            CalteLio.Manager.CBSHelper.JumpLink(TSCommon.ProductLinkType.PRODUCT_LINK_HELP);
        }
        //打开文件按鼠标进入
        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            // Darker gray while the mouse is over the open panel; MouseLeave restores the lighter
            // gray.
            this.m_PathOpen.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(102, 102, 102));
            this.m_TextOpen.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(102, 102, 102));
        }

        //打开文件按鼠标移开
        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            this.m_PathOpen.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(153, 153, 153));
            this.m_TextOpen.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(153, 153, 153));
        }


        private void Cut_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Playback is paused so the range and the player don't change during the checks and
            // the export.
            if (!isOpen) return;
            Pause_Btn_Click(null, null);
            TimeSpan timeSpan = player.GetDuration();
            TimeSpan begin = TimeSpan.FromMilliseconds(m_ProgressBar.BeginValue * timeSpan.TotalMilliseconds);
            TimeSpan end = TimeSpan.FromMilliseconds(m_ProgressBar.EndValue * timeSpan.TotalMilliseconds);
            // Ranges shorter than 1 s are rejected for every FileSizeMode.
            if ((end - begin).TotalSeconds < 1)
            {
                MessageBoxDialog.Show(this, MessageDialogType.WarningWithOKTemplate, CalteLio.Manager.LanguageHelper.GetInstance().GetString("string_mainwindow_message_too_short"));
                return;
            }
            Config cfg = Config.GetInstance();
            // Each FileSizeMode from 2 to 5 has its own length cap with its own message: 120 s,
            // 120 min, 15 min and 5 min. Other modes have no cap. For example, a 3 min range
            // passes mode 4 but fails mode 2.
            if (cfg.FileSizeMode == 2)
            {
                if ((end - begin).TotalSeconds > 120)
                {
                    MessageBoxDialog.Show(this, MessageDialogType.WarningWithOKTemplate, CalteLio.Manager.LanguageHelper.GetInstance().GetString("string_mainwindow_message_error_whatsapp"));
                    return;
                }
            }
            if (cfg.FileSizeMode == 3)
            {
                if ((end - begin).TotalMinutes > 120)
                {
                    MessageBoxDialog.Show(this, MessageDialogType.WarningWithOKTemplate, CalteLio.Manager.LanguageHelper.GetInstance().GetString("string_mainwindow_message_error_facebook"));
                    return;
                }
            }
            if (cfg.FileSizeMode == 4)
            {
                if ((end - begin).TotalMinutes > 15)
                {
                    MessageBoxDialog.Show(this, MessageDialogType.WarningWithOKTemplate, CalteLio.Manager.LanguageHelper.GetInstance().GetString("string_mainwindow_message_error_youtube"));
                    return;
                }
            }
            if (cfg.FileSizeMode == 5)
            {
                if ((end - begin).TotalMinutes > 5)
                {
                    MessageBoxDialog.Show(this, MessageDialogType.WarningWithOKTemplate, CalteLio.Manager.LanguageHelper.GetInstance().GetString("string_mainwindow_message_error_gif"));
                    return;
                }
            }

            //开始转换
            //判断用户是否处于试用状态
            UserManager userManager = UserManager.GetInstance();

            // Users who don't qualify see the trial dialog first, and closing it with a false
            // result cancels the cut.
            if (!userManager.IsCurrentUserEffective())
            {
                //非有效用户，显示免费试用界面
                FreeTrialDialog freeTrialDialog = new FreeTrialDialog();
                freeTrialDialog.Owner = this;
                if (freeTrialDialog.ShowDialog() == false)
                {
                    return;
                }
            }

            // The range is given as absolute times together with the shared player object, and the
            // dialog runs modally.
            ConvertProgressDialog dialog = new ConvertProgressDialog();
            dialog.Owner = this;
            dialog.setInfo(filename, begin, end, player);
            dialog.ShowDialog();
        }

        private void m_ProgressBar_AllValueChangedEvent(object sender, RoutedEventArgs e)
        {
            // When the whole range moved, the end labels are refreshed first, then the begin edge
            // is applied with pause and seek, so the player lands on the new start.
            SetEndValue(m_ProgressBar.EndValue, false, false, true);
            SetBeginValue(m_ProgressBar.BeginValue, true, true, true);
        }
        //背景边框的点击事件
        private void m_PlayerBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click on the video border toggles play/pause like a click on the video surface.
            if (this.m_Btn_Play.Visibility == System.Windows.Visibility.Visible)
            {
                this.Play_Btn_Click(null, null);
            }
            else
            {
                Pause_Btn_Click(null, null);
            }
        }

        private void menu_register_Click(object sender, RoutedEventArgs e)
        {
            RegisterDialog dialog = new RegisterDialog();
            dialog.Owner = this;
            dialog.ShowDialog();
        }

        private void menu_buy_Click(object sender, RoutedEventArgs e)
        {
            CBSHelper.JumpLink(TSCommon.ProductLinkType.PRODUCT_LINK_BUY);
        }

        //打开主页
        private void menu_home_Click(object sender, RoutedEventArgs e)
        {
            CBSHelper.JumpLink(TSCommon.ProductLinkType.PRODUCT_LINK_HOME);
        }
        //以拖动方式打开视频
        private void m_PlayerDefaultBorder_Drop(object sender, DragEventArgs e)
        {
            //以拖动方式打开视频
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                // Only the first item of a multi-file drop is used.
                string droppedFile = ((Array)e.Data.GetData(System.Windows.DataFormats.FileDrop)).GetValue(0).ToString();
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(droppedFile);
                // The check is a substring search of the lower-cased extension in the filter list.
                // For example, ".mp4" matches "*.mp4;".
                // A folder, or a file without an extension, is not a video.
                if (!fileInfo.Exists || fileInfo.Extension.Length == 0 || supportFormatString.IndexOf(fileInfo.Extension.ToLower()) == -1)
                {
                    MessageBoxDialog.Show(this, MessageDialogType.WarningWithOKTemplate, CalteLio.Manager.LanguageHelper.GetInstance().GetString("string_mainwindow_message_error_unsupport_format"));
                    return;
                }
                // The file is accepted only after the checks above, so a rejected drop keeps the
                // current file.
                this.filename = droppedFile;

                // The "2:" tag marks the drag-and-drop source in the open-file log.
                string fileinfo = "2: " + Common.GetStringFromSize(fileInfo.Length) + " " + fileInfo.Extension;
                UserOperationLog.LogMessage(UserOperationEx.USER_OPERATION_OPENFILE, fileinfo);

                OpenAndPlay();
            }
        }

        private void m_window_Activated(object sender, EventArgs e)
        {
            // The frame is redrawn on activation so the hosted surface isn't left blank after
            // another window covered it.
            if (isOpen)
            {
                this.player.UpdateVideoFrame();
            }
            
            (this.TryFindResource("ActiveStoryboard") as System.Windows.Media.Animation.Storyboard).Begin();

        }

        private void m_window_Deactivated(object sender, EventArgs e)
        {
            // isActive is set to true if this window owns any window, at any depth, and stays
            // false when it owns none.
            bool isActive = false;
            AllOwnedWindows(this, (Window window) =>
            {
                isActive = true;
            });

            // The deactivation storyboard runs only in that case. On Windows NT 5.1 an open video
            // is paused as well.
            if (isActive == true)
            {
                (this.TryFindResource("DeactiveStoryboard") as System.Windows.Media.Animation.Storyboard).Begin();

                if (System.Environment.OSVersion.Platform == PlatformID.Win32NT &&
                    System.Environment.OSVersion.Version.Major == 5 &&
                    System.Environment.OSVersion.Version.Minor == 1 &&
                    isOpen == true)
                {
                    Pause_Btn_Click(null, null);
                }
            }
        }

        private void AllOwnedWindows(Window parent,Action<Window> action)
        {
            // Depth-first walk: each owned window gets the action before the windows it owns in
            // turn.
            foreach (Window window in parent.OwnedWindows)
            {
                action(window);
                AllOwnedWindows(window, action);
            }
        }

        //从主窗体上获取按键
        private void m_window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // When Alt is held, WPF reports Key.System and puts the real key in SystemKey, so that
            // value is passed on instead.
            if (e.Key == Key.System)
            {
                ProcessKey(e.SystemKey,
                    e.KeyboardDevice.Modifiers == ModifierKeys.Control,
                    e.KeyboardDevice.Modifiers == ModifierKeys.Shift,
                    e.KeyboardDevice.Modifiers == ModifierKeys.Alt);
            }
            else
            {
                ProcessKey(e.Key,
                    e.KeyboardDevice.Modifiers == ModifierKeys.Control,
                    e.KeyboardDevice.Modifiers == ModifierKeys.Shift,
                    e.KeyboardDevice.Modifiers == ModifierKeys.Alt);
            }
            // Every key is marked handled, so child controls don't get the KeyDown events that
            // follow this preview.
            e.Handled = true;
        }

        //处理热键
        private void ProcessKey(Key key, bool isControl, bool isShift, bool isAlt)
        {
            // Writes each key and its three modifier flags to the console.
            System.Console.WriteLine(key.ToString() + " " + isControl.ToString() + " " + isShift.ToString() + " " + isAlt.ToString());
            // Shortcuts: Space toggles play; Ctrl+P takes a screenshot. Left/Right with Ctrl moves
            // the begin edge, with Alt moves the end edge, with Shift pins the begin/end edge to
            // the playhead, and with no modifier in mode 2 slides the window.
            switch (key)
            {
                case Key.Space:
                    if (this.m_Btn_Play.Visibility == System.Windows.Visibility.Visible)
                    {
                        this.Play_Btn_Click(null, null);
                    }
                    else
                    {
                        Pause_Btn_Click(null, null);
                    }
                    break;
                // Mode 1 is recognised by m_Mode1Left1Btn being visible. The modified arrows act
                // only in mode 1, and the bare arrow only in mode 2.
                case Key.Left:
                    if (isControl)
                    {
                        if (this.m_Mode1Left1Btn.Visibility == System.Windows.Visibility.Visible)
                            this.Mode1Left1_Btn_Click(null, null);
                        break;
                    }
                    else if (isAlt)
                    {
                        if (this.m_Mode1Left1Btn.Visibility == System.Windows.Visibility.Visible)
                            this.Mode1Right1_Btn_Click(null, null);
                        break;
                    }
                    else if (isShift)
                    {
                        if (this.m_Mode1Left1Btn.Visibility == System.Windows.Visibility.Visible)
                            this.Mode1LeftLoc_Btn_Click(null, null);
                        break;
                    }
                    else if (this.m_Mode1Left1Btn.Visibility == System.Windows.Visibility.Collapsed)
                    {
                        // In mode 2 a plain Left arrow slides the fixed window 0.1 s earlier.
                        this.Mode2Left_Btn_Click(null, null);
                        break;
                    }
                    break;
                // Right mirrors Left: Ctrl raises the begin edge, Alt raises the end edge, Shift
                // pins the end edge, and a bare Right slides the mode 2 window later.
                case Key.Right:
                    if (isControl)
                    {
                        if (this.m_Mode1Left1Btn.Visibility == System.Windows.Visibility.Visible)
                            this.Mode1Left2_Btn_Click(null, null);
                        break;
                    }
                    else if (isAlt)
                    {
                        if (this.m_Mode1Left1Btn.Visibility == System.Windows.Visibility.Visible)
                            this.Mode1Right2_Btn_Click(null, null);
                        break;
                    }
                    else if (isShift)
                    {
                        if (this.m_Mode1Left1Btn.Visibility == System.Windows.Visibility.Visible)
                            this.Mode1RightLoc_Btn_Click(null, null);
                        break;
                    }
                    else if (this.m_Mode1Left1Btn.Visibility == System.Windows.Visibility.Collapsed)
                    {
                        this.Mode2Right_Btn_Click(null, null);
                        break;
                    }
                    break;
                // Only Ctrl+P takes a screenshot; a plain P is ignored.
                case Key.P:
                    if (isControl)
                    {
                        ScreenShot_Btn_Click(null, null);
                    }
                    break;
                default:
                    break;
            }
        }

        //设置开始位移
        private void Mode1LeftLoc_Btn_Click(object sender, RoutedEventArgs e)
        {
            // A playhead past the range end can't become the begin. The begin is set without
            // seeking or pausing, and only the left label and m_Duration are refreshed.
            if (!isOpen) return;
            //在进度条左侧，这是不允许的
            if (m_ProgressBar.Value > m_ProgressBar.EndValue) return;

            // Example: playhead 0.4 and end 0.7 on a 100 s video give begin 40 s, so m_Duration
            // shows "00:00:30.0".
            m_ProgressBar.BeginValue = m_ProgressBar.Value;
            TimeSpan time = TimeSpan.FromMilliseconds(player.GetDuration().TotalMilliseconds * m_ProgressBar.Value);
            m_ProgressBar.LeftText = string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D1}", (int)time.TotalHours, time.Minutes, time.Seconds, time.Milliseconds / 100);
            TimeSpan duration = TimeSpan.FromMilliseconds((m_ProgressBar.EndValue - m_ProgressBar.BeginValue) * player.GetDuration().TotalMilliseconds);
            m_Duration.Text = string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D1}", (int)duration.TotalHours, duration.Minutes, duration.Seconds, duration.Milliseconds / 100);
        }
        //设置结束位移
        private void Mode1RightLoc_Btn_Click(object sender, RoutedEventArgs e)
        {
            // A playhead before the range start can't become the end.
            if (!isOpen) return;
            if (m_ProgressBar.Value < m_ProgressBar.BeginValue) return;

            // While playing, the playhead lags the player by up to one 100 ms tick. So the exact
            // playing time is read, playback is paused, and Value is set from that time.
            if (this.timer.IsEnabled == true)
            {
                timer.Stop();
                // The time is read before Pause_Btn_Click, so the end is the position that was
                // playing at the moment of the key or click.
                TimeSpan timeSpan = player.GetPlayingTime();
                Pause_Btn_Click(null, null);
                m_PlayTime.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
                TimeSpan TotalTime = player.GetDuration();
                if (TotalTime.TotalMilliseconds <= 0) return;
                double percent = timeSpan.TotalMilliseconds / TotalTime.TotalMilliseconds;
                if (percent < (0.0000001))
                {
                    return;
                }
                else
                {
                    m_ProgressBar.Value = percent;
                }
            }
            else
            {
                // When paused, the playhead already shows the right position. It is only checked
                // against the near-zero limit, and a position at the very start is refused.
                TimeSpan timeSpan = TimeSpan.FromMilliseconds(player.GetDuration().TotalMilliseconds * m_ProgressBar.Value);
                m_PlayTime.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
                TimeSpan TotalTime = player.GetDuration();
                if (TotalTime.TotalMilliseconds <= 0) return;
                if (timeSpan.TotalMilliseconds / TotalTime.TotalMilliseconds < (0.0000001))
                {
                    return;
                }

            }
            TimeSpan time = TimeSpan.FromMilliseconds(player.GetDuration().TotalMilliseconds * m_ProgressBar.Value);
            m_PlayTime.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)time.TotalHours, time.Minutes, time.Seconds);
            // The new end is the playhead, and the labels are refreshed from it without seeking.
            m_ProgressBar.EndValue = m_ProgressBar.Value;

            m_ProgressBar.RightText = string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D1}", (int)time.TotalHours, time.Minutes, time.Seconds, time.Milliseconds / 100);
            TimeSpan duration = TimeSpan.FromMilliseconds((m_ProgressBar.EndValue - m_ProgressBar.BeginValue) * player.GetDuration().TotalMilliseconds);
            m_Duration.Text = string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D1}", (int)duration.TotalHours, duration.Minutes, duration.Seconds, duration.Milliseconds / 100);
        }
        //截取图片
        private void ScreenShot_Btn_Click(object sender, RoutedEventArgs e)
        {
            // The frame comes from the playhead position. A null image shows the failure text in
            // the popup, and its CloseStoryboard closes the popup again.
            if (!isOpen) return;

            TimeSpan timeSpan = TimeSpan.FromMilliseconds(m_ProgressBar.Value * player.GetDuration().TotalMilliseconds);
            System.Drawing.Image image = player.GetVideoImageFile(timeSpan);
            if (image == null)
            {
                m_ScreenShotSuccessText.Text = CalteLio.Manager.LanguageHelper.GetInstance().GetString("string_mainwindow_screenshot_failed");
                m_ScreenShotSuccessPopup.IsOpen = true;
                (m_ScreenShotSuccessPopup.FindResource("CloseStoryboard") as System.Windows.Media.Animation.Storyboard).Begin();
                return;
            }

            // Shots go to an OutputPath\ScreenShot folder; CreateDirectory does nothing if the
            // folder already exists.
            string directory = Config.GetInstance().OutputPath + "\\ScreenShot";
            System.IO.Directory.CreateDirectory(directory);
            string file = System.IO.Path.GetFileNameWithoutExtension(filename);
            // The name is "ScreenShot ", at most the first 10 characters of the video's base name,
            // a space, a month-day-time stamp and ".png". For example, a video named
            // "holiday_trip_2" taken at 14:05:09 gives a name starting "ScreenShot holiday_tr ".
            string fileName = "ScreenShot " + file.Substring(0, file.Length > 10 ? 10 : file.Length) + " " + DateTime.Now.ToString("MMdd-HHmmss")+".png";
            string fileFullName = directory + "\\" + fileName;
            image.Save(fileFullName);
            image.Dispose();

            // The first screenshot in a session gets a dialog with the folder path and an
            // open-folder button, and later ones only get the short popup.
            if(!isShowScreenShotMessage)
            {
                //提示用户截屏信息一次
                string text = String.Format(CalteLio.Manager.LanguageHelper.GetInstance().GetString("string_mainwindow_screenshot_infomation"), directory);
                MessageDialogResult result = MessageBoxDialog.Show(this, MessageDialogType.InformationWithOKTemplate, text,
                    CalteLio.Manager.LanguageHelper.GetInstance().GetString("string_converting_button_openfolder"), null);

                // Only the OK result opens the folder in Explorer, with the path quoted so spaces
                // survive.
                if (result == MessageDialogResult.OK)
                {
                    System.Diagnostics.Process.Start("explorer.exe ", "\"" + directory + "\"");
                }
                isShowScreenShotMessage = true;

                return;
            }


            // After the first screenshot, success is shown in the popup, which the storyboard
            // closes.
            m_ScreenShotSuccessText.Text = CalteLio.Manager.LanguageHelper.GetInstance().GetString("string_mainwindow_screenshot_success");
            m_ScreenShotSuccessPopup.IsOpen = true;
            (m_ScreenShotSuccessPopup.FindResource("CloseStoryboard") as System.Windows.Media.Animation.Storyboard).Begin();
        }
        //窗口打开动画结束
        private void OpenStoryboard_Completed(object sender, EventArgs e)
        {
        }
        //当在没有打开视频的时候增加右键菜单
        private void m_PlayerDefaultBorder_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The header is read from LanguageHelper each time the menu opens, so it follows a
            // language change.
            m_OpenfileMenu.Header = CalteLio.Manager.LanguageHelper.GetInstance().GetString("string_mainwindow_openfile2");
            m_PlayerDefaultBorder.ContextMenu.IsOpen = true;
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            OpenFileBtn_Click(null, null);
        }
        //截屏动画结束
        private void PopupCloseStoryboard_Completed(object sender, EventArgs e)
        {
            // Called when the popup's closing animation ends, and hides the popup only then.
            m_ScreenShotSuccessPopup.IsOpen = false;
        }

        private void m_window_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Only writes a trace line to the console.
            System.Console.WriteLine("m_window_GotKeyboardFocus");
        }

        //切换语言
        private void menu_language_en_Click(object sender, RoutedEventArgs e)
        {
            // Each language item passes its own numeric code to LanguageHelper.ChangeLanguage.
            // Menu headers are read again in m_ContextMenu_Opened, so they show the new language
            // the next time the menu opens.
            LanguageHelper.GetInstance().ChangeLanguage(1033);
        }

        private void menu_language_de_Click(object sender, RoutedEventArgs e)
        {
            LanguageHelper.GetInstance().ChangeLanguage(1031);
        }

        private void menu_language_es_Click(object sender, RoutedEventArgs e)
        {
            LanguageHelper.GetInstance().ChangeLanguage(3082);
        }

        private void menu_language_fr_Click(object sender, RoutedEventArgs e)
        {
            LanguageHelper.GetInstance().ChangeLanguage(1036);
        }

        private void menu_language_ja_Click(object sender, RoutedEventArgs e)
        {
            LanguageHelper.GetInstance().ChangeLanguage(1041);
        }

        private void menu_language_ru_Click(object sender, RoutedEventArgs e)
        {
            LanguageHelper.GetInstance().ChangeLanguage(1049);
        }

        private void m_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // All menu texts are loaded again every time the menu opens, so a language change
            // shows without rebuilding the menu.
            this.menu_language.Header = CalteLio.Manager.LanguageHelper.GetInstance().GetString("string_mainwindow_menu_language");
            menu_home.Header = CalteLio.Manager.LanguageHelper.GetInstance().GetString("string_mainwindow_menu_home");
            menu_register.Header = CalteLio.Manager.LanguageHelper.GetInstance().GetString("string_mainwindow_menu_register");
            menu_buy.Header = CalteLio.Manager.LanguageHelper.GetInstance().GetString("string_mainwindow_menu_buy");
            menu_update.Header = CalteLio.Manager.LanguageHelper.GetInstance().GetString("string_mainwindow_menu_update");
            menu_about.Header = CalteLio.Manager.LanguageHelper.GetInstance().GetString("string_mainwindow_menu_about");
            menu_help.Header = CalteLio.Manager.LanguageHelper.GetInstance().GetString("string_mainwindow_menu_help");
        }

    }
}
