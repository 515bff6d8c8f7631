// Stand-in for the Unity engine: an Animator that keeps its parameters and a current state the host can set; no clips play.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string EngineName;
		internal string EngineTag;
		internal float EngineNormalizedTime;

		public float normalizedTime => this.EngineNormalizedTime;

		public bool IsName(string name) => name != null && name == this.EngineName;

		public bool IsTag(string tag) => tag != null && tag == this.EngineTag;
	}

	public class Animator : Behaviour
	{
		[NonSerialized] private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		[NonSerialized] private readonly Dictionary<string, int> integers = new Dictionary<string, int>();
		[NonSerialized] private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[NonSerialized] private AnimatorStateInfo state;

		/// <summary>
		/// Always zero here, so root motion never moves anything; Unity gives the root-motion
		/// movement of the last evaluated frame.
		/// </summary>
		public Vector3 deltaPosition => Vector3.zero;

		public Quaternion rootRotation => this.transform.rotation;

		public float GetFloat(string name) => this.floats.TryGetValue(name, out float value) ? value : 0f;

		public void SetFloat(string name, float value) => this.floats[name] = value;

		public void SetFloat(string name, float value, float dampTime, float deltaTime)
		{
			float current = this.GetFloat(name);
			this.floats[name] = dampTime > 0f ? current + (value - current) * Mathf.Clamp01(deltaTime / dampTime) : value;
		}

		public bool GetBool(string name) => this.bools.TryGetValue(name, out bool value) && value;

		public void SetBool(string name, bool value) => this.bools[name] = value;

		public int GetInteger(string name) => this.integers.TryGetValue(name, out int value) ? value : 0;

		public void SetInteger(string name, int value) => this.integers[name] = value;

		/// <summary>
		/// Triggers are kept as bools that nothing resets, while Unity clears a trigger once a
		/// transition consumes it.
		/// </summary>
		public void SetTrigger(string name) => this.bools[name] = true;

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => this.state;

		public void Play(string stateName, int layer, float normalizedTime)
		{
			this.state = new AnimatorStateInfo
			{
				EngineName = stateName,
				EngineTag = stateName == this.state.EngineName ? this.state.EngineTag : null,
				EngineNormalizedTime = normalizedTime
			};
		}

		// Host helper: the state machine is not run, so the host says which state the Animator is in.
		public void SetCurrentState(string name, string tag = null)
		{
			this.state = new AnimatorStateInfo { EngineName = name, EngineTag = tag };
		}

		internal override void EngineUpdate(float dt)
		{
			this.gameObject.EngineSendMessage("OnAnimatorMove", null);
		}
	}

	public sealed class AnimationEvent
	{
		public string stringParameter { get; set; } = string.Empty;
	}
}
