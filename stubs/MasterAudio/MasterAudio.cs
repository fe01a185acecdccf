// Stand-in for the MasterAudio plugin's playlists: nothing is heard. Each playlist controller records the clip it
// plays and its volume, and every change is printed, so a run shows the music.
using System.Collections.Generic;
using UnityEngine;

/// <summary>The playlists and the static music calls the game makes.</summary>
public class MasterAudio : MonoBehaviour {
    [SerializeField] private List<Playlist> musicPlaylists = new List<Playlist>();

    private static MasterAudio instance;
    private static float playlistMasterVolume = 1;

    [System.Serializable]
    public class Playlist {
        public string playlistName;
        public List<MusicSetting> MusicSettings = new List<MusicSetting>();
    }

    [System.Serializable]
    public class MusicSetting {
        public AudioClip clip;
    }

    private void Awake() {
        instance = this;
        playlistMasterVolume = 1;
    }

    public static float PlaylistMasterVolume {
        get { return playlistMasterVolume; }
        set {
            if (playlistMasterVolume != value && (value == 0 || value == 1)) {
                Debug.Log("music master volume " + value);
            }
            playlistMasterVolume = value;
        }
    }

    public static Playlist GrabPlaylist(string playlistName) {
        return instance.musicPlaylists.Find(p => p.playlistName == playlistName);
    }

    public static void StopAllPlaylists() {
        foreach (PlaylistController controller in PlaylistController.Instances) {
            controller.Stop();
        }
    }

    public static void StopPlaylist(string controllerName) {
        PlaylistController.InstanceByName(controllerName).Stop();
    }

    public static void TriggerRandomPlaylistClip(string controllerName) {
        PlaylistController controller = PlaylistController.InstanceByName(controllerName);
        List<MusicSetting> songs = GrabPlaylist(controller.PlaylistName).MusicSettings;
        controller.Play(songs[Random.Range(0, songs.Count)].clip);
    }
}

/// <summary>A music player named by its object; it plays clips of one playlist at playlistVolume.</summary>
public class PlaylistController : MonoBehaviour {
    internal static readonly List<PlaylistController> Instances = new List<PlaylistController>();

    public float playlistVolume = 1;
    [SerializeField] private string startPlaylistName;

    public string PlaylistName { get { return startPlaylistName; } }

    // The clip playing now, or null.
    public AudioClip CurrentClip { get; private set; }

    public static PlaylistController InstanceByName(string playlistControllerName) {
        Instances.RemoveAll(c => c == null);
        return Instances.Find(c => c.name == playlistControllerName);
    }

    private void Awake() {
        Instances.Add(this);
    }

    internal void Play(AudioClip clip) {
        CurrentClip = clip;
        Debug.Log("music " + name + " plays " + clip.name + " at volume " + playlistVolume * MasterAudio.PlaylistMasterVolume);
    }

    internal void Stop() {
        CurrentClip = null;
    }
}
