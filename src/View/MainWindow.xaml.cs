/*
 * Relays window and control events to commands on its MainViewModel, which is both the DataContext
 * and the holder of this window. Row-level handlers pass the element's DataContext, which is the
 * bound item, as the command parameter, while window events pass null.
 */
using AutoWriteTechnic.ViewModel;
using MahApps.Metro.Controls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AutoWriteTechnic.View
{
    //没有 Command 的控件在此执行命令
    public partial class MainWindow : MetroWindow
    {
        private readonly MainViewModel vm = new MainViewModel();

        public MainWindow()
        {
            InitializeComponent();
            // The view model receives this window and becomes the DataContext before ReadSetting
            // runs; loading waits for Window_Loaded.
            vm.MetroWin = this;
            DataContext = vm;
            vm.ReadSetting();
        }

        private static object Item(object sender)
        {
            // Throws InvalidCastException if the sender is not a FrameworkElement.
            return ((FrameworkElement)sender).DataContext;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            vm.LoadCommand.Execute(null);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            vm.ClosingCommand.Execute(null);
        }

        private void Category_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            vm.CbbcgChangedCommand.Execute(null);
        }

        private void Subject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            vm.SelectedChanged.Execute(null);
        }

        private void CgTitle_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            vm.PPCgTxtDoubleClick.Execute(Item(sender));
        }

        private void CgTitle_LostFocus(object sender, RoutedEventArgs e)
        {
            vm.PPcgEditCommand.Execute(Item(sender));
            vm.PPCgTxtLostFocus.Execute(Item(sender));
        }

        //输入时提示
        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only typing triggers suggestions: text that is set from code while the box lacks
            // keyboard focus is ignored.
            if (((TextBox)sender).IsKeyboardFocused)
            {
                vm.TextChangedCommand.Execute(null);
            }
        }

        private void SearchItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            vm.PPLvDoubleClickCommand.Execute(null);
        }

        private void Content_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            vm.TxtDoubleClick.Execute(Item(sender));
        }

        private void Content_LostFocus(object sender, RoutedEventArgs e)
        {
            vm.TxtLostFocus.Execute(Item(sender));
        }

        private void UseOrder_LostFocus(object sender, RoutedEventArgs e)
        {
            // As with the subject title, the edit command for the cell runs before its lost-focus
            // command, and both get the same row item.
            vm.CellEditEndingCommand.Execute(Item(sender));
            vm.UseOrderLostFocusCommand.Execute(Item(sender));
        }

        /// <summary>
        /// Reads IsRowNum as it stands when the click handler runs: true adds row numbers and false
        /// removes them.
        /// </summary>
        private void RowNum_Click(object sender, RoutedEventArgs e)
        {
            (vm.IsRowNum ? vm.AddRowNumCommand : vm.RemoveRowNumCommand).Execute(null);
        }
    }
}
