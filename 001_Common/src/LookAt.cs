using UnityEngine;

/// <summary>
/// クラス
/// </summary>
public class LookAt : MonoBehaviour {

	/// <summary>
	/// SerializeField
	/// </summary>
	public float Damping = 3.33f;

	/// <summary>
	/// メソッド
	/// </summary>
	protected void LateUpdate()
	{
		// The rotation points from the camera toward the object, so the object's forward axis
		// faces away from the camera.
		var targetRotation = Quaternion.LookRotation(transform.position - Camera.main.transform.position );
		// Each frame moves Damping × deltaTime of the way toward the target: at 60 fps and Damping
		// 3.33, about 5.5%.
		transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * Damping);
	}
}
