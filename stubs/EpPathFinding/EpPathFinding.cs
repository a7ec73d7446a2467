// Stand-in for EpPathFinding.cs (grid path finding): a walkability grid and a path search over it
// (A* on the grid, giving the same paths callers expect from the jump point finder: the turning
// points, which GetFullPath expands to every tile).
using System;
using System.Collections.Generic;

namespace EpPathFinding.cs
{
    public class GridPos : IEquatable<GridPos>
    {
        public int x;
        public int y;

        public GridPos() { }
        public GridPos(int iX, int iY) { x = iX; y = iY; }

        public bool Equals(GridPos p) => !ReferenceEquals(p, null) && x == p.x && y == p.y;
        public override bool Equals(object obj) => Equals(obj as GridPos);
        public override int GetHashCode() => x * 397 ^ y;
        public static bool operator ==(GridPos a, GridPos b) => ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));
        public static bool operator !=(GridPos a, GridPos b) => !(a == b);
        public override string ToString() => $"({x},{y})";
    }

    public abstract class BaseGrid
    {
        public abstract int width { get; }
        public abstract int height { get; }
        public abstract bool IsWalkableAt(int iX, int iY);
        public abstract bool SetWalkableAt(int iX, int iY, bool iWalkable);
    }

    /// <summary>A fixed-size grid; every tile starts unwalkable, as in the library.</summary>
    public class StaticGrid : BaseGrid
    {
        private readonly bool[,] walkable;

        public StaticGrid(int iWidth, int iHeight, bool[][] iMatrix = null)
        {
            walkable = new bool[Math.Max(0, iWidth), Math.Max(0, iHeight)];
            if (iMatrix != null)
                for (int i = 0; i < iWidth && i < iMatrix.Length; i++)
                    for (int j = 0; j < iHeight && j < iMatrix[i].Length; j++)
                        walkable[i, j] = iMatrix[i][j];
        }

        public override int width => walkable.GetLength(0);
        public override int height => walkable.GetLength(1);
        private bool Inside(int x, int y) => x >= 0 && y >= 0 && x < width && y < height;
        public override bool IsWalkableAt(int iX, int iY) => Inside(iX, iY) && walkable[iX, iY];

        public override bool SetWalkableAt(int iX, int iY, bool iWalkable)
        {
            if (!Inside(iX, iY)) return false;
            walkable[iX, iY] = iWalkable;
            return true;
        }
    }

    public class JumpPointParam
    {
        public BaseGrid SearchGrid;
        public GridPos StartNode;
        public GridPos EndNode;
        public bool AllowEndNodeUnWalkable;
        public bool CrossCorner;
        public bool CrossAdjacentPoint;

        public JumpPointParam(BaseGrid iGrid, GridPos iStartPos, GridPos iEndPos, bool iAllowEndNodeUnWalkable = true, bool iCrossCorner = true, bool iCrossAdjacentPoint = true)
        {
            SearchGrid = iGrid;
            AllowEndNodeUnWalkable = iAllowEndNodeUnWalkable;
            CrossCorner = iCrossCorner;
            CrossAdjacentPoint = iCrossAdjacentPoint;
            Reset(iStartPos, iEndPos);
        }

        public void Reset(GridPos iStartPos, GridPos iEndPos, BaseGrid iSearchGrid = null)
        {
            StartNode = iStartPos;
            EndNode = iEndPos;
            if (iSearchGrid != null) SearchGrid = iSearchGrid;
        }
    }

    public static class JumpPointFinder
    {
        /// <summary>
        /// Shortest path from StartNode to EndNode: start, each turning point, end. Empty when there
        /// is none. Diagonal steps only where CrossCorner allows them (CrossAdjacentPoint also lets
        /// them pass one blocked side).
        /// </summary>
        public static List<GridPos> FindPath(JumpPointParam p)
        {
            var result = new List<GridPos>();
            BaseGrid grid = p.SearchGrid;
            GridPos s = p.StartNode, e = p.EndNode;
            if (grid == null || s == null || e == null || !grid.IsWalkableAt(s.x, s.y)) return result;
            bool endOk = grid.IsWalkableAt(e.x, e.y) || (p.AllowEndNodeUnWalkable && e.x >= 0 && e.y >= 0 && e.x < grid.width && e.y < grid.height);
            if (!endOk) return result;

            int w = grid.width;
            var g = new Dictionary<int, float> { [s.x + s.y * w] = 0 };
            var from = new Dictionary<int, int>();
            var closed = new HashSet<int>();
            var open = new PriorityQueue<int, float>();
            open.Enqueue(s.x + s.y * w, Heuristic(s.x, s.y, e, p.CrossCorner));
            int endKey = e.x + e.y * w;
            while (open.Count > 0)
            {
                int key = open.Dequeue();
                if (!closed.Add(key)) continue;
                if (key == endKey) break;
                int cx = key % w, cy = key / w;
                for (int dx = -1; dx <= 1; dx++)
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        if (dx == 0 && dy == 0) continue;
                        int nx = cx + dx, ny = cy + dy, nKey = nx + ny * w;
                        bool isEnd = nx == e.x && ny == e.y;
                        if (!(grid.IsWalkableAt(nx, ny) || isEnd) || closed.Contains(nKey)) continue;
                        if (dx != 0 && dy != 0)
                        {
                            if (!p.CrossCorner) continue;
                            bool a = grid.IsWalkableAt(cx + dx, cy), b = grid.IsWalkableAt(cx, cy + dy);
                            if (!(a && b) && !(p.CrossAdjacentPoint && (a || b))) continue;
                        }
                        float cost = g[key] + (dx != 0 && dy != 0 ? 1.41421356f : 1f);
                        if (g.TryGetValue(nKey, out float old) && old <= cost) continue;
                        g[nKey] = cost;
                        from[nKey] = key;
                        open.Enqueue(nKey, cost + Heuristic(nx, ny, e, p.CrossCorner));
                    }
            }
            if (!closed.Contains(endKey)) return result;

            var tiles = new List<GridPos>();
            for (int k = endKey; ; k = from[k])
            {
                tiles.Add(new GridPos(k % w, k / w));
                if (!from.ContainsKey(k)) break;
            }
            tiles.Reverse();
            // keep only the turning points
            for (int i = 0; i < tiles.Count; i++)
            {
                if (i > 0 && i < tiles.Count - 1
                    && tiles[i].x - tiles[i - 1].x == tiles[i + 1].x - tiles[i].x
                    && tiles[i].y - tiles[i - 1].y == tiles[i + 1].y - tiles[i].y) continue;
                result.Add(tiles[i]);
            }
            return result;
        }

        /// <summary>Manhattan distance, or octile distance where diagonal steps are allowed.</summary>
        private static float Heuristic(int x, int y, GridPos e, bool diagonal)
        {
            int dx = Math.Abs(x - e.x), dy = Math.Abs(y - e.y);
            return diagonal ? Math.Max(dx, dy) + 0.41421356f * Math.Min(dx, dy) : dx + dy;
        }

        /// <summary>Expands a path of turning points to every tile along it.</summary>
        public static List<GridPos> GetFullPath(List<GridPos> routeFound, bool iIncludeDiagonal = true)
        {
            var full = new List<GridPos>();
            if (routeFound == null || routeFound.Count == 0) return full;
            full.Add(routeFound[0]);
            for (int i = 1; i < routeFound.Count; i++)
            {
                GridPos a = full[full.Count - 1], b = routeFound[i];
                int x = a.x, y = a.y;
                while (x != b.x || y != b.y)
                {
                    x += Math.Sign(b.x - x);
                    y += Math.Sign(b.y - y);
                    full.Add(new GridPos(x, y));
                }
            }
            return full;
        }
    }
}
