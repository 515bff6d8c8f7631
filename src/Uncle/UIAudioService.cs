using Sticky.Utils.Services;

namespace Uncle
{
    /// <summary>
    /// The sounds of the menus; StartUIAudioAction brings it up with the menus.
    /// </summary>
    public class UIAudioService : IService
    {
    }
}
