// Stand-in for 2D Toolkit (tk2d) sprites, text meshes and sprite animation: they keep the state the game sets
// (colour, sprite name, text, playing clip) and nothing is drawn.
using System;
using UnityEngine;

public class tk2dSpriteDefinition {
    public string name;
}

public class tk2dBaseSprite : Renderer {
    [SerializeField] private Color m_Color = Color.white;
    [SerializeField] private string m_SpriteName;

    public Color color { get { return m_Color; } set { m_Color = value; } }
    public tk2dSpriteDefinition CurrentSprite { get { return new tk2dSpriteDefinition { name = m_SpriteName }; } }

    public void SetSprite(string spriteName) { m_SpriteName = spriteName; }
}

public class tk2dSprite : tk2dBaseSprite {}

public class tk2dTextMesh : Renderer {
    [SerializeField] private string m_Text = "";
    [SerializeField] private Color m_Color = Color.white;
    [SerializeField] private int m_MaxChars = 16;

    public string text { get { return m_Text; } set { m_Text = value; } }
    public Color color { get { return m_Color; } set { m_Color = value; } }
    public int maxChars { get { return m_MaxChars; } set { m_MaxChars = value; } }

    public void SetText(string text) { m_Text = text; Commit(); }

    private string shown;

    // The text is "drawn" as a console line, when a commit changes it.
    public void Commit() {
        if (m_Text != shown) {
            shown = m_Text;
            Console.WriteLine("text " + name + " " + m_Text);
        }
    }
}

public class tk2dSpriteAnimationFrame {}

[Serializable]
public class tk2dSpriteAnimationClip {
    public enum WrapMode { Loop, LoopSection, Once, PingPong, RandomFrame, RandomLoop, Single }

    public string name;
    public float fps = 30;
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
    public WrapMode wrapMode = WrapMode.Loop;
}

/// <summary>A library of clips, looked up by name.</summary>
public class tk2dSpriteAnimation : UnityEngine.Object {
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

    public tk2dSpriteAnimationClip GetClipByName(string clipName) {
        return Array.Find(clips, c => c.name == clipName);
    }
}

/// <summary>Plays one clip at a time; a Once clip stops after its frames have played.</summary>
public class tk2dSpriteAnimator : MonoBehaviour {
    public static bool g_Paused;

    public tk2dSpriteAnimation Library;

    private tk2dSpriteAnimationClip current;
    private float clipTime;
    private bool paused;

    public tk2dSpriteAnimationClip CurrentClip { get { return current; } }

    public tk2dSpriteAnimationClip GetClipByName(string clipName) {
        return Library == null ? null : Library.GetClipByName(clipName);
    }

    public bool IsPlaying(tk2dSpriteAnimationClip clip) { return clip != null && current == clip; }

    public void Play(string clipName) { Play(GetClipByName(clipName)); }

    public void Play(tk2dSpriteAnimationClip clip) {
        current = clip;
        clipTime = 0;
        paused = false;
    }

    public void Stop() { current = null; }
    public void Pause() { paused = true; }
    public void Resume() { paused = false; }

    void Update() {
        if (current == null || paused || g_Paused) return;
        clipTime += Time.deltaTime;
        if (current.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && clipTime >= current.frames.Length / current.fps) {
            current = null;
        }
    }
}

public class tk2dSpriteCollectionData : UnityEngine.Object {}

public class tk2dStaticSpriteBatcher : MonoBehaviour {}
