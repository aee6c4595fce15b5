// Stand-in for Standard Assets' FreeLookCam, not the real thing: it keeps its object 5 units behind and
// 2 above its target, and turns about the up axis with the "Mouse X" axis, 90 degrees a second.
using UnityEngine;

namespace UnityStandardAssets.Cameras {
	public class FreeLookCam : MonoBehaviour {
		private Transform target;

		public void SetTarget(Transform newTransform) {
			target = newTransform;
		}

		void Update() {
			if (target == null) return;
			transform.Rotate(Vector3.up, Input.GetAxis("Mouse X") * 90 * Time.deltaTime);
			transform.position = target.position - transform.rotation * Vector3.forward * 5 + Vector3.up * 2;
		}
	}
}
