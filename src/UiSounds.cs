/// <summary>
/// The menus' sounds.
/// </summary>
public static class UiSounds
{
    private const string CONFIRM = "ui/confirm";

    public static void Confirm()
    {
        SoundPlayer.PlayMenu(CONFIRM);
    }
}
