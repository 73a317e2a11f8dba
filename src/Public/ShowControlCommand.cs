/*
 * Creates a control from the type parameter; a type that is not a UserControl throws
 * InvalidCastException before show runs.
 */
using System;
using System.Windows.Controls;

namespace AutoWriteTechnic.Public
{
    //参数为控件类型：创建控件并交给 show
    public class ShowControlCommand : RelayCommand<Type>
    {
        public ShowControlCommand(Action<UserControl> show)
            : base(type => show((UserControl)Activator.CreateInstance(type)))
        {
        }
    }
}
