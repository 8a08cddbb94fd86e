using UnityEngine;

/// <summary>
/// A piece of UI that shows itself while ShouldShow() holds and hides itself otherwise, checked
/// every frame. It hides by scale, not by deactivating, so its own Update keeps running and can
/// show it again; alpha is left alone because BattleManager sets it for fog.
/// </summary>
public class UIThing : MonoBehaviour
{
    /// <summary>Eases the scale when present; without one the scale is set at once.</summary>
    public SmoothScale ss;
    /// <summary>The scale the thing is shown at.</summary>
    public Vector3 maxScale;

    // Set once the scale has reached zero, so onHidden runs once per hiding.
    private bool hidden;

    // Records the authored scale before any Start changes it (CombatNumber's Start zeroes it).
    // A subclass with its own Awake hides this one and records these itself.
    public void Awake()
    {
        ss = GetComponent<SmoothScale>();
        maxScale = transform.localScale;
    }

    public virtual void Start()
    {
        // AboveBattleUnit's own Awake hides the one above, so its shown scale is taken here.
        if (maxScale == Vector3.zero)
        {
            maxScale = transform.localScale;
        }
    }

    public virtual void Update()
    {
        if (ShouldShow())
        {
            hidden = false;
            Show();
        }
        else
        {
            Hide();
            if (!hidden && transform.localScale == Vector3.zero)
            {
                hidden = true;
                onHidden();
            }
        }
    }

    public virtual bool ShouldShow()
    {
        return true;
    }

    public virtual void Show()
    {
        ScaleTo(maxScale);
    }

    public virtual void Hide()
    {
        ScaleTo(Vector3.zero);
    }

    /// <summary>Runs once when a hiding has finished, that is when the scale has reached zero.</summary>
    public virtual void onHidden()
    {
    }

    private void ScaleTo(Vector3 scale)
    {
        if (ss != null)
        {
            ss.newScale = scale;
        }
        else
        {
            transform.localScale = scale;
        }
    }
}
