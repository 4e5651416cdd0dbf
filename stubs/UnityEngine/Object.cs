// Stand-in of the Unity engine, written for this project from what src/ calls; not Unity's code.
// Objects, components and the parent/child hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    public class Object {
        public virtual string name { get; set; }
        internal bool destroyed;

        internal virtual bool alive => !destroyed;

        // A destroyed object tests false.
        public static implicit operator bool(Object obj) => obj is not null && obj.alive;

        public static void Destroy(Object obj, float t = 0) => PlayerLoop.destroyLater(obj, t);

        /// <summary>
        /// The rotation argument is ignored here, while Unity applies it to the copy.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            PlayerLoop.instantiate((GameObject)original, position);

        internal Object copy() {
            var clone = (Object)MemberwiseClone();
            clone.destroyed = false;
            return clone;
        }
    }

    public sealed class GameObject : Object {
        public string tag = "Untagged";
        internal List<Component> components = new List<Component>();
        public Transform transform { get; internal set; }

        // A type derived from Transform among components (RectTransform) becomes the transform.
        public GameObject(string name, params Type[] components) {
            this.name = name;
            PlayerLoop.objects.Add(this);
            transform = (Transform)AddComponent(components.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform));
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) {
                AddComponent(type);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            PlayerLoop.added(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        // The object itself first, then its children, depth first.
        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        /// <summary>
        /// Only a whole name is matched here, with no '/' path lookup through parents as in Unity.
        /// </summary>
        public static GameObject Find(string name) => PlayerLoop.objects.FirstOrDefault(o => o.name == name);
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        internal override bool alive => !destroyed && gameObject.alive;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool started;

        public void Invoke(string methodName, float time) => PlayerLoop.schedule(this, methodName, time, -1);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            PlayerLoop.schedule(this, methodName, time, repeatRate);

        public void CancelInvoke() => PlayerLoop.cancel(this, false);

        public void StartCoroutine(IEnumerator routine) => PlayerLoop.startCoroutine(this, routine);

        public void StopAllCoroutines() => PlayerLoop.cancel(this, true);
    }

    public class Transform : Component, IEnumerable {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        // World position follows the parent; scale and rotation of parents are not applied.
        public Vector3 position {
            get => parentTransform ? parentTransform.position + localPosition : localPosition;
            set => localPosition = parentTransform ? value - parentTransform.position : value;
        }

        // Setting the parent keeps the world position.
        public Transform parent {
            get => parentTransform;
            set {
                var worldPosition = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = worldPosition;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform {
        public Vector2 sizeDelta;
        /// <summary>
        /// The rect comes from sizeDelta alone, while Unity's rect also depends on the anchors.
        /// </summary>
        public Rect rect => new Rect { width = sizeDelta.x, height = sizeDelta.y };
    }
}
