/*
 * Builds a coloured ribbon arrow that follows a hex path over the terrain. Create makes the
 * object, whose Awake sets up its own mesh and the shared material; Build then smooths the hex
 * centres into a polyline measured by arc length and emits a shaft that fades in after a start gap
 * and a head tapering to a point short of the end, every vertex draped on HexTerrain heights.
 * MovePath rebuilds such a path for one unit from mini-event move tiles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// A glowing arrow along a destination's move path.
///
/// The path may be given whole or recovered from the mini-events of a
/// destination, and one arrow spans the whole of it: a shaft over the
/// smoothed centre line that fades in at its tail, and a head at its tip.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class PathArrow : MonoBehaviour {
    /// <summary>Distance at which the gap around the starting unit ends, in world units.</summary>
    public const float startGap = 0.3f;

    /// <summary>Distance the tip stops short of the destination, in world units.</summary>
    public const float endGap = 0.1f;

    public const float shaftWidth = 0.17f;
    public const float headWidth = 0.36f;
    public const float headLength = 0.4f;
    /// <summary>
    /// Distance past the start over which the shaft's opacity rises from zero to full.
    /// </summary>
    public const float tailFade = 0.3f;

    /// <summary>How far the ribbon is raised off the ground, in world units.</summary>
    public const float lift = 0.035f;

    /// <summary>
    /// Target spacing of cross sections; AddStrip rounds the step count up, so the real spacing is
    /// at most this.
    /// </summary>
    public const float sampleStep = 0.08f;

    public List<HexCoordinates> path;
    private Mesh mesh;

    /// <summary>
    /// Created on first use and shared by every arrow; per-arrow values go through a property block
    /// instead.
    /// </summary>
    private static Material arrowMaterial;

    private class Polyline {
        private readonly List<Vector2> points;
        private readonly List<float> distances = new List<float>();

        public Polyline(List<Vector2> points) {
            this.points = points;
            // distances[i] is the length from the first point to point i; for (0,0), (1,0), (1,2)
            // it holds 0, 1, 3.
            distances.Add(0);
            for (int i = 1; i < points.Count; i++) {
                distances.Add(distances[i - 1] + Vector2.Distance(points[i - 1], points[i]));
            }
        }

        public float Length {
            get { return distances[distances.Count - 1]; }
        }

        public Vector2 PointAt(float distance) {
            // Distances are clamped to the ends. In the example above, 2 falls in the second
            // segment at fraction (2 − 1) / 2 = 0.5, giving (1,1); a zero-length segment yields
            // its start point.
            distance = Mathf.Clamp(distance, 0, Length);
            for (int i = 1; i < points.Count; i++) {
                if (distance <= distances[i] || i == points.Count - 1) {
                    float segment = distances[i] - distances[i - 1];
                    return Vector2.Lerp(
                        points[i - 1], points[i],
                        segment > 0 ? (distance - distances[i - 1]) / segment : 0
                    );
                }
            }
            return points[points.Count - 1];
        }

        public Vector2 DirectionAt(float distance) {
            // Central difference over 0.1 units, one-sided near the ends through clamping; if both
            // samples coincide the first-to-last direction is used.
            Vector2 direction = PointAt(distance + 0.05f) - PointAt(distance - 0.05f);
            return direction.sqrMagnitude > 0.00000001f
                ? direction.normalized
                : (points[points.Count - 1] - points[0]).normalized;
        }
    }

    public static Material ArrowMaterial() {
        if (arrowMaterial == null) {
            Shader shader = Resources.Load<Shader>("Shaders/PathArrow");
            arrowMaterial = new Material(shader != null ? shader : Shader.Find("Sprites/Default"));
            arrowMaterial.name = "Path Arrow";
        }
        return arrowMaterial;
    }

    public static PathArrow Create(
        Transform parent, string name, List<HexCoordinates> path, Color color, float flowSpeed
    ) {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.position = Vector3.zero;
        go.transform.rotation = Quaternion.identity;
        PathArrow arrow = go.AddComponent<PathArrow>();
        arrow.path = path;

        // Gives each arrow its own flow speed while all share one material.
        MaterialPropertyBlock properties = new MaterialPropertyBlock();
        properties.SetFloat("_FlowSpeed", flowSpeed);
        go.GetComponent<MeshRenderer>().SetPropertyBlock(properties);

        MeshBuilder builder = new MeshBuilder();
        if (HexGrid._instance != null && HexGrid._instance.terrain != null) {
            Build(HexGrid._instance.terrain, Centres(path), color, builder);
        }
        // arrow.mesh exists here because AddComponent ran Awake on this new, active object.
        builder.ApplyTo(arrow.mesh);
        return arrow;
    }

    private void Awake() {
        mesh = new Mesh();
        mesh.name = "Path Arrow";
        GetComponent<MeshFilter>().sharedMesh = mesh;
        MeshRenderer renderer = GetComponent<MeshRenderer>();
        renderer.sharedMaterial = ArrowMaterial();
        renderer.shadowCastingMode = ShadowCastingMode.Off;
        renderer.receiveShadows = false;
    }

    private void OnDestroy() {
        if (mesh != null) {
            Destroy(mesh);
        }
    }

    /// <summary>Centre of every hex along a path, in local XZ coordinates.</summary>
    public static List<Vector2> Centres(List<HexCoordinates> path) {
        List<Vector2> centres = new List<Vector2>();
        foreach (HexCoordinates c in path) {
            centres.Add(HexTerrain.Centre(c.X, c.Z));
        }
        return centres;
    }

    /// <summary>
    /// Two passes of Chaikin's corner cutting, which tightens the zigzag of a
    /// path between hex centres into a curve, keeping both end points.
    /// </summary>
    public static List<Vector2> Smooth(List<Vector2> points) {
        List<Vector2> current = points;
        // Lists under three points come back unchanged. Each pass keeps both ends and cuts
        // interior corners: A, B, C becomes A, three quarters along AB, a quarter along BC, C; a
        // second pass turns those four into six.
        for (int pass = 0; pass < 2 && current.Count >= 3; pass++) {
            List<Vector2> next = new List<Vector2>();
            next.Add(current[0]);
            for (int i = 0; i < current.Count - 1; i++) {
                Vector2 a = current[i];
                Vector2 b = current[i + 1];
                if (i > 0) {
                    next.Add(Vector2.Lerp(a, b, 0.25f));
                }
                if (i < current.Count - 2) {
                    next.Add(Vector2.Lerp(a, b, 0.75f));
                }
            }
            next.Add(current[current.Count - 1]);
            current = next;
        }
        return current;
    }

    /// <summary>
    /// Tessellate the arrow into the builder.  Factored out of <see cref="Create"/>
    /// so the geometry can be produced without a scene-attached component.
    /// </summary>
    public static void Build(HexTerrain terrain, List<Vector2> centres, Color color, MeshBuilder builder) {
        if (centres.Count < 2) {
            return;
        }
        Polyline polyline = new Polyline(Smooth(centres));
        float start = startGap;
        float tip = polyline.Length - endGap;
        // No arrow is drawn when the span between the gaps is under 0.2. For a smoothed length of
        // 1, the tip is at 0.9, the head min(0.4, 0.36) = 0.36 long, and the shaft runs from 0.3
        // to 0.54.
        if (tip - start < 0.2f) {
            return;
        }
        float head = Mathf.Min(headLength, (tip - start) * 0.6f);
        float tailEnd = tip - head;

        // The head narrows linearly from headWidth at its base to zero at the tip; the flag
        // argument goes into the second UV channel to mark head vertices.
        AddStrip(terrain, polyline, start, tailEnd,
            distance => shaftWidth,
            distance => Mathf.SmoothStep(0, 1, (distance - start) / tailFade),
            0, color, builder);
        AddStrip(terrain, polyline, tailEnd, tip,
            distance => headWidth * (tip - distance) / head,
            distance => 1,
            1, color, builder);
    }

    private static void AddStrip(
        HexTerrain terrain, Polyline polyline, float from, float to,
        System.Func<float, float> width, System.Func<float, float> opacity,
        float headFlag, Color color, MeshBuilder builder
    ) {
        // At least one step; a span of 0.2 gives 2.5, rounded up to 3 steps, so 4 cross sections
        // and 8 vertices.
        int steps = Mathf.Max(1, Mathf.CeilToInt((to - from) / sampleStep));
        int first = builder.VertexCount;
        float y = 0;
        for (int i = 0; i <= steps; i++) {
            float distance = Mathf.Lerp(from, to, (float) i / steps);
            Vector2 centre = polyline.PointAt(distance);
            Vector2 normal = new Vector2(-polyline.DirectionAt(distance).y, polyline.DirectionAt(distance).x)
                * (width(distance) / 2);
            for (int side = -1; side <= 1; side += 2) {
                // side −1 then +1 places a cross section's two vertices at v and v + 1, on
                // opposite sides of the centre line.
                Vector2 p = centre - normal * side;
                float? ground = terrain.GroundHeight(p.x, p.y);
                // Off the map the previous vertex's height is kept, starting from 0, so the ribbon
                // doesn't drop at gaps.
                if (ground != null) {
                    y = ground.Value;
                }
                Color tint = new Color(color.r, color.g, color.b, color.a * opacity(distance));
                // Heights are halved to match GroundY's half unit per step; the first UV holds
                // distance along the path and side.
                builder.AddVertex(
                    new Vector3(p.x, y * 0.5f + lift, p.y), tint,
                    new Vector2(distance, side), new Vector2(headFlag, 0)
                );
            }
        }
        for (int i = 0; i < steps; i++) {
            int v = first + i * 2;
            // Each quad joins one cross section (v, v + 1) to the next (v + 2, v + 3).
            builder.AddQuad(v, v + 2, v + 3, v + 1);
        }
    }

    /// <summary>
    /// Every hex a unit with the given id relocates onto between the two
    /// positions, gathered from the mini-events, or null when start and end
    /// are the same hex.
    /// </summary>
    public static List<HexCoordinates> MovePath(
        int entityId, HexCoordinates start, HexCoordinates end, List<MiniEvent> miniEvents
    ) {
        // Start and end are rebuilt from X and Z alone, as AddMoves rebuilds each move tile, so
        // they compare consistently.
        start = new HexCoordinates(start.X, start.Z);
        end = new HexCoordinates(end.X, end.Z);
        if (start.Equals(end)) {
            return null;
        }

        List<HexCoordinates> path = new List<HexCoordinates> { start };
        // Mini-events are taken in order, and in each the unit's tier-one adjustment precedes its
        // tier-two ones.
        foreach (MiniEvent miniEvent in miniEvents) {
            TierOneAdjustment adjustment;
            if (miniEvent.tierOneAdjustments.TryGetValue(entityId, out adjustment)) {
                AddMoves(path, adjustment);
            }
            List<TierTwoAdjustment> secondTiers;
            if (miniEvent.tierTwoAdjustments.TryGetValue(entityId, out secondTiers)) {
                foreach (TierTwoAdjustment secondTier in secondTiers) {
                    AddMoves(path, secondTier);
                }
            }
        }

        // The path is cut just after the first occurrence of the end, or the end is appended if no
        // move reached it; S, A, E, B becomes S, A, E.
        int at = path.IndexOf(end);
        if (at > 0) {
            path.RemoveRange(at + 1, path.Count - at - 1);
        } else {
            path.Add(end);
        }
        return path;
    }

    private static void AddMoves(List<HexCoordinates> path, Adjustment adjustment) {
        List<HexCoordinates> moves;
        if (adjustment.castTiles == null
            || !adjustment.castTiles.TryGetValue(TileIndicatorUtility.tileIndicatorType.Move, out moves)) {
            return;
        }
        foreach (HexCoordinates coordinates in moves) {
            HexCoordinates tile = new HexCoordinates(coordinates.X, coordinates.Z);
            // A tile equal to the last entry is skipped, so no hex appears twice in a row.
            if (!path[path.Count - 1].Equals(tile)) {
                path.Add(tile);
            }
        }
    }
}
