/*
 * A dialog window whose OK handler sets DialogResult to true, which closes it and makes ShowDialog
 * return true.
 */
using MahApps.Metro.Controls;
using System.Windows;

namespace AutoWriteTechnic.View
{
    //提取的技术要求：每行一条，存入所选主题
    public partial class PickDisplay : MetroWindow
    {
        public PickDisplay()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
