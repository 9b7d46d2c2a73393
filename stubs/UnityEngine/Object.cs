// Stand-in for the Unity engine's objects, written from what the game's scripts and the example call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        // A missing object tests false.
        public static implicit operator bool (Object o)
        {
            // Only tests for null; Unity's operator also gives false for an object that was
            // destroyed.
            return o != null;
        }
    }

    public class GameObject : Object
    {
        // The objects of the scene that stands; a scene load empties it.
        internal static readonly List<GameObject> scene = new List<GameObject> ();

        private readonly List<Component> components = new List<Component> ();
        private bool active = true;

        public GameObject (string name)
        {
            this.name = name;
            AddComponent<Transform> ();
            scene.Add (this);
        }

        public Transform transform
        {
            get { return (Transform) components[0]; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive (bool value)
        {
            active = value;
        }

        // Finds active objects only.
        public static GameObject Find (string name)
        {
            return scene.Find (o => o.name == name && o.activeInHierarchy);
        }

        public T AddComponent<T> () where T : Component, new ()
        {
            T component = new T ();
            component.gameObject = this;
            components.Add (component);
            return component;
        }

        public T GetComponent<T> ()
        {
            return components.OfType<T> ().FirstOrDefault ();
        }

        public T[] GetComponents<T> ()
        {
            return components.OfType<T> ().ToArray ();
        }

        // Calls the named method, public or not, on each script of this object.
        public void SendMessage (string methodName, object value)
        {
            // Does nothing when no script has the method; Unity's SendMessage by default logs an
            // error for a missing receiver.
            foreach (MonoBehaviour script in GetComponents<MonoBehaviour> ())
            {
                Engine.Call (script, methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T> ()
        {
            return gameObject.GetComponent<T> ();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// Returns nothing, unlike Unity, which returns a Coroutine handle.
        /// </summary>
        public void StartCoroutine (IEnumerator routine)
        {
            Engine.Step (this, routine);
        }
    }
}
