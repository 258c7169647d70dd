/*
 * Stand-in for GMap.NET (its Core and WindowsPresentation parts), a map control with tile
 * providers and a tile cache that no registry serves. It holds only the members the ground station
 * calls. The control draws its markers and routes on a plain background at their Web-Mercator
 * pixel positions, pans with the drag button, zooms through Zoom and selects an area with Alt and
 * a left drag; it fetches no tiles. Its cache is the list of tile numbers that TilePrefetcher
 * counts, which the export and import dialogs write to and read from a text file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using GMap.NET.MapProviders;
using Microsoft.Win32;

namespace GMap.NET
{
    public struct PointLatLng
    {
        public PointLatLng(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; set; }
        public double Lng { get; set; }
    }

    /// <summary>
    /// Area whose north-west corner is (Lat, Lng), WidthLng degrees wide and HeightLat degrees high.
    /// </summary>
    public struct RectLatLng
    {
        public RectLatLng(double lat, double lng, double widthLng, double heightLat)
        {
            Lat = lat;
            Lng = lng;
            WidthLng = widthLng;
            HeightLat = heightLat;
        }

        public double Lat { get; set; }
        public double Lng { get; set; }
        public double WidthLng { get; set; }
        public double HeightLat { get; set; }
        public bool IsEmpty { get { return WidthLng == 0 && HeightLat == 0; } }
    }

    public enum AccessMode { ServerAndCache, CacheOnly }

    /// <summary>
    /// The map manager: access mode, cache switches and the cache of tile numbers
    /// ("provider/zoom/x/y").
    /// </summary>
    public class GMaps
    {
        public static readonly GMaps Instance = new GMaps();
        /// <summary>
        /// Mode and the two cache switches are only stored, and nothing in this stub reads them. In
        /// the library, Mode decides whether tiles come from the server, the cache or both, and its
        /// AccessMode also has ServerOnly.
        /// </summary>
        public AccessMode Mode { get; set; }
        public bool UseGeocoderCache { get; set; }
        public bool UsePlacemarkCache { get; set; }
        internal readonly HashSet<string> Tiles = new HashSet<string>();
    }

    /// <summary>
    /// Web-Mercator projection: a world of 256 * 2^zoom pixels a side, origin at the north-west.
    /// </summary>
    internal static class Mercator
    {
        public static Point ToPixel(PointLatLng p, double zoom)
        {
            double size = 256 * Math.Pow(2, zoom);
            double sin = Math.Sin(Math.Max(-85.05112878, Math.Min(85.05112878, p.Lat)) * Math.PI / 180);
            return new Point((p.Lng + 180) / 360 * size, (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * size);
        }

        public static PointLatLng FromPixel(double x, double y, double zoom)
        {
            double size = 256 * Math.Pow(2, zoom);
            return new PointLatLng(Math.Atan(Math.Sinh(Math.PI - 2 * Math.PI * y / size)) * 180 / Math.PI, x / size * 360 - 180);
        }
    }
}

namespace GMap.NET.MapProviders
{
    public class GMapProvider
    {
        internal GMapProvider(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public static class GMapProviders
    {
        public static readonly GMapProvider GoogleChinaHybridMap = new GMapProvider("GoogleChinaHybridMap");
        public static readonly GMapProvider BingHybridMap = new GMapProvider("BingHybridMap");
        public static readonly GMapProvider AMapStatelite = new GMapProvider("AMapStatelite");
    }
}

namespace GMap.NET.WindowsPresentation
{
    public class GMapMarker : INotifyPropertyChanged
    {
        PointLatLng position;
        UIElement shape;
        Point offset;
        int zIndex;

        public GMapMarker(PointLatLng pos)
        {
            position = pos;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public PointLatLng Position { get { return position; } set { position = value; Changed("Position"); } }
        public UIElement Shape { get { return shape; } set { if (shape != value) { shape = value; Changed("Shape"); } } }
        public Point Offset { get { return offset; } set { offset = value; Changed("Offset"); } }
        public int ZIndex { get { return zIndex; } set { zIndex = value; Changed("ZIndex"); } }

        void Changed(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// A line through a copy of the given points, drawn as a polyline.
    /// </summary>
    public class GMapRoute : GMapMarker
    {
        public readonly List<PointLatLng> Points;

        public GMapRoute(IEnumerable<PointLatLng> points)
            : this(points, true, Brushes.Blue, 2, PenLineJoin.Round, PenLineCap.Round, PenLineCap.Round, 1, false)
        {
        }

        public GMapRoute(IEnumerable<PointLatLng> points, bool hitTestVisible, Brush stroke, double thickness, PenLineJoin join,
            PenLineCap startCap, PenLineCap endCap, double opacity, bool dashed)
            : base(points.FirstOrDefault())
        {
            Points = new List<PointLatLng>(points);
            Polyline line = new Polyline { Stroke = stroke, StrokeThickness = thickness, StrokeLineJoin = join,
                StrokeStartLineCap = startCap, StrokeEndLineCap = endCap, Opacity = opacity, IsHitTestVisible = hitTestVisible };
            Shape = line;
        }
    }

    public class GMapControl : ContentControl
    {
        readonly Canvas canvas = new Canvas { Background = Brushes.Beige, ClipToBounds = true };
        readonly System.Windows.Shapes.Path center = new System.Windows.Shapes.Path { Data = Geometry.Parse("M-8,0 L8,0 M0,-8 L0,8"), Stroke = Brushes.Red, IsHitTestVisible = false };
        readonly Rectangle selection = new Rectangle { Stroke = Brushes.Navy, Fill = new SolidColorBrush(Color.FromArgb(40, 0, 0, 128)), IsHitTestVisible = false };
        readonly Dictionary<GMapMarker, UIElement> shown = new Dictionary<GMapMarker, UIElement>();
        double zoom;
        PointLatLng position;
        Point? dragFrom;
        PointLatLng? selectFrom;

        public GMapControl()
        {
            Content = canvas;
            canvas.Children.Add(selection);
            canvas.Children.Add(center);
            Panel.SetZIndex(center, int.MaxValue);
            Markers.CollectionChanged += Markers_CollectionChanged;
            SizeChanged += delegate { Refresh(); };
        }

        public GMaps Manager { get { return GMaps.Instance; } }
        public GMapProvider MapProvider { get; set; }
        public int MinZoom { get; set; } = 2;
        public int MaxZoom { get; set; } = 17;
        public double Zoom { get { return zoom; } set { zoom = Math.Max(MinZoom, Math.Min(MaxZoom, value)); Refresh(); } }
        public PointLatLng Position { get { return position; } set { position = value; Refresh(); } }
        public ObservableCollection<GMapMarker> Markers { get; } = new ObservableCollection<GMapMarker>();
        public RectLatLng SelectedArea { get; set; }
        public bool CanDragMap { get; set; } = true;
        public MouseButton DragButton { get; set; } = MouseButton.Right;
        public bool ShowCenter { get { return center.Visibility == Visibility.Visible; } set { center.Visibility = value ? Visibility.Visible : Visibility.Collapsed; } }

        public PointLatLng FromLocalToLatLng(int x, int y)
        {
            Point c = Mercator.ToPixel(position, zoom);
            return Mercator.FromPixel(c.X + x - ActualWidth / 2, c.Y + y - ActualHeight / 2, zoom);
        }

        Point FromLatLngToLocal(PointLatLng p)
        {
            Point c = Mercator.ToPixel(position, zoom), q = Mercator.ToPixel(p, zoom);
            return new Point(q.X - c.X + ActualWidth / 2, q.Y - c.Y + ActualHeight / 2);
        }

        /// <summary>
        /// Writes the cached tile numbers to a file the user picks.
        /// </summary>
        public void ShowExportDialog()
        {
            // The library's control exports the tile cache, images included, into a SQLite
            // database file. This one writes only the tile numbers, one per line.
            SaveFileDialog dlg = new SaveFileDialog { Filter = "GMap.NET cache (*.gmdb)|*.gmdb", FileName = "Data.gmdb" };
            if (dlg.ShowDialog() == true)
                File.WriteAllLines(dlg.FileName, Manager.Tiles);
        }

        /// <summary>
        /// Adds the tile numbers of a file written by ShowExportDialog to the cache.
        /// </summary>
        public void ShowImportDialog()
        {
            // The library imports tiles from such a SQLite database. Here every line of the text
            // file is taken as a tile number, and a number already cached is kept once because the
            // cache is a set.
            OpenFileDialog dlg = new OpenFileDialog { Filter = "GMap.NET cache (*.gmdb)|*.gmdb" };
            if (dlg.ShowDialog() == true)
                Manager.Tiles.UnionWith(File.ReadAllLines(dlg.FileName));
        }

        void Markers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (GMapMarker m in shown.Keys.Except(Markers).ToList())
            {
                m.PropertyChanged -= Marker_PropertyChanged;
                canvas.Children.Remove(shown[m]);
                shown.Remove(m);
            }
            foreach (GMapMarker m in Markers.Where(m => m != null && !shown.ContainsKey(m)).Distinct().ToList())
            {
                m.PropertyChanged += Marker_PropertyChanged;
                Show(m);
            }
        }

        void Marker_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GMapMarker m = (GMapMarker)sender;
            if (e.PropertyName == "Shape" && shown.ContainsKey(m))
            {
                canvas.Children.Remove(shown[m]);
                Show(m);
            }
            Place(m);
        }

        /// <summary>
        /// Puts the marker's shape on the canvas; a shape still shown for another marker moves here.
        /// </summary>
        void Show(GMapMarker m)
        {
            shown[m] = m.Shape;
            if (m.Shape == null)
                return;
            foreach (GMapMarker other in shown.Where(kv => kv.Key != m && kv.Value == m.Shape).Select(kv => kv.Key).ToList())
                shown[other] = null;
            canvas.Children.Remove(m.Shape);
            canvas.Children.Add(m.Shape);
            Place(m);
        }

        void Place(GMapMarker m)
        {
            UIElement el;
            if (!shown.TryGetValue(m, out el) || el == null)
                return;
            Panel.SetZIndex(el, m.ZIndex);
            GMapRoute route = m as GMapRoute;
            if (route != null)
            {
                ((Polyline)el).Points = new PointCollection(route.Points.Select(FromLatLngToLocal));
                return;
            }
            Point p = FromLatLngToLocal(m.Position);
            Canvas.SetLeft(el, p.X + m.Offset.X);
            Canvas.SetTop(el, p.Y + m.Offset.Y);
        }

        void Refresh()
        {
            foreach (GMapMarker m in shown.Keys.ToList())
                Place(m);
            Canvas.SetLeft(center, ActualWidth / 2);
            Canvas.SetTop(center, ActualHeight / 2);
            Point a = FromLatLngToLocal(new PointLatLng(SelectedArea.Lat, SelectedArea.Lng));
            Point b = FromLatLngToLocal(new PointLatLng(SelectedArea.Lat - SelectedArea.HeightLat, SelectedArea.Lng + SelectedArea.WidthLng));
            Canvas.SetLeft(selection, a.X);
            Canvas.SetTop(selection, a.Y);
            selection.Width = SelectedArea.IsEmpty ? 0 : b.X - a.X;
            selection.Height = SelectedArea.IsEmpty ? 0 : b.Y - a.Y;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            Point p = e.GetPosition(this);
            if (e.ChangedButton == MouseButton.Left && Keyboard.Modifiers == ModifierKeys.Alt)
                selectFrom = FromLocalToLatLng((int)p.X, (int)p.Y);
            else if (e.ChangedButton == DragButton && CanDragMap)
                dragFrom = p;
            else
                return;
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point p = e.GetPosition(this);
            if (dragFrom.HasValue)
            {
                Point c = Mercator.ToPixel(position, zoom);
                Position = Mercator.FromPixel(c.X - p.X + dragFrom.Value.X, c.Y - p.Y + dragFrom.Value.Y, zoom);
                dragFrom = p;
            }
            else if (selectFrom.HasValue)
            {
                PointLatLng a = selectFrom.Value, b = FromLocalToLatLng((int)p.X, (int)p.Y);
                SelectedArea = new RectLatLng(Math.Max(a.Lat, b.Lat), Math.Min(a.Lng, b.Lng), Math.Abs(b.Lng - a.Lng), Math.Abs(b.Lat - a.Lat));
                Refresh();
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (dragFrom.HasValue || selectFrom.HasValue)
            {
                dragFrom = null;
                selectFrom = null;
                ReleaseMouseCapture();
            }
        }
    }

    /// <summary>
    /// Lists the tiles that cover an area at one zoom in the cache; it downloads nothing.
    /// </summary>
    public class TilePrefetcher
    {
        public Window Owner { get; set; }
        public bool ShowCompleteMessage { get; set; }

        /// <summary>
        /// The sleep argument is ignored. In the library it is the pause between tile downloads,
        /// which run in the background while the prefetcher, itself a window, shows progress. Here
        /// the tile numbers are added before Start returns, and only the count of new ones is
        /// reported.
        /// </summary>
        public void Start(RectLatLng area, int zoom, GMapProvider provider, int sleep)
        {
            Point a = Mercator.ToPixel(new PointLatLng(area.Lat, area.Lng), zoom);
            Point b = Mercator.ToPixel(new PointLatLng(area.Lat - area.HeightLat, area.Lng + area.WidthLng), zoom);
            int added = 0;
            for (int x = (int)(a.X / 256); x <= (int)(b.X / 256); x++)
                for (int y = (int)(a.Y / 256); y <= (int)(b.Y / 256); y++)
                    if (GMaps.Instance.Tiles.Add(provider.Name + "/" + zoom + "/" + x + "/" + y))
                        added++;
            if (ShowCompleteMessage)
                MessageBox.Show(Owner, added + " tiles listed at zoom " + zoom + " (stand-in: no tile is downloaded)", "GMap.NET");
        }
    }
}
