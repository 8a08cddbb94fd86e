using UnityEngine;

/// <summary>Looks applied to a unit's model: a ghost, a plan, and the shaders they use.</summary>
public static class UnitLooks
{
    /// <summary>Loads a shader from Resources/Shaders, with a fallback when it is missing.</summary>
    public static Shader LoadShader(string name)
    {
        Shader shader = Resources.Load<Shader>("Shaders/" + name);
        return shader != null ? shader : Shader.Find("Sprites/Default");
    }

    /// <summary>The look of a dead unit's ghost; phase puts ghosts out of step with each other.</summary>
    public static void Ghost(UnitAnimationManager unit, Color color, float phase)
    {
        // The model itself is tinted first, so the shells keep their own colour.
        unit.ChangeColor(color);
        Shell(unit, "Ghost", color, "_Phase", phase);
    }

    /// <summary>The look of a planned (premove) unit, at strength.</summary>
    public static void Plan(UnitAnimationManager unit, Color color, float strength)
    {
        Shell(unit, "Plan", color, "_Strength", strength);
    }

    // Gives each of the model's renderers a copy drawn in the shader over it, shown and hidden
    // with it, which owns (and so destroys) its materials.
    static void Shell(UnitAnimationManager unit, string shaderName, Color color, string property, float value)
    {
        Shader shader = LoadShader(shaderName);
        foreach (Renderer source in unit.GetComponentsInChildren<Renderer>(true))
        {
            if (!(source is SkinnedMeshRenderer || source is MeshRenderer)) continue;
            GameObject copy = new GameObject(source.name + " " + shaderName);
            copy.transform.SetParent(source.transform, false);
            Renderer own = (Renderer)copy.AddComponent(source.GetType());
            Material[] materials = new Material[source.sharedMaterials.Length];
            for (int i = 0; i < materials.Length; i++)
            {
                materials[i] = new Material(shader);
                materials[i].color = color;
                materials[i].SetFloat(property, value);
            }
            own.sharedMaterials = materials;
            ModelShell shell = copy.AddComponent<ModelShell>();
            shell.source = source;
            shell.owned = new System.Collections.Generic.List<Material>(materials);
        }
    }
}
