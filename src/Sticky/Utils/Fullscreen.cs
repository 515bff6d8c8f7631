/*
 * Declares full-screen toggle and set methods; both bodies are empty.
 */
namespace Sticky.Utils {
  public static class Fullscreen {
    public static void ToggleFullScreen() {
    }
    public static void SetFullScreen(bool fullscreen) {
    }
  }
}
