/// <summary>
/// The settings a battle simulation runs with, copied from InternalSettings
/// (MasterSettings.GetSimulationSettings).
/// </summary>
public class SimulationSettings
{
    public float minimumTurnLength;
    public float catchupMinimumTurnLength;
    public float lifeDrainPerSecond;
    public float lifeDrainPerSecondIncrease;
    public float lifeDrainInitialPenalty;
    public bool captureGameLogs;
}
