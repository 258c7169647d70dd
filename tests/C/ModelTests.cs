using System.Collections.Generic;
using System.Linq;
using GCS.Models;
using Xunit;

namespace Tests.C
{
    public class ModelTests
    {
        [Fact]
        public void SavedTrackLoadsBackWithTheMapViewLast()
        {
            List<PathFly.track_node> track = new List<PathFly.track_node> {
                new PathFly.track_node { Lat = 32.06, Lng = 118.7, Heading = 90, Altitude = 120, Pitch = 3, Roll = -10, time = "t1" },
                new PathFly.track_node { Lat = 32.07, Lng = 118.71, Heading = 95, Altitude = 125, Pitch = 2, Roll = 5, time = "t2" } };

            List<PathFly.track_node> back = PathFly.LoadTrack(PathFly.SaveTrack(track, 118.5, 32.5, 14, 1));

            Assert.Equal(3, back.Count);
            Assert.Equal(new object[] { 1, 118.71, 32.07, 95.0, 125.0, 5.0, 2.0, "t2" },
                new object[] { back[1].ID, back[1].Lng, back[1].Lat, back[1].Heading, back[1].Altitude, back[1].Roll, back[1].Pitch, back[1].time });
            // The view record: zoom in ID, centre, provider code in Heading.
            Assert.Equal(new object[] { 14, 118.5, 32.5, 1.0 }, new object[] { back[2].ID, back[2].Lng, back[2].Lat, back[2].Heading });
            // A fractional zoom loads back as the nearest level, with the whole track.
            back = PathFly.LoadTrack(PathFly.SaveTrack(track, 118.5, 32.5, 13.6, 1));
            Assert.Equal(new object[] { 3, 14, 118.71 }, new object[] { back.Count, back[2].ID, back[1].Lng });
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void SurveyRouteCoversTheRectangleInAlternatingLines(int direction)
        {
            // The rectangle MainWindow draws: A pressed, C under the cursor, B = (C.lat, A.lng),
            // D = (A.lat, C.lng); about 1113 m north-south by 943 m east-west.
            List<MappingModel.WPNode> corners = new List<MappingModel.WPNode> {
                new MappingModel.WPNode { Lat = 32.00, Lng = 118.00 }, new MappingModel.WPNode { Lat = 32.01, Lng = 118.00 },
                new MappingModel.WPNode { Lat = 32.01, Lng = 118.01 }, new MappingModel.WPNode { Lat = 32.00, Lng = 118.01 } };

            List<MappingModel.WPTNode> route = new MappingModel().GetMappingWPT(corners, 400, 200, 100, 200, 0, 0, 0, direction, 5);

            // 943 m / 200 m = 4.7 gives lines 0..5; 1113 m / 200 m = 5.6 gives lines 0..6.
            int lines = direction == 0 ? 6 : 7;
            Assert.Equal(4 * lines, route.Count);
            Assert.All(route, p => Assert.Equal(400, p.Altitude));
            double guide = 200.0 / 111000;
            // Lines are spaced evenly: the side across them over its length in 200 m steps.
            double step = 0.01 / (direction == 0 ? GPSCoordinateModel.GetDistance(32.00, 118.01, 32.00, 118.00) : GPSCoordinateModel.GetDistance(32.01, 118.00, 32.00, 118.00)) * 200;
            for (int i = 0; i < lines; i++)
            {
                List<MappingModel.WPTNode> line = route.Skip(4 * i).Take(4).ToList();
                Assert.Equal(new[] { 0, 5, 5, 0 }, line.Select(p => p.Act));
                // Line ends sit on the rectangle's edges, lead-in and lead-out a guide distance beyond.
                double[] along = line.Select(p => direction == 0 ? p.Lat : p.Lng).ToArray();
                double[] across = line.Select(p => direction == 0 ? p.Lng : p.Lat).ToArray();
                double start = direction == 0 ? 32.00 : 118.00, end = direction == 0 ? 32.01 : 118.01;
                double lead = direction == 0 ? guide : 200.0 / (111000 * System.Math.Cos(32.00 * System.Math.PI / 180));
                double[] expected = { start - lead, start, end, end + lead };
                if (i % 2 == 1)
                    expected = expected.Reverse().ToArray();
                for (int k = 0; k < 4; k++)
                    Assert.Equal(expected[k], along[k], 9);
                Assert.All(across, a => Assert.Equal((direction == 0 ? 118.00 : 32.00) + step * i, a, 9));
            }
        }

        [Fact]
        public void SurveyRouteTurnsAboutItsFirstPoint()
        {
            List<MappingModel.WPTNode> route = new List<MappingModel.WPTNode> {
                new MappingModel.WPTNode { Lat = 32.0, Lng = 118.0 }, new MappingModel.WPTNode { Lat = 32.0, Lng = 118.001, Act = 5 } };
            List<MappingModel.WPTNode> turned = new MappingModel().RotateMappingWPT(route, 90);
            Assert.Equal(32.001, turned[1].Lat, 9);
            Assert.Equal(118.0, turned[1].Lng, 9);
            Assert.Equal(5, turned[1].Act);
        }

        [Fact]
        public void DistanceOfOneDegreeAlongTheEquator()
        {
            // 6378.137 km * pi / 180 = 111.3194908 km, rounded to 0.1 m.
            Assert.Equal(111319.5, GPSCoordinateModel.GetDistance(0, 0, 0, 1));
        }
    }
}
