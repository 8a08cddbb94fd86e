/*
 * Unity component with no members, so attaching it adds no behaviour.
 */
using GameCommons;
using UnityEngine;
using UnityEngine.UI;

public class GameRunnerManager : MonoBehaviour {
}
