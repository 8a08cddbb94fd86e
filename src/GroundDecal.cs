using System;
using UnityEngine;

/// <summary>
/// Lays a decal sprite onto the hex ground. The sprite itself is hidden and replaced by a mesh
/// whose vertices follow the terrain, so the decal lies on hills and slopes instead of floating
/// over them.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class GroundDecal : MonoBehaviour
{
	/// <summary>How far above the ground the decal is laid.</summary>
	public const float lift = 0.03f;
	/// <summary>
	/// Each sprite triangle becomes n² = 64 triangles over (n+1)(n+2)/2 = 45 vertices.
	/// </summary>
	public const int subdivisions = 8;

	private SpriteRenderer spriteRenderer;
	private GameObject meshObject;
	private Mesh mesh;
	private MeshRenderer meshRenderer;
	private MaterialPropertyBlock block;
	private Sprite lastSprite;
	private Matrix4x4 lastMatrix;
	private Color lastColor;

	private void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();

		meshObject = new GameObject(name + " (on ground)");
		mesh = new Mesh();
		mesh.name = name + " (on ground)";
		meshObject.AddComponent<MeshFilter>().sharedMesh = mesh;
		meshRenderer = meshObject.AddComponent<MeshRenderer>();
		meshRenderer.sharedMaterial = TileHighlights.OverlayMaterial();
		meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		meshRenderer.receiveShadows = false;
		meshRenderer.enabled = false; // until first drawn, so we never show a stale sprite

		block = new MaterialPropertyBlock();
	}

	private void OnDisable()
	{
		if (meshRenderer != null)
		{
			meshRenderer.enabled = false;
		}
	}

	private void OnDestroy()
	{
		if (meshObject != null)
		{
			Destroy(meshObject);
		}
		if (mesh != null)
		{
			Destroy(mesh);
		}
	}

	// LateUpdate so the decal has been moved for this frame before it is laid against the ground.
	private void LateUpdate()
	{
		HexGrid grid = HexGrid._instance;
		bool conform = grid != null
			&& grid.terrain != null
			&& spriteRenderer.enabled
			&& spriteRenderer.sprite != null;
		// When conforming, only the mesh draws; otherwise the plain sprite shows.
		spriteRenderer.forceRenderingOff = conform;
		meshRenderer.enabled = conform;
		if (!conform)
		{
			return;
		}

		Matrix4x4 matrix = transform.localToWorldMatrix;
		// Rebuilds only when sprite, transform or colour changes; a change in the terrain alone
		// does not trigger one.
		if (spriteRenderer.sprite != lastSprite
			|| matrix != lastMatrix
			|| spriteRenderer.color != lastColor)
		{
			lastSprite = spriteRenderer.sprite;
			lastMatrix = matrix;
			lastColor = spriteRenderer.color;
			Rebuild(grid, matrix);
		}
	}

	private void Rebuild(HexGrid grid, Matrix4x4 matrix)
	{
		// Lift by however far the decal sits above its ground, so a raised decal stays raised by the
		// same amount over the terrain.
		float raised = Mathf.Max(0f, transform.position.y - grid.GroundY(transform.position, transform.position.y));

		Build(spriteRenderer.sprite, matrix, spriteRenderer.color,
			position => grid.GroundY(position, position.y) + lift + raised, builder);
		builder.ApplyTo(mesh);

		// Set through a property block so the shared overlay material is not altered.
		block.SetTexture("_MainTex", spriteRenderer.sprite.texture);
		meshRenderer.SetPropertyBlock(block);
	}

	private readonly MeshBuilder builder = new MeshBuilder();

	/// <summary>The sprite as triangles laid over the ground: every sprite triangle is split into a
	/// grid of smaller triangles whose vertices are each placed at the height given by
	/// <paramref name="groundY"/>.</summary>
	public static void Build(Sprite sprite, Matrix4x4 matrix, Color color, Func<Vector3, float> groundY, MeshBuilder builder)
	{
		Vector2[] vertices = sprite.vertices;
		Vector2[] uvs = sprite.uv;
		ushort[] triangles = sprite.triangles;
		int n = subdivisions;

		builder.Clear();

		// A trailing incomplete triple of indices is ignored.
		for (int i = 0; i + 2 < triangles.Length; i += 3)
		{
			int a = triangles[i];
			int b = triangles[i + 1];
			int c = triangles[i + 2];

			// Lattice points of the subdivided triangle, in barycentric steps of 1/n.
			int origin = builder.VertexCount;
			for (int u = 0; u <= n; u++)
			{
				for (int v = 0; u + v <= n; v++)
				{
					// u = v = 0 gives vertex a, u = n gives b, v = n gives c.
					float wb = (float)u / n, wc = (float)v / n, wa = 1f - wb - wc;
					Vector2 local = wa * vertices[a] + wb * vertices[b] + wc * vertices[c];
					Vector2 uv = wa * uvs[a] + wb * uvs[b] + wc * uvs[c];

					Vector3 position = matrix.MultiplyPoint3x4(local);
					// Keeps x and z from the transform and replaces only the height.
					position.y = groundY(position);

					builder.AddVertex(position, color, uv, Vector2.zero);
				}
			}

			// Row u holds n - u + 1 lattice points.
			for (int u = 0; u < n; u++)
			{
				for (int v = 0; v < n - u; v++)
				{
					int row = MeshBuilder.TriangleGridRowStart(u, n);
					int nextRow = MeshBuilder.TriangleGridRowStart(u + 1, n);
					int lower = origin + row + v;  // the (u, v) lattice point
					int upper = origin + nextRow + v;  // (u + 1, v), one row down
					builder.AddTriangle(lower, upper, lower + 1);
					// The last point pair in a row has no downward triangle, so row u adds
					// 2(n-u)-1 triangles, n² in total.
					if (v < n - u - 1)
					{
						builder.AddTriangle(upper, upper + 1, lower + 1);
					}
				}
			}
		}
	}
}
