/*
 * Main window whose constructor only loads its XAML-defined content.
 */
using System.Windows;

namespace MoviconActivationTool
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
