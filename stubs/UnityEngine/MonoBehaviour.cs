// Stand-in for the engine's MonoBehaviour: the game's scripts; their messages (Awake, Update, ...) are found by name and sent by Engine.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Attach clears the lifecycle flags of a new or copied behaviour and registers it with Engine;
    /// coroutines and delayed invokes are handed to Engine too.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool live;
        internal bool started;
        internal bool startQueued;

        internal override void Attach(GameObject go)
        {
            base.Attach(go);
            awoken = false;
            live = false;
            started = false;
            startQueued = false;
            Engine.RegisterBehaviour(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = Engine.FindMethod(this, methodName, 0);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Engine.StartCoroutine(this, (IEnumerator)method.Invoke(this, null), methodName);
        }

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(c => c == routine && c.Owner == this);
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(c => c.MethodName == methodName && c.Owner == this);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
    }
}
