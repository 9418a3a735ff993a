using System.Windows.Controls;


namespace ApplicationManager.MVVM.View
{
    /// <summary>
    /// Interaction logic for RunningServicesView.xaml
    /// </summary>
    public partial class RunningServicesView : UserControl
    {
        /// <summary>
        /// The view is empty in code; all behaviour sits in its XAML bindings.
        /// </summary>
        public RunningServicesView()
        {
            InitializeComponent();
        }
    }
}
