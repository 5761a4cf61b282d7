// Stand-in for UnityEngine animation (Animator, AnimatorStateInfo, AnimationCurve, Keyframe): Animator keeps its parameters and layer weights; AnimationCurve evaluates for real.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		int m_Name;

		internal AnimatorStateInfo(int nameHash)
		{
			m_Name = nameHash;
		}

		public int nameHash { get { return m_Name; } }
	}

	public class Animator : Behaviour
	{
		Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, int> m_Integers = new Dictionary<string, int>();
		Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();

		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}

		public void SetBool(string name, bool value)
		{
			m_Bools[name] = value;
		}

		public void SetFloat(string name, float value)
		{
			m_Floats[name] = value;
		}

		// damped: moves the parameter toward value, reaching it in about dampTime
		public void SetFloat(string name, float value, float dampTime, float deltaTime)
		{
			if (dampTime <= 0f || deltaTime <= 0f)
			{
				if (dampTime <= 0f)
					m_Floats[name] = value;
				return;
			}
			float current = GetFloat(name);
			m_Floats[name] = current + (value - current) * (deltaTime / (dampTime + deltaTime));
		}

		/// <summary>
		/// Unity warns when a parameter its controller lacks is set or read; this stub accepts any
		/// name, and reading one never set gives 0.
		/// </summary>
		public float GetFloat(string name)
		{
			float v;
			m_Floats.TryGetValue(name, out v);
			return v;
		}

		public void SetInteger(string name, int value)
		{
			m_Integers[name] = value;
		}

		public int GetInteger(string name)
		{
			int v;
			m_Integers.TryGetValue(name, out v);
			return v;
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			m_LayerWeights[layerIndex] = weight;
		}

		// no state machine is run: every layer reports an unnamed state
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(0);
		}
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField]
		Keyframe[] m_Curve;

		public AnimationCurve()
		{
			m_Curve = new Keyframe[0];
		}

		public int length
		{
			get { return m_Curve.Length; }
		}

		// Hermite between the keys around time; clamped to the first and last key outside them
		public float Evaluate(float time)
		{
			if (m_Curve.Length == 0)
				return 0f;
			// Unity applies the curve's preWrapMode and postWrapMode before the first key and
			// after the last, which can loop or ping-pong; this stub always clamps.
			if (m_Curve.Length == 1 || time <= m_Curve[0].time)
				return m_Curve[0].value;
			Keyframe last = m_Curve[m_Curve.Length - 1];
			if (time >= last.time)
				return last.value;
			int i = 0;
			while (i < m_Curve.Length - 2 && time >= m_Curve[i + 1].time)
				i++;
			Keyframe k0 = m_Curve[i];
			Keyframe k1 = m_Curve[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
				return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
				return k0.value;
			float t = (time - k0.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			float m0 = k0.outTangent * dt;
			float m1 = k1.inTangent * dt;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
		}
	}
}
