using System.Windows.Controls;


namespace ApplicationManager.MVVM.View
{
    /// <summary>
    /// Interaction logic for MessagingTestersView.xaml
    /// </summary>
    public partial class MessagingTestersView : UserControl
    {
        /// <summary>
        /// The view is empty in code; all behaviour sits in its XAML bindings.
        /// </summary>
        public MessagingTestersView()
        {
            InitializeComponent();
        }
    }
}
