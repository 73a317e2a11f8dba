// Stand-in for MahApps.Metro, which no package registry serves: only the members the program calls.
// MetroWindow is a plain Window; the dialogs are shown as plain WPF message boxes and windows.
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative
    }

    public enum MessageDialogResult
    {
        Negative,
        Affirmative
    }

    public class MetroDialogSettings
    {
        public string AffirmativeButtonText { get; set; }

        public string NegativeButtonText { get; set; }
    }

    public static class DialogManager
    {
        /// <summary>
        /// This stub ignores settings, so the captions stay OK and Cancel; MahApps instead shows
        /// its own in-window dialog with the given button texts.
        /// </summary>
        public static Task<MessageDialogResult> ShowMessageAsync(MetroWindow window, string title, string message,
            MessageDialogStyle style, MetroDialogSettings settings)
        {
            MessageBoxResult pressed = MessageBox.Show(window, message, title,
                style == MessageDialogStyle.AffirmativeAndNegative ? MessageBoxButton.OKCancel : MessageBoxButton.OK);
            return Task.FromResult(pressed == MessageBoxResult.OK ? MessageDialogResult.Affirmative : MessageDialogResult.Negative);
        }
    }

    public class CustomDialog : ContentControl
    {
        public string Title { get; set; }
    }

    public class DialogCoordinator
    {
        public static DialogCoordinator Instance { get; } = new DialogCoordinator();

        // The dialog is shown in a window over the window whose DataContext is the context.
        public Task ShowMetroDialogAsync(object context, CustomDialog dialog)
        {
            // Opens a separate owned window, unlike MahApps, which overlays the dialog inside the
            // MetroWindow.
            new Window
            {
                Owner = Application.Current.Windows.OfType<MetroWindow>().First(w => w.DataContext == context),
                Title = dialog.Title,
                Content = dialog,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            }.Show();
            return Task.FromResult(0);
        }

        public Task HideMetroDialogAsync(object context, CustomDialog dialog)
        {
            Window.GetWindow(dialog)?.Close();
            return Task.FromResult(0);
        }
    }
}
