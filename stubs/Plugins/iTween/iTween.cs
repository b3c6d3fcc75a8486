// Stands in for the iTween tweening library: a tween is a component on its target that moves a position, scale, rotation or value over game time and sends its messages.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeOutExpo,
		easeInOutBack
	}

	public enum LoopType
	{
		none,
		pingPong
	}

	enum Kind
	{
		Move,
		Scale,
		Rotate,
		Value
	}

	Kind kind;
	Hashtable args;
	float time = 1f;
	float delay;
	EaseType ease = EaseType.easeOutExpo;
	LoopType loopType = LoopType.none;
	bool begun;
	bool stopped;
	bool reverse;
	float waited;
	float elapsed;
	Vector3 from;
	Vector3 to;

	/// <summary>The arguments of a tween, as name/value pairs.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length; i += 2)
			table.Add(args[i], args[i + 1]);
		return table;
	}

	/// <summary>Moves the target's world position to the position given over the time given.</summary>
	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, Hash("position", position, "time", time));
	}

	/// <summary>Moves the target's world position to "position".</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Move);
	}

	/// <summary>Scales the target's local scale to "scale".</summary>
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Scale);
	}

	/// <summary>Rotates the target's world rotation to the angles "x", "y", "z" given (the others stay), the shortest way.</summary>
	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Rotate);
	}

	/// <summary>Runs a float from "from" to "to", sending each step's value to "onupdate".</summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Value);
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		// A new move, scale or rotation replaces the one of that kind already running on the target.
		if (kind != Kind.Value)
		{
			foreach (iTween running in target.GetComponents<iTween>())
			{
				if (running.kind == kind && !running.stopped)
				{
					running.stopped = true;
					Destroy(running);
				}
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		if (args.Contains("time"))
			tween.time = Convert.ToSingle(args["time"]);
		if (args.Contains("delay"))
			tween.delay = Convert.ToSingle(args["delay"]);
		if (args.Contains("ease"))
			tween.ease = (EaseType)args["ease"];
		if (args.Contains("looptype"))
			tween.loopType = (LoopType)args["looptype"];
	}

	void Update()
	{
		if (stopped)
			return;
		if (!begun)
		{
			waited += Time.deltaTime;
			if (waited < delay)
				return;
			Begin();
		}
		elapsed += Time.deltaTime;
		if (time > 0f && elapsed < time)
		{
			Apply(elapsed / time);
			return;
		}
		Apply(1f);
		if (loopType == LoopType.pingPong)
		{
			reverse = !reverse;
			elapsed = 0f;
		}
		else
		{
			stopped = true;
			Destroy(this);
		}
		SendCallback("oncomplete");
	}

	/// <summary>Takes the start and end values when the tween starts (after its delay).</summary>
	void Begin()
	{
		begun = true;
		switch (kind)
		{
		case Kind.Move:
			from = transform.position;
			to = args.Contains("position") ? (Vector3)args["position"] : from;
			break;
		case Kind.Scale:
			from = transform.localScale;
			to = args.Contains("scale") ? (Vector3)args["scale"] : from;
			break;
		case Kind.Rotate:
			from = transform.eulerAngles;
			to = from;
			if (args.Contains("x"))
				to.x = Convert.ToSingle(args["x"]);
			if (args.Contains("y"))
				to.y = Convert.ToSingle(args["y"]);
			if (args.Contains("z"))
				to.z = Convert.ToSingle(args["z"]);
			to = new Vector3(from.x + ShortestAngle(from.x, to.x), from.y + ShortestAngle(from.y, to.y), from.z + ShortestAngle(from.z, to.z));
			break;
		case Kind.Value:
			from = new Vector3(Convert.ToSingle(args["from"]), 0f, 0f);
			to = new Vector3(Convert.ToSingle(args["to"]), 0f, 0f);
			break;
		}
	}

	void Apply(float percentage)
	{
		float f = Ease(reverse ? 1f - percentage : percentage);
		Vector3 v = new Vector3(Mathf.LerpUnclamped(from.x, to.x, f), Mathf.LerpUnclamped(from.y, to.y, f), Mathf.LerpUnclamped(from.z, to.z, f));
		switch (kind)
		{
		case Kind.Move:
			transform.position = v;
			break;
		case Kind.Scale:
			transform.localScale = v;
			break;
		case Kind.Rotate:
			transform.eulerAngles = v;
			break;
		case Kind.Value:
			if (args.Contains("onupdate"))
				Target("onupdatetarget").SendMessage((string)args["onupdate"], v.x, SendMessageOptions.DontRequireReceiver);
			return;
		}
		SendCallback("onupdate");
	}

	float Ease(float t)
	{
		if (t >= 1f)
			return 1f;
		switch (ease)
		{
		case EaseType.easeInOutBack:
			const float s = 1.70158f * 1.525f;
			t *= 2f;
			if (t < 1f)
				return 0.5f * (t * t * ((s + 1f) * t - s));
			t -= 2f;
			return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
		default:
			return 1f - Mathf.Pow(2f, -10f * t);
		}
	}

	/// <summary>The signed turn, in degrees between -180 and 180, that takes angle a to angle b.</summary>
	static float ShortestAngle(float a, float b)
	{
		float d = (b - a) % 360f;
		if (d > 180f)
			d -= 360f;
		else if (d < -180f)
			d += 360f;
		return d;
	}

	GameObject Target(string key)
	{
		GameObject target = args[key] as GameObject;
		return target != null ? target : gameObject;
	}

	/// <summary>Sends the message named under the key to its target (the tweened object if none is named), with its params if given.</summary>
	void SendCallback(string key)
	{
		string method = args[key] as string;
		if (method == null)
			return;
		GameObject target = Target(key + "target");
		if (args.Contains(key + "params"))
			target.SendMessage(method, args[key + "params"], SendMessageOptions.DontRequireReceiver);
		else
			target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}
}
