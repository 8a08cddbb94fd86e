using UnityEngine;

/// <summary>
/// How an entity is drawn on the board; turns the object to face one of the six sides of its
/// hex, or any direction.
/// </summary>
public class EntityDisplay : MonoBehaviour
{
    public DirectionUtility.sideHexagonDirections hexDirection;

    /// <summary>
    /// Turns to face hexDirection. Side d lies between HexMetrics corners d and d + 1, which are
    /// 60 degrees apart clockwise from +z, so its middle is at 30 + 60 d degrees.
    /// </summary>
    public void faceHexDirection()
    {
        transform.rotation = Quaternion.Euler(0f, 30f + 60f * (int)hexDirection, 0f);
    }

    /// <summary>Turns to face along direction (not toward a point).</summary>
    public void faceVector(Vector3 direction)
    {
        transform.LookAt(transform.position + direction, Vector3.up);
    }
}
