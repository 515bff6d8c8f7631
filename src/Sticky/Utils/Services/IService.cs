/*
 * Marker interface implemented by the game's services; it declares no members.
 */
namespace Sticky.Utils.Services
{
    public interface IService
    {
    }
}
