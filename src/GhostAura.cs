using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Gives a ghost a soulful aura: a pulsing halo of light lapping around its feet, a
/// rising swirl of soul-wisps, and a quiet line back to the body it left behind.
/// </summary>
public class GhostAura : MonoBehaviour
{
    /// <summary>Tint of the glow, the wisps and the tether.</summary>
    public Color color = new Color(0.65f, 0.9f, 1f, 1f);
    /// <summary>Whether this ghost is selected; the aura eases toward it.</summary>
    public bool selected;
    /// <summary>The body the tether leads back to.</summary>
    public Transform body;

    // --- the glow ring -----------------------------------------------------
    // Radius of 0.4 tile widths.
    const float GLOW_RADIUS = 0.4f * HexCoordinates.INNERRADIUS * 2;
    const int GLOW_RINGS = 6;
    const int GLOW_SEGMENTS = 28;
    const float LIFT = 0.03f;       // lift above the ground, against z-fighting

    /// <summary>Adds an aura of the given color to a ghost.</summary>
    public static GhostAura Add(GameObject ghost, Color color)
    {
        GhostAura aura = ghost.AddComponent<GhostAura>();
        aura.color = color;
        aura.Build();
        return aura;
    }

    /// <summary>
    /// Shared by every aura and built on first use. Setting a property on these changes all ghosts.
    /// </summary>
    static Material dotMaterial;
    static Material lineMaterial;

    static Material GlowMaterial(ref Material material, bool line)
    {
        if (material == null) {
            material = new Material(UnitLooks.LoadShader("GhostGlow")) {
                name = line ? "Ghost Tether" : "Ghost Wisp"
            };
            material.SetFloat("_Line", line ? 1 : 0);
            // Just past the transparent base of 3000, so it draws after ordinary transparent
            // objects.
            material.renderQueue = 3003;
        }
        return material;
    }

    ParticleSystem wisps;
    GameObject glowObj;
    Mesh glowMesh;

    const float GHOST_CHEST = 0.45f;    // chest height of the ghost's model
    const float BODY_CHEST = 0.2f;      // chest height of the sleeping unit
    const int TETHER_POINTS = 20;
    LineRenderer tether;

    const float WISPS_FROM = 0.15f;     // wisps rise from mid-body, not the feet
    float selectedAmount;

