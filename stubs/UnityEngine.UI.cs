// Stand-in for Unity's UI, events, scene loading and audio mixer (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.SceneManagement, UnityEngine.Audio): only the members that the game's scripts and the example call.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // A listener that throws is logged, and the others still run.
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
                StandIn.Guard(() => call());
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
                StandIn.Guard(() => call(arg0));
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour { }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    // The host raises onEndEdit when the user ends an edit.
    public class InputField : Behaviour
    {
        public string text;
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }

    public class Slider : Behaviour
    {
        float current;
        public float minValue, maxValue = 1;
        public bool wholeNumbers;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        // Held between minValue and maxValue, rounded when wholeNumbers; a change is sent to onValueChanged.
        public float value
        {
            get => current;
            set
            {
                float next = Math.Clamp(value, minValue, maxValue);
                if (wholeNumbers)
                    next = MathF.Round(next);
                if (next == current)
                    return;
                current = next;
                onValueChanged.Invoke(next);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        static string asked;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        // Takes effect at the end of the frame.
        public static void LoadScene(string sceneName) => asked = sceneName;

        // Every object not kept by DontDestroyOnLoad goes; the host builds the named scene on sceneLoaded.
        internal static void Finish()
        {
            if (asked == null)
                return;
            Scene scene = new Scene { name = asked };
            asked = null;
            StandIn.DestroyAll(false);
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            floats[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => floats.TryGetValue(name, out value);
    }
}
