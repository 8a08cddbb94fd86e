#pragma warning disable 0649
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Translucent colour pads drawn just above any number of terrain tiles, one filled hex per
/// tile, each with a brighter rim along its outer edges only - never an edge shared by two
/// filled tiles. The pad and the rim are one material and one mesh.
///
/// The mesh is rebuilt only when tiles are added or cleared; the flash is applied through a
/// material property block, with no rebuild behind it.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class TileHighlights : MonoBehaviour {

    /// <summary>Height above the terrain's surface, in world units.</summary>
    public const float lift = 0.02f;
    /// <summary>How far inside the outline an outer edge's rim reaches.</summary>
    public const float rimWidth = 0.12f;
    /// <summary>How much bolder than the pad's own opacity its rim's outer edge is.</summary>
    public const float rimStrength = 2.5f;
    /// <summary>Whether the pads flash; applied each LateUpdate.</summary>
    public bool flashes;

    /// <summary>
    /// One tile set per colour; a tile listed under two colours is drawn once for each.
    /// </summary>
    readonly Dictionary<Color, HashSet<HexCoordinates>> regions = new Dictionary<Color, HashSet<HexCoordinates>>();
    readonly MeshBuilder builder = new MeshBuilder();
    Mesh mesh;
    /// <summary>
    /// Rebuilding waits for LateUpdate, so any number of Add and Clear calls in a frame cost one
    /// rebuild.
    /// </summary>
    bool dirty;
    /// <summary>How far the flash colour is mixed in.</summary>
    float flashMix;
    /// <summary>
    /// The last values sent to the property block; ShowFlash compares against them to skip
    /// unchanged frames.
    /// </summary>
    float opacity = 1f;

    /// <summary>
    /// -1 means no flash is running. The flash curve restarts from zero when tiles appear after
    /// being empty.
    /// </summary>
    float shownSince = -1f;
    UnityEngine.MaterialPropertyBlock tint;
    Color flashColor = Color.white;

    /// <summary>The pads' material: the GroundOverlay shader, or Sprites/Default where that
    /// shader does not load.</summary>
    static Material overlayMaterial;
    public static Material OverlayMaterial() {
        if (overlayMaterial == null) {
            Shader wanted = Resources.Load<Shader>("Shaders/GroundOverlay");
            overlayMaterial = new Material(wanted != null ? wanted : Shader.Find("Sprites/Default"));
            overlayMaterial.name = "Ground Overlay";
        }
        return overlayMaterial;
    }

    public static TileHighlights Create(Transform parent, string name) {
        GameObject highlights = new GameObject(name);
        highlights.transform.SetParent(parent, false);
        highlights.transform.position = Vector3.zero;
        highlights.transform.rotation = Quaternion.identity;
        return highlights.AddComponent<TileHighlights>();
    }

    void Awake() {
        mesh = new Mesh();
        mesh.name = "Tile Highlights";
        GetComponent<MeshFilter>().sharedMesh = mesh;
        var meshRenderer = GetComponent<MeshRenderer>();
        meshRenderer.sharedMaterial = OverlayMaterial();
        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        meshRenderer.receiveShadows = false;
    }

    void OnDestroy() {
        if (mesh != null) Destroy(mesh);
    }

    public void Add(HexCoordinates tile, Color color) {
        HashSet<HexCoordinates> tiles;
        if (!regions.TryGetValue(color, out tiles)) {
            tiles = new HashSet<HexCoordinates>();
            regions.Add(color, tiles);
        }
        // Stores a fresh instance holding only X and Z. Dirty is set only if the set changed, so
        // re-adding a tile costs no rebuild.
        dirty |= tiles.Add(new HexCoordinates(tile.X, tile.Z));
    }

    public void Clear() {
        // Clearing an already empty set leaves the mesh alone.
        dirty |= regions.Count > 0;
        regions.Clear();
    }

    public int Count {
        get {
            int count = 0;
            foreach (HashSet<HexCoordinates> tiles in regions.Values) count += tiles.Count;
            return count;
        }
    }

    public ICollection<Color> Colors {
        // A live view of the keys, which changes with later Add and Clear calls.
        get { return regions.Keys; }
    }

    public bool Highlights(HexCoordinates tile, Color color) {
        HashSet<HexCoordinates> tiles;
        return regions.TryGetValue(color, out tiles) && tiles.Contains(new HexCoordinates(tile.X, tile.Z));
    }

    void LateUpdate() {
        // Rebuild runs before the flash, so both apply in the same frame.
        if (dirty) Rebuild();
        if (flashes) Flash();
    }

    public float Opacity {
        get { return opacity; }
    }

    public float FlashMix {
        get { return flashMix; }
    }

    /// <summary>Applies a flash strength (0 to 1) through the renderer's property block.</summary>
    public void ShowFlash(float flash) {
        TileLook look = TileLook.Current;
        // Flash 0 gives full opacity and no flash colour; flash 1 gives flashOffOpacity and
        // flashColorAmount. Example: flashOffOpacity 0.4 at flash 0.5 gives opacity 0.7.
        float shownOpacity = Mathf.Lerp(1f, Mathf.Clamp01(look.flashOffOpacity), flash);
        float mix = flash * Mathf.Clamp01(look.flashColorAmount);
        // Until a value changes, no property block is set and the material's own values show.
        if (shownOpacity == opacity && mix == flashMix && look.flashColor == flashColor) return;
        opacity = shownOpacity;
        flashMix = mix;
        flashColor = look.flashColor;
        if (tint == null) tint = new UnityEngine.MaterialPropertyBlock();
        tint.SetColor("_Color", new Color(1f, 1f, 1f, opacity));
        tint.SetColor("_Flash", new Color(flashColor.r, flashColor.g, flashColor.b, flashMix));
        GetComponent<MeshRenderer>().SetPropertyBlock(tint);
    }

    void Flash() {
        if (regions.Count == 0) {
            shownSince = -1f;
            // Returns the pads to their resting look while nothing is highlighted.
            ShowFlash(0f);
            return;
        }
        // Real time, so the flash keeps running while Time.timeScale is 0.
        if (shownSince < 0f) shownSince = Time.realtimeSinceStartup;
        ShowFlash(TileLook.Current.Flash(Time.realtimeSinceStartup - shownSince));
    }

    public void Rebuild() {
        // Without a grid or terrain, the mesh is emptied.
        dirty = false;
        builder.Clear();
        if (HexGrid._instance != null && HexGrid._instance.terrain != null) {
            foreach (var region in regions)
                Build(HexGrid._instance.terrain, region.Value, region.Key, builder);
        }
        builder.ApplyTo(mesh);
    }

    /// <summary>Fills every tile of a region that has ground, then rims the region's outline.</summary>
    public static void Build(HexTerrain terrain, ICollection<HexCoordinates> tiles, Color color, MeshBuilder builder) {
        var region = new HashSet<HexCoordinates>();
        foreach (HexCoordinates tile in tiles) {
            // Tiles without ground are dropped before filling, so the rim also runs where the
            // ground ends.
            if (terrain.TileHeight(tile.X, tile.Z).HasValue) region.Add(new HexCoordinates(tile.X, tile.Z));
        }
        foreach (HexCoordinates tile in region) BuildFill(terrain, tile, color, builder);
        BuildRim(terrain, region, color, builder);
    }

    /// <summary>One tile's filled hex, following the ground kite by kite.</summary>
    public static void BuildFill(HexTerrain terrain, HexCoordinates tile, Color color, MeshBuilder builder) {
        // Callers must only pass tiles whose TileHeight has a value.
        int height = terrain.TileHeight(tile.X, tile.Z).Value;
        Vector2 centre = HexTerrain.Centre(tile.X, tile.Z);
        for (int side = 0; side < 6; side++) {
            HexTerrain.Kite kite = terrain.KiteOf(tile.X, tile.Z, height, side);
            // A flat kite is one quad. A sloped one is a 7 x 7 vertex grid of 36 quads that
            // follows the ground.
            int steps = kite.Flat ? 1 : 6;
            int first = builder.VertexCount;
            for (int u = 0; u <= steps; u++) {
                for (int v = 0; v <= steps; v++) {
                    Vector2 point = kite.PointAt(u / (float)steps, v / (float)steps);
                    builder.AddVertex(HexMesh.GroundPoint(centre, point, kite.HeightAt(point)) + Vector3.up * lift, color);
                }
            }
            for (int u = 0; u < steps; u++) {
                for (int v = 0; v < steps; v++) {
                    int corner = first + u * (steps + 1) + v;
                    builder.AddQuad(corner, corner + steps + 1, corner + steps + 2, corner + 1);
                }
            }
        }
    }

    /// <summary>Dictionary key for a snapped outline point.</summary>
    private static Vector2Int Key(Vector2 point) {
        // Points within 1/2048 of each other share a key. Example: (1.0003, 2) keys to (1024,
        // 2048).
        return new Vector2Int(Mathf.RoundToInt(point.x * 1024f), Mathf.RoundToInt(point.y * 1024f));
    }

    /// <summary>Directed outline edges: end is the hex's corner after start's.</summary>
    private struct OutlineEdge {
        public HexCoordinates tile;
        public Vector2 start;
        public Vector2 end;
    }

    public static List<List<Vector2>> Outlines(HexTerrain terrain, ICollection<HexCoordinates> region) {
        var outlines = new List<List<Vector2>>();
        foreach (var loop in OutlineLoops(terrain, region)) {
            var points = new List<Vector2>();
            foreach (var edge in loop) points.Add(edge.start);
            outlines.Add(points);
        }
        return outlines;
    }

    /// <summary>The region's outline as closed loops of directed boundary edges.</summary>
    static List<List<OutlineEdge>> OutlineLoops(HexTerrain terrain, ICollection<HexCoordinates> region) {
        var next = new Dictionary<Vector2Int, OutlineEdge>();
        foreach (HexCoordinates tile in region) {
            Vector2 centre = HexTerrain.Centre(tile.X, tile.Z);
            for (int side = 0; side < 6; side++) {
                // An edge is part of the outline only where the neighbour across that side is not
                // in the region.
                if (region.Contains(new HexCoordinates(tile.X + HexTerrain.neighborX[side], tile.Z + HexTerrain.neighborZ[side]))) continue;
                var edge = new OutlineEdge {
                    tile = tile,
                    start = Snap(centre + HexTerrain.Corner(side)),
                    end = Snap(centre + HexTerrain.Corner(side + 1))
                };
                next[Key(edge.start)] = edge;
            }
        }
        // Walk each directed outline until it comes back around
        var loops = new List<List<OutlineEdge>>();
        // Each edge belongs to exactly one loop; a walk stops on reaching a start it has already
        // used.
        var walked = new HashSet<Vector2Int>();
        foreach (var entry in next) {
            if (walked.Contains(entry.Key)) continue;
            var loop = new List<OutlineEdge>();
            Vector2Int key = entry.Key;
            OutlineEdge edge;
            while (!walked.Contains(key) && next.TryGetValue(key, out edge)) {
                walked.Add(key);
                loop.Add(edge);
                key = Key(edge.end);
            }
            loops.Add(loop);
        }
        return loops;
    }

    /// <summary>Snaps a point to the terrain's grid, so corners shared by two tiles meet.</summary>
    static Vector2 Snap(Vector2 point) {
        return new Vector2(HexTerrain.Snap(point.x), HexTerrain.Snap(point.y));
    }

    /// <summary>Perpendicular to a direction, towards a loop's inside.</summary>
    static Vector2 Inward(Vector2 direction) {
        // Turns a direction 90 degrees clockwise: (1, 0) becomes (0, -1).
        return new Vector2(direction.y, -direction.x);
    }

    /// <summary>The rim's two colours: its bold tone at the outer edge, fading to clear on the
    /// inside.</summary>
    static void RimColors(Color color, out Color outer, out Color inner) {
        float cover = color.a;
        float boldest = Mathf.Min(1f, cover * rimStrength);
        // Solves cover + a(1 - cover) = boldest, so the rim blended over the pad reaches the bold
        // tone. Example: cover 0.2 makes boldest 0.5 and a = 0.3 / 0.8 = 0.375. A fully opaque pad
        // gets no rim, which also avoids dividing by zero.
        float outerAlpha = cover >= 0.999f ? 0f : Mathf.Clamp01((boldest - cover) / (1f - cover));
        outer = new Color(color.r, color.g, color.b, outerAlpha);
        inner = new Color(color.r, color.g, color.b, 0f);
    }

    static void BuildRim(HexTerrain terrain, ICollection<HexCoordinates> region, Color color, MeshBuilder builder) {
        Color outer, inner;
        RimColors(color, out outer, out inner);
        foreach (var loop in OutlineLoops(terrain, region)) {
            var points = new List<Vector2>();
            foreach (var edge in loop) points.Add(edge.start);
            AddBand(points, (i, point) => {
                HexCoordinates tile = loop[i].tile;
                // The outer edge follows the ground of the tile that owns it, so along a cliff the
                // rim stays on the region's side. The inner edge uses the general ground height,
                // or the edge height where there is none.
                return terrain.TileGroundHeight(tile.X, tile.Z, terrain.TileHeight(tile.X, tile.Z).Value, point - HexTerrain.Centre(tile.X, tile.Z));
            }, point => terrain.GroundHeight(point.x, point.y), outer, inner, builder);
        }
    }

    /// <summary>A band along the inside of a closed loop, from its outer colour at the loop to
    /// its inner colour a rim's width inside.</summary>
    static void AddBand(IList<Vector2> loop, Func<int, Vector2, float> edgeHeight, Func<Vector2, float?> insideHeight, Color outer, Color inner, MeshBuilder builder) {
        int count = loop.Count;
        const int steps = 12;
        var insideCorners = new Vector2[count];
        for (int i = 0; i < count; i++) {
            Vector2 before = Inward((loop[i] - loop[(i + count - 1) % count]).normalized);
            Vector2 after = Inward((loop[(i + 1) % count] - loop[i]).normalized);
            // Mitred corner that keeps both neighbouring bands rimWidth inside their edges. For a
            // straight run the offset is rimWidth; at a hex corner it is about 1.155 times
            // rimWidth.
            insideCorners[i] = loop[i] + (before + after) * (rimWidth / (1f + Vector2.Dot(before, after)));
        }
        for (int i = 0; i < count; i++) {
            Vector2 start = loop[i];
            Vector2 end = loop[(i + 1) % count];
            Vector2 insideStart = insideCorners[i];
            Vector2 insideEnd = insideCorners[(i + 1) % count];
            int first = builder.VertexCount;
            for (int step = 0; step <= steps; step++) {
                float t = step / (float)steps;
                Vector2 edge = Vector2.Lerp(start, end, t);
                Vector2 inside = Vector2.Lerp(insideStart, insideEnd, t);
                float edgeY = edgeHeight(i, edge);
                float? insideY = insideHeight(inside);
                // The extra 0.004 keeps the rim just above the fills it is drawn over.
                builder.AddVertex(new Vector3(edge.x, edgeY * 0.5f + lift + 0.004f, edge.y), outer);
                builder.AddVertex(new Vector3(inside.x, (insideY ?? edgeY) * 0.5f + lift + 0.004f, inside.y), inner);
            }
            for (int step = 0; step < steps; step++) {
                // Vertices alternate per step: even ones on the edge, odd ones on the inside line.
                int corner = first + step * 2;
                builder.AddQuad(corner, corner + 2, corner + 3, corner + 1);
            }
        }
    }

    /// <summary>A pad over part of one tile: the polygon (relative to the tile's centre, first
    /// point shared by every triangle) filled over the ground, with a rim along its edge.</summary>
    public static void BuildPart(HexTerrain terrain, HexCoordinates tile, IList<Vector2> polygon, Color color, MeshBuilder builder) {
        int? tileHeight = terrain.TileHeight(tile.X, tile.Z);
        // A tile without ground draws nothing, neither fill nor rim.
        if (!tileHeight.HasValue) return;
        int height = tileHeight.Value;
        Vector2 centre = HexTerrain.Centre(tile.X, tile.Z);
        Func<Vector2, float> ground = offset => terrain.TileGroundHeight(tile.X, tile.Z, height, offset);
        const int steps = 8;
        // Fan from polygon[0]: Part's whole wedge gives one triangle and its half gives three.
        for (int fan = 1; fan + 1 < polygon.Count; fan++) {
            Vector2 a = polygon[0];
            Vector2 b = polygon[fan];
            Vector2 c = polygon[fan + 1];
            int first = builder.VertexCount;
            // Row r holds steps - r + 1 points, giving 45 vertices and 64 triangles per fan
            // triangle.
            for (int row = 0; row <= steps; row++) {
                for (int col = 0; col <= steps - row; col++) {
                    Vector2 spot = a + (b - a) * (row / (float)steps) + (c - a) * (col / (float)steps);
                    builder.AddVertex(HexMesh.GroundPoint(centre, spot, ground(spot)) + Vector3.up * lift, color);
                }
            }
            for (int row = 0; row < steps; row++) {
                for (int col = 0; col < steps - row; col++) {
                    int here = first + MeshBuilder.TriangleGridRowStart(row, steps) + col;
                    int above = first + MeshBuilder.TriangleGridRowStart(row + 1, steps) + col;
                    builder.AddTriangle(here, above, here + 1);
                    // Every column gets an upward triangle; the downward one is skipped at the
                    // row's last column.
                    if (col < steps - row - 1) builder.AddTriangle(above, above + 1, here + 1);
                }
            }
        }
        Color outer, inner;
        RimColors(color, out outer, out inner);
        var loop = new List<Vector2>();
        foreach (Vector2 corner in polygon) loop.Add(centre + corner);
        // Both rim edges follow this tile's ground, so the band never climbs onto a neighbour.
        AddBand(loop, (i, point) => ground(point - centre), point => ground(point - centre), outer, inner, builder);
    }
}
