using System.Collections.Generic;

namespace CatanIsland
{
    /// <summary>
    /// How the 19 hexes, 54 building spots and 72 roads of the board touch, worked out from the
    /// board's shape: pointy-top hexes in rows of 3, 4, 5, 4, 3, numbered row by row from the top
    /// left. In half-hex units a hex's centre is (x, -3 * row) and its corners lie at (x, y +- 2)
    /// and (x +- 1, y +- 1). Spots are the corners and roads the hex sides, both numbered from the
    /// top row down and left to right in a row (a road by its midpoint). A road's left end is its
    /// end with the smaller x; of an upright road, its upper end. This gives the port spots
    /// (0,3), (1,5), ... and the slanted roads that GameControl turns by -60 and 60 degrees.
    /// </summary>
    public class MapPropertys
    {
        public List<int>[] buildsForPice;
        public List<int>[] buildsForBuild;
        public List<int>[] picesForBuild;
        public List<int>[] roadsForBuild;
        public List<int>[] roadsForRoadLeft;
        public List<int>[] roadsForRoadRight;
        public int[] buildForRoadLeft;
        public int[] buildForRoadRight;

        static readonly int[] RowSizes = { 3, 4, 5, 4, 3 };

        public MapPropertys()
        {
            List<int[]> hexes = new List<int[]>();
            for (int row = 0; row < RowSizes.Length; row++)
            {
                for (int i = 0; i < RowSizes[row]; i++)
                {
                    hexes.Add(new int[] { 5 - RowSizes[row] + 2 * i, -3 * row });
                }
            }

            // spots: every corner once, top to bottom, left to right
            List<int[]> spots = new List<int[]>();
            foreach (int[] hex in hexes)
            {
                foreach (int[] corner in Corners(hex))
                {
                    if (IndexOf(spots, corner) == -1)
                    {
                        spots.Add(corner);
                    }
                }
            }
            spots.Sort((a, b) => a[1] != b[1] ? b[1].CompareTo(a[1]) : a[0].CompareTo(b[0]));

            // roads: every side once as {left spot, right spot}, ordered by the doubled midpoint
            List<int[]> roads = new List<int[]>();
            List<int[]> midpoints = new List<int[]>();
            buildsForPice = NewLists(hexes.Count);
            picesForBuild = NewLists(spots.Count);
            for (int h = 0; h < hexes.Count; h++)
            {
                int[][] corners = Corners(hexes[h]);
                for (int i = 0; i < 6; i++)
                {
                    int[] a = corners[i];
                    int[] b = corners[(i + 1) % 6];
                    buildsForPice[h].Add(IndexOf(spots, a));
                    picesForBuild[IndexOf(spots, a)].Add(h);
                    int[] midpoint = new int[] { a[0] + b[0], a[1] + b[1] };
                    if (IndexOf(midpoints, midpoint) != -1)
                    {
                        continue;
                    }
                    bool aIsLeft = a[0] < b[0] || a[0] == b[0] && a[1] > b[1];
                    midpoints.Add(midpoint);
                    roads.Add(aIsLeft ? new int[] { IndexOf(spots, a), IndexOf(spots, b), midpoint[0], midpoint[1] } : new int[] { IndexOf(spots, b), IndexOf(spots, a), midpoint[0], midpoint[1] });
                }
            }
            roads.Sort((a, b) => a[3] != b[3] ? b[3].CompareTo(a[3]) : a[2].CompareTo(b[2]));

            buildForRoadLeft = new int[roads.Count];
            buildForRoadRight = new int[roads.Count];
            buildsForBuild = NewLists(spots.Count);
            roadsForBuild = NewLists(spots.Count);
            for (int r = 0; r < roads.Count; r++)
            {
                buildForRoadLeft[r] = roads[r][0];
                buildForRoadRight[r] = roads[r][1];
                buildsForBuild[roads[r][0]].Add(roads[r][1]);
                buildsForBuild[roads[r][1]].Add(roads[r][0]);
                roadsForBuild[roads[r][0]].Add(r);
                roadsForBuild[roads[r][1]].Add(r);
            }
            roadsForRoadLeft = NewLists(roads.Count);
            roadsForRoadRight = NewLists(roads.Count);
            for (int r = 0; r < roads.Count; r++)
            {
                foreach (int other in roadsForBuild[buildForRoadLeft[r]])
                {
                    if (other != r)
                    {
                        roadsForRoadLeft[r].Add(other);
                    }
                }
                foreach (int other in roadsForBuild[buildForRoadRight[r]])
                {
                    if (other != r)
                    {
                        roadsForRoadRight[r].Add(other);
                    }
                }
            }
        }

        static int[][] Corners(int[] hex)
        {
            int x = hex[0];
            int y = hex[1];
            return new int[][] { new int[] { x, y + 2 }, new int[] { x + 1, y + 1 }, new int[] { x + 1, y - 1 }, new int[] { x, y - 2 }, new int[] { x - 1, y - 1 }, new int[] { x - 1, y + 1 } };
        }

        static int IndexOf(List<int[]> points, int[] point)
        {
            return points.FindIndex(p => p[0] == point[0] && p[1] == point[1]);
        }

        static List<int>[] NewLists(int count)
        {
            List<int>[] lists = new List<int>[count];
            for (int i = 0; i < count; i++)
            {
                lists[i] = new List<int>();
            }
            return lists;
        }
    }
}
