/*
 * Board cell component. It keeps its coordinates and colour in a HexCellData created in Awake and
 * stores neighbours in an array indexed by HexDirection. It classifies the edge toward a neighbour
 * from the two cells' heights through HexMetrics.
 */
using UnityEngine;

public class HexCell : MonoBehaviour
{
    public HexCellData hexCellData;        
    [SerializeField]
    public HexCell[] neighbors;
    
    void Awake()
    {
        // The coordinates and color properties go through this object, so it has to exist before
        // they are used.
        hexCellData = new HexCellData();
    }
    
    public HexCoordinates coordinates
    {
        get
        {
            return hexCellData.coordinates;
        }
        set
        {
            hexCellData.coordinates = value;
        }
    }

    public Color color
    {
        get
        {
            return hexCellData.color;
        }
        set
        {
            hexCellData.color = value;
        }
    }

    public HexCell GetNeighbor(HexDirection direction)
    {
        // The array must have a slot for every HexDirection value that is passed in.
        return neighbors[(int)direction];
    }
    
    public void SetNeighbor(HexDirection direction, HexCell cell)
    {
        neighbors[(int)direction] = cell;
    }

    public HexEdgeType GetEdgeType(HexDirection direction)
    {
        // A missing neighbour, such as at the board's rim, counts as a flat edge.
        if (neighbors[(int)direction] == null)
        {
            return HexEdgeType.FLAT;
        }
		
        return HexMetrics.GetEdgeType(hexCellData.coordinates.Height,
	        neighbors[(int) direction].hexCellData.coordinates.Height);
    }

    /// <summary>Edge type between this cell and another one.</summary>
    public HexEdgeType GetEdgeType(HexCell otherCell)
    {
		// A null cell also counts as a flat edge, matching the direction overload.
		if (otherCell == null)
		{
			return HexEdgeType.FLAT;
		}            
        return HexMetrics.GetEdgeType(hexCellData.coordinates.Height, otherCell.hexCellData.coordinates.Height);
    }
}
