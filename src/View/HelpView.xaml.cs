/*
 * Code-behind for the help control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace AutoWriteTechnic.View
{
    public partial class HelpView : UserControl
    {
        public HelpView()
        {
            InitializeComponent();
        }
    }
}
