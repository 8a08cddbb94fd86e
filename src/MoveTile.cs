/*
 * A UI element that carries the hex coordinates it marks.
 */
using UnityEngine;
using GameCommons;

public class MoveTile : UIThing {
    public HexCoordinates coordinates;
}
