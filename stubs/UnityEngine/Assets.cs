// Stand-in for the Unity engine: lights, animations, sounds, renderers, particles and blank assets.
// Sounds are not heard: each clip played is written to the log.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
    }

    public class Font : Object
    {
    }

    public class Material : Object
    {
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;

        /// <summary>
        /// Empty here, so nothing plays, while Unity starts the named animation.
        /// </summary>
        public void Play(string animation)
        {
        }

        public void Stop()
        {
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play()
        {
            Debug.Log("play " + clip);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            Debug.Log("play " + clip);
        }
    }

    public class Renderer : Component
    {
        public Material material;
        public bool enabled = true;
    }

    public class TrailRenderer : Renderer
    {
        public float time;
    }

    public class ParticleAnimator : Component
    {
        private Color[] _colors = new Color[5];

        public Color[] colorAnimation
        {
            get { return (Color[])_colors.Clone(); }
            set { _colors = value; }
        }
    }

    public class ParticleEmitter : Component
    {
        public bool emit;
    }
}
