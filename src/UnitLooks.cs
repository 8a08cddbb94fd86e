using UnityEngine;

/// <summary>Looks applied to a unit's model: a ghost, a plan, and the shaders they use.</summary>
public static class UnitLooks
{
    /// <summary>Loads a shader from Resources/Shaders, with a fallback when it is missing.</summary>
    public static Shader LoadShader(string name)
    {
        Shader shader = Resources.Load<Shader>("Shaders/" + name);
        return shader != null ? shader : Shader.Find("Standard");
    }

    /// <summary>The look of a dead unit's ghost; phase puts ghosts out of step with each other.</summary>
    public static void Ghost(UnitAnimationManager unit, Color color, float phase)
    {
        unit.ChangeColor(color);
        // issue 12: Battle: hits, heals, notices and deaths show (the ghost shader through
        // ModelShell copies of the model's renderers, out of step by phase)
    }

    /// <summary>The look of a planned (premove) unit, at strength.</summary>
    public static void Plan(UnitAnimationManager unit, Color color, float strength)
    {
        throw new System.NotImplementedException(); // issue 12: Battle: hits, heals, notices and deaths show
    }
}
