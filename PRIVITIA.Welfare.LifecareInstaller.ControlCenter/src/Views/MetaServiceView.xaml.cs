/*
 * WPF user control that loads its XAML layout. Each time its DataContext becomes a
 * MetaServiceViewModel, it passes the XAML-named Editor control to RegisterEditor.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Views
{
    public partial class MetaServiceView : UserControl
    {
        public MetaServiceView()
        {
            InitializeComponent();
            // the page works on the control itself
            DataContextChanged += (s, e) => (DataContext as MetaServiceViewModel)?.RegisterEditor(Editor);
        }
    }
}
