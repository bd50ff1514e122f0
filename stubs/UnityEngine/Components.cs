// Stand-in for UnityEngine (Unity engine core): built-in components (renderers, mesh filter, collider, camera, audio),
// written from the game's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _materials = new Material[1];
        private bool _ownsMaterial;

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set
            {
                if (_materials.Length == 0)
                {
                    _materials = new Material[1];
                }
                _materials[0] = value;
                _ownsMaterial = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_materials.Clone(); }
            set { _materials = (Material[])value.Clone(); }
        }

        // The first read gives this renderer its own copy of the shared material, as in Unity.
        public Material material
        {
            get
            {
                if (!_ownsMaterial && sharedMaterial != null)
                {
                    Material copy = new Material(sharedMaterial);
                    copy.name = sharedMaterial.name + " (Instance)";
                    _materials[0] = copy;
                    _ownsMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                _ownsMaterial = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        private Mesh _mesh;
        private bool _ownsMesh;

        // The first read gives this filter its own copy of the mesh it was made with, as in Unity.
        public Mesh mesh
        {
            get
            {
                if (!_ownsMesh && _mesh != null)
                {
                    _mesh = Object.Instantiate(_mesh);
                }
                _ownsMesh = true;
                return _mesh;
            }
            set
            {
                _mesh = value;
                _ownsMesh = true;
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public sealed class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }

        public void Render() { }
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }

    // No sound device: the settings are kept and Play/Stop are recorded.
    public sealed class AudioSource : Behaviour
    {
        internal bool _playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float panStereo { get; set; }
        public bool loop { get; set; }

        public float time { get; set; }

        public void Play() { _playing = true; }
        public void Stop() { _playing = false; }
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(float speed)
        {
            this.speed = speed;
        }

        // The state's own speed; placeholder states play at 1.
        public float speed { get; }
    }

    // Placeholder clips (Host.AddAnimationEvent) start on their trigger, state or true bool and call their event methods
    // on the object's scripts after their time, as animation events do.
    public sealed class Animator : Behaviour
    {
        private sealed class ClipEvent
        {
            public string Clip;
            public float Time;
            public string Method;
        }

        private List<ClipEvent> _events = new List<ClipEvent>();
        private float _elapsed;
        private List<ClipEvent> _pending = new List<ClipEvent>();

        public float speed { get; set; } = 1f;

        public void SetTrigger(string name) { Begin(name); }

        public void SetBool(string name, bool value)
        {
            if (value)
            {
                Begin(name);
            }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            _elapsed = 0f;
            _pending.Clear();
            Begin(stateName);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(1f); }

        internal void AddClipEvent(string clip, float time, string method)
        {
            _events.Add(new ClipEvent { Clip = clip, Time = time, Method = method });
        }

        // Starts the placeholder clip of that name, if one is registered.
        private bool Begin(string clip)
        {
            List<ClipEvent> events = _events.FindAll(e => e.Clip == clip);
            if (events.Count == 0)
            {
                return false;
            }
            _elapsed = 0f;
            _pending = events;
            if (_live)
            {
                Host.Register(this);
            }
            return true;
        }

        internal override void OnLiveChanged(bool live)
        {
            _pending = new List<ClipEvent>();
            if (live)
            {
                Begin(string.Empty);
            }
        }

        // Called each frame by the host; false when nothing is left to play.
        internal bool Advance(float deltaTime)
        {
            if (_destroyed || !_live || _pending.Count == 0)
            {
                return false;
            }
            _elapsed += deltaTime * speed;
            foreach (ClipEvent e in _pending.ToArray())
            {
                if (e.Time <= _elapsed && _pending.Remove(e))
                {
                    gameObject.SendMessage(e.Method);
                }
            }
            return _pending.Count > 0;
        }
    }
}
