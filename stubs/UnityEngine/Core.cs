// Stand-in for the Unity engine's object model (UnityEngine): a plain host so that src/ runs
// without the engine. Only the members that src/ and the engine's part in example/ use.
// Every GameObject's transform is a RectTransform; there is no rendering, physics or layout.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string	name;
		internal bool	bDestroyed;

		//------------------------------------------------------------------
		// Deep-copies the GameObject that holds original, with its children and components, and
		// returns the copy's counterpart of original.
		public static T Instantiate<T>(T original) where T : Object
		{
			Component	component = original as Component;
			GameObject	go = component != null ? component.gameObject : (GameObject)(Object)original;
			GameObject	copy = go.Clone();
			if (component == null)
				return (T)(Object)copy;
			return (T)(Object)copy.components[go.components.IndexOf(component)];
		}

		//------------------------------------------------------------------
		public static void Destroy(Object obj)
		{
			if (obj == null)
				return;
			obj.bDestroyed = true;
			GameObject	go = obj as GameObject;
			if (go != null)
				go.transform.SetParent(null, false);
		}

		//------------------------------------------------------------------
		public static bool operator ==(Object a, Object b)
		{
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !ReferenceEquals(a, b);
		}

		public override bool Equals(object o)
		{
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		//------------------------------------------------------------------
		public static implicit operator bool(Object obj)
		{
			return !ReferenceEquals(obj, null) && !obj.bDestroyed;
		}
	}

	public class GameObject : Object
	{
		internal List<Component>	components = new List<Component>();
		private bool				bActiveSelf = true;

		//------------------------------------------------------------------
		public GameObject(string sName)
		{
			name = sName;
			AddComponent<RectTransform>();
		}

		public Transform	transform	{ get { return (Transform)components[0]; } }
		public bool			activeSelf	{ get { return bActiveSelf; } }

		public bool activeInHierarchy
		{
			get { return bActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		//------------------------------------------------------------------
		public void SetActive(bool bValue)
		{
			bActiveSelf = bValue;
		}

		//------------------------------------------------------------------
		public T AddComponent<T>() where T : Component, new()
		{
			T	component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		//------------------------------------------------------------------
		public T GetComponent<T>()
		{
			foreach (Component component in components)
				if (component is T)
					return (T)(object)component;
			return default(T);
		}

		//------------------------------------------------------------------
		// The components of the active objects of this hierarchy: the object's own first, then its
		// children depth first, as the engine orders them.
		internal void CollectComponents<T>(List<T> list)
		{
			if (!activeInHierarchy)
				return;
			foreach (Component component in components)
				if (component is T)
					list.Add((T)(object)component);
			foreach (Transform child in transform.children)
				child.gameObject.CollectComponents(list);
		}

		//------------------------------------------------------------------
		internal GameObject Clone()
		{
			GameObject	copy = new GameObject(name + "(Clone)");
			copy.bActiveSelf = bActiveSelf;
			copy.components.Clear();
			foreach (Component component in components)
				copy.components.Add(component.CloneFor(copy));
			foreach (Transform child in transform.children)
				child.gameObject.Clone().transform.SetParent(copy.transform, false);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject	gameObject	{ get; internal set; }
		public Transform	transform	{ get { return gameObject.transform; } }

		//------------------------------------------------------------------
		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		//------------------------------------------------------------------
		public T GetComponentInChildren<T>()
		{
			T[]	found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : default(T);
		}

		//------------------------------------------------------------------
		public T[] GetComponentsInChildren<T>()
		{
			List<T>	list = new List<T>();
			gameObject.CollectComponents(list);
			return list.ToArray();
		}

		//------------------------------------------------------------------
		// A copy for the cloned GameObject; events and lists that the copy must own are made anew
		// by the components that hold them.
		internal virtual Component CloneFor(GameObject go)
		{
			Component	copy = (Component)MemberwiseClone();
			copy.gameObject = go;
			return copy;
		}
	}

	public class Behaviour : Component
	{
		public bool	enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public class Camera : Behaviour
	{
	}

	public class Transform : Component
	{
		public Vector3			localPosition;
		public Transform		parent		{ get; private set; }
		internal List<Transform>	children = new List<Transform>();

		public int	childCount	{ get { return children.Count; } }

		public Transform GetChild(int iIndex)
		{
			return children[iIndex];
		}

		//------------------------------------------------------------------
		public void SetParent(Transform newParent, bool bWorldPositionStays)
		{
			if (parent != null)
				parent.children.Remove(this);
			parent = newParent;
			if (parent != null)
				parent.children.Add(this);
		}

		//------------------------------------------------------------------
		public void SetAsLastSibling()
		{
			Transform	oldParent = parent;
			SetParent(oldParent, false);
		}

		// The position in the root's space, the sum of the local positions up the chain.
		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.position + localPosition; }
		}

		//------------------------------------------------------------------
		internal override Component CloneFor(GameObject go)
		{
			Transform	copy = (Transform)base.CloneFor(go);
			copy.parent = null;
			copy.children = new List<Transform>();
			return copy;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2	sizeDelta;
	}

	public static class RectTransformUtility
	{
		//------------------------------------------------------------------
		// With no canvas scaling, the screen is the root's space: the point less the rectangle's
		// position in it.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3	vPosition = rect.position;
			localPoint = new Vector2(screenPoint.x - vPosition.x, screenPoint.y - vPosition.y);
			return true;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Application
	{
		// The device's storage folder; the host sets it.
		public static string	persistentDataPath	{ get; set; }
	}
}
