/*
 * Turns an image user control into the draggable shape of a GMap.NET marker. Pressing the left
 * button captures the mouse. Moving with the button held converts the cursor's pixel position on
 * the main window's map into latitude and longitude and writes it to the marker. Releasing the
 * button frees the capture. The control also re-anchors the marker whenever its own size changes
 * and lifts the marker's z-order while the pointer is over it. When it is unloaded, it detaches
 * every handler and drops its links to the marker, image and popup.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GMap.NET.WindowsPresentation;

namespace GCS.CustomMarker
{
    /// <summary>
    /// Interaction logic for CalibrateMarker.xaml
    /// </summary>
    public partial class CalibrateMarker : UserControl
    {
        Popup Popup;
        Label Label;
        /// <summary>
        /// Marker that this control draws: dragging writes its Position, resizing sets its Offset
        /// and hovering shifts its ZIndex.
        /// </summary>
        GMapMarker Marker;
        /// <summary>
        /// Supplies MainMap, whose pixel space is used to turn the mouse position into coordinates
        /// while dragging.
        /// </summary>
        MainWindow MainWindow;
        /// <summary>
        /// Wires the same handlers as the parameterless constructor and also stores the window and
        /// marker and puts title into the popup label; the handlers dereference both window and
        /// marker, so they must be non-null.
        /// </summary>
        public CalibrateMarker(MainWindow window, GMapMarker marker, string title)
        {
            InitializeComponent();
            this.MainWindow = window;

            this.Marker = marker;
            this.Popup = new Popup();
            this.Label = new Label();

            this.Unloaded += new RoutedEventHandler(CalibrateMarker_Unloaded);
            this.Loaded += new RoutedEventHandler(CalibrateMarker_Loaded);
            this.SizeChanged += new SizeChangedEventHandler(CalibrateMarker_SizeChanged);
            this.MouseEnter += new MouseEventHandler(MarkerControl_MouseEnter);
            this.MouseLeave += new MouseEventHandler(MarkerControl_MouseLeave);
            this.MouseMove += new MouseEventHandler(CalibrateMarker_MouseMove);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(CalibrateMarker_MouseLeftButtonUp);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(CalibrateMarker_MouseLeftButtonDown);

            // With Mouse placement, the popup appears at the pointer whenever it is opened.
            this.Popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
            

            this.Label.Background = System.Windows.Media.Brushes.Blue;
            this.Label.Foreground = System.Windows.Media.Brushes.White;
            this.Label.BorderBrush = System.Windows.Media.Brushes.WhiteSmoke;
            this.Label.BorderThickness = new Thickness(2);
            this.Label.Padding = new Thickness(5);
            this.Label.FontSize = 22;
            this.Label.Content = title;

            this.Popup.Child = Label;
        }

        /// <summary>
        /// Sets up handlers and label styling only, and binds DataContext to the control itself;
        /// Marker, MainWindow and the label text stay unset.
        /// </summary>
        public CalibrateMarker()
        {
            InitializeComponent();

            this.DataContext = this;

            this.Popup = new Popup();
            this.Label = new Label();

            this.Unloaded += new RoutedEventHandler(CalibrateMarker_Unloaded);
            this.Loaded += new RoutedEventHandler(CalibrateMarker_Loaded);
            this.SizeChanged += new SizeChangedEventHandler(CalibrateMarker_SizeChanged);
            this.MouseEnter += new MouseEventHandler(MarkerControl_MouseEnter);
            this.MouseLeave += new MouseEventHandler(MarkerControl_MouseLeave);
            this.MouseMove += new MouseEventHandler(CalibrateMarker_MouseMove);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(CalibrateMarker_MouseLeftButtonUp);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(CalibrateMarker_MouseLeftButtonDown);

            this.Popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;


            this.Label.Background = System.Windows.Media.Brushes.Blue;
            this.Label.Foreground = System.Windows.Media.Brushes.White;
            this.Label.BorderBrush = System.Windows.Media.Brushes.WhiteSmoke;
            this.Label.BorderThickness = new Thickness(2);
            this.Label.Padding = new Thickness(5);
            this.Label.FontSize = 22;

            this.Popup.Child = Label;
        }

        void CalibrateMarker_Loaded(object sender, RoutedEventArgs e)
        {
            // Freeze makes the image source read-only so WPF can skip change tracking; the
            // CanFreeze check matters because Freeze throws on sources that cannot be frozen.
            if (icon.Source.CanFreeze)
            {
                icon.Source.Freeze();
            }
        }

        void CalibrateMarker_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes every handler the constructor attached, including this one, so the control
            // keeps no event wiring after leaving the visual tree.
            this.Unloaded -= CalibrateMarker_Unloaded;
            this.Loaded -= CalibrateMarker_Loaded;
            this.SizeChanged -= CalibrateMarker_SizeChanged;
            this.MouseEnter -= MarkerControl_MouseEnter;
            this.MouseLeave -= MarkerControl_MouseLeave;
            this.MouseMove -= CalibrateMarker_MouseMove;
            this.MouseLeftButtonUp -= CalibrateMarker_MouseLeftButtonUp;
            this.MouseLeftButtonDown -= CalibrateMarker_MouseLeftButtonDown;

            // Clearing Shape unlinks this control from the marker before the control's own
            // references are dropped.
            Marker.Shape = null;
            icon.Source = null;
            icon = null;
            Popup = null;
            Label = null;

        }

        void CalibrateMarker_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            // For a 30 by 40 icon the offset is (-14, -40): the marker's coordinate lands 14 px
            // from the left edge on the bottom edge, so the icon's lower tip points at the spot.
            Marker.Offset = new Point(-e.NewSize.Width / 2 + 1, -e.NewSize.Height);
        }

        void CalibrateMarker_MouseMove(object sender, MouseEventArgs e)
        {
            // Both checks are needed: without the pressed button a plain hover would not drag, and
            // capture keeps MouseMove arriving here even when the cursor outruns the icon.
            if (e.LeftButton == MouseButtonState.Pressed && this.IsMouseCaptured)
            {
                Point p = e.GetPosition(MainWindow.MainMap);
                // The cast truncates fractional pixels, for example 120.7 becomes 120, before the
                // map converts the point to latitude and longitude.
                Marker.Position = MainWindow.MainMap.FromLocalToLatLng((int)p.X, (int)p.Y);
            }
        }

        void CalibrateMarker_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!this.IsMouseCaptured)
            {
                // Capturing routes the following moves and the button-up to this control, which is
                // what lets the drag in MouseMove proceed.
                Mouse.Capture(this);
            }
        }

        void CalibrateMarker_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.IsMouseCaptured)
            {
                Mouse.Capture(null);
            }
        }

        void MarkerControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Enter adds 10000 and leave subtracts the same amount, so a hovered marker draws
            // above the others and its original ZIndex returns after the pointer leaves.
            Marker.ZIndex -= 10000;
            Popup.IsOpen = false;
        }

        void MarkerControl_MouseEnter(object sender, MouseEventArgs e)
        {
            Marker.ZIndex += 10000;
            Popup.IsOpen = false;
        }
    }
}
