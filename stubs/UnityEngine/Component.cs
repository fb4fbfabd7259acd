// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (UnityEngine): access to the owning
// GameObject and its parts, enabled with OnEnable/OnDisable, Invoke and coroutines.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		// Life-cycle state kept by the Engine.
		internal bool awoken;
		internal bool onEnableCalled;
		internal bool started;
		internal bool pendingAwake;

		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return owner == null ? null : owner.transform; }
		}

		public override string name
		{
			get { return owner == null ? base.name : owner.name; }
			set
			{
				if (owner == null)
					base.name = value;
				else
					owner.name = value;
			}
		}

		public Renderer renderer { get { return owner.renderer; } }
		public Collider collider { get { return owner.collider; } }

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return owner.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return owner.GetComponentsInChildren<T>();
		}

		// Whether the Engine treats the component as switched on (Behaviours can be switched off).
		internal virtual bool IsSwitchedOn
		{
			get { return true; }
		}
	}

	public class Behaviour : Component
	{
		[SerializeField]
		internal bool enabledField = true;

		// Switching on or off runs OnEnable / OnDisable when the object is active.
		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField == value)
					return;
				enabledField = value;
				Engine.RefreshComponent(this);
			}
		}

		internal override bool IsSwitchedOn
		{
			get { return enabledField; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// Calls the named method after time seconds (scaled time).
		public void Invoke(string methodName, float time)
		{
			Engine.AddInvoke(this, methodName, time, 0f);
		}

		// Calls the named method after time seconds, then every repeatRate seconds.
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			Engine.CancelInvokes(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			Engine.CancelInvokes(this, methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return Engine.HasInvoke(this, methodName);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine);
		}

		// Starts the coroutine method of that name on this behaviour.
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo method = Engine.FindMethod(GetType(), methodName, 0);
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = Engine.CallMethod(this, method, null) as IEnumerator;
			if (routine == null)
				return null;
			return Engine.StartCoroutine(this, routine);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	// The handle StartCoroutine returns.
	public sealed class Coroutine
	{
	}
}
