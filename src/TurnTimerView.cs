using UnityEngine;
using UnityEngine.UI;

/// <summary>Shows the acting turn's clock, beside the turn list.</summary>
public class TurnTimerView : MonoBehaviour
{
    private BattleManager bm;
    private Text clock;

    public void Init(BattleManager bm)
    {
        this.bm = bm;
        GameObject clockObject = new GameObject("TurnTimer");
        clockObject.transform.SetParent(transform, false);
        clock = clockObject.AddComponent<Text>();
    }

    // The seconds left on the acting turn's clock.
    public void Update()
    {
        if (bm.sim != null) clock.text = (bm.sim.minimumMoveTimer / 1000f).ToString("0.0");
    }
}
