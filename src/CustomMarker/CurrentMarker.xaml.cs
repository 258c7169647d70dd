/*
 * Shape of the aircraft's marker on the map: an icon turned to the aircraft's heading (degrees,
 * clockwise from north), with the title as its tool tip. MainWindow keeps one instance and hands it
 * from marker to marker, so the control keeps no link to a marker and nothing to undo on leaving
 * the map.
 */
using System.Windows;
using System.Windows.Controls;
using GMap.NET.WindowsPresentation;

namespace GCS.CustomMarker
{
    /// <summary>
    /// Interaction logic for CurrentMarker.xaml
    /// </summary>
    public partial class CurrentMarker : UserControl
    {
        public static readonly DependencyProperty HeadingProperty =
            DependencyProperty.Register("Heading", typeof(double), typeof(CurrentMarker), new PropertyMetadata(0.0));

        public double Heading
        {
            get { return (double)GetValue(HeadingProperty); }
            set { SetValue(HeadingProperty, value); }
        }

        public CurrentMarker(MainWindow window, GMapMarker marker, string title)
            : this()
        {
            this.ToolTip = string.IsNullOrEmpty(title) ? null : title;
        }

        public CurrentMarker()
        {
            InitializeComponent();
            this.DataContext = this;
            this.Loaded += new RoutedEventHandler(CurrentMarker_Loaded);
        }

        void CurrentMarker_Loaded(object sender, RoutedEventArgs e)
        {
            if (icon.Source.CanFreeze)
            {
                icon.Source.Freeze();
            }
        }
    }
}
