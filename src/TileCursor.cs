#pragma warning disable 0649
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The ground marker for the terrain tile under the pointer. Beside its sprite it keeps a
/// separate mesh object that draws part of the hex over the tile.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class TileCursor : MonoBehaviour {
    public const int WHOLE = 0;
    public const int HALF = 1;
    public const int SIDE = 2;
    SpriteRenderer spriteRenderer;
    EntityDisplaySprite display;
    GroundDecal decal;
    GameObject partObject;
    Mesh mesh;
    MeshRenderer partRenderer;
    readonly MeshBuilder builder = new MeshBuilder();
    int lastFrame = -1;

    /// <summary>The tile the cursor marks; null while the cursor is disabled.</summary>
    public HexCoordinates Tile { get; private set; }

    public List<int> Sides { get; private set; }

    void Awake() {
        spriteRenderer = GetComponent<SpriteRenderer>();
        display = GetComponent<EntityDisplaySprite>();
        decal = GetComponent<GroundDecal>();
        // Ensures decal is never null after Awake.
        if (decal == null) decal = gameObject.AddComponent<GroundDecal>();
        Sides = new List<int>();
        // Not parented to the cursor, so it is neither disabled nor destroyed with it. OnDisable
        // and OnDestroy handle both.
        partObject = new GameObject(name + " (tile part)");
        mesh = new Mesh();
        mesh.name = name + " (tile part)";
        partObject.AddComponent<MeshFilter>().sharedMesh = mesh;
        partRenderer = partObject.AddComponent<MeshRenderer>();
        partRenderer.sharedMaterial = TileHighlights.OverlayMaterial();
        partRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        partRenderer.receiveShadows = false;
        partRenderer.enabled = false;
    }

    void OnDisable() {
        // The part mesh lives on its own object, so it is hidden along with the cursor
        if (partRenderer != null) partRenderer.enabled = false;
        // Tile can be set to null, so code reading it must allow for that while the cursor is
        // disabled.
        Tile = null;
        Sides.Clear();
    }

    void OnDestroy() {
        if (partObject != null) Destroy(partObject);
        if (mesh != null) Destroy(mesh);
    }

    /// <summary>
    /// Snaps a direction to the nearest of the hex's six sides (0 to 5).
    /// </summary>
    public static int SideToward(Vector2 direction) {
        // Angle in degrees from -180 to 180. Dividing by 60 and rounding gives -3 to 3.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        // Sides are numbered clockwise from side 1 at +x, and the double modulo keeps the result
        // in 0-5. Examples: (1, 0) gives 1, and (0, 1) gives 5. A direction exactly between two
        // sides goes to the even multiple of 60 degrees, since RoundToInt rounds halves to even.
        return ((1 - Mathf.RoundToInt(angle / 60f)) % 6 + 6) % 6;
    }

    /// <summary>Part of a hex as a polygon: the centre followed by corners - one side's wedge,
    /// or, when half, the three wedges around the middle side.</summary>
    public static List<Vector2> Part(int middleSide, bool half) {
        var points = new List<Vector2>();
        points.Add(Vector2.zero);
        // Whole: corners middleSide and middleSide+1, a triangle of 3 points. Half: corners
        // middleSide-1 to middleSide+2, 5 points. The indices are passed to Corner without
        // wrapping, so they can be -1 or above 5.
        for (int corner = half ? middleSide - 1 : middleSide, last = half ? middleSide + 1 : middleSide; corner <= last + 1; corner++)
            points.Add(HexTerrain.Corner(corner));
        return points;
    }

    static readonly Vector3[] frameDirection = { Vector3.zero, Vector3.right, Vector3.left };
    public static readonly Color partColor = new Color(1f, 1f, 1f, 0.32f);
}
