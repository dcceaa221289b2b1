/*
 * Moves its object down 0.3 world units each frame and destroys it once its local y falls below
 * -1800, or when it touches an object tagged Oyaji, which also adds one to Score.score.
 */
using UnityEngine;
using Common;


public class Fall : MonoBehaviour
{
	float 		fallDistance = -1800f;
	Vector3		vec = Vector3.zero;

	void Start()
	{
		vec = transform.localPosition;
	}

	void Update()
	{
		vec = transform.position;
		vec.y = vec.y - 0.3f;
		transform.position = vec;
		if( transform.localPosition.y < fallDistance ) {
			Destroy( gameObject );
		}
	}

	void OnTriggerEnter2D(Collider2D coll){
		if (coll.gameObject.tag == "Oyaji"){
			Score.score++;
			Destroy (this.gameObject);

		}
	}
	
}
