// Stand-in of the Unity engine, written for this project from what src/ calls; not Unity's code.
// Sound without output, an animator without a state machine, sprites without rendering.

namespace UnityEngine {

    public class AudioClip : Object {
        public float length { get; set; }
    }

    public enum AudioRolloffMode { Custom }

    // Plays its clip from time; time advances by pitch, and playing stops at the clip's end.
    public class AudioSource : Behaviour {
        AudioClip playing;
        public float volume = 1, pitch = 1, time, spatialBlend, dopplerLevel;
        public AudioRolloffMode rolloffMode;
        public bool isPlaying { get; private set; }

        public AudioClip clip {
            get => playing;
            set {
                playing = value;
                time = 0;
                isPlaying = false;
            }
        }

        public void Play() => isPlaying = clip;

        internal void advance() {
            if (!isPlaying) {
                return;
            }
            time += Time.deltaTime * pitch;
            if (time >= clip.length) {
                time = 0;
                isPlaying = false;
            }
        }
    }

    public class AnimationEvent {
        public string functionName;
    }

    public class AnimationClip : Object {
        public float length { get; set; }

        // No clip plays, so its events are never sent.
        public void AddEvent(AnimationEvent evt) { }
    }

    public class RuntimeAnimatorController : Object {
        public AnimationClip[] animationClips;
    }

    public struct AnimatorStateInfo {
        internal AnimationClip clip;

        public float length => clip.length;
        public bool IsName(string name) => clip.name == name;
    }

    // Keeps the last trigger; its state is always its controller's first clip.
    public class Animator : Behaviour {
        public float speed = 1;
        public RuntimeAnimatorController runtimeAnimatorController;
        public string lastTrigger;

        public void SetTrigger(string name) => lastTrigger = name;
        public void SetFloat(string name, float value) { }
        public void SetBool(string name, bool value) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { clip = runtimeAnimatorController.animationClips[0] };
    }

    public class Sprite : Object { }

    public class Material {
        public Color color = Color.white;
    }

    // Its bounds come from a size, the position and the absolute value of the scale.
    public class Renderer : Behaviour {
        public Vector2 size = new Vector2(1, 1);
        public Material sharedMaterial = new Material();

        public Bounds bounds => new Bounds(transform.position,
            new Vector3(size.x * Mathf.Abs(transform.localScale.x), size.y * Mathf.Abs(transform.localScale.y)));
    }

    public class SpriteRenderer : Renderer {
        public Sprite sprite;
        public Color color = Color.white;
    }

    // No renderer: gizmos draw nothing.
    public static class Gizmos {
        public static Color color;

        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    // No IMGUI: focus has nothing to do.
    public static class GUI {
        public static void FocusControl(string name) { }
    }
}
