/*
 * Implements the settings window: Window_Loaded copies the values from the Config object returned
 * by Config.GetInstance() into radio groups, text boxes and combo boxes, and OK_Btn_Click writes
 * the edited values back, logs each choice and saves. Radio groups map to config modes by child
 * position, and the minute, second and frame-rate lists map to values by item index. Checked
 * handlers show the fixed-mode panel or the GIF options while the user edits. Every exit path
 * starts CloseStoryboard, and the window only closes when that animation completes.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using CalteLio.Manager;
using System.Text.RegularExpressions;

namespace CalteLio
{
    /// <summary>
    /// SettingDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SettingDialog : Window
    {
        /// <summary>
        /// Upper limit for the fixed-mode cut length, in seconds. It stays at double.MaxValue, so
        /// the length check never fails, unless SetVideoSeconds is called before OK is pressed.
        /// </summary>
        double VideoTotalSeconds = double.MaxValue;
        public SettingDialog()
        {
            InitializeComponent();
        }

        public void SetVideoSeconds(double seconds)
        {
            VideoTotalSeconds = seconds;
        }

        private void Close_Btn_Click(object sender, RoutedEventArgs e)
        {
            (TryFindResource("CloseStoryboard") as Storyboard).Begin();
        }

        /// <summary>
        /// Set in Window_Loaded and read by OK_Btn_Click and the size handlers, so those handlers
        /// rely on the window having loaded first.
        /// </summary>
        Config cfg;

        /// <summary>
        /// Radio buttons are checked by indexing Children with the stored mode, so each mode value
        /// is the button's position among the group's children.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            cfg = Config.GetInstance();

            (m_FileSizeGroup.Children[cfg.FileSizeMode] as RadioButton).IsChecked = true;
            (m_SoundtrackGroup.Children[cfg.SoundtrackMode] as RadioButton).IsChecked = true;
            (m_ScreenGroup.Children[cfg.ScreenMode] as RadioButton).IsChecked = true;

            m_path.Text = cfg.OutputPath;

            // Any Mode other than 1 is shown as fixed mode 2, with the taller window that has room
            // for the minutes and seconds panel.
            if (1 == cfg.Mode)
            {
                m_Mode1RadioButton.IsChecked = true;
                m_Mode2RadioButton.IsChecked = false;
                m_FixedModeSetting.Visibility = Visibility.Hidden;
                this.Height = 425;
            }
            else
            {
                m_Mode1RadioButton.IsChecked = false;
                m_Mode2RadioButton.IsChecked = true;
                m_FixedModeSetting.Visibility = Visibility.Visible;
                this.Height = 475;
            }

            
            // Item i shows the number i, so SelectedIndex is the minute or second value itself.
            // That lets the config values be used directly as indexes, as below.
            for (int i = 0; i < 60; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Style = this.FindResource("ComboBoxItemStyle") as System.Windows.Style;
                item.Content = i.ToString();
                m_SecondsComboBox.Items.Add(item);
            }
            for (int i = 0; i < 60; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Style = this.FindResource("ComboBoxItemStyle") as System.Windows.Style;
                item.Content = i.ToString();
                m_MinutesComboBox.Items.Add(item);
            }
            m_MinutesComboBox.SelectedIndex = cfg.Mode2_Minutes;
            m_SecondsComboBox.SelectedIndex = cfg.Mode2_Seconds;

            // This sets the same visibility pairs as gif_Checked and gif_Unchecked, based on the
            // stored mode instead of a click.
            if (5 == cfg.FileSizeMode)
            {
                m_GifSizeBorder.Visibility = Visibility.Visible;
                m_GifFrameRateBorder.Visibility = Visibility.Visible;
                m_SoundtrackBorder.Visibility = Visibility.Hidden;
                m_ScreenBorder.Visibility = Visibility.Hidden;
            }
            else
            {
                m_GifSizeBorder.Visibility = Visibility.Hidden;
                m_GifFrameRateBorder.Visibility = Visibility.Hidden;
                m_SoundtrackBorder.Visibility = Visibility.Visible;
                m_ScreenBorder.Visibility = Visibility.Visible;
            }

            // The items run from 1 to 59, so a frame rate r sits at index r - 1. OK_Btn_Click
            // reverses this with + 1.
            for(int i = 1; i < 60; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Style = this.FindResource("ComboBoxItemStyle") as System.Windows.Style;
                item.Content = i.ToString();
                m_FrameRateComboBox.Items.Add(item);
            }
            m_GifWidth.Text = cfg.Gif_VideoWidth.ToString();
            m_GifHeight.Text = cfg.Gif_VideoHeight.ToString();

            // Clamping keeps the index at zero or above. The clamped value changes cfg only in
            // memory until OK saves it.
            if (cfg.Gif_FrameRate < 1)
            {
                cfg.Gif_FrameRate = 1;
            }
            m_FrameRateComboBox.SelectedIndex = cfg.Gif_FrameRate - 1;


            (TryFindResource("OpenStoryboard") as Storyboard).Begin();
        }

        /// <summary>
        /// Lets the user drag the window by its grid.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }


        private void Browse_Btn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.ShowNewFolderButton = true;
            // The folder dialog opens at the saved path rather than the text box's current text.
            // Cancelling leaves the text box unchanged. The path is only stored when OK is
            // pressed.
            dialog.SelectedPath = Config.GetInstance().OutputPath;
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            m_path.Text = dialog.SelectedPath;
        }

        private void Cancel_Btn_Click(object sender, RoutedEventArgs e)
        {
            (TryFindResource("CloseStoryboard") as Storyboard).Begin();
        }

        private void OK_Btn_Click(object sender, RoutedEventArgs e)
        {
            // The minute and second indexes are the values themselves. For example, 2 and 30 give
            // 150 seconds, which against a 120-second video shows the warning and returns before
            // anything in cfg is changed or saved.
            if (true == m_Mode2RadioButton.IsChecked)
            {
                int minutes = m_MinutesComboBox.SelectedIndex;
                int second = m_SecondsComboBox.SelectedIndex;

                if ((minutes * 60 + second) > VideoTotalSeconds)
                {
                    // too long
                    MessageBoxDialog.Show( this,MessageDialogType.WarningWithOKTemplate , LanguageHelper.GetInstance().GetString("string_mainwindow_cut_too_long"), null, null);
                    return;
                }
            }
            cfg.FileSizeMode = getSelectedIndex(m_FileSizeGroup);
            // Log codes are consecutive constants, offset by mode minus one. For example,
            // FileSizeMode 3 logs USER_OPERATION_SETTING_GIF_SIZE_MODE_1 + 2, and mode 1 logs the
            // base constant itself.
            UserOperationLog.LogMessage(UserOperationEx.USER_OPERATION_SETTING_GIF_SIZE_MODE_1 + cfg.FileSizeMode - 1);


            cfg.SoundtrackMode = getSelectedIndex(m_SoundtrackGroup);
            UserOperationLog.LogMessage(UserOperationEx.USER_OPERATION_SETTING_IF_SAVE_MUSIC_NO + cfg.SoundtrackMode - 1);

            cfg.ScreenMode = getSelectedIndex(m_ScreenGroup);
            UserOperationLog.LogMessage(UserOperationEx.USER_OPERATION_SETTING_EXE_DEVICE_GAME + cfg.ScreenMode - 1);


            cfg.OutputPath = m_path.Text;



            // Mode 1 does not touch the saved minutes and seconds, so they are kept for the next
            // time fixed mode is chosen.
            if (true == m_Mode1RadioButton.IsChecked)
            {
                cfg.Mode = 1;
                UserOperationLog.LogMessage(UserOperationEx.USER_OPERATION_SETTING_CUSTOM_MODE);
            }
            else
            {
                cfg.Mode = 2;
                cfg.Mode2_Minutes = m_MinutesComboBox.SelectedIndex;
                cfg.Mode2_Seconds = m_SecondsComboBox.SelectedIndex;
                UserOperationLog.LogMessage(UserOperationEx.USER_OPERATION_SETTING_FIX_MODE);
            }
            cfg.Gif_FrameRate = m_FrameRateComboBox.SelectedIndex + 1;
            // The GIF size is kept as saved unless both boxes hold a whole number above zero; a
            // zero side would divide by zero in the boxes' aspect ratio handlers.
            uint width, height;
            if (uint.TryParse(m_GifWidth.Text.Trim(), out width) && uint.TryParse(m_GifHeight.Text.Trim(), out height) && width > 0 && height > 0)
            {
                cfg.Gif_VideoHeight = height;
                cfg.Gif_VideoWidth = width;
            }

            // Only this path saves. Cancel, Escape and the close button leave the saved config as
            // it was and DialogResult unset.
            cfg.Save();
            this.DialogResult = true;
            (TryFindResource("CloseStoryboard") as Storyboard).Begin();
        }

        /// <summary>
        /// Returns the checked button's position among all children, counting any non-RadioButton
        /// children too, which matches the indexing in Window_Loaded. If nothing is checked it
        /// falls back to 1.
        /// </summary>
        private int getSelectedIndex(StackPanel panel)
        {
            for (int i = 0; i < panel.Children.Count; i++)
            {
                if (panel.Children[i] is RadioButton)
                {
                    if (true == (panel.Children[i] as RadioButton).IsChecked)
                    {
                        return i;
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// Same lookup as the StackPanel overload, for groups laid out in a Grid.
        /// </summary>
        private int getSelectedIndex(Grid panel)
        {
            for (int i = 0; i < panel.Children.Count; i++)
            {
                if (panel.Children[i] is RadioButton)
                {
                    if (true == (panel.Children[i] as RadioButton).IsChecked)
                    {
                        return i;
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// The closing animation ends here, so Close is deferred until the storyboard finishes.
        /// </summary>
        private void CloseStoryboard_Completed(object sender, EventArgs e)
        {
            this.Close();
        }

        private void m_Mode2RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            m_FixedModeSetting.Visibility = Visibility.Visible;
            this.Height = 475;
        }

        private void m_Mode1RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            m_FixedModeSetting.Visibility = Visibility.Hidden;
            this.Height = 425;
        }

        private void m_window_KeyDown(object sender, KeyEventArgs e)
        {
            if (Key.Escape == e.Key)
            {
                (TryFindResource("CloseStoryboard") as Storyboard).Begin();
            }
        }

        /// <summary>
        /// Shows the GIF size and frame-rate options in place of the soundtrack and screen options.
        /// </summary>
        private void gif_Checked(object sender, RoutedEventArgs e)
        {
            m_GifSizeBorder.Visibility = Visibility.Visible;
            m_GifFrameRateBorder.Visibility = Visibility.Visible;
            m_SoundtrackBorder.Visibility = Visibility.Hidden;
            m_ScreenBorder.Visibility = Visibility.Hidden;
        }

        private void gif_Unchecked(object sender, RoutedEventArgs e)
        {
            m_GifSizeBorder.Visibility = Visibility.Hidden;
            m_GifFrameRateBorder.Visibility = Visibility.Hidden;
            m_SoundtrackBorder.Visibility = Visibility.Visible;
            m_ScreenBorder.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Cancels any typed text that contains a character other than a digit, '.' or '-'. A '.'
        /// or '-' still gets through, and the size handlers then ignore the text because
        /// uint.TryParse fails.
        /// </summary>
        private void NumberOnlyPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("[^0-9.-]+");
            e.Handled = re.IsMatch(e.Text);
        }

        /// <summary>
        /// Runs only while the width box has focus. The height it writes raises GifHeightChanged,
        /// which returns because the height box is not focused, so the two handlers do not feed
        /// each other.
        /// </summary>
        private void GifWidthChanged(object sender, TextChangedEventArgs e)
        {
            if (false == m_GifWidth.IsFocused)
            {
                return;
            }
            string txt = m_GifWidth.Text.Trim();
            if (txt == string.Empty)
            {
                return;
            }
            uint value;
            if (!uint.TryParse(txt, out value))
            {
                return;
            }
            // The ratio comes from the saved size, not the other box. For example, with 320x240
            // saved, typing 640 gives 640 * 240 / 320 = 480, and integer division drops any
            // remainder.
            uint height = value * cfg.Gif_VideoHeight / cfg.Gif_VideoWidth;
            m_GifHeight.Text = height.ToString();
        }

        /// <summary>
        /// Mirror of GifWidthChanged: it keeps the saved aspect ratio by recomputing the width from
        /// a typed height, guarded by the same focus check.
        /// </summary>
        private void GifHeightChanged(object sender, TextChangedEventArgs e)
        {
            if (false == m_GifHeight.IsFocused)
            {
                return;
            }
            string txt = m_GifHeight.Text.Trim();
            if (txt == string.Empty)
            {
                return;
            }
            uint value;
            if (!uint.TryParse(txt, out value))
            {
                return;
            }
            uint width = value * cfg.Gif_VideoWidth / cfg.Gif_VideoHeight;
            m_GifWidth.Text = width.ToString();
        }
    }
}
