// Stand-in for the host workstation's add-in API: the command base class, the message box and
// status bar services, the workspace with its active view, and the main map view. The host
// program itself is not here; these plain versions let the commands run in the example.
using System;
using System.Windows.Forms;
using Micaps.Base.Gui;
using renvofen.micaps3;

namespace Micaps.Core
{
    /// <summary>
    /// A command of the map's context menu: the host calls CanExecute, then Execute.
    /// </summary>
    public abstract class AbstractCommand
    {
        public abstract bool CanExecute(object arg);

        public abstract void Execute(object arg);
    }

    /// <summary>
    /// The host's message box.
    /// </summary>
    public static class MessageService
    {
        public static void ShowMessage(string message)
        {
            MessageBox.Show(message);
        }
    }
}

namespace Micaps.Base
{
    /// <summary>
    /// The host's one workspace.
    /// </summary>
    public static class WorkspaceSingleton
    {
        public static readonly Workspace Workspace = new Workspace();
    }

    /// <summary>
    /// Holds the view the user works in; null when none is active.
    /// </summary>
    public class Workspace
    {
        public object ActiveViewContent { get; set; }
    }
}

namespace Micaps.Base.Gui
{
    /// <summary>
    /// A view that draws a picture.
    /// </summary>
    public interface IRenderView
    {
    }

    /// <summary>
    /// The host's status bar; the stand-in writes the text to standard output.
    /// </summary>
    public static class StatusMessageHelper
    {
        public static void ShowMessage(string message)
        {
            Console.WriteLine(message);
        }
    }
}

namespace Micaps.AddIn.MainView
{
    /// <summary>
    /// The main map view of the workstation.
    /// </summary>
    public interface IMicapsMainView : IRenderView
    {
        C_Map Map { get; }
    }

    /// <summary>
    /// The stand-in main map view: one map with its drawing widget.
    /// </summary>
    public class MainView : IMicapsMainView
    {
        private readonly C_Map map = new C_Map();

        public C_Map Map
        {
            get { return map; }
        }
    }
}
