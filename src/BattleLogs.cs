using System.IO;

// A battle's three logs, in the game's own folder under the games log folder. A log that is
// switched off is null.
public class BattleLogs
{
    public EventLog debugLog;
    public EventLog eventLog;
    public EventLog networkingLog;

    // surviving keeps the debug log even when it is switched off, for a caller that writes to it
    // unconditionally. Each log starts empty.
    public static BattleLogs Create(string gamesLogPath, string gameName, bool debugLogEnabled, bool eventLogEnabled, bool networkingLogEnabled, bool surviving)
    {
        string folder = Path.Combine(gamesLogPath, gameName);
        return new BattleLogs
        {
            debugLog = debugLogEnabled || surviving ? Open(folder, "debug.log") : null,
            eventLog = eventLogEnabled ? Open(folder, "event.log") : null,
            networkingLog = networkingLogEnabled ? Open(folder, "networking.log") : null,
        };
    }

    static EventLog Open(string folder, string name)
    {
        string path = Path.Combine(folder, name);
        EventLog log = new EventLog(path);
        File.WriteAllText(path, "");
        return log;
    }
}
