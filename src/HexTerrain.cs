using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The smooth ground of the battle field.
///
/// Every hex is subdivided into six kites that meet in the hex's centre.
/// The corners of a kite sit on the hex's centre and on the edge-midpoints
/// towards the two hexes it abuts, and its heights are blended from the
/// heights of those hexes, so units march over the slope instead of
/// stepping onto it.
/// </summary>
public class HexTerrain {
    /// <summary>
    /// Largest height difference between two tiles sharing an edge that is
    /// still smoothed into a slope.
    /// </summary>
    public const int maxSmoothedStep = 1;

    /// <summary>Coordinate offsets of the six neighbours of a hex, by direction.</summary>
    public static readonly int[] neighborX = {  0, 1, 1, 0, -1, -1 };
    /// <summary>
    /// Direction i of these arrays must stay in step with HexMetrics.corners: KiteOf reads
    /// directions k-1 and k as the two hexes on either side of corner k.
    /// </summary>
    public static readonly int[] neighborZ = {  1, 0, -1, -1, 0, 1 };

    /// <summary>
    /// Returns null where there is no tile; every height lookup in this class goes through it.
    /// </summary>
    private readonly Func<int, int, int?> tileHeight;

    /// <summary>
    /// A kite of one hex: the hex centre's height at its centre, the
    /// edge-midpoint heights at the edges, and the blended height of the
    /// hexes meeting at its corner.
    /// </summary>
    public struct Kite {
        public Vector2 midA;
        public Vector2 corner;
        public Vector2 midB;
        public float centreHeight;
        public float heightA;
        public float cornerHeight;
        public float heightB;

        /// <summary>
        /// True where all heights of the kite are equal, so there is nothing
        /// to interpolate.
        /// </summary>
        public bool Flat {
            get { return heightA == centreHeight && cornerHeight == centreHeight && heightB == centreHeight; }
        }

        /// <summary>
        /// The point of the kite at (u, v), relative to the hex centre: v is
        /// the distance from the hex centre and u the position across the
        /// kite.
        /// </summary>
        public Vector2 PointAt(float u, float v) {
            // (u, v) = (0, 0) is the hex centre, (1, 0) is midA, (0, 1) is midB and (1, 1) is the
            // corner.
            return (1 - v) * u * midA + v * ((1 - u) * midB + u * corner);
        }

        /// <summary>
        /// Height at a point inside the kite, blended with eased weights
        /// between the centre, mid-edge and corner heights.
        /// </summary>
        public float HeightAt(Vector2 p) {
            // Solves p = v·a + u·b, so midA sits at (v, u) = (0.5, 0) and blends fully to heightA,
            // and midB at (0, 0.5) to heightB.
            Vector2 a = 2 * midA;
            Vector2 b = 2 * midB;
            float determinant = a.x * b.y - a.y * b.x;
            float v = (p.x * b.y - p.y * b.x) / determinant;
            float u = (a.x * p.y - a.y * p.x) / determinant;

            // The floor on the divisor keeps u or v near 1 from dividing by zero, and the clamp
            // keeps the weights in 0..1.
            float weightA = Mathf.Clamp01(2 * v / Mathf.Max(0.000001f, 1 - u));
            float weightB = Mathf.Clamp01(2 * u / Mathf.Max(0.000001f, 1 - v));
            // Squaring makes the slope level out towards the centre instead of starting with a
            // crease.
            float easedA = weightA * weightA;
            float easedB = weightB * weightB;
            return Mathf.Lerp(
                Mathf.Lerp(centreHeight, heightA, easedA),
                Mathf.Lerp(heightB, cornerHeight, easedA),
                easedB
            );
        }
    }

    public HexTerrain(Func<int, int, int?> tileHeight) {
        this.tileHeight = tileHeight;
    }

    /// <summary>
    /// Terrain over a loaded map, absent where the map holds no tile.
    /// </summary>
    public static HexTerrain Of(Dictionary<HexCoordinates, HexCell> cells) {
        return new HexTerrain((x, z) => {
            HexCell cell;
            return cells.TryGetValue(new HexCoordinates(x, z), out cell) ? cell.coordinates.Height : (int?) null;
        });
    }

    /// <summary>Height of a tile, absent where there is no such tile.</summary>
    public int? TileHeight(int x, int z) {
        return tileHeight(x, z);
    }

    /// <summary>True if the two heights differ by no more than <see cref="maxSmoothedStep"/>.</summary>
    public static bool Smoothed(int height, int otherHeight) {
        return Math.Abs(height - otherHeight) <= maxSmoothedStep;
    }

