// Stand-ins for two windows of other programs that the commands open: the model time-series
// window and the station chart. Each is a plain window showing what it was given.
using System.Windows.Forms;

namespace ModeTimeSerial
{
    /// <summary>
    /// The model time-series window for a model at a "lon,lat" point.
    /// </summary>
    public class nwpFrmTimeSerial : Form
    {
        public nwpFrmTimeSerial(string model, string point)
        {
            Text = model + " " + point;
            Controls.Add(new Label { Text = "Time series " + Text, Dock = DockStyle.Fill });
        }
    }
}

namespace DemoApp
{
    /// <summary>
    /// The chart window of one station.
    /// </summary>
    public class Form1 : Form
    {
        public Form1(long stationNumber)
        {
            Text = stationNumber.ToString();
            Controls.Add(new Label { Text = "Station " + Text, Dock = DockStyle.Fill });
        }
    }
}
