/*
 * Shows a time-series form for the map point last clicked, with a status message while it gets
 * ready. The constructor hooks mouse-down on the active map view, and each click writes the
 * clicked position into the shared Global_CM coordinates. Execute starts a background worker that
 * posts the status text and raises isShow, then starts a timer. The timer polls that flag and
 * opens the form on the UI thread.
 */
using System;
using Micaps.Core;
using Micaps.AddIn.MainView;
using Micaps.Base;
using Micaps.Base.Gui;
using System.Windows.Forms;
using ModeTimeSerial;
using System.ComponentModel;
using renvofen.micaps3;

namespace ContextMenu
{
    public class ModeCommand : AbstractCommand
    {
        #region 字段
        private System.Windows.Forms.Timer monitortimer = new System.Windows.Forms.Timer();
        private string param = string.Empty;
        private bool isShow = false;
        #endregion

        #region 构造/析构函数
        public ModeCommand()
        {
            // The hook is attached only if the active view at construction time is a main map
            // view; otherwise clicks are never captured and Execute keeps seeing whatever
            // coordinates other commands stored.
            IRenderView tempView = WorkspaceSingleton.Workspace.ActiveViewContent as IRenderView;
            IMicapsMainView mapView = tempView as IMicapsMainView;
            if (mapView != null)
            {
                mapView.Map.ViewWidget.GLPainterCtrl.MouseDown += new MouseEventHandler(GLPainterCtrl_MouseDown);
            }
        }
        #endregion

        #region 公共方法
        public override bool CanExecute(object arg)
        {
            return true;
        }

        public override void Execute(object arg)
        {
            try
            {
                // Both static coordinates stay 0 until some mouse-down handler writes them, so
                // nothing happens before the first click, or for a click whose result is exactly
                // 0,0.
                if (Global_CM.lon == 0 && Global_CM.lat == 0) return;
                // A null arg throws here, and the empty catch below swallows it, so the command
                // silently does nothing.
                param = arg.ToString();
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                worker.RunWorkerAsync();
                // The timer runs on the UI thread, so the form is created there and not on the
                // worker thread.
                monitortimer.Tick -= new EventHandler(monitortimer_Tick);
                // Together with the removal just above, this leaves one Tick handler however often
                // Execute runs.
                monitortimer.Tick += new EventHandler(monitortimer_Tick);
                monitortimer.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The Windows Forms timer ticks every 100 ms by default, so the form opens on the first
        /// tick after the worker has set isShow.
        /// </summary>
        private void monitortimer_Tick(object sender, EventArgs e)
        {
            if (isShow)
            {
                monitortimer.Stop();
                isShow = false;
                // The second argument is built as "lon,lat", for example "116.4,39.9".
                nwpFrmTimeSerial f = new nwpFrmTimeSerial(param, Global_CM.lon.ToString() + "," + Global_CM.lat.ToString());
                // The form is shown only if it was not already disposed during construction.
                if (!f.IsDisposed)
                {
                    f.Show();
                    f.TopLevel = true;
                    f.TopMost = true;
                }
                StatusMessageHelper.ShowMessage("");
            }
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            StatusMessageHelper.ShowMessage("数据读取中……");
            isShow = true; 
        }
        #endregion

        #region 私有方法
        private void GLPainterCtrl_MouseDown(object sender, MouseEventArgs e)
        {
            GlobalRes.currentGraphics.Map.RevScrTY(e.X, e.Y, ref Global_CM.lon, ref Global_CM.lat);
        }
        #endregion
    }
}
