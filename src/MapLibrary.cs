using System;
using System.Collections.Generic;
using System.IO;

/// <summary>The map files the editor saves and lists: HexCellDataList XML in the player's maps folder.</summary>
public static class MapLibrary
{
    public class Entry
    {
        /// <summary>The name shown in the list: the file's name without its extension.</summary>
        public string Label;
        public string Path;
        /// <summary>Whether the file loads as a map.</summary>
        public bool Usable;
    }

    /// <summary>The player's own maps; GameTypeLibrary.MakeFolders creates it.</summary>
    public static string OwnFolder
    {
        get { return DirectoryConstants.PUBLIC_SETTINGS_FULL_PATH + "Maps"; }
    }

    public static string OwnPathFor(string name)
    {
        return Path.Combine(OwnFolder, name + ".xml");
    }

    /// <summary>An entry per map file, in name order; none while the folder doesn't exist.</summary>
    public static IEnumerable<Entry> All()
    {
        List<Entry> entries = new List<Entry>();
        if (!Directory.Exists(OwnFolder))
        {
            return entries;
        }
        string[] files = Directory.GetFiles(OwnFolder, "*.xml");
        Array.Sort(files, StringComparer.Ordinal);
        foreach (string file in files)
        {
            Entry entry = new Entry();
            entry.Label = Path.GetFileNameWithoutExtension(file);
            entry.Path = file;
            entry.Usable = Loads(file);
            entries.Add(entry);
        }
        return entries;
    }

    static bool Loads(string path)
    {
        try
        {
            new HexCellDataList().LoadFromXML(File.ReadAllText(path));
            return true;
        }
        catch (Exception)
        {
            // Unreadable, or not a map: XmlSerializer reports the latter as InvalidOperationException.
            return false;
        }
    }
}
