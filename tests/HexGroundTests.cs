/*
 * Checks the hex ground model with small terrains built from height tables. It covers tile
 * centres, corners and neighbours, kite and ground heights, the highlight mesh and its outline,
 * and the side a direction points to. It also checks path smoothing and the round trip between
 * cell coordinates and world positions. Each test builds its own terrain or coordinates, so none
 * depends on another.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The ground geometry the battle and the editor rest on.</summary>
public class HexGroundTests
{
    /// <summary>A terrain holding exactly the given tiles, keyed "x,z".</summary>
    static HexTerrain Terrain(Dictionary<string, int> heights)
    {
        // The terrain asks this lookup about each tile it needs. A key missing from the table
        // answers null, which the terrain treats as no ground there.
        return new HexTerrain((x, z) => {
            int height;
            return heights.TryGetValue(x + "," + z, out height) ? height : (int?)null;
        });
    }

    [Fact]
    public void KiteCornerAveragesSmoothedStepsAndKeepsACliffForAStepOfTwo()
    {
        // Corner 1 lies between direction 0, (0, 1), and direction 1, (1, 0).
        HexTerrain terrain = Terrain(new Dictionary<string, int> { { "0,0", 0 }, { "0,1", 2 }, { "1,0", 1 } });
        // Tile (0, 0) sits at 0, with one neighbour two higher and one neighbour one higher. The
        // corner is expected at 1, the mean of 0, 2 and 1. One edge stays at 0 because the step of
        // two is kept as a cliff, and the other rises halfway, to 0.5, toward the neighbour one
        // higher.
        HexTerrain.Kite kite = terrain.KiteOf(0, 0, 0, 1);
        Assert.Equal(1f, kite.cornerHeight);
        Assert.Equal(0f, kite.heightA);
        Assert.Equal(0.5f, kite.heightB);
    }

    [Fact]
    public void NeighbourCentresLieAcrossTheSideBetweenTheirCorners()
    {
        // Side d runs from corner d to corner d + 1, so the neighbour's centre is twice its
        // midpoint away.
        for (int side = 0; side < 6; side++)
        {
            Vector2 offset = HexTerrain.Centre(HexTerrain.neighborX[side], HexTerrain.neighborZ[side]) - HexTerrain.Centre(0, 0);
            // For side 5 this asks for Corner(6), so Corner is relied on to take one index past
            // the last side. The small tolerance absorbs float rounding.
            Assert.True(Vector2.Distance(HexTerrain.Corner(side) + HexTerrain.Corner(side + 1), offset) < 0.0001f);
        }
    }

    [Fact]
    public void GroundAtATileCentreIsItsHeight()
    {
        HexTerrain terrain = Terrain(new Dictionary<string, int> { { "2,-1", 3 } });
        Vector2 centre = HexTerrain.Centre(2, -1);
        Assert.Equal(3f, terrain.GroundHeight(centre.x, centre.y));
        // The same centre is given as a world point with 9 as its y, and comes back at 1.5 for
        // height 3. So only x and z choose the ground, and the world height is half the tile
        // height here.
        Assert.Equal(1.5f, terrain.GroundY(new Vector3(centre.x, 9f, centre.y), -1f));
        // Two units east of the only tile there is no ground, so the answer is null rather than 0.
        Assert.Null(terrain.GroundHeight(centre.x + 2f, centre.y));
    }

    [Fact]
    public void HighlightFillsEachTileAndRimsOnlyTheOuterEdgesInOneLoop()
    {
        HexTerrain terrain = Terrain(new Dictionary<string, int> { { "0,0", 2 }, { "1,0", 2 } });
        // (5, 5) has no ground and is dropped.
        var tiles = new List<HexCoordinates> { new HexCoordinates(0, 0), new HexCoordinates(1, 0), new HexCoordinates(5, 5) };
        MeshBuilder builder = new MeshBuilder();
        TileHighlights.Build(terrain, tiles, new Color(1f, 0f, 0f, 0.2f), builder);
        // Flat tiles: 6 one-quad kites of 4 vertices each. Rim: 10 outer edges of 13 vertex pairs.
        Assert.Equal(2 * 24 + 10 * 26, builder.VertexCount);
        // Each kite quad is two triangles, or 6 indices, so a tile gives 6 × 6 = 36. The two tiles
        // have 12 sides, less the side they share from both, which leaves 10 rim edges. Each rim
        // edge joins its 13 vertex pairs with 12 quads of 6 indices.
        Assert.Equal(2 * 6 * 6 + 10 * 12 * 6, builder.triangles.Count);
        // The fill vertices come first in the builder, 48 of them. They sit at tile height 2,
        // which is world height 1, plus the lift.
        for (int i = 0; i < 48; i++)
        {
            Assert.Equal(1f + TileHighlights.lift, builder.vertices[i].y, 4);
        }
        // The outline of just the two real tiles is one closed loop. Its 10 points, all distinct,
        // are where the 10 outer edges meet.
        List<List<Vector2>> outlines = TileHighlights.Outlines(terrain, tiles.GetRange(0, 2));
        Assert.Single(outlines);
        Assert.Equal(10, outlines[0].Count);
        Assert.Equal(10, new HashSet<Vector2>(outlines[0]).Count);
    }

    [Fact]
    public void SideTowardCountsClockwiseFromSideOneAtPlusX()
    {
        // A direction along +X falls on side 1, and one along +Z falls on side 5.
        Assert.Equal(1, TileCursor.SideToward(new Vector2(1f, 0f)));
        Assert.Equal(5, TileCursor.SideToward(new Vector2(0f, 1f)));
    }

    [Fact]
    public void SmoothTurnsThreePointsIntoSixAndKeepsTheEnds()
    {
        var points = new List<Vector2> { new Vector2(0f, 0f), new Vector2(1f, 1f), new Vector2(2f, 0f) };
        // Only the count and the two ends are pinned here; the four inner points are not checked.
        List<Vector2> smooth = PathArrow.Smooth(points);
        Assert.Equal(6, smooth.Count);
        Assert.Equal(points[0], smooth[0]);
        Assert.Equal(points[2], smooth[5]);
    }

    [Fact]
    public void FromPositionUndoesToWorldPosition()
    {
        HexCoordinates coordinates = new HexCoordinates(3, -2);
        Assert.Equal(coordinates, HexCoordinates.FromPosition(HexCoordinates.ToWorldPosition(coordinates)));
    }
}
