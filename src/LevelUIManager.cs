using UnityEngine;

using UnityEngine.UI;

public class LevelUIManager : MonoBehaviour
{
    PlayerController levelManager;

    // Start is called before the first frame update
    void Start()
    {
		// Needs a scene object named LevelManager carrying a PlayerController.
		levelManager = GameObject.Find("LevelManager").GetComponent<PlayerController>();
    }
	public void RefreshTurnListPanel() {
	}
}
