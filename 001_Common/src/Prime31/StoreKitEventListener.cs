/*
 * Destroys its own GameObject on Awake, so it never stays active.
 */
using UnityEngine;

namespace Prime31{
	public class StoreKitEventListener : MonoBehaviour {

		void Awake(){
			Destroy( gameObject );
		}
	}
}