    void Build()
    {
        // A root object, not a child of the ghost. It must be moved each frame and destroyed by
        // hand.
        glowObj = new GameObject(name + " aura");

        // --- the soul-wisps ---
        GameObject wispHost = new GameObject("wisps");
        wispHost.transform.SetParent(glowObj.transform, false);
        wispHost.transform.position = transform.position + Vector3.up * WISPS_FROM;
        wisps = wispHost.AddComponent<ParticleSystem>();
        // A freshly added system starts playing. It is stopped and cleared so the settings below
        // are in place before the first wisp.
        wisps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        var main = wisps.main;
        main.loop = true;
        // Wisps live 1–1.8 s and climb at 0.35 units/s plus their start speed, so they fade out
        // roughly 0.4–0.8 units up. At 12 per second, about 22 are alive at once, under the cap of
        // 60.
        main.startLifetime = new ParticleSystem.MinMaxCurve(1f, 1.8f);
        main.startSpeed = new ParticleSystem.MinMaxCurve(0.02f, 0.08f);
        main.startSize = new ParticleSystem.MinMaxCurve(0.18f, 0.32f);
        main.startColor = new Color(color.r, color.g, color.b, 0.8f);
        // World-space wisps trail behind a gliding ghost
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        main.maxParticles = 60;

        var emission = wisps.emission;
        emission.rateOverTime = 12f;

        var shape = wisps.shape;
        shape.shapeType = ParticleSystemShapeType.Sphere;
        shape.radius = 0.25f;

        var velocity = wisps.velocityOverLifetime;
        velocity.enabled = true;
        velocity.space = ParticleSystemSimulationSpace.World;
        velocity.x = new ParticleSystem.MinMaxCurve(0f);
        velocity.y = new ParticleSystem.MinMaxCurve(0.35f);
        velocity.z = new ParticleSystem.MinMaxCurve(0f);

        var colorOverLifetime = wisps.colorOverLifetime;
        colorOverLifetime.enabled = true;
        // Swell in, then thin back out to nothing
        Gradient fade = new Gradient();
        fade.SetKeys(
            new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) },
            new[] {
                new GradientAlphaKey(0f, 0f),
                new GradientAlphaKey(1f, 0.2f),
                new GradientAlphaKey(0f, 1f)
            });
        colorOverLifetime.color = new ParticleSystem.MinMaxGradient(fade);

        var sizeOverLifetime = wisps.sizeOverLifetime;
        sizeOverLifetime.enabled = true;
        sizeOverLifetime.size = new ParticleSystem.MinMaxCurve(1f,
            AnimationCurve.Linear(0f, 1f, 1f, 0.3f));

        var psRenderer = wispHost.GetComponent<ParticleSystemRenderer>();
        psRenderer.sharedMaterial = GlowMaterial(ref dotMaterial, false);
        psRenderer.renderMode = ParticleSystemRenderMode.Billboard;
        psRenderer.shadowCastingMode = ShadowCastingMode.Off;
        psRenderer.receiveShadows = false;
        wisps.Play();

        // --- the glow ring ---
        glowMesh = new Mesh { name = "Ghost Glow" };
        glowObj.AddComponent<MeshFilter>().sharedMesh = glowMesh;
        var glowRenderer = glowObj.AddComponent<MeshRenderer>();
        glowRenderer.sharedMaterial = TileHighlights.OverlayMaterial();
        glowRenderer.shadowCastingMode = ShadowCastingMode.Off;
        glowRenderer.receiveShadows = false;

        // --- the tether to the sleeping body ---
        GameObject line = new GameObject("tether");
        line.transform.SetParent(glowObj.transform, false);
        tether = line.AddComponent<LineRenderer>();
        tether.useWorldSpace = true;
        tether.positionCount = TETHER_POINTS;
        tether.widthMultiplier = 0.06f;
        tether.textureMode = LineTextureMode.Stretch;
        tether.alignment = LineAlignment.View;
        tether.sharedMaterial = GlowMaterial(ref lineMaterial, true);
        tether.shadowCastingMode = ShadowCastingMode.Off;
        tether.receiveShadows = false;
        // Hidden until UpdateTether finds the body far enough away.
        tether.enabled = false;
    }

    // The aura's own root object is shown and hidden with the ghost.
    void OnEnable()
    {
        if (glowObj != null) { glowObj.SetActive(true); }
    }

    void OnDisable()
    {
        if (glowObj != null) { glowObj.SetActive(false); }
    }

    void OnDestroy()
    {
        if (glowObj != null) { Destroy(glowObj); }
        // The mesh was made with new and is not freed when objects are destroyed, so it is
        // destroyed here.
        if (glowMesh != null) { Destroy(glowMesh); }
    }

    // The aura rides in its own object, so it keeps the world axes while the ghost
    // turns. LateUpdate runs after the unit's Update has settled its position.
    readonly MeshBuilder builder = new MeshBuilder();

    void LateUpdate()
    {
        HexGrid grid = HexGrid._instance;
        if (grid == null || glowObj == null) { return; }

        // Changes by 4 per second, so selecting or deselecting takes a quarter second.
        selectedAmount = Mathf.MoveTowards(selectedAmount, selected ? 1f : 0f, Time.deltaTime * 4f);
        // The wisp host does not follow the ghost on its own.
        wisps.transform.position = transform.position + Vector3.up * WISPS_FROM;
        UpdateGlow(grid);
        UpdateTether();
    }

    // A pulsing ring of soft light on the ground around the ghost: a bright core
    // falling off to nothing at the rim, its colors interpolated across the rings.
    void UpdateGlow(HexGrid grid)
    {
        Vector3 here = transform.position;
        float ground = grid.GroundY(here, here.y);
        // Pulses only when selected: ±8% at 3 rad/s, a period of about 2.1 s.
        float pulse = 1f + selectedAmount * 0.08f * Mathf.Sin(Time.time * 3f);
        float radius = GLOW_RADIUS * Mathf.Lerp(1f, 1.2f, selectedAmount) * pulse;
        float coreAlpha = Mathf.Lerp(0.3f, 0.55f, selectedAmount) * pulse;

        // Vertex 0 is the core. Ring r, segment i is vertex 1 + (r−1)·28 + i, 169 in all.
        builder.Clear();
        builder.AddVertex(new Vector3(here.x, ground + LIFT, here.z), Faded(coreAlpha));
        for (int ring = 1; ring <= GLOW_RINGS; ring++) {
            float fraction = (float)ring / GLOW_RINGS;
            // Quadratic falloff. At ring 3 of 6, alpha is a quarter of the core; the outer ring
            // reaches 0.
            float alpha = coreAlpha * (1 - fraction) * (1 - fraction);
            for (int i = 0; i < GLOW_SEGMENTS; i++) {
                float angle = i * Mathf.PI * 2 / GLOW_SEGMENTS;
                Vector3 rim = here + new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * radius * fraction;
                // Each rim vertex follows the terrain, with the ground under the center as the
                // fallback height.
                rim.y = grid.GroundY(rim, ground) + LIFT;
                builder.AddVertex(rim, Faded(alpha));
            }
        }
        // Core to the first ring, ring to ring, and out to nothing
        for (int i = 0; i < GLOW_SEGMENTS; i++) {
            builder.AddTriangle(0, 1 + (i + 1) % GLOW_SEGMENTS, 1 + i);
        }
        for (int ring = 1; ring < GLOW_RINGS; ring++) {
            int inner = 1 + (ring - 1) * GLOW_SEGMENTS;
            int outer = inner + GLOW_SEGMENTS;
            for (int i = 0; i < GLOW_SEGMENTS; i++) {
                int next = (i + 1) % GLOW_SEGMENTS;
                builder.AddQuad(inner + i, inner + next, outer + next, outer + i);
            }
        }
        builder.ApplyTo(glowMesh);
    }

    Color Faded(float alpha)
    {
        return new Color(color.r, color.g, color.b, alpha);
    }

    // A quiet line of soul stuff back to the body the ghost left asleep — bowed upward,
    // higher over longer distances, and faded in as the ghost moves away.
    void UpdateTether()
    {
        if (body == null) { tether.enabled = false; return; }
        Vector3 to = body.position + Vector3.up * BODY_CHEST;
        Vector3 from = transform.position + Vector3.up * GHOST_CHEST;
        Vector2 gap = new Vector2(from.x - to.x, from.z - to.z);
        // hidden while the ghost stands on its body
        float shown = Mathf.SmoothStep(0, 1, Mathf.InverseLerp(0.4f, 1.2f, gap.magnitude));
        tether.enabled = shown > 0;
        if (!tether.enabled) { return; }
        // Bezier control point. The curve only reaches half this lift: at a gap of 5, the lift is
        // 0.95 and the top of the line is 0.475 above the midpoint.
        Vector3 peak = (to + from) / 2 + Vector3.up * (0.35f + gap.magnitude * 0.12f);
        for (int i = 0; i < TETHER_POINTS; i++) {
            // t runs from 0 at the body to exactly 1 at the ghost, so TETHER_POINTS must be at
            // least 2.
            float t = (float)i / (TETHER_POINTS - 1);
            tether.SetPosition(i,
                (1 - t) * (1 - t) * to + 2 * (1 - t) * t * peak + t * t * from);
        }
        Color end = Faded(0.4f * shown);
        tether.startColor = end;
        tether.endColor = end;
    }
}
