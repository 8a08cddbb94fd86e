/*
 * Gives a struck battle unit a short hit flash and wince. Strike adds or reuses the component and
 * calls Begin, which on the first hit of a flash records the model's rest position, the skin's
 * material instances and their base colors. Each LateUpdate then fades the strength from 1 to 0
 * over SECONDS and hands it to Show, which sways the model and tints the materials. Finish puts
 * position and colors back and returns to the idle state, marked by since being -1.
 */
using UnityEngine;

/// <summary>
/// The flash a struck unit gets for an un-parried hit: a snap of light across its model
/// and a brief wince.
/// </summary>
public class HitFlash : MonoBehaviour
{
    /// <summary>
    /// Components above 1 push the tint past plain white.
    /// </summary>
    static readonly Color FLASH = new Color(2.4f, 2.4f, 2.4f, 1); // past 1 so bloom bites
    public const float SECONDS = 0.16f;
    const float SHAKE = 0.07f; // wince sway along screen-right, world units
    const float SHAKE_RATE = 71.42857f; // rad/s

    float since = -1;
    Transform model;
    Vector3 basePosition;
    SkinnedMeshRenderer skin;
    Material[] tinted;
    Color[] baseColors;

    /// <summary>Flashes a battle unit; parrying units flash their own way.</summary>
    public static void Strike(BattleUnitManager bum)
    {
        // Units carrying a ParryFlourish get no flash at all.
        if (bum == null || bum.GetComponent<ParryFlourish>() != null) { return; }
        HitFlash flash = bum.GetComponent<HitFlash>();
        if (flash == null) {
            flash = bum.gameObject.AddComponent<HitFlash>();
        }
        flash.Begin(bum);
    }

    void Begin(BattleUnitManager bum)
    {
        // Only an idle flash captures state; a hit landing mid-flash keeps the colors recorded
        // before the first tint, so the restore never saves an already flashed color.
        if (since < 0) {
            model = transform.Find("Model");
            basePosition = model != null ? model.localPosition : Vector3.zero;
            EntityDisplay3D display = bum.entityDisplay as EntityDisplay3D;
            skin = display != null ? display.skinnedMeshRenderer : null;
            if (skin != null) {
                // Reading materials gives the renderer its own material copies, so the tint does
                // not reach other units sharing the asset.
                tinted = skin.materials;
                baseColors = new Color[tinted.Length];
                for (int i = 0; i < tinted.Length; i++) {
                    // Materials without a _Color property are never tinted or restored, so their
                    // white entry is only a placeholder.
                    baseColors[i] = tinted[i].HasProperty("_Color") ? tinted[i].color : Color.white;
                }
            }
        }
        since = 0; // restart either way: rapid hits re-flash cleanly
        Show(1);
    }

    void LateUpdate()
    {
        if (since < 0) { return; }
        since += Time.deltaTime;
        // Linear fade, for example 0.08 seconds in gives 1 - 0.08 / 0.16 = 0.5, half way from base
        // color to FLASH.
        float strength = 1 - since / SECONDS;
        // A ParryFlourish added during the flash ends it at once.
        if (strength <= 0 || GetComponent<ParryFlourish>() != null) {
            Finish();
            return;
        }
        Show(strength);
    }

    void Show(float strength)
    {
        if (model != null && Camera.main != null && model.parent != null) {
            Vector3 across = model.parent.InverseTransformVector(Camera.main.transform.right);
            model.localPosition = basePosition + across * (Mathf.Sin(since * SHAKE_RATE) * SHAKE * strength);
        }
        if (Tintable()) {
            for (int i = 0; i < tinted.Length; i++) {
                if (tinted[i].HasProperty("_Color")) {
                    Color c = Color.Lerp(baseColors[i], FLASH, strength);
                    // Base alpha is kept so transparent materials do not turn opaque while
                    // flashing.
                    c.a = baseColors[i].a;
                    tinted[i].color = c;
                }
            }
        }
    }

    /// <summary>True while the skin still carries the materials Show last tinted.</summary>
    bool Tintable()
    {
        if (skin == null || tinted == null) { return false; }
        // Once the renderer holds other materials, tinting the recorded ones would change nothing
        // on screen, so Show stops tinting them.
        Material[] now = skin.sharedMaterials;
        if (now.Length != tinted.Length) { return false; }
        for (int i = 0; i < now.Length; i++) {
            if (now[i] != tinted[i]) { return false; }
        }
        return true;
    }

    void Finish()
    {
        if (model != null) {
            model.localPosition = basePosition;
        }
        if (tinted != null) {
            for (int i = 0; i < tinted.Length; i++) {
                if (tinted[i] != null && tinted[i].HasProperty("_Color")) {
                    tinted[i].color = baseColors[i];
                }
            }
        }
        // Clearing these makes the next Begin capture fresh materials and colors.
        tinted = null;
        baseColors = null;
        since = -1;
    }

    /// <summary>Ends the flash now.</summary>
    public void End()
    {
        if (since >= 0) {
            Finish();
        }
    }

    void OnDisable()
    {
        End();
    }
}
