/*
 * Moves oyaji sideways to whichever posBtn button is pressed, keeping its height and depth.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OyajiTouchCTR : MonoBehaviour
{
	[SerializeField] Transform oyaji;
	private List<Vector3>	positions = new List<Vector3>();
	[SerializeField] List<Button>	posBtn;

	private void Start()
	{
		for (int i = 0; i < posBtn.Count; i++) {

			// Copying i gives each listener its own index; otherwise the lambda would capture the
			// shared loop variable and see its final value.
			int num = 0;
			num = i;
			positions.Add(posBtn[i].gameObject.transform.localPosition);

			posBtn[num].onClick.AddListener (() => {
				this.PressPosBtn(num);
			});
		}
	}
	
	private void Update()
	{
	
	}

	private void PressPosBtn(int num)
	{
		// Uses the button's local x as recorded at Start, so a button moved later does not change
		// the target.
		Vector3 vec = new Vector3(positions[num].x,oyaji.transform.localPosition.y,oyaji.transform.localPosition.z);

		oyaji.transform.localPosition = vec;
	}

	private void OnDestroy()
	{
		oyaji = null;
		posBtn.Clear();
	}


}
