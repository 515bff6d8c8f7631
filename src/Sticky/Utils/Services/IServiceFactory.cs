/*
 * Builds a T; ServiceLocator prefers one, found by reflection, over a plain constructor.
 */
namespace Sticky.Utils.Services
{
    public interface IServiceFactory<T>
    {
        T Construct(IServiceLocator serviceLocator);
    }
}
