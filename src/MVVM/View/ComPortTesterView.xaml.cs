using System.Windows.Controls;


namespace ApplicationManager.MVVM.View
{
    /// <summary>
    /// Interaction logic for ComPortTesterView.xaml
    /// </summary>
    public partial class ComPortTesterView : UserControl
    {
        /// <summary>
        /// The view is empty in code; all behaviour sits in its XAML bindings.
        /// </summary>
        public ComPortTesterView()
        {
            InitializeComponent();
        }
    }
}
