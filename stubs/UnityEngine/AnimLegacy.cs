// Stand-in for the Unity engine: the legacy Animation component with its clips and states; nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		private float m_Length;

		public float length => this.m_Length;
	}

	public sealed class AnimationState
	{
		private float m_Time;
		private float m_NormalizedTime;

		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
		}

		public AnimationClip clip { get; }

		public string name { get; }

		public float length => this.clip != null ? this.clip.length : 0f;

		public bool enabled { get; set; }

		public float weight { get; set; }

		public float time
		{
			get { return this.m_Time; }
			set
			{
				this.m_Time = value;
				if (this.length > 0f)
				{
					this.m_NormalizedTime = value / this.length;
				}
			}
		}

		public float normalizedTime
		{
			get { return this.m_NormalizedTime; }
			set
			{
				this.m_NormalizedTime = value;
				this.m_Time = value * this.length;
			}
		}

		public static implicit operator bool(AnimationState state) => state != null;
	}

	public sealed class Animation : Behaviour
	{
		private AnimationClip[] m_Animations = new AnimationClip[0];
		[NonSerialized] private Dictionary<string, AnimationState> states;

		private Dictionary<string, AnimationState> States
		{
			get
			{
				if (this.states == null)
				{
					this.states = new Dictionary<string, AnimationState>();
					foreach (AnimationClip clip in this.m_Animations)
					{
						if (clip != null)
						{
							this.states[clip.name] = new AnimationState(clip, clip.name);
						}
					}
				}
				return this.states;
			}
		}

		public AnimationState this[string name] => this.States.TryGetValue(name, out AnimationState state) ? state : null;

		public AnimationClip GetClip(string name) => this[name]?.clip;

		public void AddClip(AnimationClip clip, string newName)
		{
			this.States[newName] = new AnimationState(clip, newName);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			AnimationState target = this[animation];
			if (target == null)
			{
				Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!");
				return;
			}
			// fadeLength is ignored: the target gets full weight at once and all other states are
			// switched off, where Unity blends over fadeLength seconds.
			foreach (AnimationState state in this.States.Values)
			{
				state.enabled = state == target;
				state.weight = state == target ? 1f : 0f;
			}
		}
	}
}
