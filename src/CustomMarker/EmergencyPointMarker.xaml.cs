/*
 * Provides the draggable image shape of a GMap.NET marker for the emergency landing point. The
 * left button captures the mouse, and moving with it held places the marker at the cursor's map
 * coordinate. Dragging only moves the marker when the creator allowed it. Every drag step also
 * raises a static flag on WPModifyViewModel, so other code can tell that the point was moved. The
 * control centres the marker on its coordinate and raises it above other markers while hovered. It
 * keeps its label, marker and window in public fields.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GMap.NET.WindowsPresentation;
using ViewModels;

namespace GCS.CustomMarker
{
    /// <summary>
    /// Interaction logic for EmergencyPointMarker.xaml
    /// </summary>
    public partial class EmergencyPointMarker : UserControl
    {
        #region Private Fields

        Popup Popup;
        public Label Label;
        public GMapMarker Marker;
        public MainWindow MainWindow;

        #region Marker Dragable or not

        /// <summary>
        /// Gates only the position update in MouseMove. Mouse capture still happens when it is
        /// false, so a press holds the mouse without moving the marker. It stays true when the
        /// parameterless constructor is used.
        /// </summary>
        bool markerDrag = true;

        #endregion // Marker Dragable or not

        #endregion // Private Fields

        #region Public Properties

        #region Heading

        /// <summary>
        /// Heading Property
        /// </summary>
        public static readonly DependencyProperty HeadingProperty =
            DependencyProperty.Register("Heading", typeof(double), typeof(EmergencyPointMarker),
                new PropertyMetadata(0.0));

        /// <summary>
        /// Gets or sets the heading.
        /// </summary>
        public double Heading
        {
            get { return (double)GetValue(HeadingProperty); }
            set { SetValue(HeadingProperty, value); }
        }

        #endregion // Heading

        #endregion // Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EmergencyPointMarker"/> class.
        /// </summary>
        public EmergencyPointMarker(MainWindow window, GMapMarker marker, string title, bool canDrag)
        {
            InitializeComponent();

            // Setting DataContext to itself lets bindings in the control's XAML reach Heading and
            // the public fields directly.
            this.DataContext = this;

            this.MainWindow = window;

            this.Marker = marker;
            this.markerDrag = canDrag;
            this.Popup = new Popup();
            this.Label = new Label();
            
            this.Loaded += new RoutedEventHandler(EmergencyPointMarker_Loaded);
            this.SizeChanged += new SizeChangedEventHandler(EmergencyPointMarker_SizeChanged);
            this.MouseEnter += new MouseEventHandler(MarkerControl_MouseEnter);
            this.MouseLeave += new MouseEventHandler(MarkerControl_MouseLeave);
            this.MouseMove += new MouseEventHandler(EmergencyPointMarker_MouseMove);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(EmergencyPointMarker_MouseLeftButtonUp);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(EmergencyPointMarker_MouseLeftButtonDown);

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
        /// Sets up handlers and label styling only; Marker, MainWindow and the label text stay
        /// unset, and dragging stays enabled.
        /// </summary>
        public EmergencyPointMarker()
        {
            InitializeComponent();

            this.DataContext = this;

            this.Popup = new Popup();
            this.Label = new Label();

            this.Loaded += new RoutedEventHandler(EmergencyPointMarker_Loaded);
            this.SizeChanged += new SizeChangedEventHandler(EmergencyPointMarker_SizeChanged);
            this.MouseEnter += new MouseEventHandler(MarkerControl_MouseEnter);
            this.MouseLeave += new MouseEventHandler(MarkerControl_MouseLeave);
            this.MouseMove += new MouseEventHandler(EmergencyPointMarker_MouseMove);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(EmergencyPointMarker_MouseLeftButtonUp);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(EmergencyPointMarker_MouseLeftButtonDown);

            this.Popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;


            this.Label.Background = System.Windows.Media.Brushes.Blue;
            this.Label.Foreground = System.Windows.Media.Brushes.White;
            this.Label.BorderBrush = System.Windows.Media.Brushes.WhiteSmoke;
            this.Label.BorderThickness = new Thickness(2);
            this.Label.Padding = new Thickness(5);
            this.Label.FontSize = 22;

            this.Popup.Child = Label;
        }

        #endregion // Constructors

        #region Event Handlers

        /// <summary>
        /// Loaded event handler of the <see cref="EmergencyPointMarker"/> class.
        /// </summary>
        void EmergencyPointMarker_Loaded(object sender, RoutedEventArgs e)
        {
            // Freeze makes the image source read-only; CanFreeze is checked first because Freeze
            // throws on sources that cannot be frozen.
            if (icon.Source.CanFreeze)
            {
                icon.Source.Freeze();
            }
        }

        void EmergencyPointMarker_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            // Centres the icon on the coordinate: a 30 by 30 icon gets offset (-15, -15), unlike
            // the calibration marker, which anchors its bottom edge.
            Marker.Offset = new Point(-e.NewSize.Width / 2, -e.NewSize.Height / 2);
        }


        /// <summary>
        /// MouseMove event handler of the <see cref="EmergencyPointMarker"/> class.
        /// </summary>
        void EmergencyPointMarker_MouseMove(object sender, MouseEventArgs e)
        {
            // Requires a press, capture and permission to drag; with markerDrag false the handler
            // does nothing even while the mouse is captured.
            if (e.LeftButton == MouseButtonState.Pressed && this.IsMouseCaptured && markerDrag)
            {
                Point p = e.GetPosition(MainWindow.MainMap);
                // The cast truncates fractional pixels, for example 64.9 becomes 64, before the
                // map converts the point to latitude and longitude.
                Marker.Position = MainWindow.MainMap.FromLocalToLatLng((int)p.X, (int)p.Y);

                // Set on every drag step, not once per drag; this class only ever sets it to true
                // and never clears it.
                WPModifyViewModel.EmergencyMarkerCaptured = true;
            }
        }

        /// <summary>
        /// MouseLeftButtonDown event handler of the <see cref="EmergencyPointMarker"/> class.
        /// </summary>
        void EmergencyPointMarker_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!this.IsMouseCaptured)
            {
                // Capturing routes the following moves and the button-up to this control so the
                // drag can continue past its edges.
                Mouse.Capture(this);
            }
        }

        /// <summary>
        /// MouseLeftButtonUp event handler of the <see cref="EmergencyPointMarker"/> class.
        /// </summary>
        void EmergencyPointMarker_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.IsMouseCaptured)
            {
                Mouse.Capture(null);
            }
        }

        void MarkerControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Enter adds 10000 and leave subtracts the same amount, so the ZIndex is restored once
            // the pointer has passed over and out.
            Marker.ZIndex -= 10000;
            Popup.IsOpen = false;
        }

        void MarkerControl_MouseEnter(object sender, MouseEventArgs e)
        {
            Marker.ZIndex += 10000;
            Popup.IsOpen = false;
        }

        #endregion // Event Handlers
    }
}
