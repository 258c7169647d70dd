/*
 * Route editor: the grid (dataGrid1) over the editable route, the emergency point's fields and the
 * altitude and action of new waypoints, with buttons that confirm or cancel the changes. While it
 * is open MainWindowViewModel.wp_ModifyView_Flag is set, so MainWindow opens no second editor.
 */
using System.Windows;

namespace GCS.Viwes
{
    /// <summary>
    /// Interaction logic for WPModifyView.xaml
    /// </summary>
    public partial class WPModifyView : Window
    {
        public WPModifyView()
        {
            InitializeComponent();
            this.Loaded += delegate { ViewModels.MainWindowViewModel.wp_ModifyView_Flag = true; };
            this.Closed += delegate { ViewModels.MainWindowViewModel.wp_ModifyView_Flag = false; };
        }
    }
}
