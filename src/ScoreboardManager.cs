using UnityEngine;

/// <summary>The battle's scoreboard: each player's damage dealt and taken.</summary>
public class ScoreboardManager : MonoBehaviour
{
    public void RefreshScoreboard()
    {
        throw new System.NotImplementedException(); // issue 14: Battle: scoreboard damage breakdown and tooltips
    }
}
