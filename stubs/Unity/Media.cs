// Stand-in for the Unity engine (not Unity): sound and UI pieces. Nothing is heard or drawn; playing a
// sound prints its clip's name.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public class Sprite : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1f;
        public float minDistance;
        public float maxDistance;
        public bool loop;

        public void Play() => Debug.Log("Playing " + clip);
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public Sprite sprite;
    }
}
