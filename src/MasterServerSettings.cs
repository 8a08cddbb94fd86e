/*
 * Loads the server settings and the bad-word settings from their fixed paths in Awake.
 */
using UnityEngine;

public class MasterServerSettings : MonoBehaviour
{
	public ServerSettings serverSettings;
    public BadWordsSettings badWordsSettings;

    public void Awake()
    {
        serverSettings = ServerSettings.Load();
        badWordsSettings = BadWordsSettings.Load();
    }
}
