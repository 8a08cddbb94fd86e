/// <summary>Previews of abilities (tooltip previews and the like).</summary>
public static class AbilityPresenter
{
    /// <summary>Resets the preview trackers along with the view.</summary>
    public static void ForgetAllPreviews()
    {
        throw new System.NotImplementedException(); // issue 13: Battle: fog of war, cast tiles, premove previews and ability objects
    }
}
