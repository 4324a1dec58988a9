/*
 * A WPF dialog that cuts a time range out of a media file into a new file in the configured output
 * folder and shows its progress. The caller must call setInfo before the window loads.
 * Window_Loaded then picks the output extension and name, and a background task builds the cutter
 * from the Config settings and starts the conversion. A 100 ms DispatcherTimer polls the cutter
 * until it completes, and the isConverting and isClosed flags, guarded by a lock on the dialog,
 * coordinate the close button with the background start. Each close path runs the CloseStoryboard,
 * whose Completed handler closes the window.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using CalteLio.Manager;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.IO;
using System.Threading.Tasks;

namespace CalteLio
{
    /// <summary>
    /// ConvertProgressDialog.xaml 的互動邏輯
    /// </summary>
    public partial class ConvertProgressDialog : Window
    {
        /// <summary>
        /// Start of the range in the source file; it stays zero until setInfo sets it.
        /// </summary>
        private TimeSpan begin = TimeSpan.FromMilliseconds(0);
        /// <summary>
        /// End of the range; only end minus begin reaches the cutter, as the clip length.
        /// </summary>
        private TimeSpan end = TimeSpan.FromMilliseconds(0);
        private Config cfg;
        private String filename;
        private String outfilename;
        private PlayerManager player;
        private ICutter cutter;

        private DispatcherTimer timer = null;

        private bool isConverting = false;
        private bool isClosed = false;

        /// <summary>
        /// Must run before Window_Loaded, which reads the file name and range. The player is used
        /// later for the source bitrate in every size mode except 2 and 5.
        /// </summary>
        public void setInfo(String _filename, TimeSpan _begin, TimeSpan _end, PlayerManager _player)
        {
            filename = _filename;
            begin = _begin;
            end = _end;
            player = _player;
        }

        public ConvertProgressDialog()
        {
            InitializeComponent();
        }

        private void Close_Btn_Click(object sender, RoutedEventArgs e)
        {
            Storyboard closeSB = this.TryFindResource("CloseStoryboard") as Storyboard;
            // Closing without a prompt happens once finished or when no conversion is running;
            // otherwise the user must confirm stopping first. A close before the task has started
            // the conversion keeps it from starting.
            lock (this)
                isClosed = !isConverting;
            // Once the finish panel is shown, or no conversion is running, the window closes at
            // once with no prompt.
            if ( m_Finish.Visibility == Visibility.Visible || isConverting == false ) {
                closeSB.Begin();
            } else {
                MessageDialogResult r = MessageBoxDialog.Show(this,
                                            MessageDialogType.QuestionWithYesNoTemplate,
                                            LanguageHelper.GetInstance().GetString("string_converting_message_question_stop"));
                if ( r == MessageDialogResult.Yes ) {
                    // Stopping the timer first keeps Timer_Tick from polling the cutter after it
                    // has been stopped.
                    timer.Stop();
                    cutter.Stop();
                    closeSB.Begin();
                }
            }
        }

        /// <summary>
        /// A comma-separated list that is searched with IndexOf over the whole string, not split
        /// into items.
        /// </summary>
        private string support_format;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Storyboard sb = this.TryFindResource("OpenStoryboard") as Storyboard;
            sb.Begin();

            m_Processing.Visibility = Visibility.Visible;
            m_Finish.Visibility = Visibility.Hidden;
            support_format = "avi,mp4,3gp,dv,f4v,mov,flv,wmv,mpg,mkv,m4v,ts,gif";

            cfg = Config.GetInstance();
            if (cfg == null)
                return;

            String extension = "mp4";

            // Size mode 5 forces gif, mode 1 keeps the source extension, and any other mode gives
            // mp4. For example, with mode 1 "clip.MOV" gives "MOV", which becomes "mov" after
            // lowercasing.
            if ( cfg.FileSizeMode == 5 ) {
                extension = "gif";
            } else if ( cfg.FileSizeMode == 1 ) {
                extension = Path.GetExtension( filename );
                if ( extension.StartsWith(".") ) {
                    extension = extension.Substring(1, extension.Length-1);
                }
            }

            extension = extension.ToLower();
            // An empty extension, or one not found in the list, falls back to mp4.
            if ( extension.Length == 0 || support_format.IndexOf(extension) == -1 ) {
                extension = "mp4";
            }

            // Creating the directory has no effect if it already exists.
            Directory.CreateDirectory(cfg.OutputPath);
            // The name is the source name plus a yyyyMMdd HHmmss timestamp and the chosen
            // extension, so two conversions of one file in the same second get the same name.
            outfilename = cfg.OutputPath + "\\" +
                         Path.GetFileNameWithoutExtension(filename) + 
                        "(" + DateTime.Now.ToString("yyyyMMdd HHmmss") + " by CalteLio)." +
                            extension;

            // If that name already exists, no timer or task is set up and the dialog stays on its
            // processing panel.
            if (File.Exists(outfilename)) {
                return;
            }

            // The timer is created only once, and its interval gives ten progress polls per
            // second.
            if (timer == null)
            {
                timer = new DispatcherTimer();
            }

            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.Tick += Timer_Tick;

            var taskFactory = new TaskFactory();
            // The cutter is created and started off the UI thread, so cutter stays null until this
            // task runs; Close_Btn_Click and Timer_Tick only touch it once isConverting is true or
            // the timer runs. The start and isConverting are set under the lock that
            // Close_Btn_Click takes, so a close either comes first and stops the start, or asks.
            taskFactory.StartNew(delegate
            {
                // The cutter is chosen by the output extension worked out above.
                cutter = ICutterFactory.GetCutter(extension);

                if (cfg.FileSizeMode == 5)
                {
                    cutter.SetVideoSize(cfg.Gif_VideoWidth, cfg.Gif_VideoHeight);
                    // The frame rate goes through its string form to become a uint.
                    cutter.SetFps(uint.Parse(cfg.Gif_FrameRate.ToString()));
                } 
                else if (cfg.FileSizeMode == 2) // Whatsapp
                {
                    // Mode 2 uses fixed video and audio rates. Screen mode 1 keeps the source
                    // size, while modes 2 and 3 set fixed smaller sizes.
                    cutter.SetVideoRate(500);
                    cutter.SetAudioRate(88);

                    if (cfg.ScreenMode != 1)
                    {
                        if (cfg.ScreenMode == 2)
                            cutter.SetVideoSize(426, 240); // 16:9
                        else if (cfg.ScreenMode == 3)
                            cutter.SetVideoSize(640,480);
                    }
                }
                else
                {
                    // Integer division by 1000, so a bitrate of 2,500,000 becomes 2500.
                    uint value = player.GetVideoBitRate();
                    cutter.SetVideoRate(value / 1000);

                    if (cfg.ScreenMode != 1)
                    {
                        if (cfg.ScreenMode == 2)
                            cutter.SetVideoSize(1280,720); // 16:9
                        else if (cfg.ScreenMode == 3)
                            cutter.SetVideoSize(1024,768);
                    }
                }

                // Audio is kept only when SoundtrackMode is 1.
                if (cfg.SoundtrackMode != 1)
                {
                    cutter.SetAudioEnable(false);
                }
                
                // The second argument is a length, not an end time: a begin of 10 s and an end of
                // 25 s give 15 s.
                cutter.SetSplitTime(begin, (end - begin));

                lock (this)
                    isConverting = !isClosed && cutter.StartConvert(filename, outfilename);
                if ( isConverting )
                {
                    // Builds a comma-terminated summary for the log. For example, Mode 1,
                    // FileSizeMode 2, SoundtrackMode 1 and ScreenMode 2 give "Fix
                    // Mode,FileType:Whatsapp,Soundtrack:Yes,Screen:16:9,". A value with no
                    // matching case adds nothing.
                    String operationString = "";

                    switch (cfg.Mode)
                    {
                        case 1: operationString += "Fix Mode,";   break;
                        case 2: operationString += "Custom Mode,";  break;
                    }

                    switch (cfg.FileSizeMode)
                    {
                        case 1: operationString += "FileType:Default,";  break;
                        case 2: operationString += "FileType:Whatsapp,";  break;
                        case 3: operationString += "FileType:Facebook,";  break;
                        case 4: operationString += "FileType:Youtube,";  break;
                        case 5: operationString += "FileType:Gif,";  break;
                    }

                    switch (cfg.SoundtrackMode )
                    {
                        case 1: operationString += "Soundtrack:Yes,";  break;
                        case 2: operationString += "Soundtrack:No,";  break;
                    }

                    switch (cfg.ScreenMode)
                    {
                        case 1: operationString += "Screen:original,";  break;
                        case 2: operationString += "Screen:16:9,";  break;
                        case 3: operationString += "Screen:4:3,";  break;
                    }

                    UserOperationLog.LogMessage(UserOperationEx.USER_OPERATION_START_CUT, operationString);

                    // Polling begins only after the conversion has started.
                    timer.Start();
                }
                else
                {
                    System.Console.WriteLine("converter.Open failed!");
                    // The user is told, and the dialog closes, unless it is closing already.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        if (isClosed)
                            return;
                        MessageBoxDialog.Show(this, MessageDialogType.WarningWithOKTemplate, LanguageHelper.GetInstance().GetString("string_converting_message_failed"));
                        (this.TryFindResource("CloseStoryboard") as Storyboard).Begin();
                    });
                }
            });
        }

        /// <summary>
        /// Shortens input until its rendered width fits. Each pass measures the current prefix and
        /// then drops one character, so the loop ends holding the first prefix whose width is at
        /// most LimitWidth. If that prefix is shorter than input, its last three characters are
        /// replaced by "...". For example, a 10-character input whose 7-character prefix fits
        /// returns the first 4 characters plus "...".
        /// </summary>
        String GetFixText(String input, double fontSize, FontFamily fontFamily, double LimitWidth)
        {
            FormattedText text = null;
            int textEndIndex = input.Length;

            do
            {
                text = new FormattedText(input.Substring(0, textEndIndex),
                                          System.Globalization.CultureInfo.InvariantCulture,
                                          FlowDirection.LeftToRight,
                                          new Typeface(fontFamily.ToString()),
                                          fontSize, Brushes.Black);

                textEndIndex--;
            } while (text.WidthIncludingTrailingWhitespace > LimitWidth);

            // When the text was shortened, its last three characters are swapped for "..." so the
            // result keeps the fitted prefix's length.
            if (text.Text.Length < input.Length)
            {//代表有縮短
                return text.Text.Substring(0, text.Text.Length - 3) + "...";
            }

            return input;
        }


        /// <summary>
        /// Returns the rendered width of text, trailing spaces included, using the invariant
        /// culture and left-to-right flow.
        /// </summary>
        double MeasureTextWidth(String text, double fontSize, FontFamily fontFamily)
        {
            FormattedText ft = new FormattedText(text,
                                                System.Globalization.CultureInfo.InvariantCulture,
                                                FlowDirection.LeftToRight,
                                                new Typeface(fontFamily.ToString()),
                                                fontSize, Brushes.Black);

            return ft.WidthIncludingTrailingWhitespace;
        }
        
        private void Timer_Tick(object sender, EventArgs e)
        {
            // On completion the finish panel replaces the progress panel, the cutter and timer
            // stop, and the completion is logged and counted in Config.
            if ( cutter.IsComplete() ) {
                
                m_Processing.Visibility = Visibility.Hidden;
                m_Finish.Visibility = Visibility.Visible;
                cutter.Stop();

                (sender as DispatcherTimer).Stop();

                UserOperationLog.LogMessage(UserOperationEx.USER_OPERATION_COMPLETE_CUT, "");
                Config.GetInstance().ConvertCount();
            } else {
                // Until the cutter completes, the bar shows the cutter's reported progress.
                m_Progress.Value = cutter.GetProgress();
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user drag the window by this grid while the left button is held.
            this.DragMove();
        }

        /// <summary>
        /// Opens the output folder in Explorer, quoted so paths with spaces work.
        /// </summary>
        private void OpenFolder_Btn_Click(object sender, RoutedEventArgs e)
        {
            // cfg is assigned in Window_Loaded.
            System.Diagnostics.Process.Start("explorer.exe ", "\"" + cfg.OutputPath + "\"");
        }

        private void OK_Btn_Click(object sender, RoutedEventArgs e)
        {
            Storyboard closeSB = this.TryFindResource("CloseStoryboard") as Storyboard;
            // OK closes through the same animation as the other close paths.
            closeSB.Begin();
        }

        private void CloseStoryboard_Completed(object sender , EventArgs e)
        {
            // The window closes only after the close animation has finished.
            this.Close();
        }
    }
}
