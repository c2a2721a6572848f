// Stand-in for the Unity engine, not the engine: the player loop, game time, input and the application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    // Stand-in only: the host's side of the player, which Unity keeps inside the engine.
    // GameObjects made before LoadScene are assets, such as prefabs: no loop runs them.
    public static class Player
    {
        internal const float itsStep = 0.02f;
        internal static bool itsSceneOpen, itsLoading, itsQuit;
        internal static readonly List<BoxCollider2D> itsColliders = new List<BoxCollider2D>();
        static readonly List<GameObject> itsObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> itsBehaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> itsCoroutines = new List<Coroutine>();
        internal static long itsFrame;

        class Coroutine
        {
            internal MonoBehaviour itsOwner;
            internal string itsName;
            internal IEnumerator itsRoutine;
            internal float itsWakeTime;
            internal long itsFrame;
            internal bool itsStopped;
        }

        // As Unity loads a scene: all its objects and fields first, then Awake and OnEnable of the active ones.
        public static void LoadScene(Action theBuild)
        {
            itsSceneOpen = itsLoading = true;
            theBuild();
            itsLoading = false;
            Awaken(itsObjects.ToArray());
        }

        // Game time passes, a frame a step; false once the scripts have called Application.Quit.
        public static bool Run(float theSeconds)
        {
            // Frames are the seconds divided by 0.02, rounded half to even: Run(1) runs 50 frames
            // and Run(0.01) runs none.
            for (long theFrames = (long)Math.Round(theSeconds / itsStep); 0 < theFrames && !itsQuit; --theFrames) {
                Frame();
            }
            return !itsQuit;
        }

        // A key held down for one frame, by Unity's key name.
        public static bool PressKey(string theKey)
        {
            Input.itsKeyDown = theKey;
            Run(itsStep);
            Input.itsKeyDown = null;
            return !itsQuit;
        }

        public static void MoveMouse(float theX, float theY)
        {
            Input.itsMousePosition = new Vector3(theX, theY, 0f);
        }

        static void Frame()
        {
            MonoBehaviour[] theBehaviours = itsBehaviours.ToArray();
            foreach (MonoBehaviour theBehaviour in theBehaviours) {
                if (!theBehaviour.itsStarted && theBehaviour.isActiveAndEnabled && !theBehaviour.itsDestroyed) {
                    theBehaviour.itsStarted = true;
                    if (Call(theBehaviour, "Start") is IEnumerator theRoutine) {
                        StartCoroutine(theBehaviour, "Start", theRoutine);
                    }
                }
            }
            // Only Start and Update are called; LateUpdate and FixedUpdate, which Unity also
            // calls, are never looked up.
            foreach (MonoBehaviour theBehaviour in theBehaviours) {
                if (theBehaviour.itsStarted && theBehaviour.isActiveAndEnabled && !theBehaviour.itsDestroyed) {
                    theBehaviour.itsUpdate?.Invoke();
                }
            }
            foreach (Coroutine theCoroutine in itsCoroutines.ToArray()) {
                if (!theCoroutine.itsStopped && theCoroutine.itsFrame < itsFrame && theCoroutine.itsWakeTime <= Time.time) {
                    Resume(theCoroutine);
                }
            }
            itsCoroutines.RemoveAll(theCoroutine => theCoroutine.itsStopped);
            ++itsFrame;
            Time.time = (float)(itsFrame * (double)itsStep);
        }

        internal static void Register(Component theComponent)
        {
            if (theComponent.gameObject.itsInScene) {
                if (theComponent is Transform) {
                    itsObjects.Add(theComponent.gameObject);
                }
                else if (theComponent is BoxCollider2D theCollider) {
                    itsColliders.Add(theCollider);
                }
                else if (theComponent is MonoBehaviour theBehaviour) {
                    MethodInfo theUpdate = FindMethod(theBehaviour.GetType(), "Update");
                    theBehaviour.itsUpdate = theUpdate == null ? null : (Action)theUpdate.CreateDelegate(typeof(Action), theBehaviour);
                    itsBehaviours.Add(theBehaviour);
                }
            }
        }

        internal static void Unregister(Component theComponent)
        {
            if (theComponent is MonoBehaviour theBehaviour) {
                theBehaviour.itsDestroyed = true;
                itsBehaviours.Remove(theBehaviour);
                StopCoroutines(theBehaviour, null);
            }
            itsColliders.Remove(theComponent as BoxCollider2D);
        }

        // Awake when a component's object is first active in the hierarchy, OnEnable each time it becomes active.
        internal static void Awaken(IEnumerable<GameObject> theObjects)
        {
            foreach (GameObject theObject in theObjects) {
                if (!theObject.itsInScene || itsLoading || !theObject.activeInHierarchy) {
                    continue;
                }
                foreach (Component theComponent in theObject.itsComponents.ToArray()) {
                    if (theComponent is MonoBehaviour theBehaviour) {
                        if (!theBehaviour.itsAwoken) {
                            theBehaviour.itsAwoken = true;
                            Call(theBehaviour, "Awake");
                        }
                        if (!theBehaviour.itsLive && theBehaviour.enabled && !theBehaviour.itsDestroyed) {
                            theBehaviour.itsLive = true;
                            Call(theBehaviour, "OnEnable");
                        }
                    }
                }
            }
        }

        // Deactivating an object stops its coroutines.
        internal static void Sleep(IEnumerable<GameObject> theObjects)
        {
            foreach (GameObject theObject in theObjects) {
                foreach (Component theComponent in theObject.itsComponents) {
                    if (theComponent is MonoBehaviour theBehaviour) {
                        theBehaviour.itsLive = false;
                        StopCoroutines(theBehaviour, null);
                    }
                }
            }
        }

        internal static MethodInfo FindMethod(Type theType, string theName)
        {
            return theType.GetMethod(theName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
        }

        static object Call(MonoBehaviour theBehaviour, string theName)
        {
            return FindMethod(theBehaviour.GetType(), theName)?.Invoke(theBehaviour, null);
        }

        internal static void StartCoroutine(MonoBehaviour theOwner, string theName, IEnumerator theRoutine)
        {
            Coroutine theCoroutine = new Coroutine { itsOwner = theOwner, itsName = theName, itsRoutine = theRoutine };
            itsCoroutines.Add(theCoroutine);
            Resume(theCoroutine);
        }

        // theName null: all of theOwner's coroutines.
        internal static void StopCoroutines(MonoBehaviour theOwner, string theName)
        {
            foreach (Coroutine theCoroutine in itsCoroutines) {
                if (theCoroutine.itsOwner == theOwner && (theName == null || theCoroutine.itsName == theName)) {
                    theCoroutine.itsStopped = true;
                }
            }
        }

        // Runs to the next yield: null resumes on the next frame, WaitForSeconds on the first frame at or past its time.
        static void Resume(Coroutine theCoroutine)
        {
            if (!theCoroutine.itsRoutine.MoveNext()) {
                theCoroutine.itsStopped = true;
            }
            theCoroutine.itsFrame = itsFrame;
            // Any other yielded value, such as WaitForEndOfFrame, resumes on the next frame here,
            // where Unity resumes it at the end of the same frame.
            theCoroutine.itsWakeTime = theCoroutine.itsRoutine.Current is WaitForSeconds theWait ? Time.time + theWait.itsSeconds : 0f;
        }
    }

    public static class Time
    {
        static readonly Stopwatch itsClock = Stopwatch.StartNew();

        /// <summary>
        /// Game time moves in fixed 0.02 s frames and ignores the real clock, unlike Unity's, which
        /// follows real elapsed time with a varying deltaTime.
        /// </summary>
        public static float time { get; internal set; }

        public static float deltaTime => Player.itsStep;

        public static float realtimeSinceStartup => (float)itsClock.Elapsed.TotalSeconds;
    }

    public static class Input
    {
        internal static string itsKeyDown;
        internal static Vector3 itsMousePosition;

        public static bool anyKeyDown => itsKeyDown != null;

        public static Vector3 mousePosition => itsMousePosition;

        public static bool GetKeyDown(string theName)
        {
            return itsKeyDown == theName;
        }

        public static bool GetKeyDown(KeyCode theKey)
        {
            // Compares the lowercased enum name, so KeyCode.Escape matches the key name escape; at
            // most one key is down in a frame.
            return itsKeyDown == theKey.ToString().ToLowerInvariant();
        }
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    public static class Application
    {
        public static string version => Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;

        public static bool isEditor => false;

        public static void Quit()
        {
            Player.itsQuit = true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1280x720, where Unity reports the actual window size.
        /// </summary>
        public static int width => 1280;

        public static int height => 720;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
