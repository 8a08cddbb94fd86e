using UnityEngine;

/// <summary>How an ability object shows its updates.</summary>
public static class AbilityObjectPresenter
{
    /// <summary>Animates an object's update over duration milliseconds.</summary>
    public static void ObjectAnimateOverride(AbilityObjectSerializable abilityObject, AbilityObjectManager view, float duration)
    {
        // A clip lasts a second at speed 1, so this speed spreads it over the duration.
        view.currentAnimation = abilityObject.lastAnimation;
        view.StartAnimation(abilityObject.lastAnimation.ToString(), 0, 0, 1000f / duration);
        // An object whose ability names a cloud particle (preloaded by BattleManager) puffs it
        // over its tile with each update the player sees; the puff outlives the object.
        GameObject cloud = MetaVisuals.Prefab(view.am.Get("cloudParticlePath") as string);
        if (cloud != null && view.visible) Object.Instantiate(cloud, GameObject.Find("LingeringParticles").transform).transform.position = view.transform.position;
    }
}
