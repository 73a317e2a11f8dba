using System.Windows;

namespace AutoWriteTechnic
{
    public partial class App : Application
    {
    }
}
