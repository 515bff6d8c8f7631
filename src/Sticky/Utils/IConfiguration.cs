/*
 * A marker interface with no members, for configuration types.
 */
namespace Sticky.Utils
{
    public interface IConfiguration
    {
    }
}
