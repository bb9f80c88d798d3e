// Stand-in for Unity's rendering, animation, camera and device classes (UnityEngine): no renderer, the parts keep what is
// set; Animator keeps bools and runs the events given to a state; AndroidJavaObject prints its calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class SpriteRenderer : Component { public bool enabled = true; public Sprite sprite; public Color color = Color.white; }

    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        List<(string state, float time, string function)> events = new List<(string, float, string)>();
        string state;
        float playStart;
        int fired, plays;

        public bool GetBool(string name) { bool b; return bools.TryGetValue(name, out b) && b; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public void Play(string stateName) { state = stateName; playStart = Time.time; fired = 0; plays++; }
        public void AddEvent(string state, float time, string function) { events.Add((state, time, function)); }

        internal void Tick()
        {
            if (state == null || !enabled) return;
            var due = events.Where(e => e.state == state).OrderBy(e => e.time).ToList();
            int play = plays;
            while (fired < due.Count && due[fired].time <= Time.time - playStart + 1e-4f && play == plays)
                gameObject.SendMessage(due[fired++].function);
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
        }
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        /// <summary>
        /// Returns the position unchanged, where Unity projects it through the camera into pixel
        /// coordinates.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        /// <summary>No renderer: the screen read back is blank (black).</summary>
        public Color GetPixel(int x, int y) { return Color.black; }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)cam.WorldToScreenPoint(rect.position);
            return true;
        }
    }

    public class AndroidJavaObject
    {
        string className;
        public AndroidJavaObject(string className) { this.className = className; }
        /// <summary>
        /// Only prints the call and returns the default of T; no Java method runs, unlike Unity on
        /// Android.
        /// </summary>
        public T Call<T>(string methodName, params object[] args)
        {
            Console.Out.WriteLine(className + "." + methodName + "(" + string.Join(", ", args) + ")");
            return default(T);
        }
        public T GetStatic<T>(string fieldName)
        {
            // Makes a new AndroidJavaObject named after the field instead of reading a Java static
            // field.
            return (T)(object)new AndroidJavaObject(className + "." + fieldName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
