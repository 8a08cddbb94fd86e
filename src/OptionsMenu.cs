/*
 * Builds the options popup at run time from clones of controls in the scene. Player, Battle,
 * Battle Logs and Sound go in a left column and key bindings in a right one, and each control
 * writes a UserSettings field and saves right away. Rebinding a key sets capturing. Update then
 * polls the keyboard each frame until a key arrives, and Bind writes it through reflection on the
 * KeyMappings fields, swapping with any row that already uses that key. The static instance and
 * escapeTakenFrame let other code ask TakesEscape whether Escape belongs to this menu during the
 * current frame. Build has to run before anything else, because it supplies userSettings.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings and options. Every control here is a clone of something the menu
/// scene already has: the exit button, a slider row, a toggle and the name
/// input on Create.
/// </summary>
public class OptionsMenu : MonoBehaviour
{
    /// <summary>
    /// Set only by Build.
    /// </summary>
    private UserSettings userSettings;
    /// <summary>
    /// Can be null, and ChangeName checks for that before refreshing the lobby's player name.
    /// </summary>
    private MainLobbyManager lobby;
    /// <summary>
    /// The minimum length of the trimmed name in ChangeName.
    /// </summary>
    private int nameMinChars;
    private InputField nameField;
    private Text nameMessage;
    /// <summary>
    /// The row that is waiting for a key press, or null. While it is set, Update polls keys and
    /// ShowKeys shows the "Press a key..." prompt on that row.
    /// </summary>
    private KeyRow capturing;

    /// <summary>
    /// The menu from the most recent Build.
    /// </summary>
    private static OptionsMenu instance;
    /// <summary>
    /// The frame in which Update used Escape to cancel a capture. It starts at -1, which
    /// Time.frameCount never equals.
    /// </summary>
    private static int escapeTakenFrame = -1;
    /// <summary>
    /// True while a capture is running, or during the same frame in which Escape cancelled one, so
    /// other Escape handlers that check this in that frame can skip it.
    /// </summary>
    public static bool TakesEscape =>
        instance != null && instance.capturing != null ||
        escapeTakenFrame == Time.frameCount;

    /// <summary>
    /// Pairs a KeyMappings field, found by name, with the Text on its button.
    /// </summary>
    private class KeyRow
    {
        public FieldInfo field;
        public Text keyText;
    }
    private readonly List<KeyRow> keyRows = new List<KeyRow>();

    private const float WIDTH = 900f;
    private const float HEIGHT = 640f;
    /// <summary>
    /// Both the height of a row and the vertical step between toggle and key rows.
    /// </summary>
    private const float ROW = 26f;

    /// <summary>
    /// TEXT is the dark grey used for labels, and VALUE is the green used for slider readouts.
    /// </summary>
    private static readonly Color TEXT = new Color(0.196f, 0.196f, 0.196f, 1f);
    private static readonly Color VALUE = new Color(0.1f, 0.45f, 0.1f, 1f);

    // KeyMappings field names and the labels shown beside them.
    private static readonly string[][] KEYS =
    {
        new[] { "abilityOne", "Ability 1" }, new[] { "abilityTwo", "Ability 2" },
        new[] { "abilityThree", "Ability 3" }, new[] { "abilityFour", "Ability 4" },
        new[] { "ultimate", "Ultimate" }, new[] { "parry", "Parry" },
        new[] { "skipTurn", "Skip Turn" }, new[] { "cancelPremove", "Cancel Pre-move" },
        new[] { "switchNextUnit", "Next Unit" },
        new[] { "switchToActiveUnit", "Unit Whose Turn It Is" },
        new[] { "switchUnitOne", "Unit 1" }, new[] { "switchUnitTwo", "Unit 2" },
        new[] { "switchUnitThree", "Unit 3" }, new[] { "switchUnitFour", "Unit 4" },
        new[] { "centerCamera", "Center Camera" }, new[] { "scorescreen", "Scoreboard (hold)" },
    };

    public static OptionsMenu Build(RectTransform popup, Transform createPanel,
        UserSettings userSettings, MainLobbyManager lobby, int nameMinChars)
    {
        // Layout reads userSettings, so the fields are set before it runs.
        var menu = popup.gameObject.AddComponent<OptionsMenu>();
        menu.userSettings = userSettings;
        menu.lobby = lobby;
        menu.nameMinChars = nameMinChars;
        menu.Layout(popup, createPanel);
        instance = menu;
        return menu;
    }

    /// <summary>
    /// Positions are offsets from the popup's top-left corner, and y grows more negative going
    /// down. In the Player section, for example, the header is at -64, the name row at -100 and the
    /// message at -128.
    /// </summary>
    private void Layout(RectTransform popup, Transform createPanel)
    {
        popup.sizeDelta = new Vector2(WIDTH, HEIGHT);
        popup.anchoredPosition = Vector2.zero;

        // The close button goes to the top-right corner and the exit button,
        // which every other button here is cloned from, to the bottom-right.
        var close = popup.Find("close button");
        if (close != null) Pin((RectTransform)close, new Vector2(1f, 1f), new Vector2(-34f, -34f));
        // The exit button has to exist, whereas the close button is optional.
        var exitButton = popup.Find("exit button").GetComponent<Button>();
        Pin((RectTransform)exitButton.transform, new Vector2(1f, 0f), new Vector2(-48f, 32f));

        // The create panel must have children with these exact names and paths.
        var header = createPanel.Find("SettingsHeader").GetComponent<Text>();
        var label = createPanel.Find("GameNameText").GetComponent<Text>();
        var toggle = createPanel.Find("FogOfWar").GetComponent<Toggle>();
        var sliderRow = createPanel.Find("MapSize").gameObject;
        var nameInput = createPanel.Find("Changeable/GameNameInputField").GetComponent<InputField>();

        AddText(header, popup, "Options", 24f, -16f, 300f, 30f);

        // --- Player ---
        float left = 24f;
        float y = -64f;
        AddText(header, popup, "Player", left, y, 300f, 28f);
        y -= 36f;
        AddText(label, popup, "Name", left, y, 120f, ROW);
        nameField = Clone(nameInput, popup);
        Place((RectTransform)nameField.transform, left + 130f, y, 180f, ROW);
        nameField.characterLimit = 16;
        nameField.text = userSettings.playerName;
        var change = Clone(exitButton, popup);
        Place((RectTransform)change.transform, left + 320f, y, 80f, ROW);
        SetButton(change, "Change", ChangeName);
        change.name = "change name button";
        y -= 28f;
        // Starts out empty. ChangeName and Save show their results here.
        nameMessage = AddText(label, popup, "", left, y, 400f, 20f);
        nameMessage.fontSize = 12;

        // --- Battle ---
        y -= 36f;
        AddText(header, popup, "Battle", left, y, 300f, 28f);
        y -= 36f;
        AddToggle(toggle, popup, "Switch to the next unit after each order", left, y, userSettings.autoSwitchUnits,
            on => userSettings.autoSwitchUnits = on);
        y -= ROW;
        AddToggle(toggle, popup, "Center the camera on the unit you switch to", left, y, userSettings.centerCameraOnSwitch,
            on => userSettings.centerCameraOnSwitch = on);
        y -= ROW;
        AddToggle(toggle, popup, "Show a ghost where a pre-move leaves the unit", left, y, userSettings.showPreviewGhost,
            on => userSettings.showPreviewGhost = on);
        y -= 30f;
        // Allows zero to three decimal places.
        AddSliderRow(sliderRow, popup, "Damage Number Decimals", left, y, 0, 3,
            userSettings.combatNumberRoundingPlace, v => userSettings.combatNumberRoundingPlace = v);

        // --- Battle Logs ---
        y -= 48f;
        AddText(header, popup, "Battle Logs", left, y, 300f, 28f);
        y -= 36f;
        AddToggle(toggle, popup, "Debug Log", left, y, userSettings.debugLogEnabled,
            on => userSettings.debugLogEnabled = on);
        y -= ROW;
        AddToggle(toggle, popup, "Event Log", left, y, userSettings.eventLogEnabled,
            on => userSettings.eventLogEnabled = on);
        y -= ROW;
        AddToggle(toggle, popup, "Networking Log", left, y, userSettings.networkingLogEnabled,
            on => userSettings.networkingLogEnabled = on);
        y -= ROW;
        AddText(label, popup, "Written to game_logs each battle, and sent when you send a battle's logs.",
            left, y, 420f, 20f).fontSize = 12;

        // --- Sound ---
        y -= 32f;
        AddText(header, popup, "Sound", left, y, 300f, 28f);
        y -= 36f;
        // Volume is stored from 0 to 1, and the slider works in tenths. A stored 0.7 shows as
        // track position 7 with a readout of "70%", and moving the slider to 4 stores 0.4.
        AddSliderRow(sliderRow, popup, "Sound Volume", left, y, 0, 10,
            Mathf.RoundToInt(userSettings.soundVolume * 10), v =>
            {
                userSettings.soundVolume = v / 10f;
                // Moving the slider tests it.
                SoundPlayer.Play("battle/hit", 1f, 1f);
            }, Percent);
        y -= 30f;
        AddSliderRow(sliderRow, popup, "Menu Sounds", left, y, 0, 10,
            Mathf.RoundToInt(userSettings.menuSoundVolume * 10), v =>
            {
                userSettings.menuSoundVolume = v / 10f;
                UiSounds.Confirm();
            }, Percent);
        y -= 28f;
        AddToggle(toggle, popup, "Only my units' sounds: their attacks, hits on them",
            left, y, userSettings.onlyMyUnitsSounds,
            on => userSettings.onlyMyUnitsSounds = on);

        // --- Keys ---
        float right = 490f;
        // The key column starts back at -64, so its header lines up with Player.
        y = -64f;
        AddText(header, popup, "Keys", right, y, 300f, 28f);
        y -= 36f;
        foreach (var row in KEYS)
        {
            // Each name in KEYS has to match a public field on KeyMappings, because GetField looks
            // it up by name.
            var keyRow = new KeyRow { field = typeof(UserSettings.KeyMappings).GetField(row[0]) };
            AddText(label, popup, row[1], right, y, 200f, ROW);
            var keyButton = Clone(exitButton, popup);
            keyButton.name = row[0] + " key";
            Place((RectTransform)keyButton.transform, right + 210f, y, 150f, 24f);
            keyRow.keyText = keyButton.GetComponentInChildren<Text>();
            // keyRow is declared inside the loop, so each button's closure captures its own row.
            SetButton(keyButton, "", () => StartCapture(keyRow));
            keyRows.Add(keyRow);
            y -= ROW;
        }
        y -= 8f;
        // The defaults button goes under the last key row, with the hint one row below it.
        var defaults = Clone(exitButton, popup);
        Place((RectTransform)defaults.transform, right + 210f, y, 150f, ROW);
        SetButton(defaults, "Default Keys", DefaultKeys);
        defaults.name = "default keys button";
        AddText(label, popup, "Click a key, then press the new one. Esc cancels.",
            right, y - ROW - 6f, 380f, 20f).fontSize = 12;

        // Runs after every row exists, so each key button gets its label.
        ShowKeys();
    }

    /// <summary>
    /// Closing the popup in the middle of a capture cancels it, so TakesEscape stops reporting true
    /// and the prompt goes back to the key name.
    /// </summary>
    private void OnDisable()
    {
        if (capturing != null)
        {
            capturing = null;
            ShowKeys();
        }
    }

    private void Update()
    {
        if (capturing == null) return;
        // Esc cancels. The left and right mouse buttons cancel too and are
        // never bound.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Records the frame so that TakesEscape also covers the Escape press that ended the
            // capture.
            escapeTakenFrame = Time.frameCount;
            capturing = null;
            ShowKeys();
            return;
        }
        if (Input.GetKeyDown(KeyCode.Mouse0) || Input.GetKeyDown(KeyCode.Mouse1))
        {
            capturing = null;
            ShowKeys();
            return;
        }

        // The first pressed key in enum order is bound, and the method returns right away.
        foreach (KeyCode key in BindableKeys())
        {
            if (Input.GetKeyDown(key)) { Bind(capturing, key); return; }
        }
    }

    // Enum.GetValues allocates, and capture runs every frame while a key is
    // being picked.
    private static KeyCode[] bindableKeys;
    /// <summary>
    /// Builds the array once. It holds every KeyCode except None, Escape, the left and right mouse
    /// buttons and all values from JoystickButton0 upward.
    /// </summary>
    private static KeyCode[] BindableKeys()
    {
        if (bindableKeys == null)
        {
            var keys = new List<KeyCode>();
            foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
            {
                if (key == KeyCode.None || key == KeyCode.Escape
                    || key == KeyCode.Mouse0 || key == KeyCode.Mouse1
                    || key >= KeyCode.JoystickButton0) continue;
                keys.Add(key);
            }
            bindableKeys = keys.ToArray();
        }
        return bindableKeys;
    }

    private void StartCapture(KeyRow row)
    {
        capturing = row;
        // Refreshes the labels so this row shows "Press a key..." and any earlier prompt is
        // cleared.
        ShowKeys();
    }

    /// <summary>
    /// Assigning a key that is already in use swaps the two, so a key maps to
    /// exactly one action and conflicting bindings can't come up.
    /// </summary>
    public void Bind(string field, KeyCode key) =>
        Bind(keyRows.Find(row => row.field.Name == field), key);

    /// <summary>
    /// For example, with abilityOne on Q and abilityTwo on W, binding W to abilityOne first moves
    /// abilityTwo to Q and then sets abilityOne to W. Binding a row to the key it already has
    /// changes nothing, because the row itself is skipped.
    /// </summary>
    private void Bind(KeyRow row, KeyCode key)
    {
        var mappings = userSettings.keyMappings;
        var previous = (KeyCode)row.field.GetValue(mappings);
        foreach (var other in keyRows)
        {
            if (other != row && (KeyCode)other.field.GetValue(mappings) == key)
                other.field.SetValue(mappings, previous);
        }
        row.field.SetValue(mappings, key);
        capturing = null;
        Save();
        ShowKeys();
    }

    /// <summary>
    /// Copies only the KeyMappings fields listed in KEYS from the default settings file. Every
    /// other setting stays as it is.
    /// </summary>
    public void DefaultKeys()
    {
        var defaults = UserSettings.Load(DirectoryConstants.DEFAULT_USER_SETTINGS_PATH);
        foreach (var row in keyRows)
            row.field.SetValue(userSettings.keyMappings, row.field.GetValue(defaults.keyMappings));
        capturing = null;
        Save();
        ShowKeys();
    }

    private void ShowKeys()
    {
        foreach (var row in keyRows)
        {
            row.keyText.text = row == capturing ? "Press a key..."
                : KeyName((KeyCode)row.field.GetValue(userSettings.keyMappings));
        }
    }

    /// <summary>Readable names for digits, keypad digits, extra mouse buttons and Enter.</summary>
    public static string KeyName(KeyCode key)
    {
        if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9) return ((int)key - (int)KeyCode.Alpha0).ToString();
        if (key >= KeyCode.Keypad0 && key <= KeyCode.Keypad9) return "Keypad " + ((int)key - (int)KeyCode.Keypad0);
        if (key == KeyCode.Mouse2) return "Middle Mouse";
        if (key >= KeyCode.Mouse3 && key <= KeyCode.Mouse6) return "Mouse " + ((int)key - (int)KeyCode.Mouse0 + 1);
        if (key == KeyCode.Return) return "Enter";
        return key.ToString();
    }

    /// <summary>
    /// Trims the name and checks the length before cleaning it. The cleaned text is written back
    /// into the field. An unchanged name just clears the message, and a new one is saved and pushed
    /// to the lobby.
    /// </summary>
    public void ChangeName()
    {
        string typed = nameField.text.Trim();
        if (typed.Length < nameMinChars)
        {
            nameMessage.text = "Please enter at least " + nameMinChars + " characters.";
            return;
        }
        typed = TextValidator.CleanUpText(typed);
        nameField.text = typed;
        if (typed == userSettings.playerName)
        {
            nameMessage.text = "";
            return;
        }
        userSettings.playerName = typed;
        Save();
        if (lobby != null) lobby.ShowPlayerName();
        nameMessage.text = "Saved. Lobbies and games use it now; chat after a restart.";
    }

    /// <summary>
    /// Any exception from writing is caught, logged and shown under the name, so a failed save
    /// never escapes a control's callback.
    /// </summary>
    private void Save()
    {
        try { userSettings.Save(); }
        catch (Exception e)
        {
            Debug.LogWarning("couldn't save the options: " + e.Message);
            if (nameMessage != null) nameMessage.text = "Couldn't save settings.xml: " + e.Message;
        }
    }

    /// <summary>Put a cloned row at (x, y) from the popup's top-left corner.</summary>
    private static void Place(RectTransform rect, float x, float y, float width, float height)
    {
        // The pivot is also set to the top-left, so (x, y) is the clone's own top-left corner.
        rect.anchorMin = rect.anchorMax = new Vector2(0f, 1f);
        rect.pivot = new Vector2(0f, 1f);
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(width, height);
    }

    /// <summary>Put a clone at one of the parent's corners instead.</summary>
    private static void Pin(RectTransform rect, Vector2 corner, Vector2 position)
    {
        rect.anchorMin = rect.anchorMax = corner;
        rect.anchoredPosition = position;
    }

    private static T Clone<T>(T template, Transform parent) where T : Component
    {
        // The copy is activated, so clones show up even when the template object is inactive.
        var copy = Instantiate(template.gameObject, parent);
        copy.SetActive(true);
        return copy.GetComponent<T>();
    }

    private static Text AddText(Text template, Transform parent, string text, float x, float y, float width, float height)
    {
        var label = Clone(template, parent);
        // The object is named after its text, so an empty label also gets an empty name.
        label.name = text;
        label.text = text;
        label.color = TEXT;
        label.alignment = TextAnchor.MiddleLeft;
        label.horizontalOverflow = HorizontalWrapMode.Wrap;
        Place(label.rectTransform, x, y, width, height);
        return label;
    }

    private static void SetButton(Button button, string text, UnityEngine.Events.UnityAction onClick)
    {
        // A fresh event drops whatever listeners the cloned template carried, so the clone runs
        // only onClick.
        button.onClick = new Button.ButtonClickedEvent();
        button.onClick.AddListener(onClick);
        button.GetComponentInChildren<Text>().text = text;
    }

    private void AddToggle(Toggle template, Transform parent, string text, float x, float y, bool value, Action<bool> set)
    {
        var toggle = Clone(template, parent);
        toggle.name = text;
        Place((RectTransform)toggle.transform, x, y, 360f, 21f);
        // The checkbox moves to the right of the label.
        var box = (RectTransform)toggle.transform.Find("Background");
        box.anchoredPosition = new Vector2(381f, box.anchoredPosition.y);
        var caption = toggle.GetComponentInChildren<Text>();
        caption.text = text;
        caption.color = TEXT;
        // The event is replaced before isOn is set, so the starting value does not call set or
        // Save. The listener is only added afterwards.
        toggle.onValueChanged = new Toggle.ToggleEvent();
        toggle.isOn = value;
        toggle.onValueChanged.AddListener(on => { set(on); Save(); });
    }

    /// <summary>
    /// Turns a value in tenths into a percentage: 0 gives "0%" and 10 gives "100%".
    /// </summary>
    private static string Percent(float tenths)
    {
        return (tenths * 10f).ToString("0") + "%";
    }

    private void AddSliderRow(GameObject template, Transform parent, string text, float x, float y,
        int min, int max, int value, Action<int> set, Func<float, string> format = null)
    {
        var row = Instantiate(template, parent);
        row.name = text;
        // The stock rows carry components that rewrite the readout every frame.
        foreach (var watchdog in new MonoBehaviour[] {
            row.GetComponent<SliderPanel>(), row.GetComponent<SliderPanelTenths>() })
        {
            // Disabling the component stops its Update before the deferred Destroy removes it, so
            // it cannot overwrite the formatted readout.
            if (watchdog != null) { watchdog.enabled = false; Destroy(watchdog); }
        }
        Place((RectTransform)row.transform, x, y, 400f, ROW);

        var label = row.transform.Find("Text").GetComponent<Text>();
        label.text = text;
        label.color = TEXT;
        label.alignment = TextAnchor.MiddleLeft;
        // The label sits at the row's own top-left corner, and the slider and readout follow at x
        // 210 and 350.
        Place(label.rectTransform, 0f, 0f, 200f, ROW);

        var slider = row.transform.Find("Slider").GetComponent<Slider>();
        Place((RectTransform)slider.transform, 210f, -5f, 130f, 15f);
        var readout = row.transform.Find("SliderText").GetComponent<Text>();
        readout.color = VALUE;
        Place(readout.rectTransform, 350f, 0f, 40f, ROW);
        // Clearing the template's listeners comes first. SteppedSlider then adds its readout
        // listener, and the starting value is set before the save listener exists, so opening the
        // menu writes nothing.
        slider.onValueChanged = new Slider.SliderEvent();
        SteppedSlider.On(row, slider, readout, min, max, 1f, format ?? (v => v.ToString("0")))
            .Value = value;
        // Rounding keeps the stored value a whole number of slider steps.
        slider.onValueChanged.AddListener(v => { set(Mathf.RoundToInt(v)); Save(); });
    }
}
