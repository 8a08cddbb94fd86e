/*
 * Keeps the GameObject that carries this component alive when a new scene loads.
 */
using UnityEngine;

public class PersistentData : MonoBehaviour {

	// Use this for initialization
	void Awake () {

        DontDestroyOnLoad(this.transform.gameObject);
	}
	
	void Start () {
		
	}
    void Update () {
		
	}
}
