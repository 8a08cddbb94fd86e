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
        if (ray.direction.y >= 0f)
        {
            return null;
        }
        // Walks down the ray from a level above the tallest cell the editor can make (MAX_MAP_HEIGHT)
        // to height 0, so the cell found is the first whose ground the ray passes below: the one
        // seen there, even behind a raised cell or on top of a tall one.
        float top = (SettingsConstants.MAX_MAP_HEIGHT + 1) * 0.5f;
        float end = ray.origin.y / -ray.direction.y;
        for (float distance = Mathf.Max(0f, (ray.origin.y - top) / -ray.direction.y); ; distance += 0.05f)
        {
            bool last = distance >= end;
            Vector3 point = ray.GetPoint(Mathf.Min(distance, end));
            HexCoordinates place = HexCoordinates.FromPosition(point);
            int? height = terrain.TileHeight(place.X, place.Z);
            // At height 0 the cell there is taken whatever its ground, so a lowered cell is found too.
            if (height != null && (last || terrain.GroundY(point, 0f) >= point.y))
            {
                return new HexCoordinates(place.X, place.Z, height.Value);
            }
            if (last)
            {
                return null;
            }
        }
    }
}
