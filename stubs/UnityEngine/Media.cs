// Stand-in for the Unity engine, which is not rebuilt here: nothing is drawn or heard. Renderers,
// sound, animation, UI, timelines and scenes keep what the scripts set so that it can be read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class Texture2D : Object { }
    public class AudioClip : Object { }

    public class Material : Object
    {
        public Color color = Color.white;

        public Material(Material source) { if (source != null) color = source.color; }
    }

    public class Renderer : Component
    {
        private Material instance;
        private Renderer instanceOwner;

        // Each renderer gets its own copy of the material the first time it asks for it.
        public Material material
        {
            get
            {
                if (instanceOwner != this) { instance = new Material(instance); instanceOwner = this; }
                return instance;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Animator : Behaviour
    {
        public readonly List<string> triggers = new List<string>();

        public void SetTrigger(string name) => triggers.Add(name);
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour { }

    public class Slider : Behaviour
    {
        private float current;
        public float minValue;
        public float maxValue = 1f;

        public float value { get => current; set => current = Mathf.Clamp(value, minValue, maxValue); }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
        public bool enableAutoSizing;
    }
}

namespace UnityEngine.Playables
{
    // Plays for `duration` seconds of game time, then raises `stopped`.
    public class PlayableDirector : Behaviour
    {
        public double duration;
        public double time;
        private bool playing;

        public event Action<PlayableDirector> stopped;

        public void Play() { time = 0; playing = true; }

        private void Update()
        {
            if (!playing) return;
            time += Time.deltaTime;
            if (time < duration) return;
            playing = false;
            stopped?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static Scene active;

        public static Scene GetActiveScene() => active;

        // Scenes are engine assets: loading one here only makes it the active one and removes the objects of the one before.
        public static void LoadScene(string sceneName)
        {
            Engine.Clear();
            active = new Scene { name = sceneName };
        }
    }
}
