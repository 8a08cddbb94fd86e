using System.Collections.Generic;
using UnityEngine;

/// <summary>Previews of abilities (tooltip previews and the like).</summary>
public static class AbilityPresenter
{
    // Every ability preview drawn on the board. Static, so it outlives its scene: a new view
    // layer forgets the last one's.
    private static readonly List<GameObject> previews = new List<GameObject>();

    /// <summary>Keeps track of a preview just drawn, and gives it back.</summary>
    public static T Track<T>(T preview) where T : Component
    {
        previews.Add(preview.gameObject);
        return preview;
    }

    /// <summary>Resets the preview trackers along with the view.</summary>
    public static void ForgetAllPreviews()
    {
        foreach (GameObject preview in previews)
        {
            if (preview != null) Object.DestroyImmediate(preview);
        }
        previews.Clear();
    }
}
