using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The map's cells on the "Hex Grid" object: their cell objects, mesh and ground. Base cells are
/// the floor the map stands on; a map cell at the same X and Z stands in its place.
/// </summary>
public class HexGrid : MonoBehaviour
{
    public static HexGrid _instance;

    static readonly Color baseColor = new Color(0.45f, 0.45f, 0.45f);
    static readonly Color defaultColor = new Color(0.55f, 0.75f, 0.4f);

    /// <summary>The ground over every cell; null until the first Refresh.</summary>
    public HexTerrain terrain;

    // Keyed by X and Z alone, so a cell's height can change without moving it.
    readonly Dictionary<HexCoordinates, HexCellData> cells = new Dictionary<HexCoordinates, HexCellData>();
    readonly Dictionary<HexCoordinates, HexCellData> baseCells = new Dictionary<HexCoordinates, HexCellData>();
    readonly List<GameObject> cellObjects = new List<GameObject>();
    HexMesh hexMesh;

    /// <summary>The map's cells (not the base) as the battle simulation takes them and as saved.</summary>
    public HexCellDataList map
    {
        get
        {
            HexCellDataList list = new HexCellDataList();
            list.cells.AddRange(cells.Values);
            return list;
        }
    }

    void Awake()
    {
        _instance = this;
        GameObject meshObject = new GameObject("Hex Mesh");
        meshObject.transform.SetParent(transform, false);
        hexMesh = meshObject.AddComponent<HexMesh>();
    }

    /// <summary>World y of the ground under a position, or <paramref name="fallback"/> off the map or before any.</summary>
    public float GroundY(Vector3 position, float fallback)
    {
        return terrain == null ? fallback : terrain.GroundY(position, fallback);
    }

    /// <summary>Puts a cell at the coordinates' X and Z, with their height and this colour, replacing any there.</summary>
    public void CreateCellFromHexCoordAndAddToCellList(HexCoordinates coordinates, Color color)
    {
        Put(cells, coordinates, color);
    }

    public void CreateDefaultHexagonBase()
    {
        Hexagon(baseCells, baseColor);
    }

    public void CreateDefaultHexagonGrid()
    {
        Hexagon(cells, defaultColor);
    }

    public void WipeCells()
    {
        cells.Clear();
    }

    public void WipeBaseCells()
    {
        baseCells.Clear();
    }

    /// <summary>Rebuilds the ground, the cell objects and the mesh from the cells.</summary>
    public void Refresh()
    {
        Dictionary<HexCoordinates, HexCellData> all = AllCells();

        // Destroyed at once, so the grid never holds two objects for one cell.
        foreach (GameObject cellObject in cellObjects)
        {
            DestroyImmediate(cellObject);
        }
        cellObjects.Clear();
        Dictionary<HexCoordinates, HexCell> cellsByPlace = new Dictionary<HexCoordinates, HexCell>();
        foreach (KeyValuePair<HexCoordinates, HexCellData> entry in all)
        {
            GameObject cellObject = new GameObject("Hex Cell " + entry.Key);
            cellObject.transform.SetParent(transform, false);
            cellObject.transform.position = HexCoordinates.ToWorldPosition(entry.Value.coordinates);
            // HexCell.Awake replaces hexCellData, so the data is set only after AddComponent.
            HexCell cell = cellObject.AddComponent<HexCell>();
            cell.hexCellData = entry.Value;
            cell.neighbors = new HexCell[6];
            cellObjects.Add(cellObject);
            cellsByPlace.Add(entry.Key, cell);
        }
        foreach (KeyValuePair<HexCoordinates, HexCell> entry in cellsByPlace)
        {
            for (int side = 0; side < 6; side++)
            {
                HexCell neighbour;
                cellsByPlace.TryGetValue(new HexCoordinates(entry.Key.X + HexTerrain.neighborX[side], entry.Key.Z + HexTerrain.neighborZ[side]), out neighbour);
                entry.Value.SetNeighbor((HexDirection)side, neighbour);
            }
        }

        terrain = HexTerrain.Of(cellsByPlace);
        hexMesh.Triangulate(terrain, all.Values);
    }

    /// <summary>Writes the map's cells as HexCellDataList XML; throws if the file can't be written.</summary>
    public void SaveMap(string path)
    {
        File.WriteAllText(path, map.ToXML());
    }

    /// <summary>Replaces the map's cells with those saved at the path; the base stays.</summary>
    public void LoadMap(string path)
    {
        HexCellDataList loaded = (HexCellDataList)new HexCellDataList().LoadFromXML(File.ReadAllText(path));
        WipeCells();
        foreach (HexCellData cell in loaded.cells)
        {
            Put(cells, cell.coordinates, cell.color);
        }
        Refresh();
    }

    /// <summary>The mean of the cells' centres, base included; the origin while there are none.</summary>
    public Vector3 middleOfHexMap()
    {
        Dictionary<HexCoordinates, HexCellData> all = AllCells();
        if (all.Count == 0)
        {
            return Vector3.zero;
        }
        Vector3 sum = Vector3.zero;
        foreach (HexCellData cell in all.Values)
        {
            sum += HexCoordinates.ToWorldPosition(cell.coordinates);
        }
        return sum / all.Count;
    }

    /// <summary>The base with the map's cells standing in place of base cells at the same X and Z.</summary>
    Dictionary<HexCoordinates, HexCellData> AllCells()
    {
        Dictionary<HexCoordinates, HexCellData> all = new Dictionary<HexCoordinates, HexCellData>(baseCells);
        foreach (KeyValuePair<HexCoordinates, HexCellData> cell in cells)
        {
            all[cell.Key] = cell.Value;
        }
        return all;
    }

    static void Put(Dictionary<HexCoordinates, HexCellData> into, HexCoordinates coordinates, Color color)
    {
        HexCellData cell = new HexCellData();
        cell.coordinates = new HexCoordinates(coordinates.X, coordinates.Z, coordinates.Height);
        cell.color = color;
        into[new HexCoordinates(coordinates.X, coordinates.Z)] = cell;
    }

    /// <summary>Height-0 cells filling a hexagon of radius gameSettings.mapSize around (0, 0).</summary>
    static void Hexagon(Dictionary<HexCoordinates, HexCellData> into, Color color)
    {
        int radius = MasterSettings.instance.gameSettings.mapSize;
        for (int x = -radius; x <= radius; x++)
        {
            // In axial coordinates the third cube coordinate, -x - z, must also stay within the radius.
            for (int z = Mathf.Max(-radius, -x - radius); z <= Mathf.Min(radius, -x + radius); z++)
            {
                Put(into, new HexCoordinates(x, z), color);
            }
        }
    }
}
