using Sticky.Utils.Services;

namespace Sticky.Utils.Flurry
{
    /// <summary>
    /// The analytics of the menu buttons; StartFlurryAction brings it up with the others.
    /// </summary>
    public class ButtonAnalyticsService : IService
    {
    }
}
