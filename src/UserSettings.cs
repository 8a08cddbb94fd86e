/*
 * Per-user settings stored as XML: key bindings, player name, log switches, sound levels and
 * gameplay options. Load copies a default file into place when the user file is missing,
 * deserializes it and applies the sound-default migration. Save writes the current values back as
 * indented XML. Fields absent from the file keep the initializers shown, because the serializer
 * only overwrites the elements it finds.
 */
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System;
using UnityEngine;

[Serializable]
[SerializeAll]
public class UserSettings : TyrantSerializable 
{
    /// <summary>
    /// The six movement keys have no initializer, so they stay KeyCode.None unless the file sets
    /// them.
    /// </summary>
    [Serializable]
    [SerializeAll]
    public class KeyMappings : TyrantSerializable
    {
        //movement shortcut keys
        public KeyCode moveNW;
        public KeyCode moveNE;
        public KeyCode moveW;
        public KeyCode moveE;
        public KeyCode moveSW;
        public KeyCode moveSE;
        //ability shortcut keys
        public KeyCode abilityOne = KeyCode.Alpha1;
        public KeyCode abilityTwo = KeyCode.Alpha2;
        public KeyCode abilityThree = KeyCode.Alpha3;
        public KeyCode abilityFour = KeyCode.Alpha4;
        public KeyCode ultimate = KeyCode.Alpha5;
        public KeyCode parry = KeyCode.Alpha6;
        //other shortcut keys
        public KeyCode skipTurn = KeyCode.Space;
        public KeyCode cancelPremove = KeyCode.C;
        public KeyCode centerCamera = KeyCode.G;
        public KeyCode switchNextUnit = KeyCode.S;
        public KeyCode switchUnitOne = KeyCode.F1;
        public KeyCode switchUnitTwo = KeyCode.F2;
        public KeyCode switchUnitThree = KeyCode.F3;
        public KeyCode switchUnitFour = KeyCode.F4;
        public KeyCode switchToActiveUnit = KeyCode.F;
        public KeyCode debugSwitchPlayer = KeyCode.P;
        public KeyCode debugLoadBattle = KeyCode.L;
        public KeyCode scorescreen = KeyCode.Tab;
    }

    public bool isInitialized;
    public KeyMappings keyMappings;
 
    public string playerName = "Guest";

    //debug settings
    public bool debugLogEnabled = true;
    public bool eventLogEnabled = true;
    public bool networkingLogEnabled = true;

    // 0.8f corresponds to the player's old stored sound settings, 0.1f is the new default
    public const float DEFAULT_SOUND_VOLUME = 0.1f;
    private const float FIRST_DEFAULT_SOUND_VOLUME = 0.8f;
    
    //sound settings
    public float soundVolume = DEFAULT_SOUND_VOLUME; //0.0 <= x <= 1.0
    public float menuSoundVolume = 0.7f;
    public bool onlyMyUnitsSounds = true;
    
    //gameplay settings
    public int combatNumberRoundingPlace;
    public bool autoSwitchUnits;
    public bool centerCameraOnSwitch;
    public bool showPreviewGhost;


    // This version is for defaults that don't conform neatly to the constructor rules.
    public int soundDefaultsVersion;
    private const int SOUND_DEFAULTS_VERSION = 1; 
    
    
    public static UserSettings Load()
    {
        return Load(DirectoryConstants.USER_SETTINGS_PATH);
    }
    
    public void Save()
    {
        Save(DirectoryConstants.USER_SETTINGS_PATH);
    }
    
    
    public static UserSettings Load(string path)
    {
        // Assume the settings is missing if the file doesn't exist, missing it means revert to default.
        if (!File.Exists(path))
        {
            // Taking the full path first means a bare file name still yields a directory to
            // create.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.Copy(DirectoryConstants.DEFAULT_USER_SETTINGS_PATH, path);
        }
        
        XmlSerializer serializer = new XmlSerializer(typeof(UserSettings));

        using (var reader = new FileStream(path, FileMode.Open, FileAccess.Read))
        {
            // Puts the default UserSettings defaults that don't work neatly in the constructor.
            var settings = serializer.Deserialize(reader) as UserSettings;
            settings.UpdateSoundDefaults();
            return settings;
        }
    }

    
    public void UpdateSoundDefaults()
    {
        // Runs once per file. Version 0 with soundVolume 0.8 becomes 0.1 at version 1. Version 0
        // with 0.5 keeps 0.5, and once saved at version 1, a later 0.8 is kept.
        if (soundDefaultsVersion < SOUND_DEFAULTS_VERSION)
        {
            if (Math.Abs(soundVolume - FIRST_DEFAULT_SOUND_VOLUME) < 0.001f)
                soundVolume = UserSettings.DEFAULT_SOUND_VOLUME;
            
            soundDefaultsVersion = SOUND_DEFAULTS_VERSION;
        }
    }
    

    public void Save(string path)
    {
        XmlWriterSettings xmlWriterSettings = new XmlWriterSettings()
        {
            Indent = true,
            OmitXmlDeclaration = true,
        };
        // XmlWriter.Create replaces any existing file at path.
        using (XmlWriter writer = XmlWriter.Create(path, xmlWriterSettings))
        {
            // GetType serializes the runtime type, so the extra fields of a subclass are written
            // too.
            XmlSerializer serializer = new XmlSerializer(this.GetType());
            XmlSerializerNamespaces nameSpace = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace keeps the serializer from adding xsi
            // and xsd namespace declarations to the root element.
            nameSpace.Add("", "");
            serializer.Serialize(writer, this, nameSpace);
        }
    }
}
