using System.Windows;

namespace ApplicationManager
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A left-button press on the window starts a drag, which lets the window be moved by
            // its body; DragMove throws for any other button.
            MouseLeftButtonDown += (o, evt) => { DragMove(); };
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
