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
            // Any mouse-down on the window starts a drag, which lets the window be moved by its
            // body.
            MouseDown += (o, evt) => { DragMove(); };
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
