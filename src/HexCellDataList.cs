using System;
using System.Collections.Generic;

/// <summary>A map's cells, as saved by the editor and sent to the servers.</summary>
[Serializable]
public class HexCellDataList : TyrantSerializable
{
    public List<HexCellData> cells = new List<HexCellData>();

    /// <summary>Whether the map is no bigger and no taller than the game allows.</summary>
    public bool ValidateAgainstSettingContants()
    {
        if (cells.Count > SettingsConstants.MAX_MAP_CELLS)
        {
            return false;
        }
        foreach (HexCellData cell in cells)
        {
            if (cell.coordinates.Height < 0 || cell.coordinates.Height > SettingsConstants.MAX_MAP_HEIGHT)
            {
                return false;
            }
        }
        return true;
    }
}
