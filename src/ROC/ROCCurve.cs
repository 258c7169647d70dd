/*
 * Collects ROC points and renders them as a line chart on a bitmap, or picks the point closest to
 * the ideal corner. Points are drawn in insertion order, not sorted, so callers add them in the
 * order the line should follow. RangeX and RangeY set both the axis maxima and the bitmap size, at
 * ten pixels per unit plus a 60-pixel margin on each side.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace GCS.ROC
{
    public class ROCCurve
    {
        private const int FONT_SIZE = 12;
        private const int TXT_OFFS = 2;
        private const int SIZE_FACTOR = 10;

        private const int WDT_MARGIN = 60;
        private const int HGT_MARGIN = 60;

        private List<ROCPoint> points;

        private int rangeX;
        private int rangeY;

        public ROCCurve() : this(100, 100)
        {
        }

        public ROCCurve(int rangex, int rangey)
        {
            points = new List<ROCPoint>();
            rangeX = rangex;
            rangeY = rangey;
        }

        public List<ROCPoint> Points
        {
            get { return points ; }
            set { points = value ; }
        }

        public int RangeX
        {
            get { return rangeX; }
            set { rangeX = value; }
        }

        public int RangeY
        {
            get { return rangeY; }
            set { rangeY = value; }
        }

        public void AddPoint(ROCPoint p)
        {
            points.Add(p);
        }

        /// <summary>
        /// Returns the point with the smallest Euclidean distance to (0, 100); ties keep the
        /// earlier point, and an empty list gives null.
        /// </summary>
        public ROCPoint GetNearestPoint()
        {
            double dist = double.MaxValue;
            ROCPoint ideal = new ROCPoint(0, 100); // идеальная точка, результат = 0, точность = 100
            ROCPoint res = null;
            foreach (ROCPoint p in points)
            {
                double d = p.Distance(ideal);
                if(d<dist){
                    dist = d;
                    res = p;
                }
            }
            return res;
        }

        public Bitmap DrawGraph()
        {
            // With the default ranges of 100 the bitmap is 60*2+10*100 = 1120 pixels wide and
            // high.
            int wdt = WDT_MARGIN*2+SIZE_FACTOR*rangeX;
            int hgt = HGT_MARGIN*2+SIZE_FACTOR*rangeY;

            Bitmap b = new Bitmap(wdt, hgt);
            using Graphics g = Graphics.FromImage(b);

            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = PixelOffsetMode.HighQuality;

            int x1 = WDT_MARGIN;
            int y1 = HGT_MARGIN;

            int x2 = WDT_MARGIN + SIZE_FACTOR * rangeX + 1;
            int y2 = HGT_MARGIN + SIZE_FACTOR * rangeY + 1;

            Brush br = new SolidBrush(Color.White);
            g.FillRectangle(br, 0, 0, wdt, hgt);
            
            using Pen p = new Pen(Color.Black,1);
            // Bottom x-axis, then left y-axis, each ending one pixel past the plotted range.
            g.DrawLine(p, x1, y2, x2, y2);
            g.DrawLine(p, x1, y1, x1, y2);

            br.Dispose();
            br = new SolidBrush(Color.Black);
            using Font f = new Font(FontFamily.GenericSansSerif, FONT_SIZE);
            int txt_wdt = TextRenderer.MeasureText(rangeX.ToString(), f).Width;
            // The rangeX label is centred under the right end of the x-axis; the rangeY label sits
            // left of the top of the y-axis.
            g.DrawString(rangeX.ToString(), f, br, new PointF((float)(x2-0.5*txt_wdt), y2+TXT_OFFS));
            txt_wdt = TextRenderer.MeasureText("0", f).Width;
            g.DrawString("0", f, br, new PointF((float)(x1-0.5*txt_wdt), y2+TXT_OFFS));
            
            txt_wdt = TextRenderer.MeasureText(rangeY.ToString(), f).Width;
            int txt_hgt = TextRenderer.MeasureText(rangeY.ToString(), f).Height;
            g.DrawString(rangeY.ToString(), f, br, new PointF(x1-txt_wdt-TXT_OFFS, (float)(y1-0.5*txt_hgt)));

            using Pen lp = new Pen(Color.Red, 1);
            // Starts at 1 because each step draws the segment from the previous point, so a single
            // point draws nothing.
            for (int i = 1; i <  points.Count; i++)
            {
                // Y is flipped because screen y grows downward: with rangeY 100, Y=100 gives py=60
                // at the top and Y=0 gives 1060. The int cast truncates, so 12.7 plots as 12.
                int py1 = (rangeY-(int)points[i - 1].Y)* SIZE_FACTOR+HGT_MARGIN;
                int py2 = (rangeY-(int)points[i].Y) * SIZE_FACTOR+HGT_MARGIN;

                int px1 = ((int)points[i - 1].X) * SIZE_FACTOR+WDT_MARGIN;
                int px2 = ((int)points[i].X) * SIZE_FACTOR+WDT_MARGIN;

                g.DrawLine(lp, px1, py1, px2, py2);
                g.DrawEllipse(lp, px1 - 2, py1 - 2, 4, 4);
                g.DrawEllipse(lp, px2 - 2, py2 - 2, 4, 4);
            }
            g.Flush();
            br.Dispose();

            // The caller owns the returned bitmap and must dispose it.
            return b;
        }

    }
}
