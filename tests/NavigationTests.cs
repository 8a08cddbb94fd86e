/*
 * Drives the lobby's buttons through the map editor, the demo battle and exit, and checks which
 * scene is active and which "Settings" and "Clients" objects exist after each click. Click invokes
 * a button's handler and then runs one frame so the scene change takes effect. Named gathers every
 * active object of a name, so the test can assert there is exactly one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The client's start and its moves between scenes.</summary>
public class NavigationTests
{
    static void Click(string path)
    {
        GameObject.Find(path).GetComponent<Button>().onClick.Invoke();
        TestWorld.Frames(1);
    }

    /// <summary>Every active object of that name (Find sees one at a time, so each found is renamed until none is left).</summary>
    static List<GameObject> Named(string name)
    {
        var found = new List<GameObject>();
        for (GameObject next = GameObject.Find(name); next != null; next = GameObject.Find(name))
        {
            found.Add(next);
            // An emptied name hides this object from the next Find, so the loop ends once every
            // match is collected.
            next.name = "";
        }
        // Names are restored so that later finds by path still work.
        found.ForEach(each => each.name = name);
        return found;
    }

    [Fact]
    public void ButtonsMoveBetweenScenesKeepingSettingsAndRenewingClients()
    {
        TestWorld.Fresh();
        TestWorld.Load("SALTMasterRoom");
        GameObject settings = Assert.Single(Named("Settings"));
        GameObject clients = GameObject.Find("Clients");

        Click("main canvas/main panel/map editor button");
        Assert.Equal("Map Editor", SceneManager.GetActiveScene().name);
        Assert.Same(settings, Assert.Single(Named("Settings")));

        Click("UIManager/UICanvas/Back");
        Assert.Equal("SALTMasterRoom", SceneManager.GetActiveScene().name);
        Assert.Same(settings, Assert.Single(Named("Settings")));
        // Unity's == reports a destroyed object as null, so the lobby's first Clients object was
        // replaced on return.
        Assert.True(clients == null);
        Assert.Same(Assert.Single(Named("Clients")), TyrantMatchMakingClient.instance.gameObject);

        Click("main canvas/main panel/demo button");
        Assert.Equal("ExampleBattle", SceneManager.GetActiveScene().name);
        GameObject demoSettings = Assert.Single(Named("Settings"));
        Assert.True(settings == null);

        Click("UIManager/UICanvas/Leave");
        Assert.Equal("SALTMasterRoom", SceneManager.GetActiveScene().name);
        Assert.True(demoSettings == null);
        Assert.Single(Named("Settings"));

        Click("main canvas/main panel/exit button");
        int frame = Time.frameCount;
        EngineLoop.Run(maxFrames: 10);
        // After exit, asking for up to 10 more frames must not advance the frame count.
        Assert.Equal(frame, Time.frameCount);
    }
}
