using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using GCS.Models.GCSProtocol;
using ViewModels;
using Xunit;

namespace Tests.C
{
    /// <summary>
    /// The serial protocol as MainWindow drives it: request frames, the parser loop over the
    /// receive buffer, route packing and its echo check, and route files. One class, since the
    /// protocol's flags are static.
    /// </summary>
    public class ProtocolTests
    {
        [Fact]
        public void RequestFrameForTheDefaultPollingSettings()
        {
            // MainWindow's defaults: request time 150, idle time 0, 5 frames, continuous mode.
            GCSProtocol.gcsprotocol_request_t req;
            req.id = 0;
            req.request = 150 << 16 | 0 << 8 | (5 | 0x80);
            Assert.Equal(new byte[] { 0xEB, 0x90, 0x01, 0x05, 0x00, 0x00, 0x85, 0x00, 0x96, 0x00, 0xC5, 0x9B, 0x2C, 0x06 },
                GCSProtocol.Parse.Pack_REQUEST(req));
            // A write that fails (the port is not open) reports false, which closes the link.
            Assert.False(GCSProtocol.Send_Packet_REQUEST(new SerialPort(), req));
        }

        [Fact]
        public void StateFrameSplitAcrossReadsIsDecodedOnceAndCorruptFramesAreDropped()
        {
            byte[] frame = GCSProtocol.Parse.Frame(GCSProtocol.STATE, StatePayload(118.704, 32.064, 9));
            List<byte> buffer = new List<byte> { 0x00, 0x90, 0xEB };
            buffer.AddRange(frame.Take(30));
            object res = null;
            GCSProtocol.hasRecv_STATE = false;

            GCSProtocol.Unpack(buffer, ref res);
            Assert.Null(res);
            Assert.False(GCSProtocol.hasRecv_STATE);
            Assert.Equal(frame.Take(30), buffer);

            buffer.AddRange(frame.Skip(30));
            GCSProtocol.Unpack(buffer, ref res);
            Assert.Empty(buffer);
            Assert.True(GCSProtocol.hasRecv_STATE);
            CommonViewModel cvm = new CommonViewModel();
            CommonViewModel.StructureToFrame(cvm, ref res);
            Assert.Null(res);
            Assert.Equal(118.704, cvm.osdFrame.JD);
            Assert.Equal(32.064, cvm.osdFrame.WD);
            Assert.Equal(120.5, cvm.osdFrame.Altitude);
            Assert.Equal(9, cvm.osdFrame.NumSV);
            Assert.Equal(7, cvm.osdFrame.WPID);

            // A frame whose checksum fails is dropped; the good frame after it is decoded.
            byte[] corrupt = GCSProtocol.Parse.Frame(GCSProtocol.STATE, StatePayload(1, 2, 3));
            corrupt[corrupt.Length - 1] ^= 0xFF;
            buffer.AddRange(corrupt);
            buffer.AddRange(GCSProtocol.Parse.Frame(GCSProtocol.MENU, new byte[] { 2, 0, 0, 0 }.Concat(BitConverter.GetBytes(10.5f)).Concat(new byte[8]).ToArray()));
            GCSProtocol.Unpack(buffer, ref res);
            Assert.Empty(buffer);
            CommonViewModel.StructureToFrame(cvm, ref res);
            Assert.Equal(2, cvm.menuFrame.Version);
            Assert.Equal(10.5, cvm.menuFrame.BatteryAlarm);
            Assert.Equal(118.704, cvm.osdFrame.JD);
        }

        [Fact]
        public void RoutePackedWithOffsetsIsEchoCheckedByTheParser()
        {
            LinkedList<GCSProtocol.gcsprotocol_wp> route = Route();
            byte[] buf = GCSProtocol.Parse.Pack_WPT(route, 0.001, 0.002);

            // MainWindow expects (waypoints + 1) * 32 + 11 bytes for a route with its emergency point.
            Assert.Equal((2 + 1) * 32 + 11, buf.Length);
            Assert.Equal(new byte[] { 0xEB, 0x90, 0x04, 98, 0, 3, 0 }, buf.Take(7));
            // Second waypoint: ID, then the map position less the offsets, altitude and action.
            Assert.Equal(1, BitConverter.ToInt32(buf, 7 + 32));
            Assert.Equal(32.0 - 0.002, BitConverter.ToDouble(buf, 11 + 32), 12);
            Assert.Equal(118.0 - 0.001, BitConverter.ToDouble(buf, 19 + 32), 12);
            Assert.Equal(150.0, BitConverter.ToDouble(buf, 27 + 32));
            Assert.Equal(5, BitConverter.ToInt32(buf, 35 + 32));

            object res = null;
            GCSProtocol.WPT_Check = false;
            GCSProtocol.Unpack(new List<byte>(buf), ref res);
            Assert.True(GCSProtocol.hasRecv_WPT && GCSProtocol.WPT_Check);
            GCSProtocol.Unpack(new List<byte>(GCSProtocol.Parse.Frame(GCSProtocol.WPT_ROUTE, new byte[] { 0, 0 })), ref res);
            Assert.False(GCSProtocol.WPT_Check);
        }

        [Fact]
        public void ExportedRouteImportsAsTheSameRouteWithTheView()
        {
            LinkedList<GCSProtocol.gcsprotocol_wp> route = Route();
            System.Xml.XmlDocument doc = GCSProtocol.WPT.ExprotWPT(route, 118.5, 32.5, 14, 1);
            string file = Path.GetTempFileName();
            doc.Save(file);
            doc = new System.Xml.XmlDocument();
            doc.Load(file);
            File.Delete(file);

            List<GCSProtocol.gcsprotocol_wp> back = GCSProtocol.WPT.ImportWPT(doc).ToList();
            Assert.Equal(route.Count + 1, back.Count);
            foreach (var pair in route.Zip(back, (a, b) => new { a, b }))
                Assert.Equal(new object[] { pair.a.ID, pair.a.Lat, pair.a.Lng, pair.a.Altitude, pair.a.Act },
                    new object[] { pair.b.ID, pair.b.Lat, pair.b.Lng, pair.b.Altitude, pair.b.Act });
            // The view record: centre, zoom in Altitude, provider code in Act.
            Assert.Equal(new object[] { 32.5, 118.5, 14.0, 1 }, new object[] { back[3].Lat, back[3].Lng, back[3].Altitude, back[3].Act });
        }

        static LinkedList<GCSProtocol.gcsprotocol_wp> Route()
        {
            return new LinkedList<GCSProtocol.gcsprotocol_wp>(new[] {
                new GCSProtocol.gcsprotocol_wp { ID = 0, Lat = 32.1, Lng = 118.1, Altitude = 0, Act = 3 | 1000 << 16 },
                new GCSProtocol.gcsprotocol_wp { ID = 1, Lat = 32.0, Lng = 118.0, Altitude = 150, Act = 5 },
                new GCSProtocol.gcsprotocol_wp { ID = 2, Lat = 32.0123456789, Lng = 118.0987654321, Altitude = 150.5, Act = 0 } });
        }

        /// <summary>
        /// A STATE payload: longitude, latitude, altitude 120.5, twelve more floats, satellites,
        /// three bytes, waypoint 7 and two more words.
        /// </summary>
        static byte[] StatePayload(double lng, double lat, byte numSV)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(lng);
            w.Write(lat);
            w.Write(120.5f);
            for (int i = 0; i < 12; i++)
                w.Write((float)i);
            w.Write(new byte[] { numSV, 1, 0, 50 });
            w.Write((ushort)7);
            w.Write((ushort)0);
            w.Write((ushort)0);
            return ms.ToArray();
        }
    }
}
