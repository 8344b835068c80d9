// Stand-in for Unity's UI and audio mixer (UnityEngine.UI, UnityEngine.Audio): texts, images,
// buttons and input fields that hold what the scripts set; the host taps a button through onClick.
using System;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        /// <summary>Host side: what the scene's OnClick calls.</summary>
        public Action onClick;
        public Image image => GetComponent<Image>();
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        public AudioMixerSnapshot(string name) { this.name = name; }
        public void TransitionTo(float timeToReach) { }
    }
}
