/*
 * Chooses the DataTemplate for a message box from the MessageDialogType value it receives. It
 * climbs the visual tree from the container to find a Window named "m_window", then fetches the
 * resource named after the dialog type from that window. If the item or container is null, no such
 * window is found, or the type has no case below, the base selector decides.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CalteLio
{
    /// <summary>
    /// MessageBox template selector.
    /// </summary>
    public class MessageBoxTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (null != container && null != item)
            {
                Window window = null;
                // The loop does not stop at a match and keeps climbing to the root, so the last
                // matching ancestor it meets is the one used.
                for (DependencyObject obj = VisualTreeHelper.GetParent(container); obj != null; obj = VisualTreeHelper.GetParent(obj))
                {
                    if (obj is System.Windows.Window && ((System.Windows.Window)obj).Name == "m_window")
                    {
                        window = (obj as System.Windows.Window);
                    }
                }

                if (null != window)
                {
                    // The item is cast directly, so it must be a boxed MessageDialogType; any
                    // other type throws InvalidCastException. Values such as None fall through to
                    // the base call.
                    switch ((MessageDialogType)item)
                    {
                        case MessageDialogType.QuestionWithOKTemplate:
                            // FindResource searches the window's resources and then its ancestors
                            // and application resources, and it throws if the key is not found.
                            return window.FindResource("QuestionWithOKTemplate") as DataTemplate;
                           
                        case MessageDialogType.QuestionWithOKCancelTemplate:
                            return window.FindResource("QuestionWithOKCancelTemplate") as DataTemplate;
                           
                        case MessageDialogType.InformationWithOKTemplate:
                            return window.FindResource("InformationWithOKTemplate") as DataTemplate;
                           
                        case MessageDialogType.QuestionWithYesNoTemplate:
                            return window.FindResource("QuestionWithYesNoTemplate") as DataTemplate;
                           
                        case MessageDialogType.SuccessWithOKTemplate:
                            return window.FindResource("SuccessWithOKTemplate") as DataTemplate;
                          
                        case MessageDialogType.WarningWithOKTemplate:
                            return window.FindResource("WarningWithOKTemplate") as DataTemplate;
                       
                    }
                }
            }
            // The base DataTemplateSelector returns null, which leaves WPF to its default template
            // lookup.
            return base.SelectTemplate(item, container);
        }
    }
}
