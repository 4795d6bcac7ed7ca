// Plain stand-in for the engine.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public Color backgroundColor { get; set; }
        public RenderingPath renderingPath { get; set; }
        public bool allowMSAA { get; set; } = true;
        public float fieldOfView { get; set; } = 60;
    }

    public enum RenderingPath { Forward = 1, DeferredShading = 3 }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public sealed class LensFlare : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get; set; } = new Material[0];
        /// <summary>
        /// Returns the shared array itself, whereas Unity's getter gives this renderer its own
        /// copies of the materials.
        /// </summary>
        public Material[] materials { get => sharedMaterials; set => sharedMaterials = value; }
        public ShadowCastingMode shadowCastingMode { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public bool updateWhenOffscreen { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1;
        public float endWidth { get; set; } = 1;
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        /// <summary>
        /// Stores nothing, so a colour set here cannot be read back, unlike Unity's Material.
        /// </summary>
        public void SetColor(string name, Color value) { }
    }

    public sealed class Shader : Object { }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// Always white, whatever the texture holds, unlike Unity, which returns the colour of that
        /// pixel.
        /// </summary>
        public Color GetPixel(int x, int y) => Color.white;
    }

    public sealed class Sprite : Object { }

    public sealed class Mesh : Object
    {
        Vector3[] v = new Vector3[0];
        public Bounds bounds { get; set; }

        public Vector3[] vertices
        {
            get => v;
            set
            {
                v = value;
                if (v.Length == 0) return;
                Vector3 lo = v[0], hi = lo;
                foreach (var p in v)
                {
                    lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
                    hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
                }
                bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        float rate = 10, duration = 5;
        public bool isPlaying { get; private set; }
        public float time { get; set; }
        public EmissionModule emission => new() { ps = this };
        public MainModule main => new() { ps = this };
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public void Simulate(float t)
        {
            time = t;
            isPlaying = false;
        }

        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public MinMaxCurve rateOverTime { get => ps.rate; set => ps.rate = value.constant; }
        }

        public struct MainModule
        {
            internal ParticleSystem ps;
            public float duration { get => ps.duration; set => ps.duration = value; }
        }

        public struct MinMaxCurve
        {
            internal float constant;
            public static implicit operator MinMaxCurve(float constant) => new() { constant = constant };
        }
    }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public static class ParticlePhysicsExtensions
    {
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            // Never reports a collision: the list is emptied and 0 returned, where Unity fills it
            // with the particles' collisions with the object.
            collisionEvents.Clear();
            return 0;
        }
    }
}
