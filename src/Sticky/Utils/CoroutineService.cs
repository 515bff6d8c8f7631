/*
 * Runs coroutines on one shared, lazily created runner object and groups them by a context key.
 * Each routine is wrapped so that it removes itself from its context when it finishes. StopContext
 * stops every routine of a context at once. The static methods reach the instance through
 * ServiceLocator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sticky.Utils.Services;
using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// Runs coroutines for objects that are not MonoBehaviours, grouped by a context object that can stop them all.
    /// </summary>
    public class CoroutineService : IService
    {
        /// <summary>
        /// Maps each context to the wrapped enumerators that are still running. A context is
        /// present only while it has such a routine.
        /// </summary>
        private readonly Dictionary<object, List<IEnumerator>> contexts = new Dictionary<object, List<IEnumerator>>();
        /// <summary>
        /// Created on first use; the runner's object survives level loads.
        /// </summary>
        private Coroutines runner;

        public static Coroutine StartCoroutineStatic(IEnumerator routine, object context)
        {
            return ServiceLocator.Instance.Get<CoroutineService>().StartCoroutine(routine, context);
        }

        public static void StopContextStatic(object context)
        {
            ServiceLocator.Instance.Get<CoroutineService>().StopContext(context);
        }

        public static bool HasContextStatic(object context)
        {
            return ServiceLocator.Instance.Get<CoroutineService>().HasContext(context);
        }

        public Coroutine StartCoroutine(IEnumerator routine, object context)
        {
            List<IEnumerator> routines;
            if (!this.contexts.TryGetValue(context, out routines))
            {
                routines = new List<IEnumerator>();
                this.contexts[context] = routines;
            }

            IEnumerator wrapped = null;
            // The lambda reads wrapped when it is called, not when it is made. By then it holds
            // the wrapper, so Remove finds the same object that is in the list.
            wrapped = Run(routine, () => this.Remove(context, wrapped));
            routines.Add(wrapped);

            if (this.runner == null)
            {
                var runnerObject = new GameObject("CoroutineService");
                UnityEngine.Object.DontDestroyOnLoad(runnerObject);
                this.runner = runnerObject.AddComponent<Coroutines>();
            }

            // Unity's StartCoroutine runs the wrapper up to its first yield before it returns.
            return this.runner.StartCoroutine(wrapped);
        }

        public void StopContext(object context)
        {
            List<IEnumerator> routines;
            if (this.contexts.TryGetValue(context, out routines))
            {
                // Stopped routines never reach done(), so the context's list is dropped here and
                // not by Remove.
                this.contexts.Remove(context);
                if (this.runner != null)
                {
                    foreach (var routine in routines)
                    {
                        // Stopping by enumerator matches the exact wrapper passed to
                        // StartCoroutine.
                        this.runner.StopCoroutine(routine);
                    }
                }
            }
        }

        public bool HasContext(object context)
        {
            return this.contexts.ContainsKey(context);
        }

        private static IEnumerator Run(IEnumerator routine, Action done)
        {
            while (routine.MoveNext())
            {
                // Passing Current through lets the runner honour the inner routine's yield
                // instructions, such as waits.
                yield return routine.Current;
            }

            // Called only when the inner routine ends normally, not when it is stopped or throws.
            done();
        }

        private void Remove(object context, IEnumerator routine)
        {
            List<IEnumerator> routines;
            // Removing the last routine also removes the context, so HasContext turns false once
            // all of a context's routines have finished.
            if (this.contexts.TryGetValue(context, out routines) && routines.Remove(routine) && routines.Count == 0)
            {
                this.contexts.Remove(context);
            }
        }
    }
}
