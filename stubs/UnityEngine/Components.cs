// Stand-in for Unity's components that keep state (UnityEngine): Animator with placeholder clips,
// ParticleSystem, renderers and Material, LineRenderer, TextMesh, Texture2D.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Stands in for a missing animation asset: runs while its condition holds and calls its events
    // (time, method name, one argument) on the object's scripts by name.
    public class AnimationClip
    {
        public string name;
        public float length = 1f;
        public Func<Animator, bool> condition;
        public readonly List<(float time, string method, object argument)> events = new List<(float, string, object)>();
        internal float time = -1f;
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public List<AnimationClip> clips = new List<AnimationClip>();

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            // Any name can be set or read here, and an unset name gives false with no message;
            // Unity knows only the controller's parameters and warns about any other name.
            return parameters.TryGetValue(name, out var v) && v is bool b && b;
        }

        public void SetFloat(string name, float value)
        {
            parameters[name] = value;
        }

        public float GetFloat(string name)
        {
            return parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
        }

        // A trigger stays set, so a clip can key on it.
        public void SetTrigger(string name)
        {
            parameters[name] = true;
        }

        internal static void TickAll(float deltaTime)
        {
            foreach (var animator in Engine.Active<Animator>())
            {
                if (animator.enabledSelf && !animator.owner.destroyed)
                {
                    animator.Tick(deltaTime);
                }
            }
        }

        private void Tick(float deltaTime)
        {
            foreach (var clip in clips)
            {
                if (owner.destroyed || clip.condition == null || !clip.condition(this))
                {
                    clip.time = -1f;
                    continue;
                }
                float from = clip.time;
                float to = Math.Max(from, 0f) + deltaTime;
                clip.time = to;
                foreach (var e in clip.events)
                {
                    if ((e.time > from && e.time <= to) || (to >= clip.length && e.time <= to - clip.length))
                    {
                        if (!owner.destroyed)
                        {
                            Engine.SendToObject(owner, e.method, e.argument == null ? new object[0] : new[] { e.argument });
                        }
                    }
                }
                if (clip.time >= clip.length)
                {
                    clip.time -= clip.length;
                }
            }
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public readonly HashSet<string> keywords = new HashSet<string>();

        public Material()
        {
        }

        public Material(Material source)
        {
            color = source.color;
            keywords.UnionWith(source.keywords);
        }

        public void EnableKeyword(string keyword)
        {
            keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword)
        {
            keywords.Remove(keyword);
        }

        public bool IsKeywordEnabled(string keyword)
        {
            return keywords.Contains(keyword);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        private Material ownMaterial;

        public Material material
        {
            // The first read makes a new white Material with no keywords; Unity's
            // renderer.material instead gives a copy of the shared material assigned to the
            // renderer.
            get { return ownMaterial ?? (ownMaterial = new Material()); }
            set { ownMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[0];

        public void SetPositions(Vector3[] newPositions)
        {
            positions = (Vector3[])newPositions.Clone();
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public float characterSize = 1f;
    }

    public class Texture2D : Object
    {
    }
}
