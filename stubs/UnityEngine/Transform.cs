// Stand-in for the Unity engine's Transform (UnityEngine): parent and children, local and world position
// (world = parent position + local position; parent scale and rotation do not move children), scale, rotation,
// Translate, Rotate and Find / FindChild by name (inactive children included).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		Self = 1
	}

	public class Transform : Component
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPositionField = Vector3.zero;
		internal Quaternion localRotationField = Quaternion.identity;
		internal Vector3 localScaleField = Vector3.one;

		public Vector3 localPosition
		{
			get { return localPositionField; }
			set { localPositionField = value; }
		}

		public Vector3 position
		{
			get
			{
				if (parentTransform == null)
					return localPositionField;
				return parentTransform.position + localPositionField;
			}
			set
			{
				if (parentTransform == null)
					localPositionField = value;
				else
					localPositionField = value - parentTransform.position;
			}
		}

		public Vector3 localScale
		{
			get { return localScaleField; }
			set { localScaleField = value; }
		}

		public Quaternion localRotation
		{
			get { return localRotationField; }
			set { localRotationField = value; }
		}

		public Quaternion rotation
		{
			get
			{
				if (parentTransform == null)
					return localRotationField;
				return parentTransform.rotation * localRotationField;
			}
			set
			{
				if (parentTransform == null)
					localRotationField = value;
				else
					localRotationField = Quaternion.Inverse(parentTransform.rotation) * value;
			}
		}

		public Vector3 localEulerAngles
		{
			get { return localRotationField.eulerAngles; }
		}

		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		// Setting the parent keeps the world position, as the engine does.
		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value); }
		}

		private void SetParent(Transform newParent)
		{
			if (newParent == parentTransform)
				return;
			for (Transform t = newParent; t != null; t = t.parentTransform)
			{
				if (t == this)
				{
					Debug.LogError("Can't make " + name + " a child of its own child " + newParent.name);
					return;
				}
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			bool wasActive = owner.activeInHierarchy;

			Detach();
			if (newParent != null)
				AttachTo(newParent);
			position = worldPosition;
			rotation = worldRotation;

			// A child put under a prefab leaves the world; a prefab object put under a live object joins it.
			if (newParent != null && newParent.owner.inWorld != owner.inWorld)
				Engine.MoveTree(owner, newParent.owner.inWorld);
			else if (owner.inWorld && wasActive != owner.activeInHierarchy)
				Engine.RefreshTree(owner);
		}

		internal void AttachTo(Transform newParent)
		{
			parentTransform = newParent;
			newParent.children.Add(this);
		}

		internal void Detach()
		{
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = null;
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentTransform != null)
					t = t.parentTransform;
				return t;
			}
		}

		// A direct child by name, or a path "a/b" of children; inactive children are found too.
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0)
					continue;
				Transform next = null;
				foreach (Transform child in current.children)
				{
					if (!child.destroyed && child.owner.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
					return null;
				current = next;
			}
			return current;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		// Moves by translation along the object's own axes.
		public void Translate(Vector3 translation)
		{
			position = position + rotation * translation;
		}

		// Rotates by Euler angles about the object's own axes (the game passes Space.Self only).
		public void Rotate(Vector3 eulerAngles)
		{
			Rotate(eulerAngles, Space.Self);
		}

		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion turn = Quaternion.Euler(eulerAngles);
			localRotationField = localRotationField * turn;
		}
	}
}
