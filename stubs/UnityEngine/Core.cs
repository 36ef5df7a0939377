// Stand-in for the Unity engine's core types, which are not rebuilt: math, time, PlayerPrefs,
// JsonUtility, a top-down camera with box colliders, and sound and assets as named placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => default;

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => default;
        public static Vector3 one => new Vector3(1, 1, 1);

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            float distance = Distance(current, target);
            return distance <= maxDistanceDelta ? target : current + (target - current) * (maxDistanceDelta / distance);
        }
    }

    // Rotations here only turn about the up axis: the stand-in's world is seen from above.
    public record struct Quaternion(float x, float y, float z, float w)
    {
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion LookRotation(Vector3 forward)
        {
            float half = MathF.Atan2(forward.x, forward.z) / 2;
            return new Quaternion(0, MathF.Sin(half), 0, MathF.Cos(half));
        }

        static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp(t, 0, 1);
            float s = Dot(a, b) < 0 ? -1 : 1;
            Quaternion q = new Quaternion(a.x + (s * b.x - a.x) * t, a.y + (s * b.y - a.y) * t, a.z + (s * b.z - a.z) * t, a.w + (s * b.w - a.w) * t);
            float length = MathF.Sqrt(Dot(q, q));
            return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
        }

        public static float Angle(Quaternion a, Quaternion b)
        {
            return MathF.Acos(Math.Min(Math.Abs(Dot(a, b)), 1)) * 2 * 180 / MathF.PI;
        }
    }

    public record struct Color(float r, float g, float b, float a = 1)
    {
        public static Color red => new Color(1, 0, 0);
        public static Color blue => new Color(0, 0, 1);
        public static Color white => new Color(1, 1, 1);
    }

    public static class Mathf
    {
        /// <summary>
        /// Both overloads go through Math.Clamp, which throws ArgumentException when min is greater
        /// than max, whereas Unity's Mathf.Clamp never throws and returns one of the bounds.
        /// </summary>
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);

        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);

        public static float Max(float a, float b) => Math.Max(a, b);

        public static float Abs(float f) => Math.Abs(f);

        // .5 rounds to the even number, as in Unity.
        public static float Round(float f) => MathF.Round(f);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);

        public static float Pow(float f, float p) => MathF.Pow(f, p);
    }

    public static class Random
    {
        /// <summary>
        /// The generator is seeded with 1, and Headless.Reset seeds it with 1 again, so every run
        /// rolls the same numbers, unlike Unity, whose generator starts from a different seed each
        /// run.
        /// </summary>
        internal static System.Random rng = new System.Random(1);

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1;
        public static float time;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    // Kept in the JSON file that the PLAYERPREFS_PATH setting names (playerprefs.json by default).
    public static class PlayerPrefs
    {
        internal class Data
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        internal static Data data;
        static string path => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.json";

        static Data D => data ??= File.Exists(path) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(path), JsonUtility.options) : new Data();

        public static int GetInt(string key, int defaultValue = 0) => D.ints.TryGetValue(key, out int value) ? value : defaultValue;

        public static void SetInt(string key, int value) => D.ints[key] = value;

        public static string GetString(string key, string defaultValue = "") => D.strings.TryGetValue(key, out string value) ? value : defaultValue;

        public static void SetString(string key, string value) => D.strings[key] = value;

        /// <summary>
        /// Only this call writes the file, so values that were set but not saved are lost, unlike
        /// Unity, which also writes PlayerPrefs when the application quits.
        /// </summary>
        public static void Save() => File.WriteAllText(path, JsonSerializer.Serialize(D, JsonUtility.options));
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json also writes and reads public properties and dictionaries, which Unity's
        /// JsonUtility skips.
        /// </summary>
        internal static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class AudioSource : Behaviour
    {
        // Prints the clip's name, unless the game is muted.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            if (AudioListener.volume > 0)
                Console.WriteLine("sound: " + clip?.name);
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        bool own;

        // As in Unity, reading material gives this renderer its own copy.
        public Material material
        {
            get
            {
                if (!own)
                    sharedMaterial = new Material(sharedMaterial);
                own = true;
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                own = true;
            }
        }
    }

    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        // The ray comes straight down: it hits the highest box that covers its point.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float top = float.MinValue;
            // Only BoxColliders are tested, ray.direction is ignored, and box rotation and scale
            // are not applied, unlike Unity's Raycast, which casts along the direction against
            // every enabled collider.
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                Vector3 c = box.transform.position + box.center;
                if (Math.Abs(ray.origin.x - c.x) <= box.size.x / 2 && Math.Abs(ray.origin.z - c.z) <= box.size.z / 2 && c.y + box.size.y / 2 > top)
                {
                    top = c.y + box.size.y / 2;
                    hitInfo.collider = box;
                }
            }
            return hitInfo.collider != null;
        }
    }

    // Looks straight down: screen point (x, y) lies over world point (x, 0, y).
    public class Camera : Behaviour
    {
        /// <summary>
        /// This is the first camera found, whatever its tag, whereas Unity's Camera.main is the
        /// first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault();

        public Ray ScreenPointToRay(Vector3 pos) => new Ray(new Vector3(pos.x, 100, pos.y), new Vector3(0, -1, 0));
    }

    // Editor-only drawing: nothing to draw headless.
    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
