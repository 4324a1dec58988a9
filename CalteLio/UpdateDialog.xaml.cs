/*
 * Shows the result of an update check in a small draggable window. If setNewVersionInfo ran before
 * the window loads, Window_Loaded shows that version at once; otherwise it subscribes to
 * UpdateManager's NewVersionEvent and runs CheckNewVersion(false) on a worker thread. Either the
 * event handler or the failure path unsubscribes and posts the message back to the UI thread. The
 * version field is shared: ShowVersion stores what it shows and the download button reads it.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using CalteLio.Manager;

namespace CalteLio
{
    /// <summary>
    /// Shows a newer version given by setNewVersionInfo, or, opened from the menu, checks for one
    /// itself.
    /// </summary>
    public partial class UpdateDialog : Window
    {
        private Manager.Version version;

        public UpdateDialog()
        {
            InitializeComponent();
        }

        public void setNewVersionInfo(Manager.Version version)
        {
            this.version = version;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A version handed in beforehand skips the check entirely, so no handler is subscribed
            // on that path.
            if (version != null)
            {
                ShowVersion(version);
            }
            else
            {
                m_Message.Text = LanguageHelper.GetInstance().GetString("string_update_checking");
                UpdateManager.GetInstance().NewVersionEvent += UpdateManager_NewVersionEvent;
                Task.Run(() =>
                {
                    try
                    {
                        // A manual check, unlike an automatic one, reports failure by throwing,
                        // which the catch below turns into the failed message.
                        UpdateManager.GetInstance().CheckNewVersion(false);
                    }
                    catch (Exception)
                    {
                        UpdateManager.GetInstance().NewVersionEvent -= UpdateManager_NewVersionEvent;
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            m_Message.Text = LanguageHelper.GetInstance().GetString("string_update_failed"));
                    }
                });
            }
            (TryFindResource("OpenStoryboard") as Storyboard).Begin();
        }

        private void UpdateManager_NewVersionEvent(object sender, Manager.Version args)
        {
            // The handler removes itself first, so it runs at most once per check, and marshals to
            // the UI thread because the event may be raised on the worker.
            UpdateManager.GetInstance().NewVersionEvent -= UpdateManager_NewVersionEvent;
            DispatcherHelper.CheckBeginInvokeOnUI(() => ShowVersion(args));
        }

        private void ShowVersion(Manager.Version args)
        {
            version = args;
            // Null means no newer version: the download button stays hidden, so Download_Btn_Click
            // only runs with a non-null version.
            if (args == null)
            {
                m_Message.Text = LanguageHelper.GetInstance().GetString("string_update_latest");
                return;
            }
            m_Message.Text = string.Format(LanguageHelper.GetInstance().GetString("string_update_new_version"), args.Number);
            m_Btn_Download.Visibility = Visibility.Visible;
        }

        private void Download_Btn_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(version.DownloadUrl);
        }

        private void Close_Btn_Click(object sender, RoutedEventArgs e)
        {
            (TryFindResource("CloseStoryboard") as Storyboard).Begin();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Unsubscribing here keeps a check that finishes after closing from touching this
            // window.
            UpdateManager.GetInstance().NewVersionEvent -= UpdateManager_NewVersionEvent;
        }

        private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void CloseStoryboard_Completed(object sender, EventArgs e)
        {
            Close();
        }
    }
}
