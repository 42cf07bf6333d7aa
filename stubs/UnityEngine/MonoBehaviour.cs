// Unity engine stand-in (not Unity): script behaviours with invokes and coroutines run by Engine's frames.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void Invoke (string methodName, float time)
		{
			Engine.invokes.Add (new Engine.Invocation { owner = this, method = methodName, due = Time.now + time, rate = float.NaN });
		}

		/// <summary>A rate of 0 or less repeats every frame.</summary>
		public void InvokeRepeating (string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add (new Engine.Invocation { owner = this, method = methodName, due = Time.now + time, rate = repeatRate });
		}

		public void CancelInvoke ()
		{
			Engine.Cancel (this, null);
		}

		public void CancelInvoke (string methodName)
		{
			Engine.Cancel (this, methodName);
		}

		/// <summary>Runs the routine at once up to its first yield; null waits a frame, WaitForSeconds waits game time.</summary>
		public Coroutine StartCoroutine (IEnumerator routine)
		{
			Engine.Routine r = new Engine.Routine { owner = this, body = routine };
			Engine.routines.Add (r);
			Engine.Step (r);
			return new Coroutine ();
		}

		internal override Component CopyFor (GameObject owner)
		{
			MonoBehaviour b = (MonoBehaviour)base.CopyFor (owner);
			b.awoken = b.started = false;
			return b;
		}
	}

	public class Coroutine
	{
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds (float seconds)
		{
			this.seconds = seconds;
		}
	}
}
