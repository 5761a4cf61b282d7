// Stand-in for iTween as this game calls it: tweens run as components over the loop's time (real time with "ignoretimescale"), send their onupdate/oncomplete messages; PointOnPath is real Catmull-Rom maths.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// iTween also has spring, bounce, back, elastic and punch eases. This enum stops at linear, so
	/// those cannot be asked for.
	/// </summary>
	public enum EaseType
	{
		easeInQuad,
		easeOutQuad,
		easeInOutQuad,
		easeInCubic,
		easeOutCubic,
		easeInOutCubic,
		easeInQuart,
		easeOutQuart,
		easeInOutQuart,
		easeInQuint,
		easeOutQuint,
		easeInOutQuint,
		easeInSine,
		easeOutSine,
		easeInOutSine,
		easeInExpo,
		easeOutExpo,
		easeInOutExpo,
		easeInCirc,
		easeOutCirc,
		easeInOutCirc,
		linear
	}

	enum Kind
	{
		move,
		rotate,
		value,
		shake
	}

	Kind kind;
	Hashtable args;
	EaseType easeType;
	float time;
	float runningTime;
	bool isLocal;
	bool ignoreTimeScale;
	float lastRealTime;
	bool stopped;

	Vector3 startVector;
	Vector3 endVector;
	Quaternion startRotation;
	Quaternion endRotation;
	float fromValue;
	float toValue;

	public static Hashtable Hash(params object[] args)
	{
		// keys are matched without case: the game writes both "isLocal" and "islocal"
		Hashtable hashTable = new Hashtable(args.Length / 2, StringComparer.OrdinalIgnoreCase);
		// iTween's Hash logs an error and returns null for an odd number of arguments. Here the
		// last unpaired argument is simply dropped.
		for (int i = 0; i < args.Length - 1; i += 2)
		{
			hashTable[args[i]] = args[i + 1];
		}
		return hashTable;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, Hash("position", position, "time", time));
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween tween = Launch(target, Kind.move, args);
		Transform t = target.transform;
		tween.startVector = tween.isLocal ? t.localPosition : t.position;
		tween.endVector = (Vector3)args["position"];
	}

	public static void RotateTo(GameObject target, Vector3 rotation, float time)
	{
		RotateTo(target, Hash("rotation", rotation, "time", time));
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		iTween tween = Launch(target, Kind.rotate, args);
		Transform t = target.transform;
		tween.startRotation = tween.isLocal ? t.localRotation : t.rotation;
		tween.endRotation = Quaternion.Euler((Vector3)args["rotation"]);
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		iTween tween = Launch(target, Kind.value, args);
		// Only numbers are handled here: iTween's ValueTo also tweens Vector2, Vector3, Color and
		// Rect values, which Convert.ToSingle would reject.
		tween.fromValue = Convert.ToSingle(args["from"]);
		tween.toValue = Convert.ToSingle(args["to"]);
	}

	public static void ShakePosition(GameObject target, Hashtable args)
	{
		iTween tween = Launch(target, Kind.shake, args);
		Transform t = target.transform;
		tween.startVector = tween.isLocal ? t.localPosition : t.position;
		tween.endVector = (Vector3)args["amount"];
	}

	// Called every frame by the game: eases the object towards the position, arriving in about `time` seconds.
	public static void MoveUpdate(GameObject target, Vector3 position, float time)
	{
		MoveUpdate(target, position, time, false);
	}

	public static void MoveUpdate(GameObject target, Vector3 position, float time, bool ignoreTimeScale)
	{
		float fraction = UpdateFraction(time, ignoreTimeScale);
		target.transform.position = Vector3.Lerp(target.transform.position, position, fraction);
	}

	public static void RotateUpdate(GameObject target, Vector3 rotation, float time)
	{
		float fraction = UpdateFraction(time, false);
		target.transform.rotation = Quaternion.Slerp(target.transform.rotation, Quaternion.Euler(rotation), fraction);
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.stopped = true;
			Destroy(tween);
		}
	}

	public static void Resume(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.enabled = true;
		}
	}

	// Catmull-Rom spline through the points, the ends extended by mirroring their neighbours; percent runs 0..1 over the whole path.
	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		Vector3[] points = new Vector3[path.Length + 2];
		Array.Copy(path, 0, points, 1, path.Length);
		points[0] = points[1] + (points[1] - points[2]);
		points[points.Length - 1] = points[points.Length - 2] + (points[points.Length - 2] - points[points.Length - 3]);

		int numSections = points.Length - 3;
		int currPt = Mathf.Min(Mathf.FloorToInt(percent * numSections), numSections - 1);
		float u = percent * numSections - currPt;

		Vector3 a = points[currPt];
		Vector3 b = points[currPt + 1];
		Vector3 c = points[currPt + 2];
		Vector3 d = points[currPt + 3];

		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u)
			+ (2f * a - 5f * b + 4f * c - d) * (u * u)
			+ (-a + c) * u
			+ 2f * b);
	}

	static iTween Launch(GameObject target, Kind kind, Hashtable args)
	{
		string updateName = args["onupdate"] as string;
		foreach (iTween other in target.GetComponents<iTween>())
		{
			// a new tween of the same kind takes over (for values: the same onupdate receiver)
			if (!other.stopped && other.kind == kind && (kind != Kind.value || (other.args["onupdate"] as string) == updateName))
			{
				other.stopped = true;
				Destroy(other);
			}
		}

		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		// Other iTween keys such as delay, speed and looptype are never read, so every tween
		// starts at once, runs for time and plays once.
		tween.time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.easeType = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
		tween.isLocal = args.Contains("islocal") && (bool)args["islocal"];
		tween.ignoreTimeScale = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"];
		tween.lastRealTime = Time.realtimeSinceStartup;
		return tween;
	}

	static float UpdateFraction(float time, bool ignoreTimeScale)
	{
		float delta = ignoreTimeScale ? Time.deltaTime / Time.timeScale : Time.deltaTime;
		return 1f - (float)Math.Exp(-2f * delta / time);
	}

	void OnEnable()
	{
		lastRealTime = Time.realtimeSinceStartup;
	}

	void Update()
	{
		if (stopped)
		{
			return;
		}

		if (ignoreTimeScale)
		{
			float now = Time.realtimeSinceStartup;
			runningTime += now - lastRealTime;
			lastRealTime = now;
		}
		else
		{
			runningTime += Time.deltaTime;
		}

		if (runningTime >= time)
		{
			Apply(1f);
			stopped = true;
			SendUpdate(1f);
			if (args.Contains("oncomplete"))
			{
				// iTween would pass oncompleteparams along with this message. Here the message is
				// always sent without an argument.
				CallbackTarget("oncompletetarget").SendMessage((string)args["oncomplete"]);
			}
			Destroy(this);
		}
		else
		{
			float percentage = runningTime / time;
			Apply(percentage);
			SendUpdate(percentage);
		}
	}

	void Apply(float percentage)
	{
		float eased = Ease(easeType, percentage);
		Transform t = transform;
		switch (kind)
		{
			case Kind.move:
				if (isLocal)
				{
					t.localPosition = Vector3.Lerp(startVector, endVector, eased);
				}
				else
				{
					t.position = Vector3.Lerp(startVector, endVector, eased);
				}
				break;
			case Kind.rotate:
				if (isLocal)
				{
					t.localRotation = Quaternion.Slerp(startRotation, endRotation, eased);
				}
				else
				{
					t.rotation = Quaternion.Slerp(startRotation, endRotation, eased);
				}
				break;
			case Kind.shake:
				Vector3 position = startVector;
				if (percentage < 1f)
				{
					float diminish = 1f - percentage;
					position += new Vector3(UnityEngine.Random.Range(-endVector.x, endVector.x) * diminish,
						UnityEngine.Random.Range(-endVector.y, endVector.y) * diminish,
						UnityEngine.Random.Range(-endVector.z, endVector.z) * diminish);
				}
				if (isLocal)
				{
					t.localPosition = position;
				}
				else
				{
					t.position = position;
				}
				break;
		}
	}

	void SendUpdate(float percentage)
	{
		if (!args.Contains("onupdate"))
		{
			return;
		}
		GameObject receiver = CallbackTarget("onupdatetarget");
		if (kind == Kind.value)
		{
			receiver.SendMessage((string)args["onupdate"], fromValue + (toValue - fromValue) * Ease(easeType, percentage));
		}
		else
		{
			receiver.SendMessage((string)args["onupdate"]);
		}
	}

	GameObject CallbackTarget(string key)
	{
		GameObject target = args[key] as GameObject;
		return (target != null) ? target : gameObject;
	}

	static float Ease(EaseType type, float t)
	{
		switch (type)
		{
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case EaseType.easeInOutQuad: return InOut(t, 2);
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: return 1f - Pow(1f - t, 3);
			case EaseType.easeInOutCubic: return InOut(t, 3);
			case EaseType.easeInQuart: return Pow(t, 4);
			case EaseType.easeOutQuart: return 1f - Pow(1f - t, 4);
			case EaseType.easeInOutQuart: return InOut(t, 4);
			case EaseType.easeInQuint: return Pow(t, 5);
			case EaseType.easeOutQuint: return 1f - Pow(1f - t, 5);
			case EaseType.easeInOutQuint: return InOut(t, 5);
			case EaseType.easeInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
			case EaseType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
			case EaseType.easeInOutSine: return (float)(1 - Math.Cos(t * Math.PI)) / 2f;
			case EaseType.easeInExpo: return (t <= 0f) ? 0f : (float)Math.Pow(2, 10 * (t - 1));
			case EaseType.easeOutExpo: return (t >= 1f) ? 1f : 1f - (float)Math.Pow(2, -10 * t);
			case EaseType.easeInOutExpo:
				if (t <= 0f || t >= 1f)
				{
					return t;
				}
				return (t < 0.5f) ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
			case EaseType.easeInCirc: return 1f - (float)Math.Sqrt(1 - t * t);
			case EaseType.easeOutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
			case EaseType.easeInOutCirc:
				return (t < 0.5f) ? (1f - (float)Math.Sqrt(1 - 4 * t * t)) / 2f : ((float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1f) / 2f;
			default: return t;
		}
	}

	static float Pow(float t, int n)
	{
		return (float)Math.Pow(t, n);
	}

	static float InOut(float t, int n)
	{
		return (t < 0.5f) ? Pow(2f * t, n) / 2f : 1f - Pow(2f - 2f * t, n) / 2f;
	}
}
