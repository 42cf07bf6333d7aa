// Unity engine stand-in (not Unity): transform, renderer, animation, audio, camera and collider components.
// Nothing is drawn or heard: they keep the state that the game's scripts set and read.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform> ();

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent {
			get { return _parent; }
			set {
				if (_parent != null)
					_parent.children.Remove (this);
				_parent = value;
				if (value != null)
					value.children.Add (this);
			}
		}

		/// <summary>World position: the parents' positions added up (no rotation or scale).</summary>
		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild (int index)
		{
			return children [index];
		}

		public Transform FindChild (string name)
		{
			return children.FirstOrDefault (c => c.name == name);
		}
	}

	public class Texture : Object
	{
	}

	public class Material
	{
		public Color color = Color.white;
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material ();

		internal override Component CopyFor (GameObject owner)
		{
			Renderer r = (Renderer)base.CopyFor (owner);
			r.material = new Material { color = material.color, mainTexture = material.mainTexture };
			return r;
		}
	}

	public class AnimationClip : Object
	{
		/// <summary>Settable here (host side): no curves are kept.</summary>
		public float length { get; set; }
	}

	public class AnimationState
	{
		public float speed = 1f;
		internal AnimationClip clip;

		public float length { get { return clip.length; } }
	}

	/// <summary>Keeps named clips; lastPlayed (host side, not Unity API) is the last clip started.</summary>
	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState> ();
		public AnimationClip clip;
		public string lastPlayed { get; private set; }

		public void AddClip (AnimationClip clip, string newName)
		{
			states [newName] = new AnimationState { clip = clip };
		}

		public AnimationState this [string name] {
			get { return states.ContainsKey (name) ? states [name] : null; }
		}

		public bool Play (string animation)
		{
			if (!states.ContainsKey (animation))
				return false;
			lastPlayed = animation;
			return true;
		}

		internal override Component CopyFor (GameObject owner)
		{
			Animation a = (Animation)base.CopyFor (owner);
			a.states = states.ToDictionary (s => s.Key, s => new AnimationState { clip = s.Value.clip, speed = s.Value.speed });
			return a;
		}
	}

	public class AudioClip : Object
	{
		/// <summary>Settable here (host side): a clip holds no samples.</summary>
		public float length { get; set; }
	}

	/// <summary>Plays nothing aloud: isPlaying holds from Play until the clip's length has passed at its pitch.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f;
		public float volume = 1f;
		double startsAt, endsAt;

		public void Play ()
		{
			Play (0);
		}

		/// <summary>Starts after a delay in samples at 44.1 kHz.</summary>
		public void Play (ulong delay)
		{
			if (clip == null)
				return;
			startsAt = Time.now + delay / 44100.0;
			endsAt = startsAt + clip.length / Mathf.Abs (pitch);
		}

		public bool isPlaying { get { return Time.now >= startsAt && Time.now < endsAt; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
	}

	/// <summary>Looks straight ahead along z: screen x, y are world x, y, with no projection.</summary>
	public class Camera : Behaviour
	{
		public static Camera main {
			get {
				GameObject go = GameObject.FindGameObjectWithTag ("MainCamera");
				return go == null ? null : go.GetComponent<Camera> ();
			}
		}

		public Ray ScreenPointToRay (Vector3 position)
		{
			return new Ray (new Vector3 (position.x, position.y, transform.position.z), Vector3.forward);
		}
	}
}
