using System;
using Micaps.Core;
using Micaps.AddIn.MainView;
using Micaps.Base;
using Micaps.Base.Gui;
using System.ComponentModel;
using System.Windows.Forms;

namespace ContextMenu
{
    /// <summary>
    /// Opens a myTlogp for the last clicked map point. Clicks update the shared Global_CM
    /// coordinates through the mouse-down hook attached in the constructor. Execute starts a worker
    /// that posts a status message and sets isShow, then starts a UI-thread timer. The timer waits
    /// for that flag, stops itself, clears the flag and constructs the myTlogp with the
    /// coordinates.
    /// </summary>
    public class TlogpCommand : AbstractCommand
    {
        #region 字段
        private System.Windows.Forms.Timer monitortimer = new System.Windows.Forms.Timer();
        private bool isShow = false;
        #endregion

        #region 构造/析构函数
        public TlogpCommand()
        {
            IRenderView tempView = WorkspaceSingleton.Workspace.ActiveViewContent as IRenderView;
            IMicapsMainView mapView = tempView as IMicapsMainView;
            // The hook is attached only if a main map view is active when the command is
            // constructed.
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
                // Coordinates still at their initial 0,0 mean no click has been recorded, so
                // nothing is started.
                if (Global_CM.lon == 0 && Global_CM.lat == 0) return;
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                worker.RunWorkerAsync();
                // Removing before adding keeps a single Tick handler however often Execute runs.
                monitortimer.Tick -= new EventHandler(monitortimer_Tick);
                monitortimer.Tick += new EventHandler(monitortimer_Tick);
                monitortimer.Start();
            }
            catch 
            { 
            }
        }

        private void monitortimer_Tick(object sender, EventArgs e)
        {
            if (isShow)
            {
                monitortimer.Stop();
                isShow = false;
                // Only the construction matters here; the new object is not kept by this command.
                new renvofen.micaps3.myTlogp(Global_CM.lon, Global_CM.lat);
                StatusMessageHelper.ShowMessage("");
            }
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            StatusMessageHelper.ShowMessage("数据读取中……");
            // The timer reads this flag on the UI thread and does the work there.
            isShow = true;
        }
        #endregion

        #region 私有方法
        private void GLPainterCtrl_MouseDown(object sender, MouseEventArgs e)
        {
            renvofen.micaps3.GlobalRes.currentGraphics.Map.RevScrTY(e.X, e.Y, ref Global_CM.lon, ref Global_CM.lat);
        }
        #endregion
    }
}
