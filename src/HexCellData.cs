using System;
using UnityEngine;

/// <summary>What a map stores of one cell; saved and sent as XML inside HexCellDataList.</summary>
[Serializable]
public class HexCellData
{
    public HexCoordinates coordinates;
    public Color color;
}
