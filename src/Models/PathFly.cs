/*
 * Writes a recorded flight track plus the current map view into an XmlDocument and reads it back.
 * SaveTrack adds one waypoint element per track_node through insertTrackNode, then one more
 * element with the same name from insertMapView holding zoom, map centre and provider. LoadTrack
 * walks the root's children by position. It turns each child except the last into a track_node and
 * packs the last one's view data into a final track_node, so the loaded list is one longer than
 * the saved track.
 */
using System.Collections.Generic;
using System.Xml;

namespace GCS.Models
{
    public class PathFly
    {
        /// <summary>
        /// Writes list positions 0..Count-1 as IDs, not the nodes' own ID values, and does not save
        /// Act. The view record always comes last, and LoadTrack relies on that.
        /// </summary>
        public static XmlDocument SaveTrack(List<track_node> l_track,double centerLng,double centerLat,double mapZoom,int mapProvider)
        {
            XmlDocument doc = new XmlDocument();
            XmlDeclaration dec=doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            XmlElement root=doc.CreateElement("飞行轨迹");
            doc.AppendChild(dec);
            doc.AppendChild(root);
            for (int i = 0; i < l_track.Count;++i )
            {
                // Pitch comes before roll here to match the parameter order; insertTrackNode then
                // appends roll before pitch.
                insertTrackNode(doc,root,i,l_track[i].Lng,l_track[i].Lat,l_track[i].Heading,l_track[i].Altitude,l_track[i].Pitch,l_track[i].Roll,l_track[i].time);
            }
            insertMapView(doc,root,l_track.Count,centerLng,centerLat,mapZoom,mapProvider);
            return doc;
        }
        /// <summary>
        /// If the root element is missing, SelectSingleNode returns null and reading ChildNodes
        /// throws NullReferenceException. A root with no children gives an empty list.
        /// </summary>
        public static List<track_node> LoadTrack(XmlDocument doc)
        {
            List<track_node> l_track = new List<track_node>();
            XmlNode root = doc.SelectSingleNode("飞行轨迹");
            XmlNodeList l_node = root.ChildNodes;
            int index = 0;
            foreach (XmlNode Node in l_node)
            {
                ++index;
                // After the increment index is 1-based, so this is true for every child except the
                // last. That last child is the view record when SaveTrack wrote the file.
                if (index < l_node.Count)
                {
                    track_node t_node = new track_node();
                    XmlElement n_node = (XmlElement)Node;

                    XmlNodeList l_childNode = n_node.ChildNodes;
                    // Children are read by position, not by name, in the order insertTrackNode
                    // appends them: ID, longitude, latitude, heading, altitude, roll, pitch, time.
                    // Convert and double.ToString both use the current culture, so decimal
                    // separators match only when saving and loading use the same culture.
                    t_node.ID = System.Convert.ToInt32(l_childNode.Item(0).InnerText);
                    t_node.Lng = System.Convert.ToDouble(l_childNode.Item(1).InnerText);
                    t_node.Lat = System.Convert.ToDouble(l_childNode.Item(2).InnerText);
                    t_node.Heading =System.Convert.ToDouble(l_childNode.Item(3).InnerText);
                    t_node.Altitude = System.Convert.ToDouble(l_childNode.Item(4).InnerText);
                    t_node.Roll = System.Convert.ToDouble(l_childNode.Item(5).InnerText);
                    t_node.Pitch = System.Convert.ToDouble(l_childNode.Item(6).InnerText);
                    t_node.time = l_childNode.Item(7).InnerText;
                    l_track.Add(t_node);
                }
                else
                {
                    track_node t_node = new track_node();
                    XmlElement n_node = (XmlElement)Node;
                    XmlNodeList l_childNode = n_node.ChildNodes;
                    // For the view record, ID gets the zoom rounded to the nearest level, Lng and
                    // Lat the map centre, and Heading the provider code.
                    t_node.ID = System.Convert.ToInt32(System.Convert.ToDouble(l_childNode.Item(0).InnerText));
                    t_node.Lng = System.Convert.ToDouble(l_childNode.Item(1).InnerText);
                    t_node.Lat = System.Convert.ToDouble(l_childNode.Item(2).InnerText);
                    // Turns the provider label back into a code. The labels for 0 and 1 map back
                    // to 0 and 1, and anything else, including the label for 2, becomes 2.
                    switch(l_childNode.Item(3).InnerText)
                    {
                        case "谷歌地图":
                            {
                                t_node.Heading = 0;
                            }break;
                        case "必应地图":
                            {
                                t_node.Heading = 1;
                            }break;
                        case "高德地图":
                            {
                                t_node.Heading = 2;
                            }break;
                        default: 
                            {
                                t_node.Heading = 2;
                            }break;
                    }

                    l_track.Add(t_node);
                }
            }
            return l_track;
        }
        /// <summary>
        /// Appends one waypoint element with eight children. They must stay in this order because
        /// LoadTrack reads them by index.
        /// </summary>
        public static void insertTrackNode(XmlDocument doc,XmlElement root,int id, double lng, double lat, double heading, double altitude, double pitch, double roll,string time)
        {
            XmlElement node = doc.CreateElement("航点");
            root.AppendChild(node);

            XmlElement id_node = doc.CreateElement("序号");
            XmlElement lng_node = doc.CreateElement("经度");
            XmlElement lat_node = doc.CreateElement("纬度");
            XmlElement heading_node = doc.CreateElement("方向");
            XmlElement altitude_node = doc.CreateElement("高度");
            XmlElement roll_node = doc.CreateElement("横滚");
            XmlElement pitch_node = doc.CreateElement("俯仰");
            XmlElement time_node=doc.CreateElement("时间");

            id_node.InnerText = id.ToString();
            lng_node.InnerText = lng.ToString();
            lat_node.InnerText = lat.ToString();
            heading_node.InnerText = heading.ToString();
            altitude_node.InnerText = altitude.ToString();
            roll_node.InnerText = roll.ToString();
            pitch_node.InnerText = pitch.ToString();
            time_node.InnerText=time;

            // Roll goes in before pitch, matching LoadTrack, which reads index 5 as Roll and index
            // 6 as Pitch.
            node.AppendChild(id_node);
            node.AppendChild(lng_node);
            node.AppendChild(lat_node);
            node.AppendChild(heading_node);
            node.AppendChild(altitude_node);
            node.AppendChild(roll_node);
            node.AppendChild(pitch_node);
            node.AppendChild(time_node);

        }
        /// <summary>
        /// Writes the map-view record as an element with the same name as a waypoint. Its children
        /// are zoom, centre longitude, centre latitude and provider label, which LoadTrack reads by
        /// position.
        /// </summary>
        public static void insertMapView(XmlDocument doc, XmlElement root,int id, double centerLng, double centerLat, double mapZoom, int mapProvider)
        {
            XmlElement node = doc.CreateElement("航点");
            root.AppendChild(node);

            XmlElement zoom_node = doc.CreateElement("缩放");
            XmlElement lng_node = doc.CreateElement("经度");
            XmlElement lat_node = doc.CreateElement("纬度");
            XmlElement provider_node = doc.CreateElement("地图");

            zoom_node.InnerText = mapZoom.ToString();
            lng_node.InnerText = centerLng.ToString();
            lat_node.InnerText = centerLat.ToString();
            // Codes 0, 1 and 2 each get their own label. Any other code is written with the label
            // for 2, so it loads back as 2.
            switch(mapProvider)
            {
                case 0:
                    {
                        provider_node.InnerText = "谷歌地图";
                    }break;
                case 1:
                {
                    provider_node.InnerText = "必应地图";
                }
                    break;
                case 2:
                {
                    provider_node.InnerText = "高德地图";
                }
                    break;
                default:
                {
                    provider_node.InnerText = "高德地图";
                }
                    break;
            }

            node.AppendChild(zoom_node);
            node.AppendChild(lng_node);
            node.AppendChild(lat_node);
            node.AppendChild(provider_node);
        }

        /// <summary>
        /// One track sample. This class never saves or loads Act, and it keeps time as the raw
        /// string.
        /// </summary>
        public class track_node
        {
            private int _id;
            public int ID
            {
                get
                {
                    return _id;
                }
                set
                {
                    _id = value;
                }
            }

            private double _lng;
            public double Lng
            {
                get { return _lng; }
                set { _lng = value; }
            }

            private double _lat;
            public double Lat
            {
                get { return _lat; }
                set { _lat = value; }
            }

            private double _heading;
            public double Heading
            {
                get { return _heading; }
                set { _heading = value; }
            }

            private double _altitude;
            public double Altitude
            {
                get { return _altitude; }
                set { _altitude = value; }
            }

            private double _pitch;
            public double Pitch
            {
                get { return _pitch; }
                set { _pitch = value; }
            }

            private double _roll;
            public double Roll
            {
                get { return _roll; }
                set { _roll = value; }
            }

            private int _act;
            public int Act
            {
                get
                {
                    return _act;
                }
                set
                {
                    _act = value;
                }
            }

            private string _time;
            public string time
            {
                get
                {
                    return _time;
                }
                set
                {
                    _time = value;
                }
            }
        }
    }
}
