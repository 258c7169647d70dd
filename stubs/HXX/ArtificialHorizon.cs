/*
 * Stand-in for HXX.ArtificialHorizon, an attitude-indicator control that no registry serves. It
 * draws a plain horizon: sky above and ground below a line that moves down by Pitch (degrees,
 * 45 degrees to half the height) and tilts against Roll (degrees), under a fixed aircraft mark.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace HXX
{
    public class ArtificialHorizon : FrameworkElement
    {
        public static readonly DependencyProperty PitchProperty = DependencyProperty.Register("Pitch", typeof(double),
            typeof(ArtificialHorizon), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty RollProperty = DependencyProperty.Register("Roll", typeof(double),
            typeof(ArtificialHorizon), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double Pitch
        {
            get { return (double)GetValue(PitchProperty); }
            set { SetValue(PitchProperty, value); }
        }

        public double Roll
        {
            get { return (double)GetValue(RollProperty); }
            set { SetValue(RollProperty, value); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            double w = ActualWidth, h = ActualHeight, r = 2 * Math.Max(w, h);
            double y = h / 2 + Pitch * h / 90;
            dc.PushClip(new RectangleGeometry(new Rect(0, 0, w, h)));
            dc.PushTransform(new RotateTransform(-Roll, w / 2, h / 2));
            dc.DrawRectangle(Brushes.SkyBlue, null, new Rect(-r, y - r, w + 2 * r, r));
            dc.DrawRectangle(Brushes.Peru, null, new Rect(-r, y, w + 2 * r, r));
            dc.DrawLine(new Pen(Brushes.White, 2), new Point(-r, y), new Point(w + r, y));
            dc.Pop();
            Pen mark = new Pen(Brushes.Yellow, 3);
            dc.DrawLine(mark, new Point(w / 2 - 40, h / 2), new Point(w / 2 - 10, h / 2));
            dc.DrawLine(mark, new Point(w / 2 + 10, h / 2), new Point(w / 2 + 40, h / 2));
            dc.DrawEllipse(null, mark, new Point(w / 2, h / 2), 3, 3);
            dc.Pop();
        }
    }
}
