// Stands in for the Unity engine: camera, drawing, sound, UI and inspector attributes, which only hold the values set.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        /// <summary>
        /// Fixed at 16:9 here, whereas Unity's aspect follows the screen or render target until it
        /// is set.
        /// </summary>
        public float aspect = 16f / 9;

        /// <summary>
        /// The first active camera tagged "MainCamera".
        /// </summary>
        public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.tag == "MainCamera");
    }

    public class Material : Object
    {
        public Vector2 textureOffset, textureScale;

        /// <summary>
        /// The property name is ignored and one offset is kept, whereas Unity stores it per named
        /// texture property.
        /// </summary>
        public void SetTextureOffset(string name, Vector2 value) => textureOffset = value;

        public void SetTextureScale(string name, Vector2 value) => textureScale = value;
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
    }

    public class LineRenderer : Component
    {
        public bool enabled = true;
        public Material material;
        readonly Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        public Vector3 GetPosition(int index) => positions[index];
    }

    public class ParticleSystem : Component
    {
        bool emitting = true;

        public EmissionModule emission => new EmissionModule { system = this };

        /// <summary>
        /// Writes through to its system.
        /// </summary>
        public struct EmissionModule
        {
            internal ParticleSystem system;

            public bool enabled
            {
                get => system.emitting;
                set => system.emitting = value;
            }
        }
    }

    public struct Color
    {
        public float r, g, b;

        public static Color black => new Color();
        public static Color green => new Color { g = 1 };
        public static Color red => new Color { r = 1 };
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireSphere(Vector3 center, float radius) { }

        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class HideInInspector : Attribute
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}
