// Stands in for the Unity engine: objects, the scene's game objects, components and transforms.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		private bool destroyed;

		public string name { get; set; } = "";

		// As in Unity, a destroyed object compares equal to null and tests false.
		private static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b) => (!Alive(a) && !Alive(b)) || ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object other ? this == other : o == null && !Alive(this);
		public override int GetHashCode() => base.GetHashCode();

		// Every enabled object of type T on the active objects of the scene, in the order they were made.
		public static T[] FindObjectsOfType<T>() where T : Component =>
			GameObject.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

		// Destroys at once rather than at the end of the frame.
		public static void Destroy(Object obj)
		{
			if (Alive(obj))
			{
				obj.destroyed = true;
				obj.Release();
			}
		}

		/// <summary>
		/// A component passed here is copied field by field, keeps the same owner and is attached
		/// to nothing, unlike Unity, which clones the component's whole game object and returns the
		/// matching component of the clone.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = original.Copy();
			copy.name = original.name + "(Clone)";
			if (copy is GameObject go)
			{
				go.transform.position = position;
				go.transform.rotation = rotation;
			}
			return copy;
		}

		internal virtual void Release()
		{
			Resources.UnloadAsset(this);
		}

		internal virtual Object Copy() => (Object)MemberwiseClone();
	}

	public sealed class GameObject : Object
	{
		// Every live GameObject of the scene, in creation order; Find looks here.
		internal static readonly List<GameObject> scene = new List<GameObject>();

		internal readonly List<Component> components = new List<Component>();

		public int layer { get; set; }
		public bool activeSelf { get; private set; } = true;
		public Transform transform { get; }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			scene.Add(this);
		}

		public bool activeInHierarchy => activeSelf && (ReferenceEquals(transform.parent, null) || transform.parent.gameObject.activeInHierarchy);

		public Camera camera => GetComponent<Camera>();

		public static GameObject Find(string name) => scene.Find(g => g.name == name && g.activeInHierarchy);

		public void SetActiveRecursively(bool state)
		{
			activeSelf = state;
			foreach (Transform child in transform.children)
			{
				child.gameObject.SetActiveRecursively(state);
			}
		}

		public T GetComponent<T>() where T : Component => (T)components.Find(c => c is T);

		public Component GetComponent(string type) => components.Find(c => c.GetType().Name == type);

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			return c;
		}

		private void Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
			c.Attached();
		}

		internal void Detach(Component c) => components.Remove(c);

		internal override void Release()
		{
			foreach (Transform child in transform.children.ToArray())
			{
				Destroy(child.gameObject);
			}
			transform.parent = null;
			foreach (Component c in components.ToArray())
			{
				Destroy(c);
			}
			scene.Remove(this);
		}

		// A copy with copies of every component and child, in the scene as a new object.
		internal override Object Copy()
		{
			GameObject copy = new GameObject(name) { layer = layer, activeSelf = activeSelf };
			copy.transform.position = transform.position;
			copy.transform.rotation = transform.rotation;
			foreach (Component c in components)
			{
				if (!(c is Transform))
				{
					copy.Attach((Component)c.Copy());
				}
			}
			foreach (Transform child in transform.children)
			{
				((GameObject)child.gameObject.Copy()).transform.parent = copy.transform;
			}
			return copy;
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject => owner;
		public Transform transform => owner.transform;
		public Camera camera => owner.GetComponent<Camera>();
		public AudioSource audio => owner.GetComponent<AudioSource>();

		public T GetComponent<T>() where T : Component => owner.GetComponent<T>();
		public Component GetComponent(string type) => owner.GetComponent(type);

		internal virtual void Attached()
		{
			// The name is copied once, when the component is attached, so renaming the game object
			// later leaves it behind, unlike Unity, where a component's name is always its game
			// object's.
			name = owner.name;
		}

		internal override void Release() => owner.Detach(this);
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public class Transform : Component
	{
		private Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		/// <summary>
		/// A plain stored value that does not follow the parent, unlike Unity, where moving a
		/// parent moves its children with it.
		/// </summary>
		public Vector3 position { get; set; }
		public Quaternion rotation { get; set; } = Quaternion.identity;

		public Transform parent
		{
			get => parentTransform;
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public Transform FindChild(string name) => children.Find(c => c.gameObject.name == name);
	}
}
