// Stand-in for UnityEngine's AnimationCurve and Keyframe: keys evaluated by cubic Hermite interpolation, clamped at the ends.
namespace UnityEngine
{
	[System.Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

		public Keyframe(float time, float value, float in_tangent, float out_tangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = in_tangent;
			this.outTangent = out_tangent;
		}
	}

	[System.Serializable]
	public class AnimationCurve
	{
		[SerializeField] private Keyframe[] m_Keys;

		public AnimationCurve() : this(new Keyframe[0]) { }

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Keys.Clone(); }
			set
			{
				m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				System.Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length { get { return m_Keys.Length; } }
		public Keyframe this[int index] { get { return m_Keys[index]; } }

		/// <summary>
		/// A duplicate time adds a second key here and returns the first match; Unity adds nothing
		/// and returns -1.
		/// </summary>
		public int AddKey(float time, float value)
		{
			var list = new System.Collections.Generic.List<Keyframe>(m_Keys);
			list.Add(new Keyframe(time, value));
			keys = list.ToArray();
			return System.Array.FindIndex(m_Keys, key => key.time == time);
		}

		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0)
			{
				return 0f;
			}
			// Always clamps outside the keys; Unity follows preWrapMode and postWrapMode, which
			// can also loop or ping-pong.
			if (time <= m_Keys[0].time)
			{
				return m_Keys[0].value;
			}
			Keyframe last = m_Keys[m_Keys.Length - 1];
			if (time >= last.time)
			{
				return last.value;
			}
			int index = 1;
			while (m_Keys[index].time < time)
			{
				index++;
			}
			Keyframe k0 = m_Keys[index - 1], k1 = m_Keys[index];
			float dt = k1.time - k0.time;
			if (dt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				return k0.value;
			}
			float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
		}

		public static AnimationCurve Linear(float time_start, float value_start, float time_end, float value_end)
		{
			float slope = time_end != time_start ? (value_end - value_start) / (time_end - time_start) : 0f;
			return new AnimationCurve(new Keyframe(time_start, value_start, 0f, slope), new Keyframe(time_end, value_end, slope, 0f));
		}

		public static AnimationCurve EaseInOut(float time_start, float value_start, float time_end, float value_end)
		{
			return new AnimationCurve(new Keyframe(time_start, value_start), new Keyframe(time_end, value_end));
		}

		public static AnimationCurve Constant(float time_start, float time_end, float value)
		{
			return new AnimationCurve(new Keyframe(time_start, value), new Keyframe(time_end, value));
		}
	}
}
