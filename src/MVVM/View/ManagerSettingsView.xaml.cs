using System.Windows.Controls;


namespace ApplicationManager.MVVM.View
{
    /// <summary>
    /// Interaction logic for ManagerSettingsView.xaml
    /// </summary>
    public partial class ManagerSettingsView : UserControl
    {
        /// <summary>
        /// The view is empty in code; all behaviour sits in its XAML bindings.
        /// </summary>
        public ManagerSettingsView()
        {
            InitializeComponent();
        }
    }
}
