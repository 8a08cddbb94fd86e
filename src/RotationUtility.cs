using UnityEngine;

public static class RotationUtility
{
    /// <summary>An angle in degrees wrapped into 0 to 360, so a steady spin never grows without end.</summary>
    public static float ClampAngle(float angle)
    {
        return Mathf.Repeat(angle, 360f);
    }
}
