// Unity engine stand-in (not Unity API): the host side that Unity's player would be. It holds the one
// static scene, wakes behaviours, runs frames of 1/60 s (Start, Update, coroutines, invokes, then a
// pending level load), feeds clicks and keys, and builds the scenes the host registers by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
			public float rate;
		}

		internal class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public double due;
		}

		public const float FrameTime = 1f / 60f;

		internal static readonly List<GameObject> scene = new List<GameObject> ();
		internal static readonly List<MonoBehaviour> awake = new List<MonoBehaviour> ();
		internal static readonly List<Invocation> invokes = new List<Invocation> ();
		internal static readonly List<Routine> routines = new List<Routine> ();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action> ();
		internal static string pendingLevel;
		static bool inFrame;

		/// <summary>Registers what Application.LoadLevel(name) builds after clearing the scene.</summary>
		public static void AddScene (string name, Action build)
		{
			builders [name] = build;
		}

		/// <summary>Takes an object out of the scene as an asset (a prefab): it is never woken, updated, found or hit.</summary>
		public static void MakeAsset (GameObject go)
		{
			foreach (GameObject g in go.Hierarchy ()) {
				g.inScene = false;
				scene.Remove (g);
			}
		}

		/// <summary>Destroys every object and starts game time over, for a new run in the same process.</summary>
		public static void Reset ()
		{
			foreach (GameObject go in scene.Where (g => g.transform.parent == null).ToArray ())
				Object.Destroy (go);
			scene.Clear ();
			awake.Clear ();
			invokes.Clear ();
			routines.Clear ();
			builders.Clear ();
			pendingLevel = null;
			Application.loadedLevelName = "";
			Time.now = 0;
			Input.Clear ();
		}

		public static void Frame ()
		{
			inFrame = true;
			Time.now += FrameTime;
			Time.deltaTime = FrameTime;
			foreach (MonoBehaviour b in awake.ToArray ()) {
				if (!b.started && Running (b)) {
					b.started = true;
					Call (b, "Start", null);
				}
			}
			foreach (MonoBehaviour b in awake.ToArray ()) {
				if (b.started && Running (b))
					Call (b, "Update", null);
			}
			foreach (Routine r in routines.ToArray ()) {
				if (routines.Contains (r) && r.due <= Time.now + 1e-6)
					Step (r);
			}
			foreach (Invocation i in invokes.ToArray ()) {
				if (!invokes.Contains (i) || i.due > Time.now + 1e-6)
					continue;
				if (float.IsNaN (i.rate))
					invokes.Remove (i);
				else
					i.due = i.rate > 0 ? i.due + i.rate : Time.now + FrameTime / 2;
				Call (i.owner, i.method, null);
			}
			inFrame = false;
			if (pendingLevel != null)
				LoadPendingLevel ();
		}

		/// <summary>Runs frames over a span of game time.</summary>
		public static void Run (float seconds)
		{
			for (int n = (int)Math.Round (seconds / FrameTime); n > 0; n--)
				Frame ();
		}

		/// <summary>A click at a screen point: the button goes down in one frame and up in the next.</summary>
		public static void Click (Vector3 screenPoint)
		{
			Input.mousePosition = screenPoint;
			Input.down = true;
			Frame ();
			Input.down = false;
			Input.up = true;
			Frame ();
			Input.up = false;
		}

		/// <summary>Holds a key down for a number of frames; it goes down in the first.</summary>
		public static void Hold (KeyCode key, int frames = 1)
		{
			Input.key = key;
			Input.keyDown = true;
			for (; frames > 0; frames--) {
				Frame ();
				Input.keyDown = false;
			}
			Input.key = KeyCode.None;
		}

		internal static void RequestLevel (string name)
		{
			pendingLevel = name;
			if (!inFrame)
				LoadPendingLevel ();
		}

		static void LoadPendingLevel ()
		{
			string name = pendingLevel;
			pendingLevel = null;
			foreach (GameObject go in scene.Where (g => g.transform.parent == null && !g.keepOnLoad).ToArray ())
				Object.Destroy (go);
			Application.loadedLevelName = name;
			Action build;
			if (builders.TryGetValue (name, out build))
				build ();
		}

		static bool Running (MonoBehaviour b)
		{
			return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
		}

		internal static void Wake (MonoBehaviour b)
		{
			if (b.awoken)
				return;
			b.awoken = true;
			awake.Add (b);
			Call (b, "Awake", null);
			if (b.enabled)
				Call (b, "OnEnable", null);
		}

		/// <summary>Deactivation: OnDisable, and the behaviour's coroutines stop.</summary>
		internal static void Disabled (MonoBehaviour b)
		{
			if (b.awoken && b.enabled)
				Call (b, "OnDisable", null);
			routines.RemoveAll (r => r.owner == b);
		}

		internal static void Remove (MonoBehaviour b)
		{
			if (b.gameObject.activeInHierarchy)
				Disabled (b);
			b.destroyed = true;
			awake.Remove (b);
			Cancel (b, null);
			routines.RemoveAll (r => r.owner == b);
		}

		internal static void Cancel (MonoBehaviour b, string method)
		{
			invokes.RemoveAll (i => i.owner == b && (method == null || i.method == method));
		}

		internal static void Step (Routine r)
		{
			bool more;
			try {
				more = r.body.MoveNext ();
			} catch (Exception e) {
				Debug.LogError (e);
				more = false;
			}
			if (!more || r.owner.destroyed) {
				routines.Remove (r);
				return;
			}
			WaitForSeconds wait = r.body.Current as WaitForSeconds;
			r.due = Time.now + (wait != null ? wait.seconds : FrameTime / 2);
		}

		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo> ();

		static MethodInfo Find (Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo found;
			if (methods.TryGetValue (key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault (m => m.Name == name && m.GetParameters ().Length <= 1);
			methods [key] = found;
			return found;
		}

		/// <summary>Calls a method by name, with the value where it takes one; an IEnumerator result runs as a coroutine.
		/// Exceptions are logged, as Unity does. Gives false where the behaviour has no such method.</summary>
		internal static bool Call (MonoBehaviour b, string name, object value)
		{
			MethodInfo m = Find (b.GetType (), name);
			if (m == null)
				return false;
			ParameterInfo[] p = m.GetParameters ();
			object[] args = p.Length == 0 ? new object[0] : new[] { Convert (value, p [0].ParameterType) };
			try {
				IEnumerator routine = m.Invoke (b, args) as IEnumerator;
				if (routine != null)
					b.StartCoroutine (routine);
			} catch (TargetInvocationException e) {
				Debug.LogError (e.InnerException);
			}
			return true;
		}

		static object Convert (object value, Type type)
		{
			if (value == null || type.IsInstanceOfType (value))
				return value;
			return System.Convert.ChangeType (value, type);
		}
	}
}
