/*
 * Converts between positions in degrees and ground distances in metres. GetDistance applies the
 * haversine formula on a sphere with the 6378.137 km equatorial radius. GetDeltaLat and
 * GetDeltaLng turn a metre offset into degrees using about 111 km per degree.
 */
using System;
using GMap.NET;

namespace GCS.Models
{
    public class GPSCoordinateModel
    {
        //地球赤道半径
        private const double EARTH_RADIUS = 6378.137;

        private static double rad(double d) //angle to arc
        {
            return d * Math.PI / 180.0;
        }

        public static double GetDistance(double lat1, double lng1, double lat2, double lng2)
        {
            double radLat1 = rad(lat1);
            double radLat2 = rad(lat2);
            double a = radLat1 - radLat2;
            double b = rad(lng1) - rad(lng2);

            double result = 2 * Math.Asin(Math.Sqrt(Math.Pow(Math.Sin(a / 2), 2) + Math.Cos(radLat1) * Math.Cos(radLat2) * Math.Pow(Math.Sin(b / 2), 2)));
            result = result * EARTH_RADIUS;
            // Turns kilometres into metres rounded to 0.1 m: 1.23456 km becomes 12345.6, rounds to
            // 12346, and divides to 1234.6.
            result = Math.Round(result * 10000) / 10;
            return result;
        }

        public static double GetDeltaLat(double l)
        {
            return l / 111000;
        }

        public static double GetDeltaLng(double l, double lat)
        {
            double radLat = rad(lat);
            // A degree of longitude shrinks with cos(latitude): at 60 degrees cos is 0.5, so 111 m
            // gives 0.002 degrees, and near the poles the divisor approaches zero.
            return l / (111000 * Math.Cos(radLat));
        }

    }
}
