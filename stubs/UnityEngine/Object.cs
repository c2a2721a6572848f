// Stand-in for the Unity engine, not the engine: the objects, components and transforms that the scripts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; } = "";

        // Clones a prefab as a child of theParent: the same component types and serialized field values, then Awake and OnEnable at once.
        public static GameObject Instantiate(GameObject theOriginal, Transform theParent)
        {
            GameObject theClone = theOriginal.Clone(theParent);
            Player.Awaken(theClone.Hierarchy());
            return theClone;
        }

        // Components only, as the scripts destroy them.
        public static void Destroy(Object theObject)
        {
            if (theObject is Component theComponent) {
                // Removed at once, with no OnDisable or OnDestroy; Unity destroys after the
                // current frame's updates and calls both.
                theComponent.gameObject.itsComponents.Remove(theComponent);
                Player.Unregister(theComponent);
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> itsComponents = new List<Component>();
        internal readonly bool itsInScene = Player.itsSceneOpen;
        bool itsActive = true;

        public GameObject(string theName)
        {
            name = theName;
            transform = Add<Transform>();
        }

        public Transform transform { get; }

        public bool activeSelf => itsActive;

        public bool activeInHierarchy => itsActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool theValue)
        {
            if (theValue != itsActive) {
                bool theWasActive = activeInHierarchy;
                itsActive = theValue;
                if (theValue) {
                    Player.Awaken(Hierarchy());
                }
                else if (theWasActive) {
                    // Sleep stops coroutines but calls no OnDisable, which Unity calls on each
                    // active behaviour that goes inactive.
                    Player.Sleep(Hierarchy());
                }
            }
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component theComponent in itsComponents) {
                if (theComponent is T theFound) {
                    return theFound;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T theComponent = Add<T>();
            Player.Awaken(new[] { this });
            return theComponent;
        }

        T Add<T>() where T : Component, new()
        {
            return (T)Add(typeof(T));
        }

        Component Add(Type theType)
        {
            Component theComponent = (Component)Activator.CreateInstance(theType);
            theComponent.gameObject = this;
            itsComponents.Add(theComponent);
            Player.Register(theComponent);
            return theComponent;
        }

        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (Transform theChild in transform) {
                foreach (GameObject theObject in theChild.gameObject.Hierarchy()) {
                    yield return theObject;
                }
            }
        }

        internal GameObject Clone(Transform theParent)
        {
            // Every copied object gets (Clone) added to its name, children too; Unity adds it only
            // to the copy's root.
            GameObject theClone = new GameObject(name + "(Clone)");
            theClone.itsActive = itsActive;
            theClone.transform.SetParent(theParent, false);
            theClone.transform.localPosition = transform.localPosition;
            theClone.transform.eulerAngles = transform.eulerAngles;
            theClone.transform.localScale = transform.localScale;
            foreach (Component theComponent in itsComponents) {
                if (!(theComponent is Transform)) {
                    theComponent.CopyFieldsTo(theClone.Add(theComponent.GetType()));
                }
            }
            foreach (Transform theChild in transform) {
                theChild.gameObject.Clone(theClone.transform);
            }
            return theClone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        // Unity copies the serialized fields: public or [SerializeField], not static, not readonly.
        internal void CopyFieldsTo(Component theClone)
        {
            for (Type theType = GetType(); theType != typeof(Component); theType = theType.BaseType) {
                foreach (FieldInfo theField in theType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (!theField.IsInitOnly && (theField.IsPublic || theField.IsDefined(typeof(SerializeField)))) {
                        // Values are copied as references, so the clone shares arrays and
                        // referenced objects with the original. Unity copies serialized arrays and
                        // repoints references within the prefab to the clone's own copies.
                        theField.SetValue(theClone, theField.GetValue(this));
                    }
                }
            }
        }
    }

    // Position only: a parent's rotation and scale are not passed on to its children.
    public class Transform : Component, IEnumerable
    {
        readonly List<Transform> itsChildren = new List<Transform>();
        Vector3 itsEulerAngles;
        internal float itsCos = 1f, itsSin;

        public Transform parent { get; private set; }

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public Vector3 eulerAngles
        {
            get { return itsEulerAngles; }
            set {
                itsEulerAngles = value;
                itsCos = Mathf.Cos(value.z * Mathf.Deg2Rad);
                itsSin = Mathf.Sin(value.z * Mathf.Deg2Rad);
            }
        }

        public void SetParent(Transform theParent, bool theWorldPositionStays)
        {
            Vector3 thePosition = position;
            parent?.itsChildren.Remove(this);
            parent = theParent;
            theParent?.itsChildren.Add(this);
            if (theWorldPositionStays) {
                position = thePosition;
            }
        }

        // In the object's own axes, as Unity's Space.Self.
        public void Translate(Vector3 theTranslation)
        {
            position += new Vector3(theTranslation.x * itsCos - theTranslation.y * itsSin, theTranslation.x * itsSin + theTranslation.y * itsCos, theTranslation.z);
        }

        public Transform Find(string theName)
        {
            // Finds only a direct child, by exact name; Unity's Find also takes a path such as
            // Panel/Text.
            return itsChildren.Find(theChild => theChild.gameObject.name == theName);
        }

        public IEnumerator GetEnumerator()
        {
            return itsChildren.ToArray().GetEnumerator();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting this calls neither OnEnable nor OnDisable, as Unity would; Start and Update
        /// merely skip a disabled behaviour.
        /// </summary>
        [field: SerializeField] public bool enabled { get; set; } = true;

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool itsAwoken, itsLive, itsStarted, itsDestroyed;
        internal Action itsUpdate;

        public void StartCoroutine(string theMethodName)
        {
            MethodInfo theMethod = Player.FindMethod(GetType(), theMethodName);
            Player.StartCoroutine(this, theMethodName, (IEnumerator)theMethod.Invoke(this, null));
        }

        public void StopCoroutine(string theMethodName)
        {
            Player.StopCoroutines(this, theMethodName);
        }

        public static void print(object theMessage)
        {
            Console.WriteLine(theMessage);
        }
    }
}
