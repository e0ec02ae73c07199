/*
 * Saves the current map view as an image file. The file is either named through a save dialog or
 * auto-numbered in the configured image folder. SavePictures asks for a name, and savePicture
 * resolves the target path and picks the image format from the extension. GetCurrentPicture
 * repaints the view and captures it as a bitmap. Exceptions that reach Execute are shown as a
 * message unless GlobalRes.noMessageBox is set.
 */
using System;
using System.Windows.Forms;
using Micaps.Core;
using System.Drawing;
using System.IO;
using Micaps.AddIn.MainView;
using Micaps.Base;
using Micaps.Base.Gui;

namespace ContextMenu
{
    public class SavePictureCommand : AbstractCommand
    {
        public override bool CanExecute(object arg)
        {
            return true;
        }

        public override void Execute(object arg)
        {
            try
            {
                SavePictures();
            }
            catch (Exception ex)
            {
                if (!renvofen.micaps3.GlobalRes.noMessageBox)
                    MessageService.ShowMessage(ex.Message);
            }
        }

        private void SavePictures()
        {
            SaveFileDialog dlgSaveFile = new SaveFileDialog();
            // The filter labels are localized when the configured language equals "中文"; both
            // variants offer the same four types.
            if (renvofen.micaps3.GlobalRes.language == "中文")
            {
                dlgSaveFile.Filter = "PNG文件(*.PNG)|*.Png|GIF文件(*.gif)|*.gif|BMP文件(*.BMP)|*.bmp|JPEG文件(*.JPEG;*.JPG)|*.JPEG;*.JPG";
            }
            else
            {
                dlgSaveFile.Filter = "PNG(*.PNG)|*.Png|GIF(*.gif)|*.gif|BMP(*.BMP)|*.bmp|JPEG(*.JPEG;*.JPG)|*.JPEG;*.JPG";
            }
            if (dlgSaveFile.ShowDialog() == DialogResult.OK)
            {
                savePicture(dlgSaveFile.FileName);
            }
            if (renvofen.micaps3.GlobalRes.language == "中文")
            {
                dlgSaveFile.Filter = "所有文件(*.*)|*.*";
            }
            else
            {
                dlgSaveFile.Filter = "All Files(*.*)|*.*";
            }
        }

        /// <summary>
        /// A null name selects auto-numbering in saveImagePath; any other name is used as given,
        /// after its folder is created if needed.
        /// </summary>
        private void savePicture(string saveFileName)
        {
            string picSaveFileName;
            int fileNum = 0;
            if (saveFileName == null)
            {
                // A missing configured folder is reported and replaced by C:\ in GlobalRes. The
                // replacement stays for later saves in this session.
                if (!Directory.Exists(renvofen.micaps3.GlobalRes.saveImagePath))
                {
                    if (renvofen.micaps3.GlobalRes.language == "中文")
                    {
                        MessageService.ShowMessage("图片保存目录不存在，请修改配置文件set.ini，图片保存在C:\\");
                    }
                    else
                    {
                        MessageService.ShowMessage("Save directory is not exists. Please check set.ini. Image was saved C:\\");
                    }
                    renvofen.micaps3.GlobalRes.saveImagePath = "C:\\";
                }
                // Windows matches file names without regard to case, so "m3_*" also finds the
                // "M3_" files written below.
                string[] files = Directory.GetFiles(renvofen.micaps3.GlobalRes.saveImagePath, "m3_*");
                if (files.Length < 1)
                    fileNum = -1;
                else
                {
                    string sMaxFile = files[0];
                    for (int i = 1; i < files.Length; i++)
                    {
                        if (string.Compare(sMaxFile, files[i]) < 0)
                            sMaxFile = files[i];
                    }
                    // Takes the five characters before a four-character extension. For
                    // "C:\pics\M3_00042.png" that is "00042", so the next file becomes
                    // M3_00043.png. An empty folder gives -1, so the first file is M3_00000.png.
                    string sFileNum = sMaxFile.Substring(sMaxFile.Length - 9, 5);

                    try
                    {
                        fileNum = System.Convert.ToInt32(sFileNum);
                    }
                    catch (Exception ex)
                    {
                        if (!renvofen.micaps3.GlobalRes.noMessageBox)
                            Micaps.Core.MessageService.ShowMessage(ex.ToString());
                        // If the digits cannot be parsed, the count of matching files is used as
                        // the last number instead.
                        fileNum = files.Length;
                    }
                }
                string sNum = (fileNum + 1).ToString("D5");
                picSaveFileName = renvofen.micaps3.GlobalRes.saveImagePath + "\\M3_" + sNum + ".png";
            }
            else
            {
                // The caller's spelling is kept for saving; the slash-normalized copy is used only
                // to find the folder.
                picSaveFileName = saveFileName;
                saveFileName = saveFileName.Replace("/", "\\");
                try
                {
                    // A name without any backslash makes LastIndexOf return -1, so Substring
                    // throws. The outer empty catch then skips folder creation and the save still
                    // goes ahead.
                    string path = saveFileName.Substring(0, saveFileName.LastIndexOf('\\'));
                    if (!Directory.Exists(path))
                    {
                        try
                        {
                            Directory.CreateDirectory(path);
                        }
                        catch
                        {
                            if (!renvofen.micaps3.GlobalRes.noMessageBox)
                                MessageService.ShowMessage("Can not create directory");
                            // If the folder cannot be created, nothing is saved.
                            return;
                        }
                    }
                }
                catch
                {
                }
            }
            Bitmap img = GetCurrentPicture();
            // The format comes from the text after the last dot, ignoring case. A dotted name with
            // an extension outside this list, such as "map.txt", writes no file. A name with no
            // dot is saved as PNG.
            string[] s = picSaveFileName.Split(new char[] { '.' });
            if (s.Length >= 2)
            {
                string type = s[s.Length - 1].ToUpper();
                if (type == "BMP")
                {
                    img.Save(picSaveFileName, System.Drawing.Imaging.ImageFormat.Bmp);
                }
                else if (type == "JPG" || type == "JPEG")
                {
                    img.Save(picSaveFileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                }
                else if (type == "GIF")
                {
                    img.Save(picSaveFileName, System.Drawing.Imaging.ImageFormat.Gif);
                }
                else if (type == "WMF")
                {
                    img.Save(picSaveFileName, System.Drawing.Imaging.ImageFormat.Wmf);
                }
                else if (type == "EMF")
                {
                    img.Save(picSaveFileName, System.Drawing.Imaging.ImageFormat.Emf);
                }
                else if (type == "TIF" || type == "TIFF")
                {
                    img.Save(picSaveFileName, System.Drawing.Imaging.ImageFormat.Tiff);
                }
                else if (type == "PNG")
                {
                    img.Save(picSaveFileName, System.Drawing.Imaging.ImageFormat.Png);
                }
            }
            else
            {
                img.Save(picSaveFileName, System.Drawing.Imaging.ImageFormat.Png);
            }
            // The captured bitmap is disposed here whichever branch ran, including when no file
            // was written.
            img.Dispose();
        }

        private Bitmap GetCurrentPicture()
        {
            // If the active view is not a main map view, mapView is null and the next line throws.
            // Execute then reports the exception.
            IRenderView tempView = WorkspaceSingleton.Workspace.ActiveViewContent as IRenderView;
            IMicapsMainView mapView = tempView as IMicapsMainView;
            renvofen.micaps3.C_View m_View = mapView.Map.ViewWidget;
            // Repainting first makes the capture match the current view state.
            m_View.RefreshPainter();
            return m_View.MakeViewAreaBitmap();
        }
    }
}
