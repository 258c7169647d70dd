/*
 * The serial protocol between the ground station and the aircraft. Every message is one frame:
 *
 *   offset  size  field
 *   0       2     header 0xEB 0x90
 *   2       1     type: 0x01 REQUEST, 0x02 STATE, 0x03 MENU, 0x04 WPT_ROUTE
 *   3       2     payload length N
 *   5       N     payload
 *   5+N     4     checksum: CRC-32 (IEEE) of bytes 2 .. 4+N, that is type, length and payload
 *
 * Numbers are little-endian, doubles and floats IEEE 754. Payloads:
 *   REQUEST (station to aircraft, 5 bytes): id (1 byte: 0 polling, 1 command), request word (int32).
 *   STATE (aircraft to station, 78 bytes): the fields of gcsprotocol_state_t in their order.
 *   MENU (aircraft to station, 16 bytes): the fields of gcsprotocol_menu_t in their order.
 *   WPT_ROUTE (station to aircraft, which echoes it back): waypoint count (uint16), then 32 bytes a waypoint:
 *     ID (int32), Lat (double), Lng (double), Altitude (double), Act (int32).
 * A route of n waypoints is thus n * 32 + 11 bytes long.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Xml;
using GalaSoft.MvvmLight;

namespace GCS.Models.GCSProtocol
{
    public class GCSProtocol
    {
        public const byte HEADER1 = 0xEB, HEADER2 = 0x90;
        public const byte REQUEST = 0x01, STATE = 0x02, MENU = 0x03, WPT_ROUTE = 0x04;

        /// <summary>
        /// Raised by Unpack: a state frame, any good frame, a route frame, and whether that route
        /// is the one last packed for upload. The readers clear them.
        /// </summary>
        public static bool hasRecv_STATE = false;
        public static bool hasRecv_OK = false;
        public static bool hasRecv_WPT = false;
        public static bool WPT_Check = false;

        /// <summary>
        /// Waypoint as the route lists and the editor's grid hold it.
        /// </summary>
        public class gcsprotocol_wp : ObservableObject
        {
            int id, act;
            double lat, lng, altitude;

            public int ID { get { return id; } set { Set(ref id, value); } }
            public double Lat { get { return lat; } set { Set(ref lat, value); } }
            public double Lng { get { return lng; } set { Set(ref lng, value); } }
            public double Altitude { get { return altitude; } set { Set(ref altitude, value); } }
            public int Act { get { return act; } set { Set(ref act, value); } }
        }

        public struct gcsprotocol_request_t
        {
            public int id;
            public int request;
        }

        /// <summary>
        /// Telemetry of a STATE frame. JD/WD are longitude/latitude in degrees, Agld1/Agld2 roll and
        /// pitch, POWflt/OSDflt the two supply voltages; NumSV 255 means no GPS.
        /// </summary>
        public struct gcsprotocol_state_t
        {
            public double JD, WD;
            public float Altitude, Heading, Agld1, Agld2, AirSpeed, Speed, DistHome, POWflt, OSDflt, Current, Curmah, GPSplus1, GPSplus2;
            public byte NumSV, Mode, MoldFilter, ThroOSD;
            public ushort WPID, WPTime, ThroTimeCnt;
        }

        /// <summary>
        /// The aircraft's OSD menu settings of a MENU frame.
        /// </summary>
        public struct gcsprotocol_menu_t
        {
            public int Version;
            public float BatteryAlarm, DistanceAlarm, AltitudeAlarm;
        }

        /// <summary>
        /// Takes every whole frame off the front of buf and decodes it. Bytes that do not start a
        /// frame, and frames whose checksum fails, are dropped one byte at a time until a header
        /// lines up; a frame not yet wholly received stays in buf for the next call. res receives
        /// the last decoded STATE or MENU record.
        /// </summary>
        public static void Unpack(List<byte> buf, ref object res)
        {
            while (buf.Count > 0)
            {
                if (buf[0] != HEADER1 || (buf.Count > 1 && buf[1] != HEADER2))
                {
                    buf.RemoveAt(0);
                    continue;
                }
                if (buf.Count < 5)
                    return;
                int length = buf[3] | buf[4] << 8;
                if (buf.Count < length + 9)
                    return;
                byte[] frame = buf.GetRange(0, length + 9).ToArray();
                if (Parse.Crc32(frame, 2, length + 3) != BitConverter.ToUInt32(frame, length + 5))
                {
                    buf.RemoveAt(0);
                    continue;
                }
                buf.RemoveRange(0, length + 9);
                hasRecv_OK = true;
                byte[] payload = frame.Skip(5).Take(length).ToArray();
                try
                {
                    Decode(frame[2], payload, ref res);
                }
                catch (EndOfStreamException)
                {
                }
            }
        }

        static void Decode(byte type, byte[] payload, ref object res)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(payload));
            switch (type)
            {
                case STATE:
                    res = new gcsprotocol_state_t
                    {
                        JD = r.ReadDouble(), WD = r.ReadDouble(), Altitude = r.ReadSingle(), Heading = r.ReadSingle(),
                        Agld1 = r.ReadSingle(), Agld2 = r.ReadSingle(), AirSpeed = r.ReadSingle(), Speed = r.ReadSingle(),
                        DistHome = r.ReadSingle(), POWflt = r.ReadSingle(), OSDflt = r.ReadSingle(), Current = r.ReadSingle(),
                        Curmah = r.ReadSingle(), GPSplus1 = r.ReadSingle(), GPSplus2 = r.ReadSingle(), NumSV = r.ReadByte(),
                        Mode = r.ReadByte(), MoldFilter = r.ReadByte(), ThroOSD = r.ReadByte(), WPID = r.ReadUInt16(),
                        WPTime = r.ReadUInt16(), ThroTimeCnt = r.ReadUInt16()
                    };
                    hasRecv_STATE = true;
                    break;
                case MENU:
                    res = new gcsprotocol_menu_t
                    {
                        Version = r.ReadInt32(), BatteryAlarm = r.ReadSingle(), DistanceAlarm = r.ReadSingle(), AltitudeAlarm = r.ReadSingle()
                    };
                    break;
                case WPT_ROUTE:
                    hasRecv_WPT = true;
                    WPT_Check = Parse.lastRoute != null && payload.SequenceEqual(Parse.lastRoute);
                    break;
            }
        }

        /// <summary>
        /// Writes one request frame to the port; false when the write fails.
        /// </summary>
        public static bool Send_Packet_REQUEST(SerialPort comPort, gcsprotocol_request_t req)
        {
            byte[] frame = Parse.Pack_REQUEST(req);
            return new MySerialPort().SerialPort_Write(comPort, frame, 0, frame.Length);
        }

        public static class Parse
        {
            /// <summary>
            /// Payload of the route last packed, which an echoed route is checked against.
            /// </summary>
            internal static byte[] lastRoute;

            public static byte[] Frame(byte type, byte[] payload)
            {
                List<byte> frame = new List<byte> { HEADER1, HEADER2, type, (byte)payload.Length, (byte)(payload.Length >> 8) };
                frame.AddRange(payload);
                frame.AddRange(BitConverter.GetBytes(Crc32(frame, 2, payload.Length + 3)));
                return frame.ToArray();
            }

            public static byte[] Pack_REQUEST(gcsprotocol_request_t req)
            {
                List<byte> payload = new List<byte> { (byte)req.id };
                payload.AddRange(BitConverter.GetBytes(req.request));
                return Frame(REQUEST, payload.ToArray());
            }

            /// <summary>
            /// Packs a route for upload. The coordinates go out in the aircraft's frame: the map
            /// position less the calibration offset, since the aircraft is drawn at its own position
            /// plus that offset.
            /// </summary>
            public static byte[] Pack_WPT(ICollection<gcsprotocol_wp> route, double lngOffset, double latOffset)
            {
                MemoryStream ms = new MemoryStream();
                BinaryWriter w = new BinaryWriter(ms);
                w.Write((ushort)route.Count);
                foreach (gcsprotocol_wp wp in route)
                {
                    w.Write(wp.ID);
                    w.Write(wp.Lat - latOffset);
                    w.Write(wp.Lng - lngOffset);
                    w.Write(wp.Altitude);
                    w.Write(wp.Act);
                }
                lastRoute = ms.ToArray();
                return Frame(WPT_ROUTE, lastRoute);
            }

            internal static uint Crc32(IList<byte> data, int start, int count)
            {
                uint crc = 0xFFFFFFFF;
                for (int i = start; i < start + count; i++)
                {
                    crc ^= data[i];
                    for (int k = 0; k < 8; k++)
                        crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
                return ~crc;
            }
        }

        /// <summary>
        /// Route files: one WayPoint element a waypoint, then a View element holding the map
        /// centre (Lat, Lng), zoom (Altitude) and provider code (Act), read back as the last entry.
        /// </summary>
        public static class WPT
        {
            public static XmlDocument ExprotWPT(LinkedList<gcsprotocol_wp> route, double centerLng, double centerLat, double mapZoom, int mapProvider)
            {
                XmlDocument doc = new XmlDocument();
                doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));
                XmlElement root = doc.CreateElement("Route");
                doc.AppendChild(root);
                foreach (gcsprotocol_wp wp in route)
                    root.AppendChild(Node(doc, "WayPoint", wp.ID, wp.Lat, wp.Lng, wp.Altitude, wp.Act));
                root.AppendChild(Node(doc, "View", route.Count, centerLat, centerLng, mapZoom, mapProvider));
                return doc;
            }

            public static LinkedList<gcsprotocol_wp> ImportWPT(XmlDocument doc)
            {
                LinkedList<gcsprotocol_wp> route = new LinkedList<gcsprotocol_wp>();
                foreach (XmlElement e in doc.SelectNodes("/Route/*"))
                {
                    route.AddLast(new gcsprotocol_wp
                    {
                        ID = int.Parse(e.GetAttribute("ID"), CultureInfo.InvariantCulture),
                        Lat = double.Parse(e.GetAttribute("Lat"), CultureInfo.InvariantCulture),
                        Lng = double.Parse(e.GetAttribute("Lng"), CultureInfo.InvariantCulture),
                        Altitude = double.Parse(e.GetAttribute("Altitude"), CultureInfo.InvariantCulture),
                        Act = int.Parse(e.GetAttribute("Act"), CultureInfo.InvariantCulture)
                    });
                }
                return route;
            }

            static XmlElement Node(XmlDocument doc, string name, int id, double lat, double lng, double altitude, int act)
            {
                XmlElement e = doc.CreateElement(name);
                e.SetAttribute("ID", id.ToString(CultureInfo.InvariantCulture));
                e.SetAttribute("Lat", lat.ToString("R", CultureInfo.InvariantCulture));
                e.SetAttribute("Lng", lng.ToString("R", CultureInfo.InvariantCulture));
                e.SetAttribute("Altitude", altitude.ToString("R", CultureInfo.InvariantCulture));
                e.SetAttribute("Act", act.ToString(CultureInfo.InvariantCulture));
                return e;
            }
        }
    }
}
