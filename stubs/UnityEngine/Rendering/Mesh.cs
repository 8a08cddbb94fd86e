// Stand-in for the Unity engine: a mesh keeps the vertices, colours, normals, uvs and triangles
// set on it; nothing draws it.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Mesh : Object
    {
        private List<Vector3> m_Vertices = new List<Vector3>();
        private List<Color> m_Colors = new List<Color>();
        private List<Vector3> m_Normals = new List<Vector3>();
        // Unity's eight uv channels.
        private readonly List<Vector2>[] m_UVs = new List<Vector2>[8];
        private readonly List<List<int>> m_SubMeshes = new List<List<int>>();

        public IndexFormat indexFormat { get; set; } = IndexFormat.UInt16;

        public Vector3[] vertices
        {
            get { return m_Vertices.ToArray(); }
        }

        /// <summary>The triangles of every submesh, in submesh order.</summary>
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (List<int> subMesh in m_SubMeshes)
                {
                    all.AddRange(subMesh);
                }
                return all.ToArray();
            }
        }

        public void Clear()
        {
            m_Vertices.Clear();
            m_Colors.Clear();
            m_Normals.Clear();
            Array.Clear(m_UVs, 0, m_UVs.Length);
            m_SubMeshes.Clear();
        }

        // The lists are copied, so the caller may reuse its own.
        public void SetVertices(List<Vector3> inVertices)
        {
            m_Vertices = new List<Vector3>(inVertices);
        }

        public void SetColors(List<Color> inColors)
        {
            m_Colors = new List<Color>(inColors);
        }

        public void SetNormals(List<Vector3> inNormals)
        {
            m_Normals = new List<Vector3>(inNormals);
        }

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            m_UVs[channel] = new List<Vector2>(uvs);
        }

        public void SetTriangles(List<int> triangles, int submesh)
        {
            while (m_SubMeshes.Count <= submesh)
            {
                m_SubMeshes.Add(new List<int>());
            }
            m_SubMeshes[submesh] = new List<int>(triangles);
        }

        /// <summary>
        /// Each vertex gets the normalised sum of the faces it belongs to, larger faces weighing
        /// more. Front faces wind clockwise, so their normal is (b - a) x (c - a).
        /// </summary>
        public void RecalculateNormals()
        {
            float[] sum = new float[m_Vertices.Count * 3];
            int[] all = triangles;
            for (int t = 0; t + 2 < all.Length; t += 3)
            {
                Vector3 a = m_Vertices[all[t]];
                Vector3 ab = m_Vertices[all[t + 1]] - a;
                Vector3 ac = m_Vertices[all[t + 2]] - a;
                float nx = ab.y * ac.z - ab.z * ac.y;
                float ny = ab.z * ac.x - ab.x * ac.z;
                float nz = ab.x * ac.y - ab.y * ac.x;
                for (int k = 0; k < 3; k++)
                {
                    int v = all[t + k] * 3;
                    sum[v] += nx;
                    sum[v + 1] += ny;
                    sum[v + 2] += nz;
                }
            }
            m_Normals = new List<Vector3>();
            for (int v = 0; v < sum.Length; v += 3)
            {
                float length = MathF.Sqrt(sum[v] * sum[v] + sum[v + 1] * sum[v + 1] + sum[v + 2] * sum[v + 2]);
                m_Normals.Add(length > 0f
                    ? new Vector3(sum[v] / length, sum[v + 1] / length, sum[v + 2] / length)
                    : new Vector3(0f, 0f, 0f));
            }
        }

        public void RecalculateBounds()
        {
            // Nothing to do: the stand-in keeps no bounds, as nothing culls or reads them.
        }
    }
}
