/// <summary>How an ability object shows its updates.</summary>
public static class AbilityObjectPresenter
{
    /// <summary>Animates an object's update over duration milliseconds.</summary>
    public static void ObjectAnimateOverride(AbilityObjectSerializable abilityObject, AbilityObjectManager view, float duration)
    {
        throw new System.NotImplementedException(); // issue 13: Battle: fog of war, cast tiles, premove previews and ability objects
    }
}
