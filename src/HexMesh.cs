using System.Collections.Generic;
using UnityEngine;

/// <summary>The grid's ground mesh: every cell's top following the terrain, and cliff walls.</summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class HexMesh : MonoBehaviour
{
    readonly MeshBuilder builder = new MeshBuilder();
    Mesh mesh;

    void Awake()
    {
        mesh = new Mesh();
        mesh.name = "Hex Mesh";
        GetComponent<MeshFilter>().sharedMesh = mesh;
        // Unlit and coloured per vertex, so each cell shows its own colour.
        GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
    }

    void OnDestroy()
    {
        if (mesh != null) Destroy(mesh);
    }

    /// <summary>
    /// World point over a hex: <paramref name="point"/> is relative to the hex's
    /// <paramref name="centre"/> (both on the XZ plane), at half a unit per height step.
    /// </summary>
    public static Vector3 GroundPoint(Vector2 centre, Vector2 point, float height)
    {
        Vector2 ground = centre + point;
        return new Vector3(ground.x, height * 0.5f, ground.y);
    }

    public void Triangulate(HexTerrain terrain, IEnumerable<HexCellData> cells)
    {
        builder.Clear();
        foreach (HexCellData cell in cells)
        {
            HexCoordinates c = cell.coordinates;
            Vector2 centre = HexTerrain.Centre(c.X, c.Z);
            for (int side = 0; side < 6; side++)
            {
                AddKite(terrain.KiteOf(c.X, c.Z, c.Height, side), centre, cell.color);
                AddWall(terrain, c, side, centre, cell.color);
            }
        }
        builder.ApplyTo(mesh);
    }

    void AddKite(HexTerrain.Kite kite, Vector2 centre, Color color)
    {
        // As TileHighlights.BuildFill: a flat kite is one quad, a sloped one a 6 x 6 grid.
        int steps = kite.Flat ? 1 : 6;
        int first = builder.VertexCount;
        for (int u = 0; u <= steps; u++)
        {
            for (int v = 0; v <= steps; v++)
            {
                Vector2 point = kite.PointAt(u / (float)steps, v / (float)steps);
                builder.AddVertex(GroundPoint(centre, point, kite.HeightAt(point)), color);
            }
        }
        for (int u = 0; u < steps; u++)
        {
            for (int v = 0; v < steps; v++)
            {
                int corner = first + u * (steps + 1) + v;
                builder.AddQuad(corner, corner + steps + 1, corner + steps + 2, corner + 1);
            }
        }
    }

    /// <summary>
    /// A wall down from a side that the ground does not smooth into its neighbour: to the
    /// neighbour's height, or to height 0 at the map's edge.
    /// </summary>
    void AddWall(HexTerrain terrain, HexCoordinates c, int side, Vector2 centre, Color color)
    {
        int? neighbour = terrain.TileHeight(c.X + HexTerrain.neighborX[side], c.Z + HexTerrain.neighborZ[side]);
        float bottom = neighbour ?? 0;
        if (bottom >= c.Height || (neighbour != null && HexTerrain.Smoothed(c.Height, neighbour.Value)))
        {
            return;
        }
        // The side's ends are the corners of this cell's kites on either side of it.
        Vector2 start = HexTerrain.Corner(side);
        Vector2 end = HexTerrain.Corner(side + 1);
        float startTop = terrain.KiteOf(c.X, c.Z, c.Height, side).cornerHeight;
        float endTop = terrain.KiteOf(c.X, c.Z, c.Height, side + 1 == 6 ? 0 : side + 1).cornerHeight;
        int first = builder.VertexCount;
        builder.AddVertex(GroundPoint(centre, start, startTop), color);
        builder.AddVertex(GroundPoint(centre, end, endTop), color);
        builder.AddVertex(GroundPoint(centre, end, bottom), color);
        builder.AddVertex(GroundPoint(centre, start, bottom), color);
        // Clockwise as seen from outside the cell, Unity's front face.
        builder.AddQuad(first, first + 3, first + 2, first + 1);
    }
}
