/*
 * Shape of a waypoint's marker: an icon with the waypoint's number. While the pointer is over it,
 * MainWindowViewModel.ID holds that number (10000 otherwise), so a double-click on the map deletes
 * this waypoint. Pressing the left button captures the mouse; moving with it held, when the
 * creator allows dragging, moves the marker to the cursor's map coordinate and raises
 * MainWindowViewModel.MarkerCaptured, so MainWindow's mouse-move handler moves the waypoint in the
 * route too. Its title is its tool tip, and it centres the marker on its coordinate.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using GMap.NET.WindowsPresentation;
using ViewModels;

namespace GCS.CustomMarker
{
    /// <summary>
    /// Interaction logic for WayPointMarker.xaml
    /// </summary>
    public partial class WayPointMarker : UserControl
    {
        GMapMarker Marker;
        MainWindow MainWindow;
        int ID;
        bool markerDrag = true;

        public WayPointMarker(MainWindow window, GMapMarker marker, string title, int id)
            : this(window, marker, title, id, true)
        {
        }

        public WayPointMarker(MainWindow window, GMapMarker marker, string title, int id, bool canDrag)
        {
            InitializeComponent();

            this.MainWindow = window;
            this.Marker = marker;
            this.ID = id;
            this.markerDrag = canDrag;
            this.number.Text = id.ToString();

            this.Loaded += new RoutedEventHandler(WayPointMarker_Loaded);
            this.SizeChanged += new SizeChangedEventHandler(WayPointMarker_SizeChanged);
            this.MouseEnter += new MouseEventHandler(MarkerControl_MouseEnter);
            this.MouseLeave += new MouseEventHandler(MarkerControl_MouseLeave);
            this.MouseMove += new MouseEventHandler(WayPointMarker_MouseMove);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(WayPointMarker_MouseLeftButtonUp);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(WayPointMarker_MouseLeftButtonDown);

            this.ToolTip = title;
        }

        void WayPointMarker_Loaded(object sender, RoutedEventArgs e)
        {
            if (icon.Source.CanFreeze)
            {
                icon.Source.Freeze();
            }
        }

        void WayPointMarker_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Marker.Offset = new Point(-e.NewSize.Width / 2, -e.NewSize.Height / 2);
        }

        void WayPointMarker_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && this.IsMouseCaptured && markerDrag)
            {
                Point p = e.GetPosition(MainWindow.MainMap);
                Marker.Position = MainWindow.MainMap.FromLocalToLatLng((int)p.X, (int)p.Y);
                MainWindowViewModel.ID = ID;
                MainWindowViewModel.MarkerCaptured = true;
            }
        }

        void WayPointMarker_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!this.IsMouseCaptured)
            {
                Mouse.Capture(this);
            }
        }

        void WayPointMarker_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.IsMouseCaptured)
            {
                Mouse.Capture(null);
            }
        }

        void MarkerControl_MouseLeave(object sender, MouseEventArgs e)
        {
            MainWindowViewModel.ID = 10000;
        }

        void MarkerControl_MouseEnter(object sender, MouseEventArgs e)
        {
            MainWindowViewModel.ID = ID;
        }
    }
}
