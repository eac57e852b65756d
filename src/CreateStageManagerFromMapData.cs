/*
 * Builds a StageManagerScene from a per-stage root XML file that lists the stage's maps.
 * CreateStageManagerScene calls LoadMapXML, which reads the XML once from start to end. Every ID
 * element starts a new MapData, and the elements after it fill that entry until the next ID. The
 * entries are then sorted by ID with MapDataCompare. The StageName text is copied into each map
 * that starts after it, and the first sorted entry's name becomes the scene's title.
 * CreateDebugStage follows the same route from a fixed example folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using umw;
using System.Xml;
using System.IO;

namespace FENNOVEL
{
    static class CreateStageManagerFromMapData
    {
        /// <summary>
        /// Reads loadMapXML[0], so the root file must list at least one map; an empty result throws
        /// before any scene is made. The title comes from the map with the lowest ID after sorting.
        /// </summary>
        public static StageManagerScene CreateStageManagerScene(int World,int Stage,Common.WorldList thisWorld, Common.StageList thisStage,bool TimeAttack = false)
        {
            MapData[] loadMapXML = LoadMapXML(World, Stage);
            return new StageManagerScene(loadMapXML[0].StageName, loadMapXML, thisWorld, thisStage, TimeAttack);
        }
        private static MapData[] LoadMapXML(int WorldID,int StageID)
        {
            // Stage 6 reads the files stored under stage number 7, both for the folder and for
            // every file name built below.
            if (StageID == 6){ StageID = 7; }
            List<MapData> list = new List<MapData>();
        
            // For World 2 and Stage 3 this gives the folder "stage/2/3/" and the root file
            // "2_3Root.xml".
            string Path = "stage/" + WorldID.ToString() + "/"+StageID.ToString()+"/";
        
            string FileName = WorldID.ToString() + "_" + StageID.ToString() + "Root.xml";


            XmlTextReader reader = new XmlTextReader(umw.FileManager.OpenRead(Path+FileName));
            // With no resolver, the reader does not fetch external entities or DTDs that the file
            // refers to.
            reader.XmlResolver = null;

            MapData current = null;
            // Holds the last StageName seen; a map gets it only if StageName comes before that
            // map's ID, otherwise the map keeps the empty string.
            string stageName = "";

            using (reader)
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {


                    string name = reader.LocalName;

                    switch (name)
                    {

                        case "StageName":
                            stageName = reader.ReadString();
                            break;
                        // An ID closes the map being built and opens the next one, so each map's
                        // fields must follow its own ID; fields written before the first ID have
                        // no entry to go into.
                        case "ID":
                            if (current != null)
                            {
                                list.Add(current);
                            }

                            current = new MapData();

                            // int.Parse throws on text that is not a number, which stops the whole
                            // load; Width and Height below behave the same way.
                            current.ID = int.Parse(reader.ReadString());
                            current.StageName = stageName;
                            // Per-map data files share the folder and the World_Stage prefix; ID 4
                            // in stage 2-3 gives "stage/2/3/2_3_4Map.dat" and
                            // "stage/2/3/2_3_4Enemy.dat".
                            current.MapDataFilePath = Path + String.Format("{0}_{1}_{2}Map.dat",WorldID,StageID, current.ID); ;
                            current.ObjectDataFilePath = Path + String.Format("{0}_{1}_{2}Enemy.dat",WorldID ,StageID, current.ID);

                            break;

                        case "MapName":
                            current.AreaName = reader.ReadString();

                            break;

                        case "Bgm":
                            current.BGM = reader.ReadString();

                            break;

                        case "Width":
                            current.Width = int.Parse(reader.ReadString());

                            break;
                        case "Height":
                            current.Height = int.Parse(reader.ReadString());

                            break;

                        case "SubParameter":
                            current.SubParameter = reader.ReadString();
                            break;
                    }
                }

            }


            // The last map has no later ID to add it to the list, so it is added here once the
            // reader reaches the end.
            if (current != null)
            {
                list.Add(current);
            }


            MapDataCompare comp = new  MapDataCompare();

            MapData[] MapDatas = list.ToArray();
            // Sorts by ascending ID whatever the order in the file; Array.Sort is not stable, so
            // maps that share an ID come out in no guaranteed order.
            Array.Sort(MapDatas,comp);

            return MapDatas;
        }

        /// <summary>
        /// Same parse as LoadMapXML, but it always reads the example folder and gives data files
        /// the fixed "1_1_" prefix; ID 2 becomes "stage/example/1_1_2Map.dat".
        /// </summary>
        private static MapData[] LoadMapXMLDebug()
        {
            List<MapData> list = new List<MapData>();

            string Path = "stage/example/";

            string FileName = "1_1Root.xml";


            XmlTextReader reader = new XmlTextReader(umw.FileManager.OpenRead(Path + FileName));
            reader.XmlResolver = null;

            MapData current = null;
            string stageName = "";

            using (reader)
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {


                    string name = reader.LocalName;

                    switch (name)
                    {

                        case "StageName":
                            stageName = reader.ReadString();
                            break;
                        case "ID":
                            if (current != null)
                            {
                                list.Add(current);
                            }

                            current = new MapData();

                            current.ID = int.Parse(reader.ReadString());
                            current.StageName = stageName;
                            current.MapDataFilePath = (Path + String.Format("1_1_{0}Map.dat", current.ID));
                            current.ObjectDataFilePath = (Path + String.Format("1_1_{0}Enemy.dat", current.ID));

                            break;

                        case "MapName":
                            current.AreaName = reader.ReadString();

                            break;

                        case "Bgm":
                            current.BGM = reader.ReadString();

                            break;

                        case "Width":
                            current.Width = int.Parse(reader.ReadString());

                            break;
                        case "Height":
                            current.Height = int.Parse(reader.ReadString());

                            break;

                        case "SubParameter":
                            current.SubParameter = reader.ReadString();
                            break;
                    }
                }

            }


            if (current != null)
            {
                list.Add(current);
            }


            MapDataCompare comp = new MapDataCompare();

            MapData[] MapDatas = list.ToArray();
            Array.Sort(MapDatas, comp);

            return MapDatas;
        }


        /// <summary>
        /// Puts the example maps in a scene titled "DebugStage" under the Debug world and StageEX2,
        /// so the StageName read from the file is not used as the title.
        /// </summary>
        public static StageManagerScene CreateDebugStage()
        {
            MapData[] loadMapXMLData = LoadMapXMLDebug();
            return new StageManagerScene("DebugStage",loadMapXMLData,Common.WorldList.Debug, Common.StageList.StageEX2);
        }
    }

    /// <summary>
    /// Orders MapData by ascending ID for Array.Sort; both arguments are cast to MapData, so any
    /// other object type throws InvalidCastException.
    /// </summary>
    class MapDataCompare : System.Collections.IComparer
    {

        public int Compare(object x, object y)
        {
            
                MapData MDx = (MapData)x;
                MapData MDy = (MapData)y;

                // IDs are compared rather than subtracted, so extreme values such as int.MinValue
                // cannot overflow the result.
                if (MDx.ID > MDy.ID)
                {
                    return 1;
                }
                else if (MDx.ID < MDy.ID)
                {
                    return -1;
                }
                return 0;
        }
    }
    /// <summary>
    /// Plain container for one map entry from the root XML; fields missing from the file keep their
    /// defaults, 0 or null.
    /// </summary>
    class MapData
    {
        public int ID;
        public string StageName;
        public string AreaName;
        public string BGM;
        public int Width;
        public int Height;
        public string SubParameter;
        public string MapDataFilePath;
        public string ObjectDataFilePath;
    }
}
