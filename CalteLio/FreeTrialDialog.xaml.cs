using System;
using System.Windows;
using System.Windows.Media.Animation;
using CalteLio.Manager;

namespace CalteLio
{
    /// <summary>
    /// Shown to a user who is not registered before a cut: ShowDialog() is true when the user goes
    /// on trying, or has registered here.
    /// </summary>
    public partial class FreeTrialDialog : Window
    {
        /// <summary>
        /// Shown to a user who is not registered. ShowDialog() returns true only through Try or a
        /// successful registration.
        /// </summary>
        public FreeTrialDialog()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (TryFindResource("OpenStoryboard") as Storyboard).Begin();
        }

        private void Try_Btn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Buy_Btn_Click(object sender, RoutedEventArgs e)
        {
            CBSHelper.JumpLink(TSCommon.ProductLinkType.ProductBuy);
        }

        private void Register_Btn_Click(object sender, RoutedEventArgs e)
        {
            RegisterDialog dialog = new RegisterDialog();
            dialog.Owner = this;
            // A failed or cancelled registration leaves this dialog open.
            if (dialog.ShowDialog() == true)
            {
                DialogResult = true;
            }
        }

        /// <summary>
        /// Closing here leaves DialogResult unset, so ShowDialog() returns false once
        /// CloseStoryboard_Completed closes the window.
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
