// Stand-in for Unity's MonoBehaviour and coroutine types (Coroutine, WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate): only the members the game calls.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        // Runs the routine at once up to its first yield.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartRoutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = Host.FindRoutine(GetType(), methodName);
            if (method == null)
            {
                Host.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
                return null;
            }
            object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
            IEnumerator routine;
            try
            {
                routine = (IEnumerator)method.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Host.LogException(e.InnerException, "StartCoroutine " + methodName);
                return null;
            }
            return Host.StartRoutine(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Host.StopRoutine(routine);
        }

        // Stops every routine of this behaviour started by that name.
        public void StopCoroutine(string methodName)
        {
            Host.StopRoutines(this, methodName);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Running, NextFrame, Seconds, EndOfFrame, Child }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool done;
        internal Wait wait;
        internal int waitFrame;
        internal double waitUntil;
        internal Coroutine child;
        internal Coroutine waiter;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }
}
