/*
 * Base for services with a running flag; ServiceLocator.Get calls Start on creation unless asked
 * not to.
 */
namespace Sticky.Utils.Services
{
    public abstract class BasicRunnableService : IService
    {
        public bool IsRunning { get; private set; }

        public virtual void Start()
        {
            this.IsRunning = true;
        }

        public virtual void Stop()
        {
            this.IsRunning = false;
        }
    }
}
