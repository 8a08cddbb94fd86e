/*
 * Drives the map editor scene through its panel's slider, buttons, fields and colour picker, and
 * through mouse presses aimed at cell tops with the main camera. The tests generate a grid, raise
 * and colour a cell, save it, clear the grid and load the map back. They also reject a blank name
 * and an out-of-range size, and check that the cursor decal lies on the ground. Each test opens a
 * fresh world and reloads the scene.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The map editor scene: generate, edit, save and load maps.</summary>
public class MapEditorTests
{
    const string Panel = "UIManager/UICanvas/MapEditor/";

    static void Open()
    {
        TestWorld.Fresh();
        TestWorld.Load("Map Editor");
    }

    static T Find<T>(string name)
    {
        // GetComponentInChildren checks the named object first and then its children, so a name
        // may point at a container.
        return GameObject.Find(Panel + name).GetComponentInChildren<T>();
    }

    static void Generate(int size)
    {
        Find<Slider>("Map Size Slider").value = size;
        Find<Button>("Generate").onClick.Invoke();
    }

    static int Height(int x, int z)
    {
        // Value throws when the terrain has no tile at that cell.
        return HexGrid._instance.terrain.TileHeight(x, z).Value;
    }

    /// <summary>One press of a mouse button with the pointer on the top of cell (x, z).</summary>
    static void Press(int button, int x, int z)
    {
        // The pointer goes to the screen point of the cell's top at its current height, so a
        // raised cell is still hit.
        Input.mousePosition = Camera.main.WorldToScreenPoint(HexCoordinates.ToWorldPosition(new HexCoordinates(x, z, Height(x, z))));
        Input.SetMouseButton(button, true);
        // The button is held for three frames and released for one, giving both the press and the
        // release frames to register.
        TestWorld.Frames(3);
        Input.SetMouseButton(button, false);
        TestWorld.Frames(1);
    }

    [Fact]
    public void GenerateRaiseSaveAndLoadAMap()
    {
        Open();
        Generate(3);
        // Size 3 gives a hexagon of radius 3: 1 + 3·3·4 = 37 cells.
        Assert.Equal(37, HexGrid._instance.map.cells.Count);

        // The colour is chosen before the presses, and the pressed cell still carries it after
        // saving and loading.
        Find<CUIColorPicker>("CUIColorPicker").Color = Color.red;
        Press(0, 1, -1);
        Press(0, 1, -1);
        // Two presses of button 0 and one of button 2 leave the cell at height 1.
        Press(2, 1, -1);
        Assert.Equal(1, Height(1, -1));

        Find<InputField>("ExportInput").text = "hill";
        Find<Button>("Save").onClick.Invoke();
        // The file lands in the editor's own folder, and a list entry named hill appears.
        Assert.True(File.Exists(MapLibrary.OwnPathFor("hill")));
        Button listed = Find<Button>("MapList/Scroll View/Viewport/Content");
        Assert.Equal("hill", listed.GetComponentInChildren<Text>().text);

        Find<Button>("Clear").onClick.Invoke();
        Assert.Empty(HexGrid._instance.map.cells);
        // After Clear, the terrain still answers for (1, -1), with height 0.
        Assert.Equal(0, Height(1, -1));

        // Clicking the entry selects it for Load, which restores all 37 cells with the height and
        // colour.
        listed.onClick.Invoke();
        Find<Button>("Load").onClick.Invoke();
        Assert.Equal(37, HexGrid._instance.map.cells.Count);
        HexCellData raised = HexGrid._instance.map.cells.Find(cell => cell.coordinates.X == 1 && cell.coordinates.Z == -1);
        Assert.Equal(1, raised.coordinates.Height);
        Assert.Equal(Color.red, raised.color);
    }

    [Fact]
    public void AnEmptyNameIsAskedForAndASizeOutOfBoundsLeavesTheGridAsItWas()
    {
        Open();
        Generate(3);
        // A name of only spaces counts as empty: the prompt is shown and the own folder is never
        // created.
        Find<InputField>("ExportInput").text = "  ";
        Find<Button>("Save").onClick.Invoke();
        Assert.Equal("Enter Map Name", Find<Text>("EnterMapName").text);
        Assert.False(Directory.Exists(MapLibrary.OwnFolder));

        // After a size one below the minimum, the grid still holds the 37 cells, even once Clear
        // is pressed.
        Generate(SettingsConstants.MIN_MAP_SIZE - 1);
        Find<Button>("Clear").onClick.Invoke();
        Assert.Equal(37, HexGrid._instance.map.cells.Count);
    }

    [Fact]
    public void TheCursorLiesOnTheHoveredCellRaisedOrNot()
    {
        Open();
        Generate(3);
        // One press makes (1, -1) the raised cell, compared below with the flat (-1, 1).
        Press(0, 1, -1);
        MeshFilter onGround = GameObject.Find("TileCursor (on ground)").GetComponent<MeshFilter>();
        foreach (HexCoordinates cell in new[] { new HexCoordinates(1, -1, 1), new HexCoordinates(-1, 1) })
        {
            Vector3 top = HexCoordinates.ToWorldPosition(cell);
            Input.mousePosition = Camera.main.WorldToScreenPoint(top);
            // One frame lets the cursor follow the pointer before its mesh is read.
            TestWorld.Frames(1);
            Assert.True(onGround.GetComponent<MeshRenderer>().enabled);
            // Laid on the ground around the cell's middle, which is on the cell's top.
            Vector3[] vertices = onGround.sharedMesh.vertices;
            // Every vertex sits the decal's lift above the ground beneath it, and one vertex sits
            // at the cell's top plus the lift.
            Assert.All(vertices, vertex => Assert.Equal(HexGrid._instance.GroundY(vertex, 0f) + GroundDecal.lift, vertex.y, 4));
            Assert.Contains(vertices, vertex => (vertex - top - Vector3.up * GroundDecal.lift).magnitude < 0.001f);
        }
    }
}
