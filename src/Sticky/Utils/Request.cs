using System;
using System.Collections;

namespace Sticky.Utils
{
    public abstract class Request<T>
    {
        public event Action<Request<T>> onComplete;
        public T result;

        protected abstract IEnumerator RunRequest();

        /// <summary>
        /// Runs RunRequest as a coroutine, then calls onComplete.
        /// </summary>
        public void Start()
        {
            CoroutineService.StartCoroutineStatic(this.Run(), this);
        }

        private IEnumerator Run()
        {
            IEnumerator request = this.RunRequest();
            while (request.MoveNext())
            {
                yield return request.Current;
            }
            if (this.onComplete != null)
            {
                this.onComplete(this);
            }
        }
    }
}
