using System.Collections.Generic;
using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>The components of type T on the object and all its descendants, active or not.</summary>
    public static IEnumerable<T> GetAllComponentsInChildren<T>(this GameObject gameObject)
    {
        return gameObject.GetComponentsInChildren<T>(true);
    }
}
