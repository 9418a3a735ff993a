using System.Windows.Controls;


namespace ApplicationManager.MVVM.View
{
    /// <summary>
    /// Interaction logic for IntegrateSettingsView.xaml
    /// </summary>
    public partial class IntegrateSettingsView : UserControl
    {
        /// <summary>
        /// The view is empty in code; all behaviour sits in its XAML bindings.
        /// </summary>
        public IntegrateSettingsView()
        {
            InitializeComponent();
        }
    }
}