    /// <summary>The local (x, z) position of a ground corner, before y-scaling.</summary>
    public static Vector2 Corner(int k) {
        // C# % keeps the sign, so the double modulo maps k = -1 to 5 and k = 6 to 0.
        Vector3 local = HexMetrics.corners[((k % 6) + 6) % 6];
        return new Vector2(local.x, local.z);
    }

    /// <summary>The local (x, z) centre of the hex at the given coordinates.</summary>
    public static Vector2 Centre(int x, int z) {
        Vector3 local = HexCoordinates.ToWorldPosition(new HexCoordinates(x, z));
        return new Vector2(local.x, local.z);
    }

    /// <summary>Which of the six kites a position, local to the centre of its hex, falls in.</summary>
    public static int KiteIndex(Vector2 p) {
        float degrees = Mathf.Atan2(p.y, p.x) * Mathf.Rad2Deg;
        // Counts 60° sectors clockwise from +z. A point straight along +z gives 0, and one at
        // -150° gives (90 + 150) / 60 = 4.
        return (Mathf.RoundToInt((90 - degrees) / 60) % 6 + 6) % 6;
    }

    /// <summary>
    /// The kite of a hex that contains corner <paramref name="k"/>.
    ///
    /// A mid-edge takes the mean with its neighbour only where the step
    /// between them is smoothed; the corner averages the hex with every
    /// neighbour reached through smoothed steps.
    /// </summary>
    public Kite KiteOf(int x, int z, int height, int k) {
        // Same as k - 1 wrapped into 0..5.
        int first = (k + 5) % 6;
        int second = k;
        int? heightA = tileHeight(x + neighborX[first], z + neighborZ[first]);
        int? heightB = tileHeight(x + neighborX[second], z + neighborZ[second]);

        bool roadA = heightA != null && Smoothed(height, heightA.Value);
        bool roadB = heightB != null && Smoothed(height, heightB.Value);
        bool roadAB = heightA != null && heightB != null && Smoothed(heightA.Value, heightB.Value);

        float cornerSum = height;
        int cornerCount = 1;
        // A neighbour joins the corner mean when it can be reached by a smoothed step, directly or
        // through the other neighbour. For height 0, A = 2 and B = 1, both join and the corner is
        // (0 + 2 + 1) / 3 = 1.
        if (roadA || (roadB && roadAB)) {
            cornerSum += heightA.Value;
            cornerCount++;
        }
        if (roadB || (roadA && roadAB)) {
            cornerSum += heightB.Value;
            cornerCount++;
        }

        Kite kite = new Kite();
        kite.corner = Corner(k);
        kite.midA = (Corner(k - 1) + kite.corner) / 2;
        kite.midB = (kite.corner + Corner(k + 1)) / 2;
        kite.centreHeight = height;
        // A step of 1 meets halfway, so 2 against 3 gives 2.5. A larger step keeps the hex's own
        // height and leaves a cliff.
        kite.heightA = roadA ? (height + heightA.Value) / 2f : height;
        kite.heightB = roadB ? (height + heightB.Value) / 2f : height;
        kite.cornerHeight = cornerSum / cornerCount;
        return kite;
    }

    /// <summary>The ground height at a position within a tile of known height.</summary>
    public float TileGroundHeight(int x, int z, int height, Vector2 p) {
        // p must be relative to the centre of hex (x, z), not in world space.
        return KiteOf(x, z, height, KiteIndex(p)).HeightAt(p);
    }

    /// <summary>World-space ground height over the XZ plane, null off the map.</summary>
    public float? GroundHeight(float x, float z) {
        // Only x and z locate the tile; y plays no part.
        HexCoordinates c = HexCoordinates.FromPosition(new Vector3(x, 0, z));
        int? height = tileHeight(c.X, c.Z);
        if (height == null) {
            return null;
        }
        return TileGroundHeight(c.X, c.Z, height.Value, new Vector2(x, z) - Centre(c.X, c.Z));
    }

    /// <summary>
    /// World y of the ground under a world position over the XZ plane, at
    /// half a unit per height step.
    /// Off the map the value is <paramref name="fallback"/>.
    /// </summary>
    public float GroundY(Vector3 position, float fallback) {
        float? ground = GroundHeight(position.x, position.z);
        // Half a unit per height step, so height 3 gives y 1.5. PathArrow uses the same factor.
        return ground == null ? fallback : ground.Value * 0.5f;
    }

    /// <summary>Rounds a vertex coordinate to the nearest multiple of 1/4096.</summary>
    public static float Snap(float value) {
        // 1/4096 is exact in binary floating point, so equal positions snap to equal floats.
        return Mathf.Round(value * 4096) / 4096;
    }
}
