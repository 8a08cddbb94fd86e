using UnityEngine;

/// <summary>An entity drawn as a 3D model; the model's skinned mesh is what hits tint and flash.</summary>
public class EntityDisplay3D : EntityDisplay
{
    public SkinnedMeshRenderer skinnedMeshRenderer;
}
