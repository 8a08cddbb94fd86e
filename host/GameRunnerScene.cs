/// <summary>GameRunner: its manager (an empty script) and the Settings.</summary>
public static class GameRunnerScene
{
    public static void Build()
    {
        Scenes.Settings();
        Scenes.Make("GameRunnerManager", typeof(GameRunnerManager));
    }
}
