using UnityEngine;


// Flourish for a parry, played on the unit's live model and left to finish, which restores the
// model: the model crouches, hops and spins, sparks burst out, and gold rings open and fade.
public class ParryFlourish : MonoBehaviour {

	private const float HOP = 0.55f;             // height of the hop at its apex
	private const float RING_REACH = 1.6454482f;        // how far the first ring opens
	private const int RING_SEGMENTS = 48;
	private const float LIFT = 0.04f;            // rings sit this far above the ground
	private const float RING_CLIMB = 0.3f;       // rings never rise more than this above the unit's ground

	// Beats, as fractions of the whole: the crouch, the spring off the ground and the spin
	// through the air, the landing, and the squash that settles everything back.
	private const float SPRING = 0.10f;
	/// <summary>
	/// Must stay ordered SPRING &lt; LAND &lt; SETTLED &lt; 1, since Pose divides by their gaps.
	/// From SETTLED on, the model holds its base pose.
	/// </summary>
	private const float LAND = 0.45f;
	private const float SETTLED = 0.62f;

	private static Material sparkMaterial;

	private readonly MeshBuilder builder = new MeshBuilder();
	private Transform model;
	private Vector3 basePosition;
	private Quaternion baseRotation;
	private Vector3 baseScale;
	private SkinnedMeshRenderer skin;
	private Color[] baseColors;
	private float started;
	private float length;
	private bool sprung;
	private GameObject ringObj;
	private Mesh ringMesh;
	private MeshRenderer ringRenderer;
	private ParticleSystem sparks;
	private ParticleSystemRenderer sparkRenderer;

	private static readonly Color GOLD = new Color(1f, 0.8f, 0.25f);
	private static readonly Color FLASH = new Color(2.6f, 2.1f, 0.8f);

	// Plays the flourish on the unit's live model, taking over from one in flight and ending any
	// hit flash.
	public static ParryFlourish Play(BattleUnitManager bum) {
		// The old flourish restores the model before this one records the base pose; otherwise a
		// mid-hop pose would become the base. DestroyImmediate removes it before AddComponent.
		ParryFlourish active = bum.GetComponent<ParryFlourish>();
		if(active != null) {
			active.Finish();
			DestroyImmediate(active);
		}
		// Ended before Begin records the material colors it will restore.
		HitFlash flash = bum.GetComponent<HitFlash>();
		if(flash != null) {
			flash.End();
		}
		ParryFlourish flourish = bum.gameObject.AddComponent<ParryFlourish>();
		flourish.Begin(bum);
		return flourish;
	}

	// The flourish's length, in seconds.
	public static float Length() {
		BattleManager manager = BattleManager._instance;
		// 405 ms gives 0.648 s. The clamp means delays under 312.5 ms give 0.5 s and over 1000 ms
		// give 1.6 s.
		float delayMs = manager != null && manager.sim != null ? manager.sim.minimumMoveTimerMax : 405f;
		return Mathf.Clamp(delayMs * 1.6f / 1000f, 0.5f, 1.6f);
	}

	private void Begin(BattleUnitManager bum) {
		// Only the child named Model moves, not the whole object.
		model = transform.Find("Model");
		// Without a Model child the pose is skipped, but the rings, sparks and flash still play.
		if(model != null) {
			basePosition = model.localPosition;
			baseRotation = model.localRotation;
			baseScale = model.localScale;
		}
		EntityDisplay3D display = bum.entityDisplay as EntityDisplay3D;
		skin = display != null ? display.skinnedMeshRenderer : null;
		if(skin != null) {
			Material[] materials = skin.materials;         // instances, so the unit's own are untouched
			baseColors = new Color[materials.Length];
			for(int i = 0; i < materials.Length; i++) {
				baseColors[i] = materials[i].color;
			}
		}
		started = Time.time;
		// Fixed at the start, so later changes to the delay don't stretch a flourish in flight.
		length = Length();
		Build();
	}

