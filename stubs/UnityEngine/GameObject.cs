// Stand-in for the Unity engine's GameObject (UnityEngine): a named, tagged object holding components, with
// SetActive, AddComponent, GetComponent(s)(InChildren) and the static Find / FindGameObjectsWithTag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfField = true;

		// In the loaded world (false for prefabs made with Engine.MakePrefab and for destroyed objects).
		internal bool inWorld;

		// Set by DontDestroyOnLoad on a root object.
		internal bool keepOnLoad;

		// Creation order, for Engine.Objects.
		internal long serial;

		private Transform _transform;

		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			_transform = new Transform();
			_transform.owner = this;
			components.Add(_transform);
			Engine.Register(this);
		}

		public Transform transform
		{
			get { return _transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return activeSelfField; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = _transform; t != null; t = t.parentTransform)
				{
					if (!t.owner.activeSelfField)
						return false;
				}
				return true;
			}
		}

		// Activating runs Awake (first time) and OnEnable on the now active tree; deactivating runs OnDisable.
		public void SetActive(bool value)
		{
			if (activeSelfField == value)
				return;
			activeSelfField = value;
			Engine.RefreshTree(this);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// Adds the components named by [RequireComponent] first when they are missing.
		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponentInternal(this, componentType, true);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			AddComponentsOf(this, found);
			return found.ToArray();
		}

		// Depth first over this object and its children; only active objects count.
		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			if (all.Length == 0)
				return default(T);
			return all[0];
		}

		// This object first, then its children depth first; inactive objects are left out.
		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			CollectInChildren(this, found);
			return found.ToArray();
		}

		private static void CollectInChildren<T>(GameObject go, List<T> found)
		{
			if (!go.activeInHierarchy)
				return;
			AddComponentsOf(go, found);
			foreach (Transform child in go.transform.children.ToArray())
				CollectInChildren(child.owner, found);
		}

		private static void AddComponentsOf<T>(GameObject go, List<T> found)
		{
			foreach (Component c in go.components)
			{
				if (!c.destroyed && c is T)
					found.Add((T)(object)c);
			}
		}

		// The first active object of the loaded world with that name.
		public static GameObject Find(string name)
		{
			if (name == null)
				return null;
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (go.name == name && go.activeInHierarchy)
					return go;
			}
			return null;
		}

		// Every active object of the loaded world with that tag.
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (go.tag == tag && go.activeInHierarchy)
					found.Add(go);
			}
			return found.ToArray();
		}
	}
}
