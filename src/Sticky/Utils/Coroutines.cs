/*
 * Lets static code run coroutines by starting them on a component that is created on first use, on
 * a "Coroutine Runner" GameObject that is kept across scene loads.
 */
using System.Collections;
using UnityEngine;

namespace Sticky.Utils {
  public class Coroutines : MonoBehaviour {
    static Coroutines _instance = null;
    static Coroutines instance {
      get {
        if (_instance == null) {
          GameObject singletonObject = new GameObject("Coroutine Runner");
          _instance = singletonObject.AddComponent<Coroutines>();
          DontDestroyOnLoad(singletonObject);
        }
        return _instance;
      }
    }

    /// <summary>
    /// Disabling the runner stops every coroutine it is running.
    /// </summary>
    void OnDisable() {
      StopAllCoroutines();
    }

    public static Coroutine Run(IEnumerator function) {
      return instance.StartCoroutine(function);
    }
  }
}
