/*
 * Command dialog: the code of the command to send, and the button that sends it.
 */
using System.Windows;

namespace GCS.Viwes
{
    /// <summary>
    /// Interaction logic for ExecuteCommandNowView.xaml
    /// </summary>
    public partial class ExecuteCommandNowView : Window
    {
        public ExecuteCommandNowView()
        {
            InitializeComponent();
        }
    }
}
