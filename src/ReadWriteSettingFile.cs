/*
 * Loads and saves user settings as an XML file in the user's application-data folder. Values are
 * copied into Option and into this class's window-size and ask-window fields. ReadSetting scans
 * element names and parses each known one, replacing out-of-range volumes or a malformed window
 * size with defaults; when no file exists it sets AskWindowSize and writes a new file from the
 * current values. WriteSetting overwrites the whole file with every setting under the same element
 * names that ReadSetting looks for.
 */
using System;
using System.Text;
using umw;
using System.Xml;
using System.IO;

namespace FENNOVEL
{
    static class ReadWriteSettingFile
    {
        /// <summary>
        /// Default size, used until a settings file supplies another.
        /// </summary>
        public static Point2D WindowSize = new Point2D(640, 480);
        /// <summary>
        /// The folder is built with a backslash while file names are appended with a forward slash;
        /// Windows accepts both separators.
        /// </summary>
        public static string SettingFileDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\LANLETIX BOX";
        public static bool AskWindowSize;
        public static void ReadSetting()
        {
            string FilePath = SettingFileDirectory + "/Setting.xml";
            if (File.Exists(FilePath))
            {
                FileStream fileStream = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
                XmlTextReader xmlTextReader = new XmlTextReader(fileStream);
                // With a null resolver, external resources that the file references are not
                // fetched.
                xmlTextReader.XmlResolver = null;
                while (xmlTextReader.Read())
                {
                    // MoveToContent skips whitespace, comments and processing instructions, so the
                    // element check sees the next real node.
                    xmlTextReader.MoveToContent();
                    if (xmlTextReader.NodeType == XmlNodeType.Element)
                    {
                        switch (xmlTextReader.LocalName)
                        {
                            case "MaxBGM":
                                {
                                    // float.Parse here and ToString in WriteSetting both use the
                                    // current culture. A value that cannot be parsed throws out of
                                    // ReadSetting.
                                    float f = float.Parse(xmlTextReader.ReadString());
                                    // Values from 0 to 100 are accepted; anything else, such as
                                    // 150, becomes 40.
                                    if (f < 0f || f > 100f)
                                        f = 40f;
                                    Option.MaxBGMVolume = f;
                                    break;
                                }
                            case "MaxSE":
                                {
                                    float f = float.Parse(xmlTextReader.ReadString());
                                    // Values from 0 to 1 are accepted; anything else becomes 0.4.
                                    if (f < 0f || f > 1f)
                                        f = 0.4f;
                                    Option.MaxSEVolume = f;
                                    break;
                                }
                            case "JoyStickID":
                                {
                                    // The joystick ID and button numbers are stored without a
                                    // range check.
                                    int ff = int.Parse(xmlTextReader.ReadString());
                                    Option.JoyPadKeySet.JoyStickID = ff;
                                    break;
                                }
                            case "JumpKey":
                                {
                                    int ff = int.Parse(xmlTextReader.ReadString());
                                    Option.JoyPadKeySet.JumpKey = ff;
                                    break;
                                }
                            case "AttackKey":
                                {
                                    int ff = int.Parse(xmlTextReader.ReadString());
                                    Option.JoyPadKeySet.AttackKey = ff;
                                    break;
                                }
                            case "PauseKey":
                                {
                                    int ff = int.Parse(xmlTextReader.ReadString());
                                    Option.JoyPadKeySet.PauseKey = ff;
                                    break;
                                }
                            case "CameraKey":
                                {
                                    int ff = int.Parse(xmlTextReader.ReadString());
                                    Option.JoyPadKeySet.CameraKey = ff;
                                    break;
                                }
                            case "AskWindow":
                                {
                                    int f = int.Parse(xmlTextReader.ReadString());
                                    // Only exactly 1 turns asking on; any other integer turns it
                                    // off.
                                    if (f == 1)
                                        AskWindowSize = true;
                                    else
                                        AskWindowSize = false;
                                    break;
                                }
                            case "WindowSize":
                                {
                                    // Expects "width height" separated by one space, as
                                    // WriteSetting writes it. "800 600" gives (800, 600), while
                                    // "800x600" splits into one part and falls back to 640×480.
                                    string[] size = xmlTextReader.ReadString().Split(' ');
                                    if (size.Length == 2)
                                        ReadWriteSettingFile.WindowSize = new Point2D(int.Parse(size[0]), int.Parse(size[1]));
                                    else
                                        ReadWriteSettingFile.WindowSize = new Point2D(640, 480);
                                }
                                break;

                        }
                    }
                }
                xmlTextReader.Close();
                fileStream.Close();
            }
            else
            {
                // When the file is missing, the player is asked for a window size and a file with
                // the current values is created.
                AskWindowSize = true;
                WriteSetting();
            }
        }
        public static void WriteSetting()
        {
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(SettingFileDirectory);
            // FileMode.Create truncates any existing settings file.
            FileStream fileStream = new FileStream(SettingFileDirectory + "/Setting.xml", FileMode.Create, FileAccess.Write);
            // WriteStartDocument records this encoding in the XML declaration.
            XmlTextWriter xtw = new XmlTextWriter(fileStream, System.Text.Encoding.GetEncoding("EUC-JP"));
            xtw.WriteStartDocument();
            xtw.WriteStartElement("Setting");
            xtw.WriteElementString("MaxBGM", Option.MaxBGMVolume.ToString());
            xtw.WriteElementString("MaxSE", Option.MaxSEVolume.ToString());
            xtw.WriteElementString("JoyStickID", Option.JoyPadKeySet.JoyStickID.ToString());
            xtw.WriteElementString("JumpKey", string.Format("{0}", Option.JoyPadKeySet.JumpKey));
            xtw.WriteElementString("AttackKey", string.Format("{0}", Option.JoyPadKeySet.AttackKey));
            xtw.WriteElementString("PauseKey", string.Format("{0}", Option.JoyPadKeySet.PauseKey));
            xtw.WriteElementString("CameraKey", string.Format("{0}", Option.JoyPadKeySet.CameraKey));
            xtw.WriteElementString("WindowSize", string.Format("{0} {1}",WindowSize.X,WindowSize.Y));
            // Written as 1 or 0, because ReadSetting treats only 1 as true.
            if(AskWindowSize)
                xtw.WriteElementString("AskWindow","1");
            else
                xtw.WriteElementString("AskWindow","0");
            xtw.WriteEndElement();
            xtw.WriteEndDocument();
            xtw.Flush();
            // Closing the writer also closes the underlying FileStream.
            xtw.Close();
        }
    }
}
