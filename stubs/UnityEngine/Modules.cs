// Stand-in for the Unity engine (not the engine): cameras, plain physics, sound, animation and
// renderers, as far as the game's scripts use them. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Cameras project with plain field-of-view or orthographic maths, colliders answer box or
    /// sphere tests through Bounds, Contains and Enter, and Physics.Raycast scans the enabled
    /// colliders for the nearest entry; sound, animation and bodies advance only through their Tick
    /// overrides.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f;
        public bool orthographic;
        public float aspect => Screen.width / (float)Screen.height;

        /// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        // Half extents of the view at distance 1 (perspective) or in all (orthographic).
        internal float HalfY => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        internal float HalfX => HalfY * aspect;

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float d = orthographic ? 1f : v.z;
            return new Vector3((v.x / (d * HalfX) + 1f) * 0.5f * Screen.width, (v.y / (d * HalfY) + 1f) * 0.5f * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float d = orthographic ? 1f : p.z;
            var v = new Vector3((p.x / Screen.width * 2f - 1f) * d * HalfX, (p.y / Screen.height * 2f - 1f) * d * HalfY, p.z);
            return transform.position + transform.rotation * v;
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            var near = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            return new Ray(near, ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane + 1f)) - near);
        }
    }

    public static class GeometryUtility
    {
        /// <summary>Left, right, bottom, top, near, far; each normal points into the view.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera cam)
        {
            var t = cam.transform;
            float hx = cam.HalfX, hy = cam.HalfY;
            Plane P(Vector3 n, Vector3 point) => new Plane(t.rotation * n, t.position + t.rotation * point);
            if (cam.orthographic)
                return new[]
                {
                    P(Vector3.right, new Vector3(-hx, 0, 0)), P(-Vector3.right, new Vector3(hx, 0, 0)),
                    P(Vector3.up, new Vector3(0, -hy, 0)), P(-Vector3.up, new Vector3(0, hy, 0)),
                    P(Vector3.forward, new Vector3(0, 0, cam.nearClipPlane)), P(-Vector3.forward, new Vector3(0, 0, cam.farClipPlane)),
                };
            return new[]
            {
                P(new Vector3(1, 0, hx), Vector3.zero), P(new Vector3(-1, 0, hx), Vector3.zero),
                P(new Vector3(0, 1, hy), Vector3.zero), P(new Vector3(0, -1, hy), Vector3.zero),
                P(Vector3.forward, new Vector3(0, 0, cam.nearClipPlane)), P(-Vector3.forward, new Vector3(0, 0, cam.farClipPlane)),
            };
        }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        /// <summary>The world-space box around the collider.</summary>
        internal abstract (Vector3 min, Vector3 max) Bounds { get; }
        internal abstract bool Contains(Vector3 p);
        /// <summary>Distance along the ray to where it enters the collider.</summary>
        internal abstract bool Enter(Ray ray, out float distance);

        internal static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9f) { if (os[i] < mins[i] || os[i] > maxs[i]) { t = 0; return false; } continue; }
                float a = (mins[i] - os[i]) / ds[i], b = (maxs[i] - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            t = near;
            return near <= far && near >= 0;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        Vector3 C => transform.TransformPoint(center);
        float R => radius * Math.Max(Math.Abs(transform.localScale.x), Math.Max(Math.Abs(transform.localScale.y), Math.Abs(transform.localScale.z)));
        internal override (Vector3, Vector3) Bounds => (C - Vector3.one * R, C + Vector3.one * R);
        internal override bool Contains(Vector3 p) => (p - C).sqrMagnitude <= R * R;
        internal override bool Enter(Ray ray, out float distance)
        {
            var m = ray.origin - C;
            float b = Vector3.Dot(m, ray.direction), c = m.sqrMagnitude - R * R, disc = b * b - c;
            distance = -b - Mathf.Sqrt(Math.Max(disc, 0));
            return disc >= 0 && distance >= 0;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        Vector3 Local(Vector3 p) => transform.InverseTransformPoint(p) - center;
        internal override bool Contains(Vector3 p)
        {
            var l = Local(p);
            return Math.Abs(l.x) <= size.x / 2 && Math.Abs(l.y) <= size.y / 2 && Math.Abs(l.z) <= size.z / 2;
        }
        internal override (Vector3, Vector3) Bounds
        {
            get
            {
                var corners = new List<Vector3>();
                for (int i = 0; i < 8; i++)
                    corners.Add(transform.TransformPoint(center + Vector3.Scale(size / 2, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
                return (new Vector3(corners.Min(c => c.x), corners.Min(c => c.y), corners.Min(c => c.z)),
                        new Vector3(corners.Max(c => c.x), corners.Max(c => c.y), corners.Max(c => c.z)));
            }
        }
        internal override bool Enter(Ray ray, out float distance)
        {
            distance = 0;
            var o = Local(ray.origin);
            var d = Local(ray.origin + ray.direction) - o;
            if (!Slab(o, d, -size / 2, size / 2, out float t)) return false;
            distance = (transform.TransformPoint(o + d * t + center) - ray.origin).magnitude;
            return true;
        }
    }

    /// <summary>An upright box of the controller's radius and height; moving it stops at solid colliders and sends OnTriggerEnter to triggers it enters.</summary>
    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        internal override (Vector3, Vector3) Bounds
        {
            get
            {
                var c = transform.position + center;
                var h = new Vector3(radius, height / 2, radius);
                return (c - h, c + h);
            }
        }
        internal override bool Contains(Vector3 p)
        {
            var (min, max) = Bounds;
            return p.x >= min.x && p.y >= min.y && p.z >= min.z && p.x <= max.x && p.y <= max.y && p.z <= max.z;
        }
        internal override bool Enter(Ray ray, out float distance)
        {
            var (min, max) = Bounds;
            return Slab(ray.origin, ray.direction, min, max, out distance);
        }

        /// <summary>
        /// The vertical speed is dropped, no gravity is added and the result is always true,
        /// whereas Unity's SimpleMove applies gravity and returns whether the controller is
        /// grounded.
        /// </summary>
        public bool SimpleMove(Vector3 speed)
        {
            Move(new Vector3(speed.x, 0, speed.z) * Time.deltaTime);
            return true;
        }

        /// <summary>One axis at a time, each left out if it would enter a solid collider of another object, so the controller slides along it.</summary>
        public void Move(Vector3 motion)
        {
            // Unlike Unity's Move, nothing is returned for the motion, and a blocked step sends no
            // OnControllerColliderHit; the step is only skipped.
            var others = Physics.Colliders().Where(c => c.gameObject != gameObject).ToList();
            var before = others.Where(c => Overlaps(c, Vector3.zero)).ToList();
            var solids = others.Where(c => !c.isTrigger && !before.Contains(c)).ToList();
            foreach (var step in new[] { new Vector3(motion.x, 0, 0), new Vector3(0, motion.y, 0), new Vector3(0, 0, motion.z) })
                if (!solids.Any(c => Overlaps(c, step))) transform.position += step;
            foreach (var t in others.Where(t => t.isTrigger && !before.Contains(t) && Overlaps(t, Vector3.zero)))
                foreach (var b in t.gameObject.components.OfType<Behaviour>().ToList())
                    if (b.enabled && b.gameObject.activeInHierarchy) Host.Send(b, "OnTriggerEnter", this);
        }

        /// <summary>Whether the box, swept along the step, meets the other's.</summary>
        bool Overlaps(Collider other, Vector3 step)
        {
            var (a0, a1) = Bounds;
            (a0, a1) = (Vector3.Min(a0, a0 + step), Vector3.Max(a1, a1 + step));
            var (b0, b1) = other.Bounds;
            return a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y && a0.z <= b1.z && a1.z >= b0.z;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        internal static IEnumerable<Collider> Colliders() => Object.FindObjectsOfType<Collider>().Where(c => c.enabled);

        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) =>
            Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);

        /// <summary>The nearest collider on the mask within the distance; one the ray starts inside is skipped.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || c.Contains(ray.origin)) continue;
                if (c.Enter(ray, out float d) && d <= maxDistance && d < hit.distance)
                    hit = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
            }
            if (hit.collider != null) return true;
            hit = default;
            return false;
        }
    }

    /// <summary>AddForce gives it a velocity that moves it each frame; no gravity, no collisions.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool isKinematic;
        /// <summary>
        /// The whole force divided by mass enters the velocity at once, as Unity's
        /// ForceMode.Impulse would do, whereas Unity's default mode spreads a force over one
        /// physics step.
        /// </summary>
        public void AddForce(Vector3 force) { if (!isKinematic) velocity += force / mass; }
        internal override void Tick(float scaled, float unscaled) { if (!isKinematic) transform.position += velocity * scaled; }
    }

    /// <summary>Silent: only its length and frequency are real.</summary>
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int frequency { get; private set; }
        public int samples => (int)(length * frequency);

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, frequency = frequency, length = lengthSamples / (float)frequency };
    }

    public class AudioSource : Behaviour
    {
        float _volume = 1f, _delay;
        public AudioClip clip;
        public bool loop;
        public float spatialBlend = 1f;
        public float time;
        public bool isPlaying { get; private set; }
        public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }

        public int timeSamples
        {
            get => clip ? (int)(time * clip.frequency) : 0;
            set => time = clip ? value / (float)clip.frequency : 0;
        }

        public void Play() { PlayDelayed(0); }
        public void PlayDelayed(float delay)
        {
            time = 0;
            _delay = delay;
            isPlaying = clip;
        }
        public void Stop() { isPlaying = false; time = 0; }

        internal override void Tick(float scaled, float unscaled)
        {
            if (!isPlaying || !enabled) return;
            if (_delay > 0) { _delay -= unscaled; return; }
            time += unscaled;
            if (time < clip.length) return;
            if (loop) time %= clip.length;
            else Stop();
        }
    }

    public class AudioListener : Behaviour { }

    public class AnimationState
    {
        public float normalizedTime, speed = 1f;
    }

    /// <summary>Plays for its length; nothing moves.</summary>
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        float _left;
        public float length = 1f;
        public bool isPlaying => _left > 0;
        /// <summary>
        /// Any name yields a state, made on first use, whereas Unity gives null for a name that has
        /// no clip.
        /// </summary>
        public AnimationState this[string name] => _states.TryGetValue(name, out var s) ? s : _states[name] = new AnimationState();
        public bool Play() { _left = length; return true; }
        internal override void Tick(float scaled, float unscaled) { if (_left > 0) _left -= scaled; }
    }

    public class Animator : Behaviour
    {
        public string state = "";
        /// <summary>
        /// The transition time is ignored and the state switches at once.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) => state = stateName;
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
        public Color startColor = Color.white;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SkinnedMeshRenderer : Renderer { }
}
