/*
 * Drives the example's map context menu end to end: each test builds the main window from a
 * station list, simulates a right-button press on the map, clicks a menu item by index, then
 * checks the forms, files, clipboard or dialog text that result. Save dialogs and message boxes
 * are modal, so WinForms timers started before the click answer them. Tests share static state
 * (pressed point, language, workspace view, clipboard, open forms), so parallel runs are off, the
 * constructor resets point and language, and Dispose closes every form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ContextMenu.Example;
using DemoApp;
using Micaps.Base;
using ModeTimeSerial;
using renvofen.micaps3;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ContextMenu.Tests
{
    /// <summary>
    /// Each command as the example joins it: a press on the map, then the command's menu item.
    /// The map is 700 x 400 pixels over 70..140 E and 55..15 N, so pixel (350, 200) is 105,35.
    /// </summary>
    public class CommandTests : IDisposable
    {
        /// <summary>
        /// A fresh temp folder per test instance; only the save command creates it, and Dispose
        /// deletes it recursively.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private Control map;
        /// <summary>
        /// The first filter entry of the last save dialog that Answer handled.
        /// </summary>
        private string dialogFilter;

        public CommandTests()
        {
            // Zeroing the shared point means no earlier press carries over, so
            // OpensOnlyAfterAPress can expect nothing to open before its own press.
            Global_CM.lon = Global_CM.lat = 0;
            // Undoes the language switch made by the filter test so it cannot leak into later
            // tests.
            GlobalRes.language = "";
            ShowMap("1 100 30", "2 105 36", "3 110 40");
        }

        public void Dispose()
        {
            // ToArray takes a snapshot, because disposing a form removes it from OpenForms during
            // the loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                form.Dispose();
            }
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        #region 测试
        [Fact]
        public void ModelTimeSeriesOpensTopmostForThePressedPointOnly()
        {
            nwpFrmTimeSerial window = OpensOnlyAfterAPress<nwpFrmTimeSerial>(0);
            Assert.Equal("T639 105,35", window.Text);
            Assert.True(window.TopMost);
        }

        [Fact]
        public void ChartOpensForTheNearestStationTheFirstOnATieAndNoneForANonIntegerNumber()
        {
            // From 105,35 station 2 at 105,36 is 1 degree away, while stations 1 and 3 are both
            // about 7.07 away.
            Press(350, 200);
            Click(1);
            Assert.Equal("2", Open<Form1>().Text);
            Open<Form1>().Dispose();

            // Stations 7 and 8 are both 5 degrees from 105,35 and station 9 is 15 away, so the tie
            // goes to 7, which is listed first.
            ShowMap("7 100 35", "8 110 35", "9 105 20");
            Press(350, 200);
            Click(1);
            Assert.Equal("7", Open<Form1>().Text);
            Open<Form1>().Dispose();

            // The station number X1 is not an integer, so no chart may open.
            ShowMap("X1 105 35");
            Press(350, 200);
            Click(1);
            Assert.Null(Open<Form1>());
        }

        [Fact]
        public void SavePictureWritesTheFormatItsExtensionNamesIntoANewFolder()
        {
            // The "new" subfolder does not exist yet, so the command must create it.
            string file = Path.Combine(folder, "new", "map.bmp");
            Answer(file, "Save");
            Click(3);
            using (Bitmap saved = new Bitmap(file))
            {
                Assert.Equal(ImageFormat.Bmp, saved.RawFormat);
            }

            Answer(Path.Combine(folder, "map.xyz"), "Save");
            Click(3);
            Assert.False(File.Exists(Path.Combine(folder, "map.xyz")));

            // With no active view, saving must show a message instead of writing a file.
            WorkspaceSingleton.Workspace.ActiveViewContent = null;
            Answer(Path.Combine(folder, "map.png"), "Save");
            Assert.True(ClosesAMessage(() => Click(3)));
        }

        [Fact]
        public void SavePictureCancelledWritesNothingAndItsFilterFollowsTheLanguage()
        {
            Answer(Path.Combine(folder, "map.png"), "Cancel");
            Click(3);
            Assert.Equal("PNG(*.PNG)", dialogFilter);

            GlobalRes.language = "中文";
            Answer(Path.Combine(folder, "map.png"), "Cancel");
            Click(3);
            Assert.Equal("PNG文件(*.PNG)", dialogFilter);
            // A cancelled save never creates the temp folder.
            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void CopyPicturePutsTheMapOnTheClipboardOnlyWithAnActiveView()
        {
            // Kept so the view can be put back for the second half.
            object view = WorkspaceSingleton.Workspace.ActiveViewContent;
            Clipboard.Clear();
            WorkspaceSingleton.Workspace.ActiveViewContent = null;
            Click(4);
            Assert.False(Clipboard.ContainsImage());

            WorkspaceSingleton.Workspace.ActiveViewContent = view;
            Click(4);
            Assert.True(Clipboard.ContainsImage());
        }

        [Fact]
        public void SoundingOpensForThePressedPointOnly()
        {
            Assert.Equal("105,35", OpensOnlyAfterAPress<myTlogp>(2).Text);
        }
        #endregion

        #region 辅助方法
        private void ShowMap(params string[] stations)
        {
            Form window = Program.CreateMainWindow(stations, "T639");
            window.Show();
            // The map is taken to be the window's first child control.
            map = window.Controls[0];
        }

        private void Press(int x, int y)
        {
            // OnMouseDown is protected, so reflection calls it; it raises MouseDown just as a real
            // right-button press at that pixel would.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(map, new object[] { new MouseEventArgs(MouseButtons.Right, 1, x, y, 0) });
        }

        private void Click(int item)
        {
            // PerformClick runs the item's handlers without showing the menu; indices are 0 time
            // series, 1 chart, 2 sounding, 3 save, 4 copy.
            map.ContextMenuStrip.Items[item].PerformClick();
        }

        private T OpensOnlyAfterAPress<T>(int item) where T : Form
        {
            Click(item);
            // The full 2 seconds must pass with no window of type T open.
            Assert.False(WaitFor(() => Open<T>() != null, 2));
            Press(350, 200);
            Click(item);
            Assert.True(WaitFor(() => Open<T>() != null, 30));
            return Open<T>();
        }

        private static T Open<T>() where T : Form
        {
            // Disposed forms are skipped, so a window closed earlier in the test is not found
            // again.
            return Application.OpenForms.OfType<T>().FirstOrDefault(form => !form.IsDisposed);
        }

        private static bool WaitFor(Func<bool> condition, int seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed.TotalSeconds < seconds)
            {
                // DoEvents pumps pending messages so forms opened by the click can finish loading
                // while the loop waits.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // Checks once more, so a condition that becomes true right at the deadline still
            // counts.
            return condition();
        }

        /// <summary>
        /// Answers the next save dialog as a user would: types the name, then clicks the button.
        /// </summary>
        private void Answer(string fileName, string button)
        {
            // A WinForms timer ticks on the UI thread, so it still fires inside the modal dialog's
            // message loop while Click is blocked.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(form => Find<Button>(form, button) != null);
                if (dialog != null)
                {
                    // The timer is disposed first so it cannot tick again and find the same dialog
                    // a second time.
                    timer.Dispose();
                    ComboBox[] boxes = Descendants(dialog).OfType<ComboBox>().ToArray();
                    // The editable combo box holds the file name and the drop-down list holds the
                    // filters.
                    boxes.First(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                    dialogFilter = boxes.First(box => box.DropDownStyle == ComboBoxStyle.DropDownList).Items[0].ToString();
                    Find<Button>(dialog, button).PerformClick();
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Runs the action, clicking OK on any message box it shows; tells whether one was shown.
        /// </summary>
        private static bool ClosesAMessage(Action action)
        {
            bool shown = false;
            // The timer must run before action, because action does not return until the message
            // box is closed.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += (sender, e) =>
                {
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(form => Find<Button>(form, "OK") != null);
                    if (box != null)
                    {
                        shown = true;
                        Find<Button>(box, "OK").PerformClick();
                    }
                };
                timer.Start();
                action();
            }
            return shown;
        }

        private static IEnumerable<Control> Descendants(Control parent)
        {
            // Pre-order and recursive: each child comes just before all of its own descendants.
            return parent.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Descendants(child)));
        }

        private static T Find<T>(Control parent, string text) where T : Control
        {
            return Descendants(parent).OfType<T>().FirstOrDefault(control => control.Text == text);
        }
        #endregion
    }
}
