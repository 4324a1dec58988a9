/*
 * About dialog that fills in a home link text, the assembly version and a build date when loaded,
 * then plays an open animation. Every close path starts the close storyboard instead of closing
 * directly, and CloseStoryboard_Completed closes the window. The check button also sets
 * DialogResult to true first.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using CalteLio.Manager;
using MessageBox=CalteLio.MessageBoxDialog;

namespace CalteLio
{

    public partial class AboutDialog : Window
    {
        #region Members

        /// <summary>
        /// Text from TSCommon.RC shown in Home_Link; the hyperlink click navigates through
        /// CBSHelper, not this value.
        /// </summary>
        string home_link;

        #endregion

        public AboutDialog()
        {
            this.InitializeComponent();
        }

        private void Close_Btn_Click(object sender, RoutedEventArgs e)
        {
            Storyboard closeStoryboard = this.TryFindResource("CloseStoryboard") as Storyboard;
            closeStoryboard.Begin();
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Cleared first so a repeated Loaded event does not append the text twice.
            Home_Link.Inlines.Clear();

            home_link = TSCommon.RC.Instance().GetHomeAddressForAboutShow();
            Home_Link.Inlines.Add(home_link);

            System.Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            m_Version.Text = string.Format("{0}.{1}.{2}", v.Major, v.Minor, v.Build);

            // Build date is the assembly file's last write time, so rewriting the file changes it.
            DateTime buildDate = System.IO.File.GetLastWriteTime(this.GetType().Assembly.Location);
            // The culture's short date pattern is spliced into the format string, e.g.
            // "{0:M/d/yyyy}".
            m_BuildDate.Text = string.Format("{0:" + LanguageHelper.GetInstance().CurrentLanguage.LanguageCulture.DateTimeFormat.ShortDatePattern + "}", buildDate);

            Storyboard openStoryboard = this.TryFindResource("OpenStoryboard") as Storyboard;
            openStoryboard.Begin();
        }

        private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {            
            this.DragMove();
        }

        private void CloseStoryboard_Completed(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            CBSHelper.JumpLink(TSCommon.ProductLinkType.HomePage);
        }

        private void Check_Btn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            // Null arguments suffice because Close_Btn_Click uses neither.
            Close_Btn_Click(null, null);
        }

        private void m_window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape uses the same animated close but leaves DialogResult unset.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                Storyboard closeStoryboard = this.TryFindResource("CloseStoryboard") as Storyboard;
                closeStoryboard.Begin();
            }
        }
    }
}
