/*
 * Survey dialog: spacing, distances, direction, and the angle and offsets that turn and shift the
 * route, with buttons that generate, export or cancel the route.
 */
using System.Windows;

namespace GCS.Viwes
{
    /// <summary>
    /// Interaction logic for MappingView.xaml
    /// </summary>
    public partial class MappingView : Window
    {
        public MappingView()
        {
            InitializeComponent();
        }
    }
}
