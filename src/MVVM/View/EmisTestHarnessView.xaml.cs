using ApplicationManager.MVVM.ViewModel;
using System.Windows;
using System.Windows.Controls;


namespace ApplicationManager.MVVM.View
{
    /// <summary>
    /// Interaction logic for EmisTestHarnessView.xaml
    /// </summary>
    public partial class EmisTestHarnessView : UserControl
    {
        /// <summary>
        /// The view is empty in code; all behaviour sits in its XAML bindings.
        /// </summary>
        public EmisTestHarnessView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A PasswordBox cannot be bound, so its text is copied to the view model on each change.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is EmisTestHarnessViewModel viewModel)
            {
                viewModel.Password = ((PasswordBox)sender).Password;
            }
        }
    }
}
