using System;
using System.Windows;
using System.Windows.Media.Animation;
using CalteLio.Manager;

namespace CalteLio
{
    /// <summary>Registers with a code, which the licence service checks.</summary>
    public partial class RegisterDialog : Window
    {
        public RegisterDialog()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (TryFindResource("OpenStoryboard") as Storyboard).Begin();
        }

        private void Register_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Trimming stops pasted spaces from failing a valid code.
            if (RegisterManager.GetInstance().Register(m_Code.Text.Trim()))
            {
                MessageBoxDialog.Show(this, MessageDialogType.SuccessWithOKTemplate, LanguageHelper.GetInstance().GetString("string_register_success"));
                // Setting DialogResult closes this dialog, and its owner then sees ShowDialog()
                // return true.
                DialogResult = true;
                return;
            }
            // On failure the dialog stays open for another try.
            m_Message.Text = LanguageHelper.GetInstance().GetString("string_register_failed");
        }

        private void Buy_Btn_Click(object sender, RoutedEventArgs e)
        {
            CBSHelper.JumpLink(TSCommon.ProductLinkType.ProductBuy);
        }

        /// <summary>
        /// Closing here leaves DialogResult unset, so ShowDialog() returns false.
        /// </summary>
        private void Close_Btn_Click(object sender, RoutedEventArgs e)
        {
            (TryFindResource("CloseStoryboard") as Storyboard).Begin();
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
