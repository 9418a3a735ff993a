using System.Windows.Controls;


namespace ApplicationManager.MVVM.View
{
    /// <summary>
    /// Interaction logic for UdpTesterView.xaml
    /// </summary>
    public partial class UdpTesterView : UserControl
    {
        /// <summary>
        /// The view is empty in code; all behaviour sits in its XAML bindings.
        /// </summary>
        public UdpTesterView()
        {
            InitializeComponent();
        }
    }
}
