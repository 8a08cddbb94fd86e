/*
 * Lets the player reshape a hex map with the mouse and manage saved maps. While the pointer is off
 * this component's UI element, holding the left button raises hovered hexes by one step and
 * releasing the middle button lowers the hovered hex by one, each time recolouring the cell with
 * the picker's colour and refreshing the grid. Buttons save the grid under a typed name, list
 * saved maps for picking and loading, and rebuild the grid at the slider's size.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class MapEditor : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    private CUIColorPicker colorPicker;
    private Slider mapSizeSlider;

    private bool isHovering;
    /// <summary>
    /// Coordinates already edited during the current press, so holding the button over one hex
    /// changes it only once.
    /// </summary>
    private List<HexCoordinates> clickedCoords;

    private GameObject mapButtonPrefab;
    private GameObject loadMapContainer;
    private Text loadMapName;
    private string mapPathToLoad;

    private List<GameObject> loadMapEntries;

    private MasterSettings masterSettings;

    /// <summary>
    /// Every UI reference is found by its scene path, so moving or renaming those objects breaks
    /// these lookups; the load list is filled once here.
    /// </summary>
    private void Start() {
        masterSettings = GameObject.Find("Settings").GetComponent<MasterSettings>();
        loadMapEntries = new List<GameObject>();
        clickedCoords = new List<HexCoordinates>();
        isHovering = false;
        colorPicker = GameObject.Find("UIManager/UICanvas/MapEditor/CUIColorPicker").GetComponent<CUIColorPicker>();
        mapSizeSlider = GameObject.Find("UIManager/UICanvas/MapEditor/Map Size Slider").GetComponentInChildren<Slider>();
        mapButtonPrefab = Resources.Load("Prefab/SavedGameConfigurationButton") as GameObject;
        loadMapContainer = GameObject.Find("UIManager/UICanvas/MapEditor/MapList/Scroll View/Viewport/Content");
        loadMapName = GameObject.Find("UIManager/UICanvas/MapEditor/LoadMapName").GetComponent<Text>();
        RefreshMapList();
    }

    private void Update() {
        if(Input.GetKeyUp(masterSettings.userSettings.keyMappings.switchNextUnit)){
            LevelCameraManager._instance.target = HexGrid._instance.middleOfHexMap();
        }
        // Edits are suppressed while the pointer is over this UI element, so clicks on the editor
        // panel don't alter the hex beneath it.
        if (!isHovering) {
            if (Input.GetMouseButton(0)) {
                // alter position as we go
                HexCoordinates PositionCoordOld = CursorManager._instance.hexCoordinatePosition;
                // The hovered hex is raised only while its height is below MAX_MAP_HEIGHT.
                if (PositionCoordOld.Height < SettingsConstants.MAX_MAP_HEIGHT) {
                    if (!clickedCoords.Contains(PositionCoordOld)) {
                        HexGrid._instance.CreateCellFromHexCoordAndAddToCellList(new HexCoordinates(PositionCoordOld.X, PositionCoordOld.Z, PositionCoordOld.Height + 1), colorPicker.Color);
                        HexGrid._instance.Refresh();
                        clickedCoords.Add(PositionCoordOld);
                    }
                }
            } else if(Input.GetMouseButtonUp(2)) {
                HexCoordinates PositionCoordOld = CursorManager._instance.hexCoordinatePosition;
                if (!clickedCoords.Contains(PositionCoordOld)) {
                    HexGrid._instance.CreateCellFromHexCoordAndAddToCellList(new HexCoordinates(PositionCoordOld.X, PositionCoordOld.Z, PositionCoordOld.Height - 1), colorPicker.Color);
                    HexGrid._instance.Refresh();
                    clickedCoords.Add(PositionCoordOld);
                }
            } else {
                // Reached on frames with the left button up and no middle release; this ends the
                // press and lets the same hexes be edited again.
                clickedCoords.Clear();
            }
        }

    }

    public void SaveMap() {
        Text errText = GameObject.Find("UIManager/UICanvas/MapEditor/EnterMapName").GetComponent<Text>();
        InputField fileInput = GameObject.Find("UIManager/UICanvas/MapEditor/ExportInput").GetComponent<InputField>();

        // A blank or whitespace-only name is refused with a prompt, and nothing is written.
        if(fileInput.text.Trim().Length <= 0) {
            errText.text = "Enter Map Name";
            return;
        }
        errText.text = "";

        // Folders are made before the path is built; a failure while saving is logged and shown
        // rather than thrown, and the list is refreshed only after a successful save so the new
        // map appears.
        GameTypeLibrary.MakeFolders();
        String mapPath = MapLibrary.OwnPathFor(fileInput.text.Trim());
        try {
            HexGrid._instance.SaveMap(mapPath);
        } catch (Exception e) {
            Debug.LogWarning("couldn't save the map " + mapPath + ": " + e.Message);
            errText.text = "Couldn't save the map";
            return;
        }
        RefreshMapList();
    }

    /// <summary>
    /// Called from the list buttons; it only records the choice, which LoadMap reads later.
    /// </summary>
    public void SetMapToLoad(string label, string path) {
        loadMapName.text = label;
        mapPathToLoad = path;
    }

    public void RefreshMapList() {
        foreach (GameObject entry in loadMapEntries){
            // DestroyImmediate removes the old buttons at once, so they don't sit in the container
            // beside the rebuilt ones for the rest of the frame.
            GameObject.DestroyImmediate(entry);
        }
        loadMapEntries.Clear();


        foreach(MapLibrary.Entry map in MapLibrary.All()) {
            if(map.Usable) {
                GameObject newSavedGameEntry = GameObject.Instantiate(mapButtonPrefab, loadMapContainer.transform);
                newSavedGameEntry.GetComponentInChildren<Text>().text = map.Label;
                Button theButton = newSavedGameEntry.GetComponent<Button>();
                // Each listener captures its own entry, so every button selects the map it is
                // labelled with.
                MapLibrary.Entry picked = map;
                theButton.onClick.AddListener(delegate { SetMapToLoad(picked.Label, picked.Path); });
                loadMapEntries.Add(newSavedGameEntry);
            }
        }
    }

    public void LoadMap() {
        if (mapPathToLoad != null && mapPathToLoad != "") {
            HexGrid._instance.LoadMap(mapPathToLoad);
        }
    }

    // Let's delete all previous map and just create a new hexagon
    public void ClearButton() {
        // Read the current slider value first
        int mapSize = (int)mapSizeSlider.value;
        // The truncated slider value is stored before validation; if validation fails the method
        // returns and the grid is left untouched.
        masterSettings.gameSettings.mapSize = mapSize;
        // check for max and min map sizes
        if(!masterSettings.gameSettings.ValidateAgainstSettingsConstantsAndRefresh()) return;
         
        // Both cell sets are wiped before the base is rebuilt, and Refresh comes last so the
        // display shows the finished grid.
        HexGrid._instance.WipeBaseCells();
        HexGrid._instance.WipeCells();
        HexGrid._instance.CreateDefaultHexagonBase();
        HexGrid._instance.Refresh();
    }

    public void GenerateButton() {
        // Read the current slider value first
        int mapSize = (int)mapSizeSlider.value;
        masterSettings.gameSettings.mapSize = mapSize;
        // check for max and min map sizes
        if(!masterSettings.gameSettings.ValidateAgainstSettingsConstantsAndRefresh()) return;

        // Same sequence as ClearButton, plus filling the default hexagon grid onto the base before
        // the single Refresh.
        HexGrid._instance.WipeBaseCells();
        HexGrid._instance.WipeCells();
        HexGrid._instance.CreateDefaultHexagonBase();
        HexGrid._instance.CreateDefaultHexagonGrid();
        
        HexGrid._instance.Refresh();
    }

    public void OnPointerEnter(PointerEventData eventData) {
        isHovering = true;
    }

    public void OnPointerExit(PointerEventData eventData) {
        isHovering = false;
    }
}
