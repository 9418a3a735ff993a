using System.Windows.Controls;


namespace ApplicationManager.MVVM.View
{
    /// <summary>
    /// Interaction logic for PmsSettingsView.xaml
    /// </summary>
    public partial class PmsSettingsView : UserControl
    {
        /// <summary>
        /// The view is empty in code; all behaviour sits in its XAML bindings.
        /// </summary>
        public PmsSettingsView()
        {
            InitializeComponent();
        }
    }
}
