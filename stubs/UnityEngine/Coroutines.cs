// Stand-in for UnityEngine (Unity engine core): coroutine and yield types, async operations, written from the game's callers.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _routine;
        internal object _wait;
        internal float _resumeTime;
        internal int _lastStepFrame = -1;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    // Other stand-ins (Resources, UnityWebRequest) finish it with Complete().
    public class AsyncOperation : YieldInstruction
    {
        private volatile bool _isDone;

        public bool isDone { get { return _isDone; } }

        internal void Complete() { _isDone = true; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object _asset;

        public Object asset { get { return _asset; } }
    }
}
