using System.Windows.Controls;


namespace ApplicationManager.MVVM.View
{
    /// <summary>
    /// Interaction logic for CallingSettingsView.xaml
    /// </summary>
    public partial class CallingSettingsView : UserControl
    {
        /// <summary>
        /// The view is empty in code; all behaviour sits in its XAML bindings.
        /// </summary>
        public CallingSettingsView()
        {
            InitializeComponent();
        }
    }
}
