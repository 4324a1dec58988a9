/*
 * Shows a modal message box and reports which button closed it. Each static Show call builds a new
 * window, fills its type, text and button captions, centers it over the owner or the screen, then
 * blocks in ShowDialog and reads the result afterwards. The window is its own DataContext, so the
 * XAML binds directly to these properties and to the four button commands. Only those commands
 * store a result. Close_Btn_Click starts the CloseStoryboard resource, and
 * CloseStoryboard_Completed is the handler that closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CalteLio.Manager;
using TSCommon;

namespace CalteLio
{
    /// <summary>
    /// MessageBoxDialog.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBoxDialog : Window
    {
        /// <summary>
        /// Holds the most recently created dialog. Each Show call overwrites it, so it only ever
        /// refers to the last one opened.
        /// </summary>
        private static MessageBoxDialog s_MessageBox = null;

        /// <summary>
        /// Written only by the four button commands. It stays None if the window is closed any
        /// other way, for example through the close animation.
        /// </summary>
        private MessageDialogResult messageBoxResult;

        private MessageDialogType messageBoxType;

        private string text;
        private string okContent;
        private string cancelContent;
        private string yesContent;
        private string noContent;

        public MessageBoxDialog()
        {
            InitializeComponent();
            messageBoxResult = MessageDialogResult.None;
            messageBoxType = MessageDialogType.None;
            text = string.Empty;
            // The window is its own binding source, so XAML bindings resolve against the
            // properties and commands below.
            DataContext = this;
        }

        public MessageDialogResult MessageBoxResult
        {
            get { return messageBoxResult; }
        }

        public MessageDialogType MessageBoxType
        {
            get { return messageBoxType; }
            set { messageBoxType = value; }
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public string OKContent
        {
            get { return okContent; }
            set { okContent = value; }
        }

        public string CancelContent
        {
            get { return cancelContent; }
            set { cancelContent = value; }
        }

        public string YesContent
        {
            get { return yesContent; }
            set { yesContent = value; }
        }

        public string NoContent
        {
            get { return noContent; }
            set { noContent = value; }
        }

        /// <summary>
        /// Show MessageBox
        /// <para>auto show window</para>
        /// </summary>
        /// <param name="owner">null if owner is default</param>
        /// <param name="firstContent">null if buttonContent is default</param>
        /// <param name="secondContent">null if buttonContent is default</param>
        /// <returns>The messagebox result.</returns>
        public static MessageDialogResult Show(Window owner, MessageDialogType dialogType, string text,
                                               string firstContent = null, string secondContent = null)
        {
            // A fresh window is needed on every call, because a WPF window cannot be shown again
            // once it has been closed.
            s_MessageBox = new MessageBoxDialog();

            s_MessageBox.MessageBoxType = dialogType;
            s_MessageBox.Text = text;
            if (null != owner)
                s_MessageBox.Owner = owner;

            // firstContent captions both the OK and Yes buttons, and secondContent captions both
            // Cancel and No; the dialog's template decides which pair is visible. For example,
            // Show(owner, QuestionWithYesNoTemplate, "Delete?", "Delete", "Keep") labels Yes as
            // "Delete" and No as "Keep".
            if (null != firstContent)
            {
                s_MessageBox.OKContent = firstContent;
                s_MessageBox.YesContent = firstContent;
            }
            else
            {
                // With no caption passed, default captions are looked up by key through
                // LanguageHelper.
                s_MessageBox.OKContent = LanguageHelper.GetInstance().GetString("string_messagebox_ok");
                s_MessageBox.YesContent = LanguageHelper.GetInstance().GetString("string_messagebox_yes");
            }

            if (null != secondContent)
            {
                s_MessageBox.CancelContent = secondContent;
                s_MessageBox.NoContent = secondContent;
            }
            else
            {
                s_MessageBox.CancelContent = LanguageHelper.GetInstance().GetString("string_messagebox_cancel");
                s_MessageBox.NoContent = LanguageHelper.GetInstance().GetString("string_messagebox_no");
            }

            // Owner is set only when one was passed, so this branch centers the dialog over the
            // owner or on the screen.
            if (null != s_MessageBox.Owner)
                s_MessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            else
                s_MessageBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // ShowDialog blocks until the window closes, so the result read next is the one a
            // button command stored, or None.
            s_MessageBox.ShowDialog();

            return s_MessageBox.MessageBoxResult;
        }

        /// <summary>
        /// Show MessageBox and return the new created window
        /// <para>can custom more window properties</para>
        /// <para>(window set default button content)</para>
        /// </summary>
        /// <param name="owner">null if owner is default</param>
        /// <param name="dialog">the new created window</param>
        /// <returns>The messagebox result.</returns>
        public static MessageDialogResult Show(Window owner, MessageDialogType dialogType, string text,
                                               out MessageBoxDialog dialog)
        {
            // This overload assigns no button captions, so the four caption properties stay null.
            s_MessageBox = new MessageBoxDialog();

            s_MessageBox.MessageBoxType = dialogType;
            s_MessageBox.Text = text;
            if (null != owner)
                s_MessageBox.Owner = owner;

            if (null != s_MessageBox.Owner)
                s_MessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            else
                s_MessageBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // An out parameter writes straight to the caller's variable, so it already refers to
            // this window before ShowDialog runs.
            dialog = s_MessageBox;

            s_MessageBox.ShowDialog();

            return s_MessageBox.MessageBoxResult;
        }

        /// <summary>
        /// Every get returns a new RelayCommand. Its action records the result and closes the
        /// window at once, without playing the close animation.
        /// </summary>
        public RelayCommand OKCommand
        {
            get
            {
                return new RelayCommand(p =>
                                            {
                                                messageBoxResult = MessageDialogResult.OK;
                                                Close();
                                            });
            }
        }
        public RelayCommand CancelCommand
        {
            get
            {
                return new RelayCommand(p =>
                                            {
                                                messageBoxResult = MessageDialogResult.Cancel;
                                                Close();
                                            });
            }
        }
        /// <summary>
        /// Yes and No mirror OK and Cancel but store their own values, so a caller can tell which
        /// pair of buttons was pressed.
        /// </summary>
        public RelayCommand YesCommand
        {
            get
            {
                return new RelayCommand(p =>
                                            {
                                                messageBoxResult = MessageDialogResult.Yes;
                                                Close();
                                            });
            }
        }
        public RelayCommand NoCommand
        {
            get
            {
                return new RelayCommand(p =>
                                            {
                                                messageBoxResult = MessageDialogResult.No;
                                                Close();
                                            });
            }
        }

        /// <summary>
        /// Starts the closing animation instead of closing directly; the window actually closes
        /// when the storyboard completes.
        /// </summary>
        private void Close_Btn_Click(object sender, RoutedEventArgs e)
        {
            (TryFindResource("CloseStoryboard") as System.Windows.Media.Animation.Storyboard).Begin();
        }

        /// <summary>
        /// Plays the opening animation once the window has loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (TryFindResource("OpenStoryboard") as System.Windows.Media.Animation.Storyboard).Begin();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left mouse button is held down, which is true during
            // this event, so the window can be dragged by this grid.
            DragMove();
        }

        private void CloseStoryboard_Completed(object sender, EventArgs e)
        {
            // Completing the closing animation is what finally closes the window. MessageBoxResult
            // keeps whatever value it already had.
            Close();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Opens the product activation link through CBSHelper.
            CBSHelper.JumpLink(ProductLinkType.ProductActive);
        }

        private void Buy_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Opens the product purchase link through CBSHelper.
            CBSHelper.JumpLink(ProductLinkType.ProductBuy);
        }

        private void Register_Btn_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
