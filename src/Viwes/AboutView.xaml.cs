/*
 * About box: the program's name and what it does.
 */
using System.Windows;

namespace GCS.Viwes
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : Window
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
