using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Greys a dead battle unit's model out over a short while. The greying runs on the
/// renderers' own material copies, leaving the shared unit materials untouched.
/// </summary>
public class CorpseLook : MonoBehaviour
{
    const float SECONDS = 1.2f;

    readonly List<Material> instances = new List<Material>();
    readonly List<Material> greyed = new List<Material>();
    float amount;

    void Start()
    {
        Shader corpse = UnitLooks.LoadShader("Corpse");
        // Look under the model if there is one, else across the whole unit
        Transform model = transform.Find("Model");
        // Includes inactive children, so parts hidden now also grey and get cleaned up.
        foreach (Renderer renderer in (model != null ? model : transform).GetComponentsInChildren<Renderer>(true)) {
            if (!(renderer is SkinnedMeshRenderer || renderer is MeshRenderer)) { continue; }
            // Every copy from renderer.materials is tracked for OnDestroy, greyed or not.
            foreach (Material material in renderer.materials) {
                instances.Add(material);
                // Opaque Standard materials only — transparent ones keep their look
                if (material.shader != null && material.shader.name == "Standard" && material.renderQueue < 2450) {
                    material.shader = corpse;
                    // Starts at full color, so the shader swap shows no jump.
                    material.SetFloat("_Desaturate", 0);
                    greyed.Add(material);
                }
            }
        }
    }

    void Update()
    {
        if (amount >= 1) { return; }
        // Linear over 1.2 s, then SmoothStep eases both ends. Halfway, at 0.6 s, the desaturation
        // is 0.5.
        amount = Mathf.MoveTowards(amount, 1, Time.deltaTime / SECONDS);
        float eased = Mathf.SmoothStep(0, 1, amount);
        foreach (Material material in greyed) {
            material.SetFloat("_Desaturate", eased);
        }
    }

    void OnDestroy()
    {
        foreach (Material material in instances) {
            if (material != null) {
                Destroy(material);
            }
        }
    }
}
