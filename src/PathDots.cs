#pragma warning disable 0649
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One unit's path, drawn on the ground as translucent dots. The dots start just past the
/// unit's footing and run towards the chosen tile, growing from small to large. A ring marks
/// the destination, and dots that would fall inside the ring are left out. A pulse of
/// brightness runs along the path from start to finish.
///
/// Each dot is a small fan of triangles, and the pulse is drawn into the mesh's colours.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class PathDots : MonoBehaviour {

    /// <summary>Distance from the unit's footing to the first dot, in world units.</summary>
    public const float startGap = 0.4f;
    /// <summary>The spacing between consecutive dots, in world units.</summary>
    public const float spacing = 0.22f;
    /// <summary>
    /// Radii of the first and last dot; the dots in between grow linearly from one to the other.
    /// </summary>
    public const float smallDot = 0.035f;
    public const float bigDot = 0.06f;
    /// <summary>The ring at the destination: its radius, how far it fades out to either
    /// side, and how far above the ground the whole path floats.</summary>
    public const float ringRadius = 0.3f;
    public const float ringWidth = 0.05f;
    public const float lift = 0.04f;
    /// <summary>Segments around each dot; the destination ring uses twice as many.</summary>
    const int SEGMENTS = 20;

    /// <summary>
    /// builder, opacity and along are filled in step by AddVertex, so index i in each refers to the
    /// same vertex.
    /// </summary>
    readonly MeshBuilder builder = new MeshBuilder();
    /// <summary>Per vertex: its own strength (0 to 1), which the pulse scales.</summary>
    readonly List<float> opacity = new List<float>();
    /// <summary>Per vertex: 0 at the unit's footing, 1 at the destination.</summary>
    readonly List<float> along = new List<float>();
    /// <summary>
    /// One colour per vertex, rewritten every frame by Update. It is filled only at the end of
    /// Build, after the mesh is applied.
    /// </summary>
    readonly List<Color> colors = new List<Color>();
    Mesh mesh;

    public HexCoordinates from;
    public HexCoordinates to;
    Color color;
    /// <summary>How fast the pulse travels, in path lengths per second; its head runs a little
    /// past both ends, so every dot and the ring are part of each pulse.</summary>
    const float PULSE_SPEED = 0.7f;

    /// <summary>
    /// The path is laid out only if a HexGrid exists. Otherwise the mesh stays empty and Update has
    /// nothing to colour.
    /// </summary>
    public static PathDots Create(Transform parent, string name, HexCoordinates from, HexCoordinates to, Color color) {
        GameObject dots = new GameObject(name);
        dots.transform.SetParent(parent, false);
        // World origin, since the mesh vertices are placed in world coordinates by OnGround.
        dots.transform.position = Vector3.zero;
        dots.transform.rotation = Quaternion.identity;
        PathDots path = dots.AddComponent<PathDots>();
        path.from = from;
        path.to = to;
        path.color = color;
        if (HexGrid._instance != null)
            path.Build(HexGrid._instance, HexTerrain.Centre(from.X, from.Z), HexTerrain.Centre(to.X, to.Z));
        return path;
    }

    void Awake() {
        mesh = new Mesh();
        mesh.name = "Path Dots";
        GetComponent<MeshFilter>().sharedMesh = mesh;
        var meshRenderer = GetComponent<MeshRenderer>();
        meshRenderer.sharedMaterial = TileHighlights.OverlayMaterial();
        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        meshRenderer.receiveShadows = false;
    }

    void OnDestroy() {
        if (mesh != null) Destroy(mesh);
    }

    /// <summary>Lays out the dots between two ground points: a row of dots from the unit's
    /// footing towards the destination, growing in size and strength, and a ring around the
    /// destination. Dots that would fall inside the ring are left out.</summary>
    void Build(HexGrid grid, Vector2 from, Vector2 to) {
        builder.Clear();
        opacity.Clear();
        along.Clear();
        Vector2 forward = (to - from).normalized;
        float distance = Vector2.Distance(from, to);
        // Dots stop short of the destination ring
        float last = distance - ringRadius - 0.08f;
        int count = Mathf.Max(1, Mathf.FloorToInt((last - startGap) / spacing) + 1);
        for (int i = 0; i < count; i++) {
            float at = startGap + i * spacing;
            // A lone dot gets the full size and strength of the last dot.
            float progress = count > 1 ? i / (float)(count - 1) : 1f;
            Disc(grid, from + forward * at, Mathf.Lerp(smallDot, bigDot, progress), Mathf.Lerp(0.55f, 0.9f, progress), at / distance);
        }
        // The ring's vertices all sit at along = 1, so the pulse reaches them last.
        Ring(grid, to, 1f);
        builder.ApplyTo(mesh);
        colors.Clear();
        for (int i = 0; i < builder.VertexCount; i++) colors.Add(color);
    }

    Vector3 OnGround(HexGrid grid, Vector2 point) {
        Vector3 position = new Vector3(point.x, 0f, point.y);
        position.y = grid.GroundY(position, 0f) + lift;
        return position;
    }

    void AddVertex(HexGrid grid, Vector2 point, float alpha, float at) {
        builder.AddVertex(OnGround(grid, point), new Color(color.r, color.g, color.b, color.a * alpha));
        opacity.Add(alpha);
        along.Add(at);
    }

    /// <summary>A dot: a solid core out to most of its radius, fading to transparent at its rim.</summary>
    void Disc(HexGrid grid, Vector2 centre, float radius, float alpha, float at) {
        int first = builder.VertexCount;
        AddVertex(grid, centre, alpha, at);                      // the core
        for (int rim = 0; rim < 2; rim++) {
            for (int i = 0; i < SEGMENTS; i++) {
                float angle = i * Mathf.PI * 2f / SEGMENTS;
                var offset = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius * (rim == 0 ? 0.7f : 1f);
                AddVertex(grid, centre + offset, rim == 0 ? alpha : 0f, at);
            }
        }
        for (int i = 0; i < SEGMENTS; i++) {
            // Wraps the last segment back to the first.
            int next = (i + 1) % SEGMENTS;
            builder.AddTriangle(first, first + 1 + i, first + 1 + next);
            builder.AddQuad(first + 1 + i, first + 1 + SEGMENTS + i, first + 1 + SEGMENTS + next, first + 1 + next);
        }
    }

    /// <summary>A ring around a point: an inner circle faded to nothing, the real circle fully there, and an outer one faded again.</summary>
    void Ring(HexGrid grid, Vector2 centre, float alpha) {
        // 40 vertices per circle at radii 0.25, 0.3 and 0.35 give 120 vertices. Two bands of quads
        // join the three circles.
        const int segments = SEGMENTS * 2;
        int first = builder.VertexCount;
        float[] radii = { ringRadius - ringWidth, ringRadius, ringRadius + ringWidth };
        float[] alphas = { 0f, alpha, 0f };
        for (int c = 0; c < 3; c++) {
            for (int i = 0; i < segments; i++) {
                float angle = i * Mathf.PI * 2f / segments;
                AddVertex(grid, centre + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radii[c], alphas[c], 1f);
            }
        }
        for (int band = 0; band < 2; band++) {
            // Circle c starts at first + c * segments, so each band joins a circle to the next one
            // out.
            int inner = first + band * segments;
            int outer = inner + segments;
            for (int i = 0; i < segments; i++) {
                int next = (i + 1) % segments;
                builder.AddQuad(inner + i, inner + next, outer + next, outer + i);
            }
        }
    }

    /// <summary>Brightens the dots and ring in a pulse that runs from the unit's footing to the destination.</summary>
    void Update() {
        // SetColors needs exactly one colour per vertex, so frames where the lists are out of step
        // are skipped.
        if (colors.Count != opacity.Count) return;
        // The head cycles from -0.2 to 1.2, once every 1.4 / 0.7 = 2 seconds.
        float head = Mathf.Repeat(Time.time * PULSE_SPEED, 1.4f) - 0.2f;
        for (int i = 0; i < colors.Count; i++) {
            float gap = along[i] - head;
            // A bell around the head: bright is 0.61 at a gap of 0.1 and 0.14 at 0.2.
            float bright = Mathf.Exp(-gap * gap / 0.02f);
            // Alpha swings between 55% and 100% of the vertex's own strength. Rim vertices with
            // opacity 0 stay clear.
            colors[i] = new Color(color.r, color.g, color.b, color.a * opacity[i] * (0.55f + 0.45f * bright));
        }
        mesh.SetColors(colors);
    }
}
