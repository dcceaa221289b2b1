using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AgreementWindow : MonoBehaviour
{
	[SerializeField, Header("PopUp")]
	GameObject NoticePopUp;

	private void Awake()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void PressAgreement()
	{
	}

	private void PressConsent()
	{
		// Runs as a coroutine; the notice popup opens from the close animation's callback, as the
		// animation deactivates this window (and stops its coroutines) in the frame it ends.
		StartCoroutine(NextPopUp());
	}

	IEnumerator NextPopUp()
	{
		WindowBase.WindowDeleteAnim(gameObject, () =>
		{
			if(NoticePopUp != null)
			{
				// Activated before its appearance animation starts; a null NoticePopUp leaves only
				// this window's close animation.
				NoticePopUp.SetActive(true);
				WindowBase.WindowAppearanceAnim(NoticePopUp);
			}
		});

		yield return null;
	}
}
