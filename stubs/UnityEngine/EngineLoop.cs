// Stand-in for the Unity engine (UnityEngine): the frame loop, the one member a host calls to
// play the scene. Each frame: Start for new scripts, FixedUpdate and the rigidbody step for each
// due fixed step, Update, due InvokeRepeating calls, LateUpdate. Disabled scripts and inactive
// objects are skipped.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static float fixedDeltaTime = 0.02f;

        internal static float time;
        static float fixedTime;

        /// <summary>Plays one frame of deltaTime seconds.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.frameCount++;
            Each(b => { if (!b.started) { b.started = true; b.CallMessage("Start"); } }, false);

            time += deltaTime;
            while (fixedTime + fixedDeltaTime <= time + 1e-6f)
            {
                fixedTime += fixedDeltaTime;
                Time.deltaTime = fixedDeltaTime;
                Each(b => b.CallMessage("FixedUpdate"));
                foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) rb.Step(fixedDeltaTime);
            }

            Time.deltaTime = deltaTime;
            Each(b => b.CallMessage("Update"));
            Each(RunInvocations);
            Each(b => b.CallMessage("LateUpdate"));
            Input.EndFrame();
        }

        static void RunInvocations(Behaviour b)
        {
            if (b.invocations == null) return;
            foreach (Invocation inv in b.invocations.ToArray())
            {
                while (inv.due <= time + 1e-6f && b.isActiveAndEnabled)
                {
                    inv.due += inv.repeat;
                    b.CallMessage(inv.method);
                }
            }
        }

        /// <summary>Calls OnDrawGizmos on the enabled scripts of the active objects, as the editor's scene view does.</summary>
        public static void DrawGizmos()
        {
            Each(b => b.CallMessage("OnDrawGizmos"), false);
        }

        static void Each(System.Action<Behaviour> act, bool startedOnly = true)
        {
            List<Behaviour> all = new List<Behaviour>();
            foreach (GameObject go in GameObject.live)
                foreach (Component c in go.components)
                    if (c is Behaviour b) all.Add(b);
            foreach (Behaviour b in all)
                if (b && b.enabled && b.gameObject.activeInHierarchy && (b.started || !startedOnly))
                    act(b);
        }

        /// <summary>Destroys every object and restarts the clock, for a new scene.</summary>
        public static void Clear()
        {
            DestroyScene();
            time = fixedTime = 0f;
            Input.Reset();
        }

        internal static void DestroyScene()
        {
            foreach (GameObject go in GameObject.live.ToArray()) Object.Destroy(go);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}
