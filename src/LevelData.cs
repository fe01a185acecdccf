/*
 * Loads a level definition XML from Resources and parses it into the starting resource, two lists
 * of notification ids, the names of additional scenes and the wave sets. ParseLevel must run
 * before the getters or the Post methods are used, since the fields stay unset until then. Parsed
 * containers are created once and cleared on each parse, so a new level replaces the previous
 * level's data rather than adding to it. Each wave set is also handed to the preloader, which is
 * cleared first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Velrivex.Xml;
using Common.Utils;
using Common.Notification;
using Game;
using Game.Level;

public class LevelData : MonoBehaviour
{
    private const string LEVEL_ELEMENT = "Level";
    private const string INITIAL_RESOURCE_ATTR = "initialResource";
    private const string ON_LOAD_ELEMENT = "OnLoad";
    private const string ON_START_ELEMENT = "OnStart";
    private const string NOTIFICATION_ELEMENT = "Notification";
    private const string ID_ATTR = "id";
    private const string ADDITIONAL_SCENES_ELEMENT = "AdditionalScenes";
    private const string SCENE_ELEMENT = "Scene";
    private const string NAME_ATTR = "name";
    private const string WAVES_ELEMENT = "Waves";
    private const string WAVESET_ELEMENT = "WaveSet";

    [SerializeField]
    private LevelPreloader preloader;
    [SerializeField]
    private TextAsset currentLevelFile = null;

    /// <summary>
    /// Scratch list used while parsing waves, emptied again after the immutable list is built.
    /// </summary>
    private List<WaveSet> waveSetParseList;
    private ImmutableList<WaveSet> waves;

    private int initialResource;
    private SimpleList<string> onLoadNotifications;
    private SimpleList<string> onStartNotifications;
    private List<string> additionalScenes;

    private void Awake() {
        Assertion.AssertNotNull(this.preloader);
    }

    public void ParseLevel(string levelName)
    {
        // Requesting the level already loaded returns without reparsing, so the parsed data stays
        // as it is; a different level first unloads the old asset.
        if (this.currentLevelFile != null) {
            if (this.currentLevelFile.name.Equals(levelName)) {
                return;
            }
            Resources.UnloadAsset(currentLevelFile);
            this.currentLevelFile = null;
        }

        // The asset path is built from the level name, e.g. "Level1" gives "Data/Levels/Level1";
        // Parse asserts the asset was found.
        this.currentLevelFile = (TextAsset)Resources.Load("Data/Levels/" + levelName, typeof(TextAsset));

        Parse();
    }

    private void Parse () {
        Assertion.AssertNotNull(this.currentLevelFile);

        AgXmlReader reader = new AgXmlReader();
        AgXmlNode rootNode = reader.Read(this.currentLevelFile.text);

        // Level element
        AgXmlNode levelNode = rootNode.FindFirstNodeInChildren(LEVEL_ELEMENT);

        // The starting resource is read as an int from the Level element found among the root's
        // children.
        this.initialResource = levelNode.GetAttributeAsInt(INITIAL_RESOURCE_ATTR);

        ParseOnLoadNotifications(levelNode);

        ParseOnStartNotifications(levelNode);

        ParseAdditionalScenes(levelNode);

        ParseWaves(levelNode);
    }

    private void ParseOnLoadNotifications(AgXmlNode levelNode) {
        if (onLoadNotifications == null) {
            onLoadNotifications = new SimpleList<string>();
        }
        ParseNotifications(levelNode, ON_LOAD_ELEMENT, onLoadNotifications);
    }

    private void ParseOnStartNotifications(AgXmlNode levelNode) {
        if (onStartNotifications == null) {
            onStartNotifications = new SimpleList<string>();
        }
        ParseNotifications(levelNode, ON_START_ELEMENT, onStartNotifications);
    }

    /// <summary>
    /// Only children tagged Notification contribute, each adding its id attribute in traversal
    /// order; a missing section leaves the list empty after the clear.
    /// </summary>
    private static void ParseNotifications(AgXmlNode parentNode, string notifNodeName, SimpleList<string> notifList) {
        // Clear previous parsed notifications
        notifList.Clear();

        AgXmlNode notifsNode = parentNode.FindFirstNodeInChildren(notifNodeName);
        if (notifsNode == null) {
            return;
        }

        notifsNode.TraverseChildren(delegate(AgXmlNode child) {
            if (child.TagName.Equals(NOTIFICATION_ELEMENT)) {
                notifList.Add(child.GetAttribute(ID_ATTR));
            }
        }
        );
    }

    private void ParseAdditionalScenes(AgXmlNode levelNode) {
        if (this.additionalScenes == null) {
            this.additionalScenes = new List<string>();
        }
        this.additionalScenes.Clear();

        AgXmlNode additionalScenesNode = levelNode.FindFirstNodeInChildren(ADDITIONAL_SCENES_ELEMENT);
        if (additionalScenesNode == null) {
            return;
        }

        // Only Scene children are kept, in document order; other tags are skipped.
        foreach (AgXmlNode child in additionalScenesNode.Children) {
            if (SCENE_ELEMENT.Equals(child.TagName)) {
                string sceneName = child.GetAttribute(NAME_ATTR);
                this.additionalScenes.Add(sceneName);
            }
        }
    }

    private void ParseWaves(AgXmlNode levelNode) {
        if (this.waveSetParseList == null) {
            this.waveSetParseList = new List<WaveSet>();
        }
        this.waveSetParseList.Clear();

        // The preloader is cleared here so it receives only the wave sets of this level, each
        // added as it is parsed.
        preloader.Clear();

        AgXmlNode waves = levelNode.FindFirstNodeInChildren(WAVES_ELEMENT);
        foreach (AgXmlNode waveSetNode in waves.Children) {
            if (!WAVESET_ELEMENT.Equals(waveSetNode.TagName)) {
                continue;
            }
            WaveSet waveSet = new WaveSet(waveSetNode);

            this.waveSetParseList.Add(waveSet);

            this.preloader.Add(waveSet);
        }

        // Wave sets keep the order of the WaveSet elements under Waves.
        this.waves = new ImmutableList<WaveSet>(this.waveSetParseList);

        this.waveSetParseList.Clear();
    }

    public ImmutableList<WaveSet> Waves {
        get {
            return this.waves;
        }
    }

    public int InitialResource {
        get {
            return this.initialResource;
        }
    }

    public IEnumerable<string> AdditionalScenes {
        get {
            return this.additionalScenes;
        }
    }

    /// <summary>
    /// Posts each on-load id in file order; valid only after a parse has created the list.
    /// </summary>
    public void PostOnLoadNotifications () {
        for (int i = 0; i < this.onLoadNotifications.Count; i++) {
            NotificationSystem.GetInstance().Post(this.onLoadNotifications[i]);
        }
    }

    public void PostOnStartNotifications () {
        for (int i = 0; i < this.onStartNotifications.Count; i++) {
            NotificationSystem.GetInstance().Post(this.onStartNotifications[i]);
        }
    }
}
