/*
 * Runs queued callbacks from Update. InvokeCallback queues one for the next Update, or for when
 * Time.time reaches a delay. CancelScheduledCallback drops delayed ones by name. Both lists are
 * locked whenever they are touched. Instance is whichever object last ran Awake.
 */
using System.Collections.Generic;
using UnityEngine;


public class CallbackInvoker : MonoBehaviour
{
    public delegate void EventCallback(object param);
    static CallbackInvoker _instance;

    private List<InstantCallback> _list = new List<InstantCallback>();
    private List<DelayedCallback> _delayedlist = new List<DelayedCallback>();

    public static CallbackInvoker Instance
    {
        get
        {
            return _instance;
        }
    }
    void Awake()
    {
        _instance = this;
    }

    public void Update()
    {
        lock (_list)
        {
            if (_list.Count != 0)
            {
                // The list is swapped out before running. Callbacks queued during this pass, even
                // by these callbacks, wait for the next frame instead of changing the list being
                // enumerated.
                List<InstantCallback> cList = _list;
                _list = new List<InstantCallback>();

                foreach (InstantCallback ci in cList)
                {
                    try
                    {
                        // Each callback gets its own try, so one that throws is logged and the
                        // rest still run.
                        ci.callback(ci.context);
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                }

            }
        }
        lock (_delayedlist)
        {
            for (int i = 0; i < _delayedlist.Count; i++)
            {
                if (Time.time >= _delayedlist[i].dueDate)
                {
                    DelayedCallback due = _delayedlist[i];
                    try
                    {
                        _delayedlist[i].callback(_delayedlist[i].context);
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                    // A callback may itself remove entries, this one included, which shifts the
                    // index; so this one is removed by reference and the scan starts again from the
                    // first entry (those before it are not due, those after it are not skipped).
                    _delayedlist.Remove(due);
                    i = -1;
                }
            }
        }
    }

    private class InstantCallback
    {
        public EventCallback callback;
        public string name;
        public object context;
    }

    private class DelayedCallback
    {
        public EventCallback callback;
        public string name;
        public object context;
        public float dueDate;
    }

    public void InvokeCallback(EventCallback callback, object param = null, string name = null)
    {
        InstantCallback ci = new InstantCallback();
        ci.callback = callback;
        ci.context = param;
        ci.name = name;

        lock (_list)
        {
            _list.Add(ci);
        }
    }

    /// <summary>
    /// Only delayed callbacks can be cancelled, and every match is removed. A null name matches
    /// each delayed callback queued without a name.
    /// </summary>
    public void CancelScheduledCallback(string cbName)
    {
        lock (_delayedlist)
        {
            for (int i = 0; i < _delayedlist.Count; i++)
            {
                if (_delayedlist[i].name == cbName)
                {
                    // The index steps back so the entry shifted into this slot is checked next.
                    _delayedlist.RemoveAt(i--);
                }
            }
        }

    }

    public void InvokeCallback(EventCallback callback, object param, float delay, string name = null)
    {
        DelayedCallback ci = new DelayedCallback();
        ci.callback = callback;
        ci.context = param;
        // The due time is in Time.time seconds. A delay of 0 can still run in the same frame if
        // this component's Update has not run yet.
        ci.dueDate = Time.time + delay;
        ci.name = name;
        lock (_delayedlist)
        {
            _delayedlist.Add(ci);
        }
    }
}
