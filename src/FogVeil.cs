/*
 * Covers every board cell that has terrain but is not visible with a mist mesh, and lines the
 * sides shared by fogged and seen cells with a soft shadow strip and a thin line on a second mesh.
 * Awake creates both meshes on child layers and hides them. Show works out the unseen set, returns
 * early when it matches the last build, and otherwise refills the veil mesh and then the edge mesh
 * through one shared MeshBuilder. AddEdge turns each such side into the shadow and the line. Hide
 * clears the remembered set, so the next Show always rebuilds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The mist over every board cell that is not currently visible, plus a thin line with a soft
/// shadow laid along the boundary between seen and unseen cells.
/// </summary>
public class FogVeil : MonoBehaviour
{
	/// <summary>How far above the ground the veil and the boundary are laid out.</summary>
	public const float lift = 0.015f;

	/// <summary>Width of the boundary line.</summary>
	public const float lineWidth = 0.04f;

	/// <summary>How far the boundary's shadow reaches away from the line.</summary>
	public const float shadowWidth = 0.35f;

	/// <summary>
	/// Shared by every instance and created on first use; OnDestroy frees only the meshes, not this
	/// material.
	/// </summary>
	private static Material veilMaterial;

	private Mesh veilMesh;
	private Mesh edgeMesh;
	private GameObject veilObj;
	private GameObject edgeObj;

	/// <summary>
	/// Reads 0 while the veil layer is inactive, even between a Show that fogged nothing and the
	/// next rebuild.
	/// </summary>
	public int FoggedCount { get { return veilObj != null && veilObj.activeSelf ? fogged.Count : 0; } }
	public int EdgeCount { get; private set; }

	public static FogVeil Create(Transform parent)
	{
		GameObject veil = new GameObject("fog veil");
		veil.transform.SetParent(parent, false);
		// Puts the object at the world origin, so mesh vertices built from board positions appear
		// at those positions.
		veil.transform.position = Vector3.zero;
		veil.transform.rotation = Quaternion.identity;
		return veil.AddComponent<FogVeil>();
	}

	private static Material VeilMaterial()
	{
		if (veilMaterial == null)
		{
			Shader shader = Resources.Load<Shader>("Shaders/FogVeil");
			// Falls back to a built-in sprite shader when the shader resource cannot be loaded.
			veilMaterial = new Material(shader != null ? shader : Shader.Find("Sprites/Default"));
			veilMaterial.name = "Fog Veil";
		}

		return veilMaterial;
	}

	private readonly MeshBuilder builder = new MeshBuilder();

	private readonly HashSet<HexCoordinates> fogged = new HashSet<HexCoordinates>();

	private void Awake()
	{
		veilMesh = new Mesh();
		veilMesh.name = "Fog Veil";
		// The layers must exist before Hide runs below, since Hide deactivates them.
		veilObj = Layer("veil", veilMesh, VeilMaterial());

		edgeMesh = new Mesh();
		edgeMesh.name = "Vision Edge";
		edgeObj = Layer("vision edge", edgeMesh, TileHighlights.OverlayMaterial());

		Hide();
	}

	private UnityEngine.GameObject Layer(string name, Mesh mesh, Material material)
	{
		GameObject layer = new GameObject(name);
		layer.transform.SetParent(transform, false);
		layer.AddComponent<MeshFilter>().sharedMesh = mesh;

		MeshRenderer renderer = layer.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = material;
		renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		renderer.receiveShadows = false;
		return layer;
	}

	/// <summary>
	/// The meshes were created in Awake and belong to this component, so they are freed here.
	/// </summary>
	private void OnDestroy()
	{
		if (veilMesh != null)
		{
			Destroy(veilMesh);
		}
		if (edgeMesh != null)
		{
			Destroy(edgeMesh);
		}
	}

	public void Hide()
	{
		fogged.Clear();
		EdgeCount = 0;
		veilObj.SetActive(false);
		edgeObj.SetActive(false);
	}

	/// <summary>Fogs every board cell with terrain that is not in <paramref name="visible"/> and
	/// draws the boundary between them and the seen cells.</summary>
	public void Show(HexTerrain terrain, IEnumerable<HexCoordinates> board, ICollection<HexCoordinates> visible)
	{
		if (terrain == null)
		{
			return;
		}

		HashSet<HexCoordinates> seen = new HashSet<HexCoordinates>();
		foreach (HexCoordinates c in visible)
		{
			// Rebuilt from X and Z alone, so both sets hold coordinates built the same way before
			// they are compared.
			seen.Add(new HexCoordinates(c.X, c.Z));
		}

		HashSet<HexCoordinates> unseen = new HashSet<HexCoordinates>();
		foreach (HexCoordinates c in board)
		{
			HexCoordinates plain = new HexCoordinates(c.X, c.Z);
			// A cell with no tile height is never fogged.
			if (!seen.Contains(plain) && terrain.TileHeight(plain.X, plain.Z) != null)
			{
				unseen.Add(plain);
			}
		}

		// Nothing changed since the last build.
		if (veilObj.activeSelf
			&& unseen.SetEquals(fogged))
		{
			// The active check makes a Show right after Hide rebuild, because Hide empties fogged
			// and deactivates the veil.
			return;
		}

		fogged.Clear();
		fogged.UnionWith(unseen);

		// The same builder fills both meshes, so it is cleared before each one.
		builder.Clear();
		foreach (HexCoordinates cell in fogged)
		{
			TileHighlights.BuildFill(terrain, cell, Color.white, builder);
		}
		builder.ApplyTo(veilMesh);

		builder.Clear();
		EdgeCount = 0;
		foreach (HexCoordinates cell in fogged)
		{
			Vector2 centre = HexTerrain.Centre(cell.X, cell.Z);
			for (int side = 0; side < 6; side++)
			{
				HexCoordinates neighbor = new HexCoordinates(cell.X + HexTerrain.neighborX[side], cell.Z + HexTerrain.neighborZ[side]);
				// A side gets an edge only when the neighbour is seen and has terrain. For
				// example, a lone fogged cell among seen cells gives six edges, and two adjacent
				// fogged cells give ten.
				if (!fogged.Contains(neighbor) && terrain.TileHeight(neighbor.X, neighbor.Z) != null)
				{
					AddEdge(terrain, cell, neighbor, Snap(centre + HexTerrain.Corner(side)), Snap(centre + HexTerrain.Corner(side + 1)));
					EdgeCount++;
				}
			}
		}
		builder.ApplyTo(edgeMesh);

		veilObj.SetActive(fogged.Count > 0);
		edgeObj.SetActive(EdgeCount > 0);
	}

	private static Vector2 Snap(Vector2 point)
	{
		return new Vector2(HexTerrain.Snap(point.x), HexTerrain.Snap(point.y));
	}

	/// <summary>One side of the boundary: a shadow fading out over the fogged tile's ground, and a
	/// line on top of the higher of the two tiles.</summary>
	private void AddEdge(HexTerrain terrain, HexCoordinates fog, HexCoordinates seen, Vector2 start, Vector2 end)
	{
		// Both heights are non-null here, because Show checks each cell before calling this.
		int fogHeight = terrain.TileHeight(fog.X, fog.Z).Value;
		int seenHeight = terrain.TileHeight(seen.X, seen.Z).Value;
		Vector2 fogCentre = HexTerrain.Centre(fog.X, fog.Z);
		Vector2 seenCentre = HexTerrain.Centre(seen.X, seen.Z);

		// Each boundary point takes the higher of the two tiles' ground heights, halved. The
		// shadow instead follows only the fogged tile.
		Func<Vector2, float> lineY = point => Mathf.Max(
			terrain.TileGroundHeight(fog.X, fog.Z, fogHeight, point - fogCentre),
			terrain.TileGroundHeight(seen.X, seen.Z, seenHeight, point - seenCentre)) * 0.5f;
		Func<Vector2, float> shadowY = point =>
			terrain.TileGroundHeight(fog.X, fog.Z, fogHeight, point - fogCentre) * 0.5f;

		Vector2 direction = (end - start).normalized;
		// Unit vector perpendicular to the side, used to push the shadow and the line's width off
		// the side.
		Vector2 across = new Vector2(direction.y, -direction.x);
		const int segments = 12;

		// Each of the 13 samples adds an inner and outer vertex pair, so quad s joins pairs s and
		// s+1.
		int first = builder.VertexCount;
		// Same colour as the shadow but with zero alpha, so the strip fades out without changing
		// hue.
		Color clear = new Color(SHADOW_COLOR.r, SHADOW_COLOR.g, SHADOW_COLOR.b, 0f);
		for (int s = 0; s <= segments; s++)
		{
			float t = (float)s / segments;
			Vector2 inner = Vector2.Lerp(start, end, t);
			// The outer point slides 0.203 toward the end at t = 0, not at all at t = 0.5, and
			// 0.203 back toward the start at t = 1. This makes the outer edge 0.406 shorter than
			// the side.
			Vector2 outer = inner + across * shadowWidth + direction * (0.203f * (1f - 2f * t));
			builder.AddVertex(new Vector3(inner.x, shadowY(inner) + lift, inner.y), SHADOW_COLOR);
			builder.AddVertex(new Vector3(outer.x, shadowY(outer) + lift, outer.y), clear);
		}
		for (int s = 0; s < segments; s++)
		{
			int index = first + s * 2;
			builder.AddQuad(index, index + 2, index + 3, index + 1);
		}

		first = builder.VertexCount;
		float halfWidth = lineWidth / 2f;
		// Extended by half the line width at each end, so the lines of sides that meet at a corner
		// overlap.
		Vector2 lineStart = start - direction * halfWidth;
		Vector2 lineEnd = end + direction * halfWidth;
		for (int s = 0; s <= segments; s++)
		{
			float t = (float)s / segments;
			Vector2 middle = Vector2.Lerp(lineStart, lineEnd, t);
			// Heights are sampled on the unextended side and raised 0.004 above the shadow, so the
			// line draws on top of it.
			float y = lineY(Vector2.Lerp(start, end, t)) + lift + 0.004f;
			Vector2 left = middle - across * halfWidth;
			Vector2 right = middle + across * halfWidth;
			builder.AddVertex(new Vector3(left.x, y, left.y), LINE_COLOR);
			builder.AddVertex(new Vector3(right.x, y, right.y), LINE_COLOR);
		}
		for (int s = 0; s < segments; s++)
		{
			int index = first + s * 2;
			builder.AddQuad(index, index + 2, index + 3, index + 1);
		}
	}

	private static readonly Color LINE_COLOR = new Color(0.85f, 0.92f, 1f, 0.55f);
	private static readonly Color SHADOW_COLOR = new Color(0.03f, 0.05f, 0.1f, 0.3f);
}
