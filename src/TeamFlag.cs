/*
 * Plain class with no members, and it is not a Unity component.
 */
using UnityEngine;
using UnityEngine.UI;



public class TeamFlag {
}
