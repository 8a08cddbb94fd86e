using System;
using System.Collections.Generic;
using UnityEngine;

// The objects each scene holds, only those the scripts find or need (scenes themselves are not written).
public static class Scenes
{
    private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>
    {
    };

    public static void Build(string scene)
    {
        if (!builders.TryGetValue(scene, out Action build))
        {
            throw new ArgumentException("No such scene: " + scene);
        }
        build();
    }
}
