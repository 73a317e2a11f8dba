using AutoWriteTechnic.ViewModel;
using MahApps.Metro.Controls;
using System.ComponentModel;
using System.Windows;

namespace AutoWriteTechnic.View
{
    public partial class MainWindow : MetroWindow
    {
        private readonly MainViewModel vm = new MainViewModel();

        public MainWindow()
        {
            InitializeComponent();
            vm.MetroWin = this;
            DataContext = vm;
            vm.ReadSetting();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            vm.LoadCommand.Execute(null);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            vm.ClosingCommand.Execute(null);
        }
    }
}
