// Unity engine stand-in (not Unity): objects, game objects and components as the game's scripts use them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		public static void Destroy (Object obj)
		{
			// With no == overload on Object, a destroyed object still compares unequal to null
			// here, where Unity's == treats it as null; destruction also happens at once, where
			// Unity waits until after the current frame's updates.
			if (obj == null || obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go != null) {
				foreach (MonoBehaviour b in go.Behaviours (true))
					Engine.Remove (b);
				foreach (GameObject g in go.Hierarchy ())
					g.destroyed = true;
				go.transform.parent = null;
				Engine.scene.RemoveAll (g => g.destroyed);
			} else if (obj is MonoBehaviour) {
				MonoBehaviour b = (MonoBehaviour)obj;
				Engine.Remove (b);
				b.gameObject.components.Remove (b);
			}
		}

		/// <summary>Keeps the object (a component's game object) when Application.LoadLevel clears the scene.</summary>
		public static void DontDestroyOnLoad (Object target)
		{
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			go.keepOnLoad = true;
		}

		/// <summary>Copies a game object, its children and its components; the copy is named "name(Clone)".</summary>
		public static Object Instantiate (Object original)
		{
			// A Component passed here fails the cast, where Unity's Instantiate clones its game
			// object and returns the copied component.
			GameObject copy = GameObject.Copy ((GameObject)original, null);
			copy.name = original.name + "(Clone)";
			if (copy.activeInHierarchy)
				copy.Wake ();
			return copy;
		}

		public override string ToString ()
		{
			return name;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		internal bool active = true, inScene = true, keepOnLoad;
		public string tag = "Untagged";
		public int layer;

		public GameObject (string name)
		{
			this.name = name;
			Transform t = new Transform ();
			t.gameObject = this;
			components.Add (t);
			Engine.scene.Add (this);
		}

		public Transform transform { get { return (Transform)components [0]; } }
		public Renderer renderer { get { return GetComponent<Renderer> (); } }
		public Animation animation { get { return GetComponent<Animation> (); } }
		public AudioSource audio { get { return GetComponent<AudioSource> (); } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy {
			get { return active && inScene && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>Activation wakes components that were added while inactive; deactivation runs OnDisable and stops coroutines.</summary>
		public void SetActive (bool value)
		{
			if (active == value)
				return;
			bool was = activeInHierarchy;
			List<MonoBehaviour> affected = Behaviours (false);
			active = value;
			if (was && !activeInHierarchy) {
				foreach (MonoBehaviour b in affected)
					Engine.Disabled (b);
			} else if (!was && activeInHierarchy) {
				Wake ();
			}
		}

		internal void Wake ()
		{
			foreach (MonoBehaviour b in Behaviours (false))
				Engine.Wake (b);
		}

		internal IEnumerable<GameObject> Hierarchy ()
		{
			yield return this;
			foreach (Transform child in transform.children.ToArray ())
				foreach (GameObject g in child.gameObject.Hierarchy ())
					yield return g;
		}

		/// <summary>The behaviours of this object and its children; with all false, only those active in the hierarchy.</summary>
		internal List<MonoBehaviour> Behaviours (bool all)
		{
			return Hierarchy ().Where (g => all || g.activeInHierarchy).SelectMany (g => g.components.OfType<MonoBehaviour> ()).ToList ();
		}

		public T AddComponent<T> () where T : Component
		{
			return (T)AddComponent (typeof(T));
		}

		public Component AddComponent (Type type)
		{
			Component c = (Component)Activator.CreateInstance (type, true);
			c.gameObject = this;
			components.Add (c);
			if (c is MonoBehaviour && activeInHierarchy)
				Engine.Wake ((MonoBehaviour)c);
			return c;
		}

		public T GetComponent<T> () where T : class
		{
			return components.OfType<T> ().FirstOrDefault ();
		}

		public Component GetComponent (Type type)
		{
			return components.FirstOrDefault (c => type.IsInstanceOfType (c));
		}

		public static GameObject FindGameObjectWithTag (string tag)
		{
			// A tag that no object carries gives null; Unity throws for a tag missing from its tag
			// list, which this stub does not keep.
			return Engine.scene.FirstOrDefault (g => g.tag == tag && g.activeInHierarchy);
		}

		public void SendMessage (string methodName)
		{
			SendMessage (methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage (string methodName, SendMessageOptions options)
		{
			SendMessage (methodName, null, options);
		}

		/// <summary>Calls the method, public or not, on each behaviour of this object, without the value where it takes none.</summary>
		public void SendMessage (string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour> ().ToArray ())
				received |= Engine.Call (b, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError ("SendMessage " + methodName + " has no receiver!");
		}

		internal static GameObject Copy (GameObject original, Transform parent)
		{
			GameObject copy = new GameObject (original.name);
			copy.active = original.active;
			copy.tag = original.tag;
			copy.layer = original.layer;
			copy.transform.parent = parent;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localScale = original.transform.localScale;
			foreach (Component c in original.components.Skip (1))
				copy.components.Add (c.CopyFor (copy));
			foreach (Transform child in original.transform.children)
				Copy (child.gameObject, copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Animation animation { get { return gameObject.animation; } }
		public AudioSource audio { get { return gameObject.audio; } }

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T> () where T : class
		{
			return gameObject.GetComponent<T> ();
		}

		internal virtual Component CopyFor (GameObject owner)
		{
			Component c = (Component)MemberwiseClone ();
			c.gameObject = owner;
			return c;
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled == value)
					return;
				_enabled = value;
				MonoBehaviour b = this as MonoBehaviour;
				if (b != null && b.awoken && gameObject.activeInHierarchy)
					Engine.Call (b, value ? "OnEnable" : "OnDisable", null);
			}
		}
	}
}
