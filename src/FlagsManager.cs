/*
 * Unity component whose Start and Update hooks are both empty.
 */
using UnityEngine;

public class FlagsManager : MonoBehaviour {
    void Start() {}

    void Update() {}
}
