/*
 * Polling settings dialog: frames per request, idle time, request time, period and continuous
 * mode, with confirm and cancel.
 */
using System.Windows;

namespace GCS.Viwes
{
    /// <summary>
    /// Interaction logic for Update_FrequenceView.xaml
    /// </summary>
    public partial class Update_FrequenceView : Window
    {
        public Update_FrequenceView()
        {
            InitializeComponent();
        }
    }
}
