/*
 * SpritesHolder groups sprite arrays by animation. SpriteOutline drives an outline shader through
 * per-renderer properties, and it does so in edit mode as well.
 */
using UnityEngine;

public class SpritesHolder
{
    public Sprite[] attackSprites;
    public Sprite[] runSprites;
    public Sprite[] channelSprites;
    public Sprite[] defaultSprites;
    public Sprite[] gotHitSprites;


    /// <summary>
    /// Only defaultSprites is filled, with every sprite found under baseDir in Resources; the other
    /// arrays stay null.
    /// </summary>
    public static SpritesHolder InitSprites(string baseDir)
    {
        return new SpritesHolder()
        {
            defaultSprites = Resources.LoadAll<Sprite>(baseDir),
        };
    }

}

[ExecuteInEditMode]
public class SpriteOutline : MonoBehaviour
{
    public Color color = Color.white;

    private SpriteRenderer spriteRenderer;


    void OnEnable()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        UpdateOutline(true);
    }

    void OnDisable()
    {
        UpdateOutline(false);
    }

    void Update()
    {
        UpdateOutline(true);
    }

    void UpdateOutline(bool outline)
    {
        MaterialPropertyBlock mpb = new MaterialPropertyBlock();
        // Reading the current block first keeps any other per-renderer properties when the outline
        // values are written back.
        spriteRenderer.GetPropertyBlock(mpb);
        mpb.SetFloat("_Outline", outline ? 1f : 0);
        mpb.SetColor("_OutlineColor", color);
        spriteRenderer.SetPropertyBlock(mpb);
    }
}
