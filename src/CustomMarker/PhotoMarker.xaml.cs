/*
 * Image-only user control that just loads its XAML and has no behaviour of its own.
 */
using System.Windows.Controls;

namespace GCS.CustomMarker
{
    /// <summary>
    /// Interaction logic for PhotoMarker.xaml
    /// </summary>
    public partial class PhotoMarker : UserControl
    {
        public PhotoMarker()
        {
            InitializeComponent();
        }
    }

}
