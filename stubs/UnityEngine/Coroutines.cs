// Stand-in for Unity's coroutine types (Coroutine, WaitForSeconds, ...) and the scheduler PlayerLoop resumes them from.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal bool m_Finished;
		internal Coroutines.Wait m_Wait;
		internal int m_Frame;
		internal long m_Seq;
		internal float m_ResumeTime;
		internal List<Coroutine> m_Waiters = new List<Coroutine>();

		internal Coroutine()
		{
		}
	}

	internal static class Coroutines
	{
		internal enum Wait
		{
			NextFrame,
			Seconds,
			EndOfFrame,
			FixedUpdate,
			Inner
		}

		internal static List<Coroutine> running = new List<Coroutine>();
		static long s_Seq;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			GameObject go = owner.gameObject;
			if (!go.m_InScene || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + go.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_Owner = owner;
			co.m_Routine = routine;
			running.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			bool more;
			try
			{
				more = co.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (co.m_Finished)
				return;
			if (!more)
			{
				Finish(co);
				return;
			}
			object current = co.m_Routine.Current;
			co.m_Frame = Time.frameCount;
			co.m_Seq = ++s_Seq;
			co.m_Wait = Wait.NextFrame;
			if (current is WaitForSeconds)
			{
				co.m_Wait = Wait.Seconds;
				co.m_ResumeTime = Time.time + ((WaitForSeconds)current).m_Seconds;
			}
			else if (current is WaitForEndOfFrame)
			{
				co.m_Wait = Wait.EndOfFrame;
			}
			else if (current is WaitForFixedUpdate)
			{
				co.m_Wait = Wait.FixedUpdate;
			}
			else if (current is Coroutine || current is IEnumerator)
			{
				Coroutine inner = current as Coroutine;
				if (inner == null)
					inner = Start(co.m_Owner, (IEnumerator)current);
				if (inner != null && !inner.m_Finished)
				{
					co.m_Wait = Wait.Inner;
					inner.m_Waiters.Add(co);
				}
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_Finished = true;
			running.Remove(co);
			foreach (Coroutine waiter in co.m_Waiters)
			{
				if (!waiter.m_Finished)
					Step(waiter);
			}
			co.m_Waiters.Clear();
		}

		// resumes the coroutines waiting for this point of the frame
		internal static void Resume(Wait point)
		{
			long seq = s_Seq;
			foreach (Coroutine co in running.ToArray())
			{
				if (co.m_Finished || co.m_Seq > seq)
					continue;
				bool due;
				switch (co.m_Wait)
				{
					case Wait.NextFrame:
						due = point == Wait.NextFrame && co.m_Frame < Time.frameCount;
						break;
					case Wait.Seconds:
						due = point == Wait.NextFrame && co.m_Frame < Time.frameCount && Time.time >= co.m_ResumeTime;
						break;
					case Wait.EndOfFrame:
						due = point == Wait.EndOfFrame;
						break;
					case Wait.FixedUpdate:
						due = point == Wait.FixedUpdate && co.m_Frame < Time.frameCount;
						break;
					default:
						due = false;
						break;
				}
				if (due)
					Step(co);
			}
		}

		static void Kill(Coroutine co)
		{
			co.m_Finished = true;
			running.Remove(co);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in running.ToArray())
			{
				if (ReferenceEquals(co.m_Owner, owner))
					Kill(co);
			}
		}
	}
}
