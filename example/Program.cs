using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Micaps.AddIn.MainView;
using Micaps.Base;
using Micaps.Core;
using renvofen.micaps3;

namespace ContextMenu.Example
{
    /// <summary>
    /// Does the host's part: a main window with the map view, the station table, and the five
    /// commands in the map's right-click menu.
    /// Arguments: stations file (number lon lat a line), model name, optional language.
    /// </summary>
    public static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            if (args.Length > 2)
            {
                GlobalRes.language = args[2];
            }
            Application.Run(CreateMainWindow(File.ReadAllLines(args[0]), args[1]));
        }

        /// <summary>
        /// Makes the map view active and loads the stations before the commands are created, since
        /// their constructors hook the map's mouse press.
        /// </summary>
        public static Form CreateMainWindow(string[] stationLines, string modelName)
        {
            MainView view = new MainView();
            Control map = view.Map.ViewWidget.GLPainterCtrl;
            Form window = new Form { Text = "Map", ClientSize = new Size(700, 400) };
            window.Controls.Add(map);
            WorkspaceSingleton.Workspace.ActiveViewContent = view;
            GlobalRes.currentGraphics.Map = view.Map;
            GlobalRes.globalStaInfo = stationLines
                .Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Where(fields => fields.Length == 3)
                .Select(fields => new StaInfo
                {
                    staNo = fields[0],
                    lon = float.Parse(fields[1], CultureInfo.InvariantCulture),
                    lat = float.Parse(fields[2], CultureInfo.InvariantCulture)
                })
                .ToArray();
            map.ContextMenuStrip = new ContextMenuStrip();
            AddCommand(map.ContextMenuStrip, "Model time series", "ModeCommand", modelName);
            AddCommand(map.ContextMenuStrip, "Nearest station chart", "OneDimensionalChartCommand", null);
            AddCommand(map.ContextMenuStrip, "Sounding diagram", "TlogpCommand", null);
            AddCommand(map.ContextMenuStrip, "Save picture...", "SavePictureCommand", null);
            AddCommand(map.ContextMenuStrip, "Copy picture", "SavePictureToClipBoardCommand", null);
            return window;
        }

        /// <summary>
        /// Creates the command by its class name, as the host loads add-in commands.
        /// </summary>
        private static void AddCommand(ContextMenuStrip menu, string text, string className, object arg)
        {
            Type type = typeof(ModeCommand).Assembly.GetType("ContextMenu." + className);
            AbstractCommand command = (AbstractCommand)Activator.CreateInstance(type);
            menu.Items.Add(text, null, (sender, e) =>
            {
                if (command.CanExecute(arg))
                {
                    command.Execute(arg);
                }
            });
        }
    }
}
