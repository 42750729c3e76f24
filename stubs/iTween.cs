// Stand-in for the iTween animation library: only MoveTo with "y", "time" and "easeType", written
// from its callers. It moves the object's y from where it is to "y" over "time" seconds of game
// time, eased, and ends exactly at "y".
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeOutBounce,
		easeInOutSine
	}

	private float from;
	private float to;
	private float time;
	private float elapsed;
	private EaseType easeType;

	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.from = target.transform.position.y;
		tween.to = Convert.ToSingle(args["y"]);
		tween.time = Convert.ToSingle(args["time"]);
		tween.easeType = (EaseType)args["easeType"];
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float t = Math.Min(elapsed / time, 1f);
		Vector3 position = transform.position;
		position.y = t < 1f ? from + (to - from) * Ease(t) : to;
		transform.position = position;
		if(t >= 1f)
		{
			enabled = false;
		}
	}

	private float Ease(float t)
	{
		if(easeType == EaseType.easeInOutSine)
		{
			return (1f - (float)Math.Cos(Math.PI * t)) / 2f;
		}
		// Bounces on the way in: three arcs of falling height after the first fall.
		float d = 2.75f;
		if(t < 1f / d)
		{
			return 7.5625f * t * t;
		}
		if(t < 2f / d)
		{
			t -= 1.5f / d;
			return 7.5625f * t * t + 0.75f;
		}
		if(t < 2.5f / d)
		{
			t -= 2.25f / d;
			return 7.5625f * t * t + 0.9375f;
		}
		t -= 2.625f / d;
		return 7.5625f * t * t + 0.984375f;
	}
}
