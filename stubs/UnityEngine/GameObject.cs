// Stand-in for the Unity engine: game objects and their components, with no scene or frame loop.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject
    {
        private List<Component> Components = new List<Component>();

        public GameObject()
        {
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; private set; }

        /// <summary>
        /// Unlike Unity, which runs Awake as soon as a MonoBehaviour is added, nothing is called
        /// here, so callers send Awake and Start themselves.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in Components)
            {
                if (component is T found) return found;
            }
            return null;
        }

        /// <summary>
        /// A component without the method is skipped silently, whereas Unity by default logs an
        /// error when no component receives the message.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (Component component in Components.ToArray())
            {
                MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method != null) method.Invoke(component, null);
            }
        }

        /// <summary>
        /// The copy gets no Awake, unlike with Unity's Instantiate.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject();
            copy.transform.position = original.transform.position;
            copy.transform.localScale = original.transform.localScale;
            parent.Children.Add(copy.transform);
            foreach (Component component in original.Components)
            {
                if (!(component is Transform)) copy.Add(component.Copy());
            }
            return copy;
        }

        private void Add(Component component)
        {
            component.gameObject = this;
            Components.Add(component);
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        internal List<Transform> Children = new List<Transform>();

        public Vector3 position;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        public int childCount
        {
            get { return Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return Children[index];
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshCollider : Component
    {
        public Mesh sharedMesh;
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SerializeField : System.Attribute
    {
    }

    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : System.Attribute
    {
        public RequireComponent(System.Type type)
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.WriteLine(message);
        }
    }
}
