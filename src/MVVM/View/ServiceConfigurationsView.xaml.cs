/*
 * Code-behind for the service configurations user control; its constructor only loads the XAML
 * layout through InitializeComponent.
 */
using ApplicationManager.Core;
using System.Windows;
using System.Windows.Controls;

namespace ApplicationManager.MVVM.View
{
    /// <summary>
    /// Interaction logic for ServiceConfigurationsView.xaml
    /// </summary>
    public partial class ServiceConfigurationsView : UserControl
    {
        public ServiceConfigurationsView()
        {
            InitializeComponent();
        }
    }
}
