/// <summary>How an ability object shows its updates.</summary>
public static class AbilityObjectPresenter
{
    /// <summary>Animates an object's update over duration milliseconds.</summary>
    public static void ObjectAnimateOverride(AbilityObjectSerializable abilityObject, AbilityObjectManager view, float duration)
    {
        // A clip lasts a second at speed 1, so this speed spreads it over the duration.
        view.currentAnimation = abilityObject.lastAnimation;
        view.StartAnimation(abilityObject.lastAnimation.ToString(), 0, 0, 1000f / duration);
        // issue 13: Battle: fog of war, cast tiles, premove previews and ability objects (what
        // each ability's object adds to its update)
    }
}