	private void Build() {
		// The ring mesh and, as its child, the spark system.
		ringObj = new GameObject(name + " parry");
		ringMesh = new Mesh();
		ringMesh.name = "Parry Ring";
		ringObj.AddComponent<MeshFilter>().sharedMesh = ringMesh;
		ringRenderer = ringObj.AddComponent<MeshRenderer>();
		// Shared material, so Finish does not destroy it.
		ringRenderer.sharedMaterial = TileHighlights.OverlayMaterial();
		ringRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		ringRenderer.receiveShadows = false;

		GameObject sparkObj = new GameObject("sparks");
		sparkObj.transform.SetParent(ringObj.transform, false);
		sparks = sparkObj.AddComponent<ParticleSystem>();
		// Cleared before setup so nothing plays with the default settings.
		sparks.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
		ParticleSystem.MainModule main = sparks.main;
		// Looping with no rate keeps it alive while emitting only what Emit sends.
		main.loop = true;
		main.playOnAwake = false;
		main.startLifetime = new ParticleSystem.MinMaxCurve(0.35f, 0.7f);
		main.startSpeed = new ParticleSystem.MinMaxCurve(2.2f, 4.2f);
		main.startSize = new ParticleSystem.MinMaxCurve(0.16f, 0.32f);
		main.startColor = new ParticleSystem.MinMaxGradient(GOLD, new Color(1f, 1f, 0.85f));
		main.gravityModifier = 0.9f;
		main.simulationSpace = ParticleSystemSimulationSpace.World;     // they stay where they were emitted
		// Room for one 48-spark burst.
		main.maxParticles = 80;
		ParticleSystem.EmissionModule emission = sparks.emission;
		emission.rateOverTime = 0f;         // all of them in one `Emit`
		ParticleSystem.ShapeModule shape = sparks.shape;
		shape.shapeType = ParticleSystemShapeType.Hemisphere;
		shape.radius = 0.2f;
		shape.rotation = new Vector3(-90f, 0f, 0f);      // facing up
		ParticleSystem.ColorOverLifetimeModule color = sparks.colorOverLifetime;
		color.enabled = true;
		Gradient gradient = new Gradient();
		gradient.SetKeys(
			new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
			new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 0.5f), new GradientAlphaKey(0f, 1f) }
		);
		color.color = gradient;
		ParticleSystem.SizeOverLifetimeModule size = sparks.sizeOverLifetime;
		size.enabled = true;
		size.size = new ParticleSystem.MinMaxCurve(1f, AnimationCurve.Linear(0f, 1f, 1f, 0.2f));

		sparkRenderer = sparkObj.GetComponent<ParticleSystemRenderer>();
		// One static material for every flourish, never destroyed.
		sparkRenderer.sharedMaterial = SparkMaterial();
		sparkRenderer.renderMode = ParticleSystemRenderMode.Billboard;
		sparkRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		sparkRenderer.receiveShadows = false;

		sparks.Play();
	}

	private static Material SparkMaterial() {
		if(sparkMaterial == null) {
			sparkMaterial = new Material(UnitLooks.LoadShader("GhostGlow"));
			sparkMaterial.name = "Parry Spark";
			sparkMaterial.SetColor("_Color", Color.white);
			sparkMaterial.SetFloat("_Line", 0f);
			sparkMaterial.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent + 3;
		}
		return sparkMaterial;
	}

	private void LateUpdate() {
		// Progress through the flourish: 0 at the start, 1 at the end.
		float u = (Time.time - started) / length;
		// Destroy is deferred, so OnDestroy calls Finish a second time. Finish tolerates that.
		if(u >= 1f) {
			Finish();
			Destroy(this);
			return;
		}
		// The skin going off hides the ring and the sparks with it.
		bool visible = skin == null || skin.enabled;
		ringRenderer.enabled = visible;
		sparkRenderer.enabled = visible;

		// The flag makes the burst happen once, even if a frame skips past SPRING.
		if(!sprung && u >= SPRING) {
			sprung = true;
			// One burst of sparks above the unit as it springs.
			sparks.transform.position = transform.position + Vector3.up * 0.45f;
			sparks.Emit(48);
		}

		Pose(u);
		Flash(u);
		Rings(u);
	}

	// The crouch, the hop and spin with the model stretched through the air, then the squash on
	// landing that settles back.
	private void Pose(float u) {
		if(model == null) {
			return;
		}
		float lift = 0f;
		float spin = 0f;
		float scaleX = 1f, scaleY = 1f, scaleZ = 1f;
		// The crouch eases in. At u = 0.10, width is +14% and height is -22%.
		if(u < SPRING) {
			float k = Mathf.Sin(u / SPRING * Mathf.PI * 0.5f);
			scaleX = 1f + 0.14f * k;
			scaleY = 1f - 0.22f * k;
			scaleZ = 1f + 0.14f * k;
		} else if(u < LAND) {
			// Beat runs 0 to 1 through the air. The lift peaks at 0.55 at beat 0.5 (u = 0.275).
			float beat = (u - SPRING) / (LAND - SPRING);
			lift = HOP * Mathf.Sin(beat * Mathf.PI);
			// Eased out: at beat 0.5 the spin is already 315 degrees. It ends at 360, the same as
			// the base rotation.
			spin = 360f * (1f - Mathf.Pow(1f - beat, 3f));
			scaleY = 1f + 0.18f * Mathf.Sin(beat * Mathf.PI);   // stretched through the air
			scaleX = 1f - 0.06f * Mathf.Sin(beat * Mathf.PI);
			scaleZ = scaleX;
			// At mid-air, Y is 1.18 × 1.3 ≈ 1.53 and X and Z are 0.94 × 1.3 ≈ 1.22.
			scaleY *= 1f + 0.3f * Mathf.Sin(beat * Mathf.PI);
			scaleX *= 1f + 0.3f * Mathf.Sin(beat * Mathf.PI);
			scaleZ *= 1f + 0.3f * Mathf.Sin(beat * Mathf.PI);
		} else if(u < SETTLED) {
			float beat = (u - LAND) / (SETTLED - LAND);
			// k is zero at both ends, so the squash starts and finishes at the base scale.
			float k = Mathf.Sin(beat * Mathf.PI) * (1f - beat);
			scaleX = 1f + 0.16f * k;
			scaleY = 1f - 0.2f * k;
			scaleZ = 1f + 0.16f * k;             // springing back down
		}
		// The lift is world height, so a scaled parent has to be converted back.
		Transform parent = model.parent;
		// For a parent with world Y scale 2, a lift of 0.55 becomes 0.275 local. A zero scale is
		// skipped to avoid dividing by it.
		float localLift = parent != null && parent.lossyScale.y != 0f ? lift / parent.lossyScale.y : lift;
		model.localPosition = basePosition + Vector3.up * localLift;
		// Applied before the base rotation, so the spin turns about the parent's up axis.
		model.localRotation = Quaternion.AngleAxis(spin, Vector3.up) * baseRotation;
		model.localScale = Vector3.Scale(baseScale, new Vector3(scaleX, scaleY, scaleZ));
	}

	// One flash for the whole flourish: full on from the crouch and through the spring, dying away
	// as it lands — set on the copies the model was built with, so nothing else is disturbed.
	private void Flash(float u) {
		if(skin == null || baseColors == null) {
			return;
		}
		// Ramps in over u 0.05–0.10, holds through the air, then fades out over u 0.45–0.72.
		float flash = Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(0.05f, SPRING, u))
			* (1f - Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(LAND, 0.72f, u)));
		Material[] materials = skin.materials;
		for(int i = 0; i < materials.Length && i < baseColors.Length; i++) {
			Color color = Color.Lerp(baseColors[i], FLASH, flash);
			// Alpha is kept so transparency doesn't change. FLASH goes above 1 to overbrighten.
			color.a = baseColors[i].a;
			materials[i].color = color;
		}
	}

	// A ring from the spring and another from the landing, each opening and fading away around
	// the unit.
	private void Rings(float u) {
		// The mesh is rebuilt from scratch every frame.
		builder.Clear();
		// The first ring lasts 0.7 of the flourish, from u = 0.10 to 0.80.
		Ring((u - SPRING) / 0.7f, RING_REACH, 1f);
		// The second ring starts at landing and lasts 0.55, ending exactly at u = 1.
		Ring((u - LAND) / 0.55f, 0.987269f, 0.7f);
		builder.ApplyTo(ringMesh);
	}

	private void Ring(float k, float reach, float strength) {
		// Outside its window a ring adds nothing.
		if(k <= 0f || k >= 1f) {
			return;
		}
		HexGrid grid = HexGrid._instance;
		Vector3 origin = transform.position;
		float groundY = grid != null ? grid.GroundY(origin, origin.y) : origin.y;
		// Eased out cubic: at k = 0.5, t = 0.875.
		float t = 1f - Mathf.Pow(1f - k, 3f);
		float radius = Mathf.Lerp(0.15f, reach, t);
		float width = Mathf.Lerp(0.5f, 0.14f, k);
		// Fades out as the ring opens.
		float alpha = strength * (1f - k);
		// Three stops across the ring: clear inside, full at the radius, clear outside. One vertex
		// column per stop, built out from the unit.
		float[] reaches = { Mathf.Max(0f, radius - width), radius, radius + width * 0.5f };
		float[] alphas = { 0f, alpha, 0f };
		// Indices are offset so the second ring appends after the first in the same mesh.
		int firstVertex = builder.VertexCount;
		for(int stop = 0; stop < reaches.Length; stop++) {
			for(int segment = 0; segment < RING_SEGMENTS; segment++) {
				float angle = segment * Mathf.PI * 2f / RING_SEGMENTS;
				Vector3 point = origin + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * reaches[stop];
				// On the ground, but never higher than RING_CLIMB above the unit's ground.
				point.y = Mathf.Min(grid != null ? grid.GroundY(point, groundY) : groundY, groundY + RING_CLIMB) + LIFT;
				builder.AddVertex(point, new Color(GOLD.r, GOLD.g, GOLD.b, alphas[stop]));
			}
		}
		for(int stop = 0; stop < reaches.Length - 1; stop++) {
			// For stop 0, inner starts at firstVertex and outer starts at firstVertex + 48.
			int inner = firstVertex + stop * RING_SEGMENTS;
			int outer = inner + RING_SEGMENTS;
			for(int segment = 0; segment < RING_SEGMENTS; segment++) {
				// Wrapping joins the last segment to the first: 2 bands × 48 quads and 144
				// vertices per ring.
				int next = (segment + 1) % RING_SEGMENTS;
				builder.AddQuad(inner + segment, inner + next, outer + next, outer + segment);
			}
		}
	}

	// Back to the model exactly as built, and the flourish's objects out.
	private void Finish() {
		if(model != null) {
			model.localPosition = basePosition;
			model.localRotation = baseRotation;
			model.localScale = baseScale;
		}
		if(skin != null && baseColors != null) {
			Material[] materials = skin.materials;
			for(int i = 0; i < materials.Length && i < baseColors.Length; i++) {
				materials[i].color = baseColors[i];
			}
		}
		// Cleared so a repeated Finish restores the pose only and leaves the colors alone.
		baseColors = null;
		if(ringObj != null) {
			Destroy(ringObj);       // takes the spark system with it
			ringObj = null;
		}
		if(ringMesh != null) {
			// A mesh made with new Mesh outlives its object, so it is destroyed separately.
			Destroy(ringMesh);
			ringMesh = null;
		}
	}

	/// <summary>
	/// Also covers removal mid-flourish from outside, so the model is still restored.
	/// </summary>
	private void OnDestroy() {
		Finish();
	}
}
