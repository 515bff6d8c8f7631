// Stand-in for the Unity engine: AnimationCurve (Hermite between keys, clamped outside) and Keyframe.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			this.inTangent = 0f;
			this.outTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		private Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.m_Keys = (Keyframe[])keys.Clone();
			Array.Sort(this.m_Keys, (x, y) => x.time.CompareTo(y.time));
		}

		// Null when the serializer built the curve without running a constructor.
		private Keyframe[] Keys => this.m_Keys ?? (this.m_Keys = new Keyframe[0]);

		public float Evaluate(float time)
		{
			Keyframe[] k = this.Keys;
			if (k.Length == 0)
			{
				return 0f;
			}
			// Times outside the keys always clamp to the end values here. Unity clamps only under
			// its default wrap mode and can also loop or ping-pong.
			if (time <= k[0].time)
			{
				return k[0].value;
			}
			if (time >= k[k.Length - 1].time)
			{
				return k[k.Length - 1].value;
			}
			int i = 1;
			while (k[i].time < time)
			{
				i++;
			}
			Keyframe k0 = k[i - 1];
			Keyframe k1 = k[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				return k0.value;
			}
			float t = (time - k0.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * k0.outTangent * dt
				+ (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
		}
	}
}
