using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Coloured geometry accumulated in plain lists, so triangle soups too
/// large for one <c>Mesh</c> can be split freely and applied afterwards.
/// </summary>
public class MeshBuilder {
    public readonly List<Vector3> vertices = new List<Vector3>();
    public readonly List<Color> colors = new List<Color>();
    public readonly List<Vector3> normals = new List<Vector3>();
    public readonly List<Vector2> uvs = new List<Vector2>();
    public readonly List<Vector2> uvs2 = new List<Vector2>();
    public readonly List<int> triangles = new List<int>();

    public int VertexCount {
        get { return vertices.Count; }
    }

    /// <summary>
    /// Returns the index of the new vertex for use in AddTriangle.
    /// </summary>
    public int AddVertex(Vector3 position, Color color) {
        vertices.Add(position);
        colors.Add(color);
        return vertices.Count - 1;
    }

    /// <summary>
    /// Mixing this overload with the plain one leaves the UV lists shorter than the vertices, and
    /// ApplyTo then drops them.
    /// </summary>
    public int AddVertex(Vector3 position, Color color, Vector2 uv, Vector2 uv2) {
        uvs.Add(uv);
        uvs2.Add(uv2);
        return AddVertex(position, color);
    }

    public void AddTriangle(int a, int b, int c) {
        triangles.Add(a);
        triangles.Add(b);
        triangles.Add(c);
    }

    /// <summary>Two triangles covering the quad with corners a, b, c, d in order.</summary>
    public void AddQuad(int a, int b, int c, int d) {
        // Both triangles keep the winding of a, b, c, d.
        AddTriangle(a, b, c);
        AddTriangle(a, c, d);
    }

    /// <summary>First index of a row of a grid of triangles with the given rows of steps.</summary>
    public static int TriangleGridRowStart(int i, int n) {
        // For n = 3, rows hold 4, 3, 2, 1 entries and start at 0, 4, 7, 9.
        return i * (n + 1) - (i * (i - 1)) / 2;
    }

    public void Clear() {
        vertices.Clear();
        colors.Clear();
        normals.Clear();
        uvs.Clear();
        uvs2.Clear();
        triangles.Clear();
    }

    public void ApplyTo(Mesh mesh) {
        mesh.Clear();
        // 16-bit indices reach only 65535, so bigger meshes switch to 32-bit.
        mesh.indexFormat = vertices.Count > 65000 ? IndexFormat.UInt32 : IndexFormat.UInt16;
        mesh.SetVertices(vertices);
        mesh.SetColors(colors);
        // Optional channels are applied only when they cover every vertex.
        if (uvs.Count == vertices.Count) {
            mesh.SetUVs(0, uvs);
        }
        if (uvs2.Count == vertices.Count) {
            mesh.SetUVs(1, uvs2);
        }
        mesh.SetTriangles(triangles, 0);
        // Normals are recomputed when missing, which needs the triangles already set.
        if (normals.Count == vertices.Count) {
            mesh.SetNormals(normals);
        } else {
            mesh.RecalculateNormals();
        }
        mesh.RecalculateBounds();
    }
}
