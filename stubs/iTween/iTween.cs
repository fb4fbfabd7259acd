// Stand-in for the iTween plug-in: MoveTo / MoveBy / RotateBy tweens run by a component added to the object,
// stepping linearly in Update over scaled time (ease types are not modelled), with delay and ping-pong looping.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	private enum Kind
	{
		Move,
		Rotate
	}

	private enum Loop
	{
		None,
		PingPong
	}

	private Kind _kind;
	private bool _relative;
	private Vector3 _target;
	private Vector3 _from;
	private Vector3 _to;
	private float _duration;
	private float _delay;
	private float _delayLeft;
	private float _elapsed;
	private Loop _loop;
	private bool _begun;
	private bool _stopped;

	// Moves target's position in a straight line to position over time seconds; replaces a running move unless it
	// is the same one.
	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		Launch(target, Kind.Move, false, position, time, 0f, Loop.None);
	}

	// Moves by the "x", "y", "z" amounts of args, with "time" (default 1), "delay" and "looptype".
	public static void MoveBy(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Move, true, Amounts(args), GetFloat(args, "time", 1f), GetFloat(args, "delay", 0f), GetLoop(args));
	}

	// Turns by the "x", "y", "z" amounts of args in whole turns (0.25 is a quarter turn), with "time", "delay"
	// and "looptype".
	public static void RotateBy(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Rotate, true, Amounts(args) * 360f, GetFloat(args, "time", 1f), GetFloat(args, "delay", 0f), GetLoop(args));
	}

	// Stops every tween on target where it is.
	public static void Stop(GameObject target)
	{
		if (target == null)
			return;
		foreach (iTween tween in target.GetComponents<iTween>())
			tween.Finish();
	}

	// A Hashtable from name, value pairs.
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	private static void Launch(GameObject target, Kind kind, bool relative, Vector3 value, float time, float delay, Loop loop)
	{
		if (target == null)
			return;
		foreach (iTween running in target.GetComponents<iTween>())
		{
			if (running._kind != kind || running._stopped)
				continue;
			// An identical tween already running keeps going and the new call is dropped.
			if (running._relative == relative && running._target.Equals(value) && running._duration == time
				&& running._delay == delay && running._loop == loop)
				return;
			running.Finish();
		}
		iTween tween = target.AddComponent<iTween>();
		tween._kind = kind;
		tween._relative = relative;
		tween._target = value;
		tween._duration = time;
		tween._delay = delay;
		tween._delayLeft = delay;
		tween._loop = loop;
	}

	private void Update()
	{
		if (_stopped)
			return;
		float dt = Time.deltaTime;
		if (_delayLeft > 0f)
		{
			_delayLeft -= dt;
			if (_delayLeft > 0f)
				return;
			dt = -_delayLeft;
			_delayLeft = 0f;
		}
		if (!_begun)
		{
			_begun = true;
			_from = Current();
			_to = _relative ? _from + _target : _target;
		}
		_elapsed += dt;
		float t = _duration > 0f ? Mathf.Clamp01(_elapsed / _duration) : 1f;
		Apply(_from + (_to - _from) * t);
		if (t < 1f)
			return;
		if (_loop == Loop.None)
		{
			Finish();
			return;
		}
		_elapsed = 0f;
		Vector3 swap = _from;
		_from = _to;
		_to = swap;
	}

	private Vector3 Current()
	{
		if (_kind == Kind.Move)
			return transform.position;
		return transform.localEulerAngles;
	}

	private void Apply(Vector3 value)
	{
		if (_kind == Kind.Move)
			transform.position = value;
		else
			transform.localRotation = Quaternion.Euler(value);
	}

	private void Finish()
	{
		_stopped = true;
		Destroy(this);
	}

	private static Vector3 Amounts(Hashtable args)
	{
		return new Vector3(GetFloat(args, "x", 0f), GetFloat(args, "y", 0f), GetFloat(args, "z", 0f));
	}

	private static object Get(Hashtable args, string key)
	{
		foreach (DictionaryEntry entry in args)
		{
			string name = entry.Key as string;
			if (name != null && string.Equals(name, key, StringComparison.OrdinalIgnoreCase))
				return entry.Value;
		}
		return null;
	}

	private static float GetFloat(Hashtable args, string key, float fallback)
	{
		object value = Get(args, key);
		if (value == null)
			return fallback;
		return Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
	}

	private static Loop GetLoop(Hashtable args)
	{
		string value = Get(args, "looptype") as string;
		if (value == null)
			return Loop.None;
		if (string.Equals(value, "pingPong", StringComparison.OrdinalIgnoreCase))
			return Loop.PingPong;
		return Loop.None;
	}
}
