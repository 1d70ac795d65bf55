// Stand-in for iTween (tweening): ValueTo, ScaleTo and MoveTo run linearly over their time
// ("time", one second if unset) on a component added to the target, which calls the named
// onupdate method with each value and oncomplete at the end, as SendMessage does.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	Hashtable args;
	Action<float> apply;
	float elapsed;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		float from = Number(args["from"]), to = Number(args["to"]);
		Launch(target, args, t => Call(target, args["onupdate"], Mathf.Lerp(from, to, t)));
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		Vector3 start = target.transform.localScale;
		Launch(target, Hash("time", time), t => target.transform.localScale = Vector3.Lerp(start, scale, t));
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Transform transform = target.transform;
		bool local = true.Equals(args["islocal"]);
		Vector3 start = local ? transform.localPosition : transform.position, end = (Vector3)args["position"];
		Launch(target, args, t =>
		{
			if (local) transform.localPosition = Vector3.Lerp(start, end, t);
			else transform.position = Vector3.Lerp(start, end, t);
		});
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.enabled = false;
			Destroy(tween);
		}
	}

	static void Launch(GameObject target, Hashtable args, Action<float> apply)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.args = args;
		tween.apply = apply;
	}

	static float Number(object value) { return Convert.ToSingle(value); }

	static void Call(GameObject target, object method, object value)
	{
		if (method is string) target.SendMessage((string)method, value, SendMessageOptions.DontRequireReceiver);
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float time = args.ContainsKey("time") ? Number(args["time"]) : 1f;
		// Progress here is linear, and the "easetype", "delay" and "onupdatetarget" arguments are
		// ignored; iTween itself eases with easeOutExpo by default, waits out any delay, and sends
		// onupdate to onupdatetarget when one is given.
		float t = time > 0 ? Mathf.Clamp01(elapsed / time) : 1f;
		apply(t);
		if (t < 1f) return;
		Call(gameObject, args["oncomplete"], null);
		enabled = false;
		Destroy(this);
	}
}
