using System.Collections.Generic;
using UnityEngine;

public static class Utility
{
    /// <summary>Destroys every child of the named object, keeping the object itself.</summary>
    public static void ClearGameObject(string name)
    {
        ClearChildren(GameObject.Find(name).transform);
    }

    /// <summary>Destroys every child of parent, keeping parent itself.</summary>
    public static void ClearChildren(Transform parent)
    {
        // Collected first, since destroying a child changes the list being walked. Destroyed at
        // once, so objects rebuilt under the same parent right after are not found beside the old.
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in parent)
        {
            children.Add(child.gameObject);
        }
        foreach (GameObject child in children)
        {
            Object.DestroyImmediate(child);
        }
    }
}
