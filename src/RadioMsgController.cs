using System;
using System.Collections.Generic;
using UnityEngine;

// The radio: queued messages are shown one after another, each for its seconds of game time; a repeating
// message is shown again until another message is queued.
public class RadioMsgController : MonoBehaviour
{
    public event Action<RadioMsg> DisplayMessageEvent;

    private readonly Queue<RadioMsg> _queue = new Queue<RadioMsg>();

    private RadioMsg _current;

    private float _remaning;

    public void EnqueueMsg(RadioMsg msg)
    {
        if (msg.Interrupt)
        {
            Clear();
        }

        _queue.Enqueue(msg);
    }

    public void Clear()
    {
        _queue.Clear();
        _current = null;
    }

    private void Update()
    {
        if (_current != null)
        {
            _remaning -= GameTime.DeltaTime;
            if (_remaning > 0f && !(_current.Repeat && _queue.Count > 0))
            {
                return;
            }
        }

        if (_queue.Count > 0)
        {
            _current = _queue.Dequeue();
        }
        else if (_current == null || !_current.Repeat)
        {
            _current = null;
            return;
        }

        _remaning = _current.Seconds;
        if (DisplayMessageEvent != null)
        {
            DisplayMessageEvent(_current);
        }
    }
}
