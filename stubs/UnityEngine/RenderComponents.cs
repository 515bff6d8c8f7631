// Stand-in for the Unity engine: cameras, renderers, canvases and particle systems keep their state and draw nothing.
using System;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		private float m_FieldOfView = 60f;

		public float fieldOfView
		{
			get { return this.m_FieldOfView; }
			set { this.m_FieldOfView = value; }
		}

		public static Camera main
		{
			get
			{
				foreach (Camera camera in EngineAll<Camera>())
				{
					if (camera.EngineActiveAndEnabled && camera.CompareTag("MainCamera"))
					{
						return camera;
					}
				}
				return null;
			}
		}
	}

	public class Renderer : Component
	{
		private bool m_Enabled = true;
		private Material m_Material;

		public bool enabled
		{
			get { return this.m_Enabled; }
			set
			{
				this.m_Enabled = value;
				this.EngineRefreshEnabled();
			}
		}

		internal override bool EngineEnabledSelf => this.m_Enabled;

		public Material sharedMaterial
		{
			get { return this.m_Material; }
			set { this.m_Material = value; }
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class SpriteRenderer : Renderer
	{
	}

	public sealed class Canvas : Behaviour
	{
	}

	public sealed class ParticleSystem : Component
	{
		private bool m_EnableEmission = true;
		[NonSerialized] private bool playing;

		public bool enableEmission
		{
			get { return this.m_EnableEmission; }
			set { this.m_EnableEmission = value; }
		}

		public bool isPlaying => this.playing;

		/// <summary>
		/// Only sets the flag and emits nothing; Unity's Play and Stop also act on child systems by
		/// default.
		/// </summary>
		public void Play() => this.playing = true;

		public void Stop() => this.playing = false;
	}
}
