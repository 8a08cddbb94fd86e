using System;
using System.IO;

/// <summary>
/// A log file that lines are appended to.
/// </summary>
public class EventLog
{
    private readonly string path;

    public EventLog(string path)
    {
        this.path = path;
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
    }

    public void Log(string line)
    {
        File.AppendAllText(path, line + Environment.NewLine);
    }
}
