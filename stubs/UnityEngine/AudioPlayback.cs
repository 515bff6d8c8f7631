// Stand-in for the Unity engine: audio clips and sources keep their state; nothing is heard.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private float m_Length;

		public float length => this.m_Length;
	}

	public sealed class AudioSource : Behaviour
	{
		private AudioClip m_Clip;

		// As in Unity: a temporary "One shot audio" object at the position, removed when the clip has played.
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			go.AddComponent<AudioSource>().m_Clip = clip;
			Destroy(go, clip != null ? clip.length : 0f);
		}
	}
}
