// Stand-in for the host's map: the map view widget and its drawing control, the shared resources
// (current map, station table, settings, the distance routine) and the station record. The real
// map renders the whole chart; this one paints a plain background with each station as a dot and
// its number, on a fixed longitude/latitude box, so a user sees where to click.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace renvofen.micaps3
{
    /// <summary>
    /// A map: the view's client area spans a fixed longitude/latitude box, north at the top.
    /// </summary>
    public class C_Map
    {
        private const float West = 70, East = 140, South = 15, North = 55;

        public readonly C_View ViewWidget;

        public C_Map()
        {
            ViewWidget = new C_View(this);
        }

        /// <summary>
        /// Turns a pixel of the view into longitude and latitude.
        /// </summary>
        public void RevScrTY(int x, int y, ref float lon, ref float lat)
        {
            Size size = ViewWidget.GLPainterCtrl.ClientSize;
            lon = West + (East - West) * x / size.Width;
            lat = North - (North - South) * y / size.Height;
        }

        /// <summary>
        /// Turns longitude and latitude into a pixel of the view.
        /// </summary>
        internal PointF ScrXY(float lon, float lat)
        {
            Size size = ViewWidget.GLPainterCtrl.ClientSize;
            return new PointF((lon - West) / (East - West) * size.Width, (North - lat) / (North - South) * size.Height);
        }
    }

    /// <summary>
    /// The map's view widget: the control on screen and the picture it shows.
    /// </summary>
    public class C_View
    {
        private readonly C_Map map;

        public readonly Control GLPainterCtrl = new Control { Dock = DockStyle.Fill };

        public C_View(C_Map map)
        {
            this.map = map;
            GLPainterCtrl.Paint += (sender, e) => Draw(e.Graphics);
        }

        public void RefreshPainter()
        {
            GLPainterCtrl.Refresh();
        }

        /// <summary>
        /// A bitmap of what the view shows.
        /// </summary>
        public Bitmap MakeViewAreaBitmap()
        {
            Bitmap bitmap = new Bitmap(GLPainterCtrl.ClientSize.Width, GLPainterCtrl.ClientSize.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                Draw(g);
            }
            return bitmap;
        }

        private void Draw(Graphics g)
        {
            g.Clear(Color.Honeydew);
            foreach (StaInfo station in GlobalRes.globalStaInfo)
            {
                PointF p = map.ScrXY(station.lon, station.lat);
                g.FillEllipse(Brushes.Red, p.X - 3, p.Y - 3, 6, 6);
                g.DrawString(station.staNo, GLPainterCtrl.Font, Brushes.Black, p.X + 4, p.Y - 6);
            }
        }
    }

    /// <summary>
    /// The host's graphics, whose map turns screen positions into coordinates.
    /// </summary>
    public class C_Graphics
    {
        public C_Map Map;
    }

    /// <summary>
    /// One station of the station table.
    /// </summary>
    public class StaInfo
    {
        public string staNo;
        public float lon, lat;
    }

    /// <summary>
    /// The host's shared resources and settings.
    /// </summary>
    public static class GlobalRes
    {
        public static C_Graphics currentGraphics = new C_Graphics();
        public static StaInfo[] globalStaInfo = new StaInfo[0];
        public static string language = "";
        public static string saveImagePath = "";
        public static bool noMessageBox;

        /// <summary>
        /// From point 1 to point 2 on the sphere: d the arc in degrees, ang the bearing in degrees,
        /// speed the distance in kilometres.
        /// </summary>
        public static void FJJS2(float lon1, float lat1, float lon2, float lat2, ref float d, ref float ang, ref float speed)
        {
            double rad = Math.PI / 180, f1 = lat1 * rad, f2 = lat2 * rad, dl = (lon2 - lon1) * rad;
            double c = Math.Sin(f1) * Math.Sin(f2) + Math.Cos(f1) * Math.Cos(f2) * Math.Cos(dl);
            double arc = Math.Acos(Math.Max(-1, Math.Min(1, c)));
            d = (float)(arc / rad);
            ang = (float)(Math.Atan2(Math.Sin(dl) * Math.Cos(f2), Math.Cos(f1) * Math.Sin(f2) - Math.Sin(f1) * Math.Cos(f2) * Math.Cos(dl)) / rad);
            speed = (float)(arc * 6371);
        }
    }

    /// <summary>
    /// The host's sounding diagram; the stand-in opens a plain window showing its point.
    /// </summary>
    public class myTlogp : Form
    {
        public myTlogp(float lon, float lat)
        {
            Text = lon + "," + lat;
            Controls.Add(new Label { Text = "Tlogp " + Text, Dock = DockStyle.Fill });
            Show();
        }
    }
}
