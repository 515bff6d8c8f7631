/*
 * Creates a new GameObject for the callback service, resets its transform and returns the
 * component added to it.
 */
using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle {

	public class PhotonCallbackServiceFactory : IServiceFactory<PhotonCallbackService> {

		public PhotonCallbackService Construct(IServiceLocator serviceLocator) {
			var obj = new GameObject("PhotonCallbackService");
			obj.transform.Reset();
			return obj.AddComponent<PhotonCallbackService>();
		}

	}

}
