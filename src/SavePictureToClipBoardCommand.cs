/*
 * Copies the current map view to the clipboard as a bitmap. It uses the same repaint-then-capture
 * step as SavePictureCommand. Any failure, including an active view that is not a main map view,
 * is swallowed silently by Execute.
 */
using Micaps.Core;
using System.Drawing;
using Micaps.AddIn.MainView;
using Micaps.Base;
using System.Windows.Forms;
using renvofen.micaps3;
using Micaps.Base.Gui;

namespace ContextMenu
{
    class SavePictureToClipBoardCommand : AbstractCommand
    {
        public override bool CanExecute(object arg)
        {
            return true;
        }

        public override void Execute(object arg)
        {
            try
            {
                SavePictureToClipBoard();
            }
            catch
            {
            }
        }

        private void SavePictureToClipBoard()
        {
            Bitmap img = GetCurrentPicture();

            Clipboard.SetImage(img);
        }

        private Bitmap GetCurrentPicture()
        {
            IRenderView tempView = WorkspaceSingleton.Workspace.ActiveViewContent as IRenderView;
            IMicapsMainView mapView = tempView as IMicapsMainView;
            C_View m_View = mapView.Map.ViewWidget;
            m_View.RefreshPainter();
            return m_View.MakeViewAreaBitmap();
        }
    }
}
