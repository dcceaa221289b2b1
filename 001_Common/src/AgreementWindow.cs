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
		// Runs as a coroutine so the notice popup can wait on this window's scale across frames.
		StartCoroutine(NextPopUp());
	}

	IEnumerator NextPopUp()
	{
		WindowBase.WindowDeleteAnim(gameObject);

		while (gameObject.transform.localScale.x <= 0f)
		{
			yield return null;
		}

		if(NoticePopUp != null)
		{
			// Activated before its appearance animation starts; a null NoticePopUp leaves only
			// this window's close animation.
			NoticePopUp.SetActive(true);
			WindowBase.WindowAppearanceAnim(NoticePopUp);
		}

		yield return null;
	}
}
