using UnityEngine;

/// <summary>Finds the cell under the pointer and shows its TileCursor there.</summary>
public class CursorManager : MonoBehaviour
{
    public static CursorManager _instance;

    /// <summary>
    /// The cell under the pointer, with that cell's height; the last one found while the pointer
    /// is off the map, and the middle cell before any.
    /// </summary>
    public HexCoordinates hexCoordinatePosition = new HexCoordinates();

    TileCursor tileCursor;

    void Awake()
    {
        _instance = this;
        tileCursor = GetComponentInChildren<TileCursor>(true);
    }

    void Update()
    {
        HexCoordinates cell = CellUnderPointer();
        if (cell == null)
        {
            return;
        }
        hexCoordinatePosition = cell;
        tileCursor.transform.position = HexCoordinates.ToWorldPosition(cell);
    }

    HexCoordinates CellUnderPointer()
    {
        HexTerrain terrain = HexGrid._instance.terrain;
        if (terrain == null)
        {
            return null;
        }
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // First onto height 0, then onto the height of the cell found there, so a raised cell is
        // picked where its top is seen rather than where the ray would meet height 0.
        HexCoordinates found = null;
        float y = 0f;
        for (int pass = 0; pass < 2; pass++)
        {
            float enter;
            if (!new Plane(Vector3.up, new Vector3(0f, y, 0f)).Raycast(ray, out enter))
            {
                break;
            }
            HexCoordinates place = HexCoordinates.FromPosition(ray.GetPoint(enter));
            int? height = terrain.TileHeight(place.X, place.Z);
            if (height == null)
            {
                break;
            }
            found = new HexCoordinates(place.X, place.Z, height.Value);
            y = height.Value * 0.5f;
        }
        return found;
    }
}
