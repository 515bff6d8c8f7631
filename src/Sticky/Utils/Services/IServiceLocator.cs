/*
 * Returns the service of type T; ServiceLocator creates it on first request.
 */
namespace Sticky.Utils.Services
{
    public interface IServiceLocator
    {
        T Get<T>();
    }
}
