using System.Windows.Controls;


namespace ApplicationManager.MVVM.View
{
    /// <summary>
    /// Interaction logic for SystmOneActivatorView.xaml
    /// </summary>
    public partial class SystmOneActivatorView : UserControl
    {
        /// <summary>
        /// The view is empty in code; all behaviour sits in its XAML bindings.
        /// </summary>
        public SystmOneActivatorView()
        {
            InitializeComponent();
        }
    }
}
