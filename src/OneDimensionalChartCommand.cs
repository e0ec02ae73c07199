/*
 * Opens a chart form for the station nearest the last map click, by the value FJJS2 writes to its
 * third ref argument. Global_CM holds the click coordinates that every command's mouse-down
 * handler writes and every Execute reads.
 */
using System;

using Micaps.Core;
using System.Windows.Forms;
using Micaps.AddIn.MainView;
using Micaps.Base;
using Micaps.Base.Gui;

namespace ContextMenu
{
    class OneDimensionalChartCommand : AbstractCommand
    {
        public OneDimensionalChartCommand()
        {
            IRenderView tempView = WorkspaceSingleton.Workspace.ActiveViewContent as IRenderView;
            IMicapsMainView mapView = tempView as IMicapsMainView;
            if (mapView != null)
            {
                mapView.Map.ViewWidget.GLPainterCtrl.MouseDown += new MouseEventHandler(GLPainterCtrl_MouseDown);
            }
        }

        public override bool CanExecute(object arg)
        {
            return true;
        }

        public override void Execute(object arg)
        {
            try
            { 
                // One slot per entry in globalStaInfo; each slot gets the speed output of FJJS2
                // between the click point and that station.
                float[] distance = new float[renvofen.micaps3.GlobalRes.globalStaInfo.Length];
                float d = 0, ang = 0, speed = 0;
                for (int i = 0; i < renvofen.micaps3.GlobalRes.globalStaInfo.Length; i++)
                {
                    renvofen.micaps3.StaInfo sInfo = renvofen.micaps3.GlobalRes.globalStaInfo[i];
                    renvofen.micaps3.GlobalRes.FJJS2(Global_CM.lon, Global_CM.lat, sInfo.lon, sInfo.lat, ref d, ref ang, ref speed);
                    distance[i] = speed;                    
                }
                int index = 0;
                // A strict less-than keeps the first of equal values: for [5.2, 3.1, 3.1] the
                // index is 1.
                for (int i = 0; i < distance.Length; i++)
                {
                    if (distance[i] < distance[index])
                    {
                        index = i;
                    }
                } 
                // With no stations, index stays 0 and this line throws; an staNo that is not
                // numeric makes ToInt64 throw. The empty catch swallows both.
                string _staNo = renvofen.micaps3.GlobalRes.globalStaInfo[index].staNo;
                DemoApp.Form1 f = new DemoApp.Form1(System.Convert.ToInt64(_staNo));
                f.Show();   //显示出窗口
                f.TopLevel = true;
                f.TopMost = true;
            }
            catch
            {
            }
        }

        private void GLPainterCtrl_MouseDown(object sender, MouseEventArgs e)
        {
            renvofen.micaps3.GlobalRes.currentGraphics.Map.RevScrTY(e.X, e.Y, ref Global_CM.lon, ref Global_CM.lat);
        }
    }

    /// <summary>
    /// Static fields start at 0, which ModeCommand and TlogpCommand treat as "no click yet".
    /// </summary>
    public static class Global_CM
    {
        public static float lon, lat;
    }
}
