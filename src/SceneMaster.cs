/*
 * Switches between the game's scenes by name. Each public GoTo method runs PreTransition first,
 * then destroys any named objects that must not reach the next scene, then loads that scene.
 * PreTransition removes "Settings" whenever the scene being left is ExampleBattle.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


//removing unused objects
public class SceneMaster
{
    public static void GoToMasterRoom()
    {
        PreTransition();
        // DestroyImmediate removes "Clients" right away, before LoadScene replaces the current
        // scene.
        GameObject.DestroyImmediate(GameObject.Find("Clients"));
        SceneManager.LoadScene("SALTMasterRoom");
    }

    public static void GoToDemo()
    {
        PreTransition();
        // Unlike GoToMasterRoom, the demo also drops "Settings", whatever scene is being left.
        GameObject.DestroyImmediate(GameObject.Find("Settings"));
        GameObject.DestroyImmediate(GameObject.Find("Clients"));
        SceneManager.LoadScene("ExampleBattle");
    }

    public static void GoToBattle()
    {
        PreTransition();
        SceneManager.LoadScene("Battle");
    }

    public static void GoToMapEditor()
    {
        PreTransition();
        SceneManager.LoadScene("Map Editor");
    }

    public static void GoToGameRunner()
    {
        PreTransition();
        SceneManager.LoadScene("GameRunner");
    }

    static void PreTransition()
    {
        // The name is compared case-sensitively, so only a scene named exactly "ExampleBattle"
        // triggers the removal.
        if (SceneManager.GetActiveScene().name.Equals("ExampleBattle"))
        {
            GameObject.DestroyImmediate(GameObject.Find("Settings"));
        }
    }

    public static void Exit()
    {
        Debug.Log("exiting");
        // Application.Quit has no effect while running inside the Unity editor, so only the log
        // line shows there.
        Application.Quit();
    }
    
}
