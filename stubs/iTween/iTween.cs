// Replacement for the iTween plug-in, written from its callers in src/: Hash, MoveAdd, MoveTo and
// ValueTo with linear easing. A tween is a component on its target that advances with the frames;
// its last frame lands exactly on the end value. ValueTo sends "onupdate" with the current value
// each frame, and "oncomplete" at the end, to the target.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private string _method;
    private Hashtable _args;
    private float _elapsed;
    private bool _begun;
    private Vector3 _start;
    private Vector3 _applied;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    /// <summary>Moves by the "x", "y" and "z" amounts over "time".</summary>
    public static void MoveAdd(GameObject target, Hashtable args)
    {
        Launch(target, "MoveAdd", args);
    }

    /// <summary>Moves to "position", in local space where "islocal" is true.</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, "MoveTo", args);
    }

    /// <summary>Counts from "from" to "to".</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, "ValueTo", args);
    }

    private static void Launch(GameObject target, string method, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween._method = method;
        tween._args = args;
    }

    private float Number(string key)
    {
        return _args.ContainsKey(key) ? Convert.ToSingle(_args[key]) : 0f;
    }

    private bool IsLocal
    {
        get { return _args.ContainsKey("islocal") && (bool)_args["islocal"]; }
    }

    void Update()
    {
        if (!_begun)
        {
            _begun = true;
            _start = IsLocal ? transform.localPosition : transform.position;
        }
        _elapsed += Time.deltaTime;
        float duration = Number("time");
        float t = duration <= 0 || _elapsed >= duration ? 1f : _elapsed / duration;

        switch (_method)
        {
            case "MoveAdd":
                var amount = new Vector3(Number("x"), Number("y"), Number("z"));
                var step = t >= 1f ? amount : amount * t;
                transform.position = transform.position + (step - _applied);
                _applied = step;
                break;
            case "MoveTo":
                var end = (Vector3)_args["position"];
                var now = t >= 1f ? end : Vector3.Lerp(_start, end, t);
                if (IsLocal) transform.localPosition = now;
                else transform.position = now;
                break;
            case "ValueTo":
                float from = Number("from"), to = Number("to");
                SendToTarget("onupdate", t >= 1f ? to : from + (to - from) * t);
                break;
        }

        if (t >= 1f)
        {
            SendToTarget("oncomplete", null);
            Destroy(this);
        }
    }

    private void SendToTarget(string key, object value)
    {
        if (_args.ContainsKey(key))
        {
            gameObject.SendMessage((string)_args[key], value);
        }
    }
}
