// Stand-in for Unity's player loop: runs frames (Start, Update, coroutines, Invoke, LateUpdate, Destroy, level loads) and the lifecycle calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		// length of one frame for RunFrame()
		public static float frameDelta = 1f / 30f;
		// builds the scene of the given name; called at the end of the frame in which Application.LoadLevel was called
		public static Action<string> levelLoader;
		// set by the start's quit command
		public static bool quitRequested;

		internal static List<GameObject> sceneObjects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static string pendingLevel;

		static List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
		static List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
		static List<InvokeCall> s_Invokes = new List<InvokeCall>();
		static long s_InvokeOrder;
		static bool s_QuitDone;

		class InvokeCall
		{
			public MonoBehaviour target;
			public string methodName;
			public MethodInfo method;
			public float time;
			public float repeatRate;
			public long order;
			public bool cancelled;
		}

		public static void RunFrame()
		{
			RunFrame(frameDelta);
		}

		public static void RunFrame(float dt)
		{
			Time.Advance(dt);
			RunStarts();
			// FixedUpdate runs exactly once per frame here. Unity runs it zero or more times, as
			// many fixed steps as fit into the frame's time.
			RunPhase("FixedUpdate");
			Coroutines.Resume(Coroutines.Wait.FixedUpdate);
			RunPhase("Update");
			Coroutines.Resume(Coroutines.Wait.NextFrame);
			RunInvokes();
			RunPhase("LateUpdate");
			Coroutines.Resume(Coroutines.Wait.EndOfFrame);
			RunDestroys();
			Input.EndFrame();
			if (pendingLevel != null)
				LoadPendingLevel();
			if (quitRequested)
				ApplicationQuit();
			Compact();
		}

		// the top-level objects of the scene, in the order they were made
		public static GameObject[] SceneRoots()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in sceneObjects)
			{
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
					roots.Add(go);
			}
			return roots.ToArray();
		}

		// what Unity does when the application quits: OnApplicationQuit to every behaviour, every object destroyed, then PlayerPrefs saved
		public static void ApplicationQuit()
		{
			if (s_QuitDone)
				return;
			s_QuitDone = true;
			RunPhase("OnApplicationQuit");
			foreach (GameObject go in SceneRoots())
				DestroyGameObject(go);
			PlayerPrefs.Save();
		}

		// destroys every object, DontDestroyOnLoad ones too, and forgets all pending work, time and the loaded level
		public static void Reset()
		{
			// an OnDisable or OnDestroy may make new objects: those go in a second pass
			for (int pass = 0; pass < 2; pass++)
			{
				foreach (GameObject go in sceneObjects.ToArray())
				{
					if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
						DestroyGameObject(go);
				}
			}
			sceneObjects.Clear();
			behaviours.Clear();
			s_PendingStart.Clear();
			s_PendingDestroy.Clear();
			s_Invokes.Clear();
			Coroutines.running.Clear();
			pendingLevel = null;
			quitRequested = false;
			s_QuitDone = false;
			Time.Reset();
			Application.Reset();
			Input.Reset();
			TouchScreenKeyboard.open = null;
			Resources.Reset();
		}

		static void RunStarts()
		{
			bool progress = true;
			while (progress)
			{
				progress = false;
				for (int i = 0; i < s_PendingStart.Count; i++)
				{
					MonoBehaviour mb = s_PendingStart[i];
					if (mb.m_Destroyed || mb.m_Started)
					{
						s_PendingStart.RemoveAt(i--);
						continue;
					}
					if (!mb.m_Enabled || !mb.m_GameObject.activeInHierarchy)
						continue;
					s_PendingStart.RemoveAt(i--);
					mb.m_Started = true;
					progress = true;
					MethodInfo start = Messages.Lifecycle(mb.GetType(), "Start");
					if (start == null)
						continue;
					object result = Call(mb, start, null);
					if (result is IEnumerator)
						mb.StartCoroutine((IEnumerator)result);
				}
			}
		}

		static void RunPhase(string message)
		{
			int n = behaviours.Count;
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour mb = behaviours[i];
				if (mb.m_Destroyed || !mb.m_Enabled || (!mb.m_Started && message != "OnApplicationQuit"))
					continue;
				MethodInfo method = Messages.Lifecycle(mb.GetType(), message);
				if (method != null && mb.m_GameObject.activeInHierarchy)
					Call(mb, method, null);
			}
		}

		static void Compact()
		{
			sceneObjects.RemoveAll(go => go.m_Destroyed);
			behaviours.RemoveAll(mb => mb.m_Destroyed);
		}

		internal static object Call(MonoBehaviour mb, MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		static void CallMessage(MonoBehaviour mb, string message)
		{
			MethodInfo method = Messages.Lifecycle(mb.GetType(), message);
			if (method != null)
				Call(mb, method, null);
		}

		// a component was added to a GameObject: scene behaviours get Awake and OnEnable now if the object is active
		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			GameObject go = c.m_GameObject;
			if (mb == null || !go.m_InScene)
				return;
			behaviours.Add(mb);
			s_PendingStart.Add(mb);
			if (!go.activeInHierarchy)
				return;
			mb.m_Awoken = true;
			CallMessage(mb, "Awake");
			if (mb.m_Enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && go.activeInHierarchy)
			{
				mb.m_OnEnableCalled = true;
				CallMessage(mb, "OnEnable");
			}
		}

		// a hierarchy built outside the scene (a clone) enters it
		internal static void AddToScene(GameObject root)
		{
			AddTreeToScene(root);
			SyncActive(root);
		}

		static void AddTreeToScene(GameObject go)
		{
			go.m_InScene = true;
			sceneObjects.Add(go);
			foreach (Component c in go.m_Components)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					behaviours.Add(mb);
					s_PendingStart.Add(mb);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children)
				AddTreeToScene(child.m_GameObject);
		}

		// brings the behaviours below go in line with whether their objects are active: Awake/OnEnable or OnDisable
		internal static void SyncActive(GameObject go)
		{
			if (!go.m_InScene || go.m_Destroyed)
				return;
			if (go.activeInHierarchy)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed)
						continue;
					if (!go.activeInHierarchy)
						break;
					if (!mb.m_Awoken)
					{
						mb.m_Awoken = true;
						CallMessage(mb, "Awake");
					}
					if (mb.m_Enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && go.activeInHierarchy)
					{
						mb.m_OnEnableCalled = true;
						CallMessage(mb, "OnEnable");
					}
				}
			}
			else
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null)
						continue;
					if (mb.m_OnEnableCalled)
					{
						mb.m_OnEnableCalled = false;
						CallMessage(mb, "OnDisable");
					}
					Coroutines.StopAll(mb);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				SyncActive(child.m_GameObject);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			GameObject go = mb.m_GameObject;
			if (go == null || !go.m_InScene || mb.m_Destroyed || !go.activeInHierarchy)
				return;
			if (mb.m_Enabled && !mb.m_OnEnableCalled)
			{
				if (!mb.m_Awoken)
				{
					mb.m_Awoken = true;
					CallMessage(mb, "Awake");
				}
				mb.m_OnEnableCalled = true;
				CallMessage(mb, "OnEnable");
			}
			else if (!mb.m_Enabled && mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = false;
				CallMessage(mb, "OnDisable");
			}
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		static void RunDestroys()
		{
			while (true)
			{
				List<Object> due = new List<Object>();
				for (int i = 0; i < s_PendingDestroy.Count; i++)
				{
					if (s_PendingDestroy[i].Value <= Time.time)
					{
						due.Add(s_PendingDestroy[i].Key);
						s_PendingDestroy.RemoveAt(i--);
					}
				}
				if (due.Count == 0)
					return;
				foreach (Object obj in due)
				{
					if (!obj.m_Destroyed)
						DestroyNow(obj);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject)
			{
				DestroyGameObject((GameObject)obj);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
			}
			else if (obj is Component)
			{
				DestroyComponent((Component)obj);
			}
			else
			{
				obj.m_Destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.m_OnEnableCalled)
				{
					mb.m_OnEnableCalled = false;
					CallMessage(mb, "OnDisable");
				}
				Coroutines.StopAll(mb);
				CancelInvokes(mb, null);
				if (mb.m_Awoken)
					CallMessage(mb, "OnDestroy");
			}
			c.m_Destroyed = true;
			if (c.m_GameObject != null)
				c.m_GameObject.m_Components.Remove(c);
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.m_Destroyed)
				return;
			DisableTree(go);
			DestroyTree(go);
			MarkTreeDestroyed(go);
			Transform parent = go.m_Transform.m_Parent;
			if (parent != null)
				parent.m_Children.Remove(go.m_Transform);
		}

		static void DisableTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.m_OnEnableCalled)
				{
					mb.m_OnEnableCalled = false;
					CallMessage(mb, "OnDisable");
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				DisableTree(child.m_GameObject);
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed)
					continue;
				Coroutines.StopAll(mb);
				CancelInvokes(mb, null);
				if (mb.m_Awoken)
					CallMessage(mb, "OnDestroy");
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				DestroyTree(child.m_GameObject);
		}

		static void MarkTreeDestroyed(GameObject go)
		{
			go.m_Destroyed = true;
			foreach (Component c in go.m_Components)
				c.m_Destroyed = true;
			foreach (Transform child in go.m_Transform.m_Children)
				MarkTreeDestroyed(child.m_GameObject);
		}

		internal static void AddInvoke(MonoBehaviour mb, string methodName, float time, float repeatRate)
		{
			MethodInfo method = Messages.Lifecycle(mb.GetType(), methodName);
			if (method == null)
			{
				Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			InvokeCall call = new InvokeCall();
			call.target = mb;
			call.methodName = methodName;
			call.method = method;
			call.time = Time.time + time;
			call.repeatRate = repeatRate;
			call.order = ++s_InvokeOrder;
			s_Invokes.Add(call);
		}

		static void RunInvokes()
		{
			List<InvokeCall> due = s_Invokes.FindAll(c => !c.cancelled && c.time <= Time.time);
			due.Sort((a, b) => a.time != b.time ? a.time.CompareTo(b.time) : a.order.CompareTo(b.order));
			foreach (InvokeCall call in due)
			{
				if (call.cancelled)
					continue;
				if (call.target.m_Destroyed)
				{
					call.cancelled = true;
					continue;
				}
				if (call.repeatRate >= 0f)
					call.time += call.repeatRate;
				else
					call.cancelled = true;
				Call(call.target, call.method, null);
			}
			s_Invokes.RemoveAll(c => c.cancelled);
		}

		internal static void CancelInvokes(MonoBehaviour mb, string methodName)
		{
			foreach (InvokeCall call in s_Invokes)
			{
				if (ReferenceEquals(call.target, mb) && (methodName == null || call.methodName == methodName))
					call.cancelled = true;
			}
		}

		static void LoadPendingLevel()
		{
			string name = pendingLevel;
			pendingLevel = null;
			foreach (GameObject go in sceneObjects.ToArray())
			{
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad)
					DestroyGameObject(go);
			}
			Compact();
			Application.s_LoadedLevelName = name;
			Time.LevelLoaded();
			if (levelLoader != null)
				levelLoader(name);
		}
	}

	// finds the methods Unity calls by name: declared on the script's type or a base below MonoBehaviour, public or not, static ones too
	internal static class Messages
	{
		static Dictionary<(Type, string), MethodInfo[]> s_Candidates = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Candidates(Type type, string name)
		{
			(Type, string) key = (type, name);
			MethodInfo[] found;
			if (s_Candidates.TryGetValue(key, out found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
						list.Add(m);
				}
			}
			found = list.ToArray();
			s_Candidates[key] = found;
			return found;
		}

		// the parameterless method of that name (Awake, Update, an Invoke target ...)
		internal static MethodInfo Lifecycle(Type type, string name)
		{
			foreach (MethodInfo m in Candidates(type, name))
			{
				if (m.GetParameters().Length == 0)
					return m;
			}
			return null;
		}

		// the method SendMessage would call with this value: one taking it, else one taking nothing
		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			MethodInfo[] candidates = Candidates(type, name);
			foreach (MethodInfo m in candidates)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
					return m;
			}
			foreach (MethodInfo m in candidates)
			{
				if (m.GetParameters().Length == 0)
					return m;
			}
			foreach (MethodInfo m in candidates)
			{
				if (m.GetParameters().Length == 1 && value == null)
					return m;
			}
			return null;
		}

		/// <summary>
		/// Messages go out even when the object is inactive. Unity sends no messages to inactive
		/// objects.
		/// </summary>
		static bool SendTo(GameObject go, string methodName, object value)
		{
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed)
					continue;
				MethodInfo m = FindMethod(mb.GetType(), methodName, value);
				if (m == null)
					continue;
				received = true;
				PlayerLoop.Call(mb, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
			}
			return received;
		}

		internal static void Send(GameObject go, string methodName, object value, SendMessageOptions options)
		{
			if (!SendTo(go, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
