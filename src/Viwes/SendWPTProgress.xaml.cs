/*
 * Upload progress: bytes sent or checked, the state text, and a button that sends the route again.
 */
using System.Windows;

namespace GCS.Viwes
{
    /// <summary>
    /// Interaction logic for SendWPTProgress.xaml
    /// </summary>
    public partial class SendWPTProgress : Window
    {
        public SendWPTProgress()
        {
            InitializeComponent();
        }
    }
}
