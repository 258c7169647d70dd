/*
 * Builds a survey route from a four-corner area and returns it as waypoints. GetMappingWPT shifts
 * all corners by the horizontal and vertical offsets and spaces parallel lines airline_distance
 * apart across the area. For each line it emits a lead-in point, the two line ends and a lead-out
 * point, and reverses that order on every other line so each line starts at the side where the
 * last one ended. The finished list goes to RotateMappingWPT, which turns it about its first point
 * by angle. WPNode carries the input corners and WPTNode the output waypoints.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace GCS.Models
{
	public class MappingModel
	{
		public List<WPTNode> MappingWPT;
		/// <summary>
		/// GetMappingWPT has a parameter of the same name that shadows this field, so the method
		/// always works on the list passed in.
		/// </summary>
		public List<WPNode> l_path;

		/// <summary>
		/// Reads l_path[0] to l_path[3], so fewer than four corners throws
		/// ArgumentOutOfRangeException. Only direction 0 and 1 produce points; any other value
		/// returns an empty list. Each line adds exactly four waypoints, so the result holds four
		/// times the line count.
		/// </summary>
		public List<WPTNode> GetMappingWPT(List<WPNode> l_path, double altitude, double airline_distance, double takephoto_distance, double guide_distance, double angle, double hdistance, double vdistance, int direction, int act)
		{
			List<WPTNode> resList = new List<WPTNode>();
			double num_path, delta_lng, delta_lat, delta_guide_lat, delta_guide_lng, delta_hdis, delta_vdis;
			// Act codes for lead-in and lead-out points. Both stay 0, while the two line-end
			// points carry the caller's act.
			int photoIndex = 0, stopIndex = 0;
			// GPSCoordinateModel converts both offsets to coordinate deltas. The longitude delta
			// is computed once at the latitude of l_path[0] and added to every corner, so the
			// whole area moves as one piece.
			delta_vdis = GPSCoordinateModel.GetDeltaLat(vdistance);
			delta_hdis = GPSCoordinateModel.GetDeltaLng(hdistance, l_path[0].Lat);
			// lat1/lng1 to lat4/lng4 are the shifted l_path[0] to l_path[3], called corners 1 to 4
			// below.
			double lat1 = l_path[0].Lat + delta_vdis, lng1 = l_path[0].Lng + delta_hdis, lat2 = l_path[1].Lat + delta_vdis,
				lng2 = l_path[1].Lng + delta_hdis, lat3 = l_path[2].Lat + delta_vdis, lng3 = l_path[2].Lng + delta_hdis,
				lat4 = l_path[3].Lat + delta_vdis, lng4 = l_path[3].Lng + delta_hdis;
			// Lead-in and lead-out points use these two values and line ends use altitude. All
			// three are equal, so every waypoint shares one height.
			double photo_altitude = altitude;
			double stop_altitude = altitude;
			// Direction 0: each line runs from the corner 1 side to the corner 2 side, so latitude
			// varies along a line. Successive lines step in longitude toward corner 4.
			if (direction == 0)
			{

				// Line spacing count as a real number, the corner 4 to corner 1 distance over
				// airline_distance; e.g. 100 / 20 = 5.
				num_path = Math.Abs(GPSCoordinateModel.GetDistance(lat4, lng4, lat1, lng1) / airline_distance);

				// Longitude step between lines, unsigned. For example, lng1 = 120.000, lng4 =
				// 120.001 and num_path = 5 give 0.0002. The branches below apply the sign.
				delta_lng = Math.Abs((lng4 - lng1) / num_path);


				delta_lat = Math.Abs((lat2 - lat1) / num_path);
				delta_guide_lat = GPSCoordinateModel.GetDeltaLat(guide_distance);
				delta_guide_lng = GPSCoordinateModel.GetDeltaLng(guide_distance, lat1);

				// Loops while i < num_path + 1. With num_path 5 that is i = 0..5, six lines, the
				// last on corner 4's longitude. With 5.4 it is i = 0..6, seven lines, the last
				// 6/5.4 of the span from corner 1.
				for (int i = 0; i < num_path + 1; i++)
				{
					// Steps east when corner 4 is east of corner 1. Otherwise it steps west,
					// including equal longitudes, where the step is 0.
					if (lng1 < lng4)
					{
						// Chooses the guide offset sign so lead-in and lead-out fall outside the
						// line. With corner 1 north of corner 2, the lead-in goes further north of
						// corner 1 and the lead-out further south of corner 2.
						if (lat1 > lat2)
						{
							// Even lines fly from the corner 1 side to the corner 2 side and odd
							// lines the reverse. The Act codes stay with their side, so on odd
							// lines the first point carries stopIndex and the last photoIndex.
							if (i % 2 == 0)
							{
								// Lead-in point: one guide distance beyond the corner 1 end, on
								// this line's longitude.
								WPTNode wpt1 = new WPTNode();
								wpt1.Lat = lat1 + delta_guide_lat;
								wpt1.Lng = lng1 + delta_lng * i;
								wpt1.Act = photoIndex;
								wpt1.Altitude = photo_altitude;
								resList.Add(wpt1);

								// Line start on the corner 1 side. The end below uses lng2 plus
								// the same step, so every line stays parallel to the corner 1 to
								// corner 2 edge even when that edge is slanted.
								WPTNode wpt2 = new WPTNode();
								wpt2.Lat = lat1;
								wpt2.Lng = lng1 + delta_lng * i;
								wpt2.Act = act;
								wpt2.Altitude = altitude;
								resList.Add(wpt2);


								WPTNode wpt3 = new WPTNode();
								wpt3.Lat = lat2;
								wpt3.Lng = lng2 + delta_lng * i;
								wpt3.Act = act;
								wpt3.Altitude = altitude;
								resList.Add(wpt3);
								WPTNode wpt4 = new WPTNode();
								// Lead-out point: one guide distance beyond the corner 2 end.
								wpt4.Lat = lat2 - delta_guide_lat;
								wpt4.Lng = lng2 + delta_lng * i;
								wpt4.Act = stopIndex;
								wpt4.Altitude = stop_altitude;
								resList.Add(wpt4);
							}
							else
							{

								// Same four points as the even branch, appended in reverse order.
								WPTNode wpt4 = new WPTNode();
								wpt4.Lat = lat2 - delta_guide_lat;
								wpt4.Lng = lng2 + delta_lng * i;
								wpt4.Act = stopIndex;
								wpt4.Altitude = stop_altitude;
								resList.Add(wpt4);

								WPTNode wpt3 = new WPTNode();
								wpt3.Lat = lat2;
								wpt3.Lng = lng2 + delta_lng * i;
								wpt3.Act = act;
								wpt3.Altitude = altitude;
								resList.Add(wpt3);

								WPTNode wpt2 = new WPTNode();
								wpt2.Lat = lat1;
								wpt2.Lng = lng1 + delta_lng * i;
								wpt2.Act = act;
								wpt2.Altitude = altitude;
								resList.Add(wpt2);


								WPTNode wpt1 = new WPTNode();
								wpt1.Lat = lat1 + delta_guide_lat;
								wpt1.Lng = lng1 + delta_lng * i;
								wpt1.Act = photoIndex;
								wpt1.Altitude = photo_altitude;
								resList.Add(wpt1);

							}
						}
						else
						{
							// Corner 1 south of or level with corner 2: the guide offsets flip, so
							// the lead-in is south of corner 1 and the lead-out north of corner 2.
							if (i % 2 == 0)
							{
								WPTNode wpt1 = new WPTNode();
								wpt1.Lat = lat1 - delta_guide_lat;
								wpt1.Lng = lng1 + delta_lng * i;
								wpt1.Act = photoIndex;
								wpt1.Altitude = photo_altitude;
								resList.Add(wpt1);

								WPTNode wpt2 = new WPTNode();
								wpt2.Lat = lat1;
								wpt2.Lng = lng1 + delta_lng * i;
								wpt2.Act = act;
								wpt2.Altitude = altitude;
								resList.Add(wpt2);


								WPTNode wpt3 = new WPTNode();
								wpt3.Lat = lat2;
								wpt3.Lng = lng2 + delta_lng * i;
								wpt3.Act = act;
								wpt3.Altitude = altitude;
								resList.Add(wpt3);
								WPTNode wpt4 = new WPTNode();
								wpt4.Lat = lat2 + delta_guide_lat;
								wpt4.Lng = lng2 + delta_lng * i;
								wpt4.Act = stopIndex;
								wpt4.Altitude = stop_altitude;
								resList.Add(wpt4);
							}
							else
							{

								WPTNode wpt4 = new WPTNode();
								wpt4.Lat = lat2 + delta_guide_lat;
								wpt4.Lng = lng2 + delta_lng * i;
								wpt4.Act = stopIndex;
								wpt4.Altitude = stop_altitude;
								resList.Add(wpt4);

								WPTNode wpt3 = new WPTNode();
								wpt3.Lat = lat2;
								wpt3.Lng = lng2 + delta_lng * i;
								wpt3.Act = act;
								wpt3.Altitude = altitude;
								resList.Add(wpt3);

								WPTNode wpt2 = new WPTNode();
								wpt2.Lat = lat1;
								wpt2.Lng = lng1 + delta_lng * i;
								wpt2.Act = act;
								wpt2.Altitude = altitude;
								resList.Add(wpt2);


								WPTNode wpt1 = new WPTNode();
								wpt1.Lat = lat1 - delta_guide_lat;
								wpt1.Lng = lng1 + delta_lng * i;
								wpt1.Act = photoIndex;
								wpt1.Altitude = photo_altitude;
								resList.Add(wpt1);

							}
						}
					}
					else
					{
						// Corner 4 west of or level with corner 1. The branches match those above
						// but subtract the step, so lines move west.
						if (lat1 > lat2)
						{
							if (i % 2 == 0)
							{
								WPTNode wpt1 = new WPTNode();
								wpt1.Lat = lat1 + delta_guide_lat;
								wpt1.Lng = lng1 - delta_lng * i;
								wpt1.Act = photoIndex;
								wpt1.Altitude = photo_altitude;
								resList.Add(wpt1);

								WPTNode wpt2 = new WPTNode();
								wpt2.Lat = lat1;
								wpt2.Lng = lng1 - delta_lng * i;
								wpt2.Act = act;
								wpt2.Altitude = altitude;
								resList.Add(wpt2);


								WPTNode wpt3 = new WPTNode();
								wpt3.Lat = lat2;
								wpt3.Lng = lng2 - delta_lng * i;
								wpt3.Act = act;
								wpt3.Altitude = altitude;
								resList.Add(wpt3);
								WPTNode wpt4 = new WPTNode();
								wpt4.Lat = lat2 - delta_guide_lat;
								wpt4.Lng = lng2 - delta_lng * i;
								wpt4.Act = stopIndex;
								wpt4.Altitude = stop_altitude;
								resList.Add(wpt4);
							}
							else
							{

								WPTNode wpt4 = new WPTNode();
								wpt4.Lat = lat2 - delta_guide_lat;
								wpt4.Lng = lng2 - delta_lng * i;
								wpt4.Act = stopIndex;
								wpt4.Altitude = stop_altitude;
								resList.Add(wpt4);


								WPTNode wpt3 = new WPTNode();
								wpt3.Lat = lat2;
								wpt3.Lng = lng2 - delta_lng * i;
								wpt3.Act = act;
								wpt3.Altitude = altitude;
								resList.Add(wpt3);

								WPTNode wpt2 = new WPTNode();
								wpt2.Lat = lat1;
								wpt2.Lng = lng1 - delta_lng * i;
								wpt2.Act = act;
								wpt2.Altitude = altitude;
								resList.Add(wpt2);


								WPTNode wpt1 = new WPTNode();
								wpt1.Lat = lat1 + delta_guide_lat;
								wpt1.Lng = lng1 - delta_lng * i;
								wpt1.Act = photoIndex;
								wpt1.Altitude = photo_altitude;
								resList.Add(wpt1);

							}
						}
						else
						{
							if (i % 2 == 0)
							{
								WPTNode wpt1 = new WPTNode();
								wpt1.Lat = lat1 - delta_guide_lat;
								wpt1.Lng = lng1 - delta_lng * i;
								wpt1.Act = photoIndex;
								wpt1.Altitude = photo_altitude;
								resList.Add(wpt1);

								WPTNode wpt2 = new WPTNode();
								wpt2.Lat = lat1;
								wpt2.Lng = lng1 - delta_lng * i;
								wpt2.Act = act;
								wpt2.Altitude = altitude;
								resList.Add(wpt2);


								WPTNode wpt3 = new WPTNode();
								wpt3.Lat = lat2;
								wpt3.Lng = lng2 - delta_lng * i;
								wpt3.Act = act;
								wpt3.Altitude = altitude;
								resList.Add(wpt3);
								WPTNode wpt4 = new WPTNode();
								wpt4.Lat = lat2 + delta_guide_lat;
								wpt4.Lng = lng2 - delta_lng * i;
								wpt4.Act = stopIndex;
								wpt4.Altitude = stop_altitude;
								resList.Add(wpt4);
							}
							else
							{

								WPTNode wpt4 = new WPTNode();
								wpt4.Lat = lat2 + delta_guide_lat;
								wpt4.Lng = lng2 - delta_lng * i;
								wpt4.Act = stopIndex;
								wpt4.Altitude = stop_altitude;
								resList.Add(wpt4);


								WPTNode wpt3 = new WPTNode();
								wpt3.Lat = lat2;
								wpt3.Lng = lng2 - delta_lng * i;
								wpt3.Act = act;
								wpt3.Altitude = altitude;
								resList.Add(wpt3);

								WPTNode wpt2 = new WPTNode();
								wpt2.Lat = lat1;
								wpt2.Lng = lng1 - delta_lng * i;
								wpt2.Act = act;
								wpt2.Altitude = altitude;
								resList.Add(wpt2);


								WPTNode wpt1 = new WPTNode();
								wpt1.Lat = lat1 - delta_guide_lat;
								wpt1.Lng = lng1 - delta_lng * i;
								wpt1.Act = photoIndex;
								wpt1.Altitude = photo_altitude;
								resList.Add(wpt1);

							}
						}
					}
				}
			}
			else if (direction == 1)
			{
				// Direction 1: each line runs from the corner 1 side to the corner 4 side, so
				// longitude varies along a line. Lines step in latitude toward corner 2, and the
				// count comes from the corner 2 to corner 1 distance.
				num_path = Math.Abs(GPSCoordinateModel.GetDistance(lat2, lng2, lat1, lng1) / airline_distance);
				delta_lng = Math.Abs((lng4 - lng1) / num_path);

				// Latitude step between lines; e.g. lat1 = 30.000, lat2 = 30.001 and num_path = 4
				// give 0.00025.
				delta_lat = Math.Abs((lat2 - lat1) / num_path);
				delta_guide_lat = GPSCoordinateModel.GetDeltaLat(guide_distance);
				delta_guide_lng = GPSCoordinateModel.GetDeltaLng(guide_distance, lat1);
				// Same counting rule as direction 0: a whole num_path n gives n + 1 lines.
				for (int i = 0; i < num_path + 1; i++)
				{

					// Steps north when corner 2 is north of corner 1, otherwise south.
					if (lat1 < lat2)
					{
						// With corner 4 east of corner 1, the lead-in sits west of the corner 1
						// end and the lead-out east of the corner 4 end. The else branch mirrors
						// both.
						if (lng1 < lng4)
						{
							if (i % 2 == 0)
							{
								WPTNode wpt1 = new WPTNode();
								wpt1.Lng = lng1 - delta_guide_lng;
								wpt1.Lat = lat1 + delta_lat * i;
								wpt1.Act = photoIndex;
								wpt1.Altitude = photo_altitude;
								resList.Add(wpt1);

								WPTNode wpt2 = new WPTNode();
								wpt2.Lng = lng1;
								wpt2.Lat = lat1 + delta_lat * i;
								wpt2.Act = act;
								wpt2.Altitude = altitude;
								resList.Add(wpt2);

								// The far end takes corner 4's longitude and its latitude plus the
								// same step, so lines stay parallel to the corner 1 to corner 4
								// edge.
								WPTNode wpt3 = new WPTNode();
								wpt3.Lng = lng4;
								wpt3.Lat = lat4 + delta_lat * i;
								wpt3.Act = act;
								wpt3.Altitude = altitude;
								resList.Add(wpt3);
								WPTNode wpt4 = new WPTNode();
								wpt4.Lng = lng4 + delta_guide_lng;
								wpt4.Lat = lat4 + delta_lat * i;
								wpt4.Act = stopIndex;
								wpt4.Altitude = stop_altitude;
								resList.Add(wpt4);
							}
							else
							{

								// Odd line: the same four points in reverse order, as in direction
								// 0.
								WPTNode wpt4 = new WPTNode();
								wpt4.Lng = lng4 + delta_guide_lng;
								wpt4.Lat = lat4 + delta_lat * i;
								wpt4.Act = stopIndex;
								wpt4.Altitude = stop_altitude;
								resList.Add(wpt4);
								WPTNode wpt3 = new WPTNode();
								wpt3.Lng = lng4;
								wpt3.Lat = lat4 + delta_lat * i;
								wpt3.Act = act;
								wpt3.Altitude = altitude;
								resList.Add(wpt3);

								WPTNode wpt2 = new WPTNode();
								wpt2.Lng = lng1;
								wpt2.Lat = lat1 + delta_lat * i;
								wpt2.Act = act;
								wpt2.Altitude = altitude;
								resList.Add(wpt2);

								WPTNode wpt1 = new WPTNode();
								wpt1.Lng = lng1 - delta_guide_lng;
								wpt1.Lat = lat1 + delta_lat * i;
								wpt1.Act = photoIndex;
								wpt1.Altitude = photo_altitude;
								resList.Add(wpt1);
							}
						}
						else
						{
							if (i % 2 == 0)
							{
								WPTNode wpt1 = new WPTNode();
								wpt1.Lat = lat1 + delta_lat * i;
								wpt1.Lng = lng1 + delta_guide_lng;
								wpt1.Act = photoIndex;
								wpt1.Altitude = photo_altitude;
								resList.Add(wpt1);

								WPTNode wpt2 = new WPTNode();
								wpt2.Lng = lng1;
								wpt2.Lat = lat1 + delta_lat * i;
								wpt2.Act = act;
								wpt2.Altitude = altitude;
								resList.Add(wpt2);

								WPTNode wpt3 = new WPTNode();
								wpt3.Lng = lng4;
								wpt3.Lat = lat4 + delta_lat * i;
								wpt3.Act = act;
								wpt3.Altitude = altitude;
								resList.Add(wpt3);
								WPTNode wpt4 = new WPTNode();
								wpt4.Lng = lng4 - delta_guide_lng;
								wpt4.Lat = lat4 + delta_lat * i;
								wpt4.Act = stopIndex;
								wpt4.Altitude = stop_altitude;
								resList.Add(wpt4);
							}
							else
							{

								WPTNode wpt4 = new WPTNode();
								wpt4.Lat = lat4 + delta_lat * i;
								wpt4.Lng = lng4 - delta_guide_lng;
								wpt4.Act = stopIndex;
								wpt4.Altitude = stop_altitude;
								resList.Add(wpt4);
								WPTNode wpt3 = new WPTNode();
								wpt3.Lng = lng4;
								wpt3.Lat = lat4 + delta_lat * i;
								wpt3.Act = act;
								wpt3.Altitude = altitude;
								resList.Add(wpt3);

								WPTNode wpt2 = new WPTNode();
								wpt2.Lng = lng1;
								wpt2.Lat = lat1 + delta_lat * i;
								wpt2.Act = act;
								wpt2.Altitude = altitude;
								resList.Add(wpt2);

								WPTNode wpt1 = new WPTNode();
								wpt1.Lat = lat1 + delta_lat * i;
								wpt1.Lng = lng1 + delta_guide_lng;
								wpt1.Act = photoIndex;
								wpt1.Altitude = photo_altitude;
								resList.Add(wpt1);
							}
						}
					}
					else
					{
						// Corner 2 south of or level with corner 1: the same points with the
						// latitude step subtracted.
						if (lng1 < lng4)
						{
							if (i % 2 == 0)
							{
								WPTNode wpt1 = new WPTNode();
								wpt1.Lng = lng1 - delta_guide_lng;
								wpt1.Lat = lat1 - delta_lat * i;
								wpt1.Act = photoIndex;
								wpt1.Altitude = photo_altitude;
								resList.Add(wpt1);

								WPTNode wpt2 = new WPTNode();
								wpt2.Lng = lng1;
								wpt2.Lat = lat1 - delta_lat * i;
								wpt2.Act = act;
								wpt2.Altitude = altitude;
								resList.Add(wpt2);

								WPTNode wpt3 = new WPTNode();
								wpt3.Lng = lng4;
								wpt3.Lat = lat4 - delta_lat * i;
								wpt3.Act = act;
								wpt3.Altitude = altitude;
								resList.Add(wpt3);
								WPTNode wpt4 = new WPTNode();
								wpt4.Lng = lng4 + delta_guide_lng;
								wpt4.Lat = lat4 - delta_lat * i;
								wpt4.Act = stopIndex;
								wpt4.Altitude = stop_altitude;
								resList.Add(wpt4);
							}
							else
							{

								WPTNode wpt4 = new WPTNode();
								wpt4.Lng = lng4 + delta_guide_lng;
								wpt4.Lat = lat4 - delta_lat * i;
								wpt4.Act = stopIndex;
								wpt4.Altitude = stop_altitude;
								resList.Add(wpt4);
								WPTNode wpt3 = new WPTNode();
								wpt3.Lng = lng4;
								wpt3.Lat = lat4 - delta_lat * i;
								wpt3.Act = act;
								wpt3.Altitude = altitude;
								resList.Add(wpt3);

								WPTNode wpt2 = new WPTNode();
								wpt2.Lng = lng1;
								wpt2.Lat = lat1 - delta_lat * i;
								wpt2.Act = act;
								wpt2.Altitude = altitude;
								resList.Add(wpt2);

								WPTNode wpt1 = new WPTNode();
								wpt1.Lng = lng1 - delta_guide_lng;
								wpt1.Lat = lat1 - delta_lat * i;
								wpt1.Act = photoIndex;
								wpt1.Altitude = photo_altitude;
								resList.Add(wpt1);
							}
						}
						else
						{
							if (i % 2 == 0)
							{
								WPTNode wpt1 = new WPTNode();
								wpt1.Lng = lng1 + delta_guide_lng;
								wpt1.Lat = lat1 - delta_lat * i;
								wpt1.Act = photoIndex;
								wpt1.Altitude = photo_altitude;
								resList.Add(wpt1);

								WPTNode wpt2 = new WPTNode();
								wpt2.Lng = lng1;
								wpt2.Lat = lat1 - delta_lat * i;
								wpt2.Act = act;
								wpt2.Altitude = altitude;
								resList.Add(wpt2);

								WPTNode wpt3 = new WPTNode();
								wpt3.Lng = lng4;
								wpt3.Lat = lat4 - delta_lat * i;
								wpt3.Act = act;
								wpt3.Altitude = altitude;
								resList.Add(wpt3);
								WPTNode wpt4 = new WPTNode();
								wpt4.Lng = lng4 - delta_guide_lng;
								wpt4.Lat = lat4 - delta_lat * i;
								wpt4.Act = stopIndex;
								wpt4.Altitude = stop_altitude;
								resList.Add(wpt4);
							}
							else
							{

								WPTNode wpt4 = new WPTNode();
								wpt4.Lng = lng4 - delta_guide_lng;
								wpt4.Lat = lat4 - delta_lat * i;
								wpt4.Act = stopIndex;
								wpt4.Altitude = stop_altitude;
								resList.Add(wpt4);
								WPTNode wpt3 = new WPTNode();
								wpt3.Lng = lng4;
								wpt3.Lat = lat4 - delta_lat * i;
								wpt3.Act = act;
								wpt3.Altitude = altitude;
								resList.Add(wpt3);

								WPTNode wpt2 = new WPTNode();
								wpt2.Lng = lng1;
								wpt2.Lat = lat1 - delta_lat * i;
								wpt2.Act = act;
								wpt2.Altitude = altitude;
								resList.Add(wpt2);

								WPTNode wpt1 = new WPTNode();
								wpt1.Lng = lng1 + delta_guide_lng;
								wpt1.Lat = lat1 - delta_lat * i;
								wpt1.Act = photoIndex;
								wpt1.Altitude = photo_altitude;
								resList.Add(wpt1);
							}
						}
					}

				}
			}

			resList = RotateMappingWPT(resList, angle);
			return resList;
		}

		/// <summary>
		/// Returns new nodes rotated counterclockwise by angle degrees about wpt[0], with longitude
		/// as x and latitude as y in one flat plane. At angle 90, a point 0.001 east of the pivot
		/// moves to 0.001 north of it. Altitude and Act are copied and ID stays 0. The input list
		/// is not changed, and an empty list returns empty without reading wpt[0].
		/// </summary>
		public List<WPTNode> RotateMappingWPT(List<WPTNode> wpt, double angle)
		{
			List<WPTNode> res = new List<WPTNode>();
			for (int i = 0; i < wpt.Count; ++i)
			{
				WPTNode p = new WPTNode();
				WPTNode src = wpt[i];

				double x0 = wpt[0].Lng, y0 = wpt[0].Lat, x1 = src.Lng, y1 = src.Lat;

				p.Lng = (x1 - x0) * Math.Cos(angle * Math.PI / 180.0) - (y1 - y0) * Math.Sin(angle * Math.PI / 180.0) + x0;
				p.Lat = (x1 - x0) * Math.Sin(angle * Math.PI / 180.0) + (y1 - y0) * Math.Cos(angle * Math.PI / 180.0) + y0;
				p.Altitude = src.Altitude;
				p.Act = src.Act;
				res.Add(p);
			}

			return res;
		}

		// WPTNode类
		public class WPTNode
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

			/// <summary>
			/// Takes photoIndex on lead-in points, stopIndex on lead-out points and the caller's
			/// act on line ends. GetMappingWPT never sets ID.
			/// </summary>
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

			private double _alt;
			public double Altitude
			{
				get
				{
					return _alt;
				}
				set
				{
					_alt = value;
				}
			}

			private double _lat;
			public double Lat
			{
				get
				{
					return _lat;
				}
				set
				{
					_lat = value;
				}
			}

			private double _lng;
			public double Lng
			{
				get
				{
					return _lng;
				}
				set
				{
					_lng = value;
				}
			}
		}
		/// <summary>
		/// Input corner; GetMappingWPT reads positions 0 to 3 of a list of these.
		/// </summary>
		public class WPNode
		{
			public double Lat;
			public double Lng;
		}
	}
}
