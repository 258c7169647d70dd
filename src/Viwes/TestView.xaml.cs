/*
 * Frame viewer: the fields of the latest telemetry frame (OSD) and OSD menu frame (MENU), whose
 * DataContexts MainWindow sets to the live frames.
 */
using System.Windows;

namespace GCS.Viwes
{
    /// <summary>
    /// Interaction logic for TestView.xaml
    /// </summary>
    public partial class TestView : Window
    {
        public TestView()
        {
            InitializeComponent();
        }
    }
}
