// Stand-in for the Unity engine (UnityEngine): the object tree, components, transforms,
// Instantiate and Destroy. Plain code, not Unity's; only what the scripts in src/ call.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	/// <summary>
	/// Keeps the scene as object trees rooted in PlayerLoop.Roots, with each object's first
	/// component as its transform; Instantiate deep-copies a tree and repoints references inside it
	/// to the copies.
	/// </summary>
	public class Object
	{
		public virtual string name { get; set; }

		public static T Instantiate<T>(T original) where T : Object
		{
			var map = new Dictionary<object, object>();
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			GameObject copy = GameObject.CloneTree(source, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map)
			{
				if (pair.Value is Component component)
					GameObject.RemapFields(component, map);
			}
			PlayerLoop.Roots.Add(copy);
			return (T)map[original];
		}

		/// <summary>
		/// The rotation is ignored, and the position only sets the copy's anchoredPosition x and y,
		/// unlike Unity, which sets the world position and rotation.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T copy = Instantiate(original);
			RectTransform rect = (RectTransform)((copy as GameObject)?.transform ?? ((Component)(Object)copy).transform);
			rect.anchoredPosition = new Vector2(position.x, position.y);
			return copy;
		}

		/// <summary>Removes the object at the end of the current frame.</summary>
		public static void Destroy(Object obj)
		{
			// Only a GameObject can be given here, since a component fails the cast; Unity's
			// Destroy also removes single components.
			PlayerLoop.Destroyed.Add((GameObject)obj);
		}

		internal Object ShallowCopy()
		{
			return (Object)MemberwiseClone();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		private bool active = true;

		public GameObject(string name) : this(name, true)
		{
		}

		/// <summary>Outside the scene and with no components, for a copy.</summary>
		private GameObject(string name, bool inScene)
		{
			this.name = name;
			if (inScene)
			{
				// A new object gets a RectTransform here, where Unity gives it a plain Transform.
				AddComponent<RectTransform>();
				PlayerLoop.Roots.Add(this);
			}
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			active = value;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (Component component in components)
			{
				if (component is T found)
					return found;
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			var found = new List<T>();
			foreach (Component component in components)
			{
				if (component is T item)
					found.Add(item);
			}
			return found.ToArray();
		}

		/// <summary>The path from the scene root, parts joined by '/'.</summary>
		public string path
		{
			get { return transform.parent == null ? name : transform.parent.gameObject.path + "/" + name; }
		}

		/// <summary>Finds an active object by its name or by its path (or the end of its path).</summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject root in PlayerLoop.Roots.ToArray())
			{
				GameObject found = FindBelow(root, name);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>Whether the name or the path (or the end of the path) is this object's.</summary>
		internal bool IsNamed(string nameOrPath)
		{
			return name == nameOrPath || (nameOrPath.Contains("/") && ("/" + path).EndsWith("/" + nameOrPath));
		}

		private static GameObject FindBelow(GameObject obj, string name)
		{
			if (!obj.active)
				return null;
			if (obj.IsNamed(name))
				return obj;
			foreach (Transform child in obj.transform.children)
			{
				GameObject found = FindBelow(child.gameObject, name);
				if (found != null)
					return found;
			}
			return null;
		}

		internal static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			var copy = new GameObject(source.name, false);
			copy.active = source.active;
			map[source] = copy;
			foreach (Component component in source.components)
			{
				var clone = (Component)component.ShallowCopy();
				clone.gameObject = copy;
				if (clone is Transform transform)
				{
					transform.parentTransform = null;
					transform.children = new List<Transform>();
				}
				if (clone is MonoBehaviour behaviour)
					behaviour.started = false;
				copy.components.Add(clone);
				map[component] = clone;
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childCopy = CloneTree(child.gameObject, map);
				childCopy.transform.parentTransform = copy.transform;
				copy.transform.children.Add(childCopy.transform);
			}
			return copy;
		}

		/// <summary>Points a copied component's references into the prefab at the copy instead.</summary>
		internal static void RemapFields(Component component, Dictionary<object, object> map)
		{
			for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = field.GetValue(component);
					if (value is UnityEventBase unityEvent)
						field.SetValue(component, unityEvent.Copy(map));
					else if (value != null && map.TryGetValue(value, out object mapped))
						field.SetValue(component, mapped);
				}
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return gameObject.GetComponents<T>();
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		public static void print(object message)
		{
			Debug.Log(message);
		}

		public void StartCoroutine(System.Collections.IEnumerator routine)
		{
			PlayerLoop.StartCoroutine(this, routine);
		}
	}

	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Vector3 eulerAngles;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent { get { return parentTransform; } }
		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		/// <summary>Finds a child by name, or a descendant by a path of names joined by '/'.</summary>
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				current = current.children.Find(child => child.gameObject.name == part);
				if (current == null)
					return null;
			}
			return current;
		}

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		/// <summary>
		/// worldPositionStays is ignored and anchoredPosition is kept, so the world position
		/// changes with the new parent, unlike Unity when it is true.
		/// </summary>
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			else
				PlayerLoop.Roots.Remove(gameObject);
			parentTransform = newParent;
			if (newParent != null)
				newParent.children.Add(this);
			else
				PlayerLoop.Roots.Add(gameObject);
		}

		public void SetSiblingIndex(int index)
		{
			if (parentTransform == null)
				return;
			parentTransform.children.Remove(this);
			parentTransform.children.Insert(index, this);
		}

		/// <summary>The world position: the anchored positions of this object and its parents added up.</summary>
		public Vector3 position
		{
			// Only anchored positions are summed, and there is no setter; scale, rotation, anchors
			// and pivot are ignored, unlike Unity.
			get
			{
				Vector2 local = ((RectTransform)this).anchoredPosition;
				Vector3 above = parentTransform == null ? new Vector3(0, 0, 0) : parentTransform.position;
				return above + new Vector3(local.x, local.y, 0);
			}
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;
		public Vector2 anchorMin;
	}
}
