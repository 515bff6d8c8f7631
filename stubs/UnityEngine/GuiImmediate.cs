// Stand-in for the Unity engine: the immediate-mode GUI keeps its state and draws nothing; OnGUI runs once a frame, and a
// GUILayout button is clicked only when the host asks (EngineHost.ClickGUIButton), on the next OnGUI pass.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width => 1280;

		public static int height => 720;
	}

	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		Repaint = 7,
		Layout = 8
	}

	public sealed class Event
	{
		public static Event current { get; set; } = new Event();

		public EventType type { get; set; } = EventType.Repaint;
	}

	public static class GUI
	{
		private static string nextControlName = string.Empty;
		private static string focusedControl = string.Empty;

		public static Color color { get; set; } = Color.white;

		public static void Label(Rect position, Texture image)
		{
		}

		public static void DrawTexture(Rect position, Texture image)
		{
		}

		public static void SetNextControlName(string name) => nextControlName = name;

		public static void FocusControl(string name) => focusedControl = name;
	}

	public sealed class GUILayoutOption
	{
		internal readonly string EngineKind;
		internal readonly float EngineValue;

		internal GUILayoutOption(string kind, float value)
		{
			this.EngineKind = kind;
			this.EngineValue = value;
		}
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options)
		{
		}

		internal static string EngineClicked;

		public static bool Button(string text, params GUILayoutOption[] options) => text == EngineClicked;

		public static GUILayoutOption Width(float width) => new GUILayoutOption("Width", width);

		public static GUILayoutOption Height(float height) => new GUILayoutOption("Height", height);
	}
}
