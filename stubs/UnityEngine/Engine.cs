// Stand-in for the Unity engine's loop, clock, log and saved settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // The engine's own loop: whoever plays the engine's part calls Frame once a frame.
    public static class Engine
    {
        private class Coroutine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public double started;
            public double due;
        }

        private static readonly List<Coroutine> coroutines = new List<Coroutine> ();

        // Scaled time, so a time scale of 0 holds every coroutine.
        private static double time;

        // Start once for each active, enabled script before its first Update, then Update, then
        // the coroutines whose wait is over.
        public static void Frame (float deltaTime)
        {
            time += deltaTime * Time.timeScale;
            List<MonoBehaviour> scripts = GameObject.scene.SelectMany (o => o.GetComponents<MonoBehaviour> ()).ToList ();
            foreach (MonoBehaviour script in scripts)
            {
                if (Running (script) && !script.started)
                {
                    script.started = true;
                    Call (script, "Start", null);
                }
            }
            foreach (MonoBehaviour script in scripts)
            {
                if (Running (script))
                {
                    Call (script, "Update", null);
                }
            }
            foreach (Coroutine coroutine in coroutines.ToList ())
            {
                if (time > coroutine.started && time >= coroutine.due)
                {
                    coroutines.Remove (coroutine);
                    if (coroutine.owner.gameObject.activeInHierarchy)
                    {
                        Step (coroutine.owner, coroutine.routine);
                    }
                }
            }
        }

        private static bool Running (MonoBehaviour script)
        {
            return script.enabled && script.gameObject.activeInHierarchy;
        }

        // Runs a coroutine up to its next wait.
        internal static void Step (MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext ())
            {
                float wait = (routine.Current as WaitForSeconds)?.seconds ?? 0;
                coroutines.Add (new Coroutine { owner = owner, routine = routine, started = time, due = time + wait });
            }
        }

        // An error in a script is logged, and the game goes on.
        internal static void Call (MonoBehaviour script, string method, object value)
        {
            MethodInfo info = script.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                info?.Invoke (script, value == null ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.Log (e.InnerException);
            }
        }

        // The scene that stands goes, with its coroutines.
        internal static void Unload ()
        {
            GameObject.scene.Clear ();
            coroutines.Clear ();
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds (float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Debug
    {
        public static void Log (object message)
        {
            Console.WriteLine (message);
        }
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> values = new Dictionary<string, int> ();

        public static int GetInt (string key, int defaultValue)
        {
            return values.TryGetValue (key, out int value) ? value : defaultValue;
        }

        public static void SetInt (string key, int value)
        {
            values[key] = value;
        }

        public static void DeleteAll ()
        {
            values.Clear ();
        }
    }

    public class HideInInspector : Attribute
    {
    }
}
