/*
 * Raises TickedEvent for colliders that carry a T component, at most once per cooldown interval
 * per collider, while they touch this trigger. The first entry registers the collider and fires at
 * once, staying in the trigger fires again each time the cooldown passes, and exiting queues the
 * collider. LateUpdate forgets an exited collider only after its cooldown has run out, so leaving
 * and quickly re-entering cannot restart the interval early. Derived classes decide through
 * IsValidTarget which components count.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

public abstract class AIntervalTriggerDetector2D<T> : MonoBehaviour where T : Behaviour
{
    /// <summary>
    /// Minimum seconds between two TickedEvent calls for the same collider; with 0, every enter or
    /// stay callback fires.
    /// </summary>
    [SerializeField, MinValue(0)] private float _cooldown = 0.2f;
    
    public GenericEvent<EventArgs> TickedEvent = new GenericEvent<EventArgs>();
    public GenericEvent<Collider2D> ComponentNullEvent = new GenericEvent<Collider2D>();

    /// <summary>
    /// One entry per tracked collider. The entry survives an exit until LateUpdate sees that
    /// collider's cooldown expire.
    /// </summary>
    private Dictionary<Collider2D, Element> _lastHitTimes;
    /// <summary>
    /// Exited colliders, handled one at a time from the front in LateUpdate.
    /// </summary>
    private Queue<Element> _removeQueue;

    public float Cooldown => _cooldown;
    
    protected virtual void Awake()
    {
        _lastHitTimes = new Dictionary<Collider2D, Element>();
        _removeQueue = new Queue<Element>();
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (_lastHitTimes.ContainsKey(collider))
        {
            _lastHitTimes[collider].HasLeft = false;
            if (CanTriggerAgain(collider))
            {
                Trigger(collider);
            }
        }
        else
        {
            // Only untracked colliders are looked up here. A T that fails IsValidTarget is never
            // stored, so it is checked again on every entry.
            T t = collider.GetComponent<T>();
            if(t)
            {
                if (IsValidTarget(t))
                {
                    _lastHitTimes.Add(collider, new Element(collider, t, Time.time));
                    Trigger(collider);
                }
            }
            else
            {
                // Raised when the collider's GameObject has no T component.
                ComponentNullEvent.InvokeEvent(collider);
            }
        }
    }

    protected abstract bool IsValidTarget(T t);
    
    private void OnTriggerStay2D(Collider2D collider)
    {
        if (_lastHitTimes.ContainsKey(collider))
        {
            _lastHitTimes[collider].HasLeft = false;
            if (CanTriggerAgain(collider))
            {
                Trigger(collider);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        if (_lastHitTimes.ContainsKey(collider))
        {
            Element element = _lastHitTimes[collider];
            element.HasLeft = true;
            // The entry stays in the dictionary so that its last trigger time still counts if the
            // collider soon re-enters.
            _removeQueue.Enqueue(element);
        }
    }

    /// <summary>
    /// Handles at most the front of the queue each frame; while that entry's cooldown runs, later
    /// entries wait behind it.
    /// </summary>
    private void LateUpdate()
    {
        if (_removeQueue.Count > 0)
        {
            Element element = _removeQueue.Peek();
            
            // The collider re-entered after exiting, so it stays tracked and only the queue entry
            // is dropped.
            if(!element.HasLeft)
            {
                _removeQueue.Dequeue();
                return;
            }
            
            Collider2D collider = element.Args.GetCollider();

            // A destroyed collider compares equal to null in Unity; in that case only the queue
            // entry is dropped.
            if (collider == null || !_lastHitTimes.ContainsKey(collider))
            {
                _removeQueue.Dequeue();
                return;
            }
            
            // Example: with cooldown 0.2 and the last trigger at 3.0, the entry is kept until 3.2,
            // so a re-entry at 3.1 fires nothing.
            if (CanTriggerAgain(collider))
            {
                _lastHitTimes.Remove(collider);
                _removeQueue.Dequeue();
            }
        }
    }
    
    /// <summary>
    /// Runs the same path as a physics entry, for callers that detect the contact themselves.
    /// </summary>
    public void TryTrigger(Collider2D collider)
    {
        OnTriggerEnter2D(collider);
    }

    private void Trigger(Collider2D collider)
    {
        // Stamping the time before invoking the event restarts this collider's cooldown.
        Element element = _lastHitTimes[collider];
        element.Time = Time.time;
        TickedEvent.InvokeEvent(element.Args);
    }

    private bool CanTriggerAgain(Collider2D collider)
    {
        return (Time.time - _lastHitTimes[collider].Time) >= _cooldown;
    }

    /// <summary>
    /// Per-collider bookkeeping: the event payload, the last trigger time, and whether the collider
    /// is currently outside the trigger.
    /// </summary>
    private class Element
    {
        public EventArgs Args;
        public bool HasLeft;
        public float Time;

        public Element(Collider2D collider, T t, float time)
        {
            Args = new EventArgs(collider, t);
            Time = time;
            HasLeft = false;
        }
    }

    public class EventArgs
    {
        private Collider2D _collider;
        private T _data;

        public Collider2D GetCollider()
        {
            return _collider;
        }

        public T GetData()
        {
            return _data;
        }

        public EventArgs(Collider2D collider, T data)
        {
            _collider = collider;
            _data = data;
        }
    }
}
