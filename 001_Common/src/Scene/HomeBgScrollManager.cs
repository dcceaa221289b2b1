/*
 * Scrolls the home background sideways to match a selected floor. Start turns on the first two
 * background objects, and Destoracter destroys this object before a scene transition.
 */
using UnityEngine;
using UnityEngine.UI;

using Common;

namespace Scene
{
	/// <summary>自宅背景スクロール処理</summary>
	public class HomeBgScrollManager : MonoBehaviour 
	{
		/// 階層背景
		[SerializeField]
		private MansionController _mansionCtr = null;
		/// 現在の背景
		[SerializeField]
		private GameObject[] _bgObject = null;
		[SerializeField]
		private RectTransform _rectTrans = null;
		/// <summary>Awake</summary>
		void Awake()
		{
			FadeBase.Instance.SetBeforeTransitionAction(new UnityEngine.Events.UnityAction(Destoracter));
		}
		/// <summary>Start</summary>
		void Start()
		{
			_bgObject[ 0 ].SetActive( true );
			_bgObject[ 1 ].SetActive( true );
		}
		/// <summary>背景をスクロール</summary>
		/// <param name="selectFloor">選ばれた階層</param>
		public void ScrollBG( int selectFloor )
		{
			float xPos = 0;
			switch (selectFloor)
			{
				case 1:
					xPos = 0;
					break;
				case 2:
					xPos = -644;
					break;
				default:
					xPos = -1288;
					break;
			}
			// Floor 1 is x 0, floor 2 is -644, any other is -1288; the 0.5 seconds are divided by
			// floors moved, e.g. floor 1 to 3 takes 0.25 seconds.
			AnimationController.MoveTo( gameObject, 0.5f / Mathf.Abs(_mansionCtr._beforeFloor - selectFloor),true,null,_rectTrans.localPosition.x,xPos );
		}
		/// <summary>onDestroy</summary>
		void OnDestroy()
		{
			_bgObject = null;
		}
		private void Destoracter()
		{
			this.gameObject.SetActive (false);
			Destroy (this.gameObject);
		}
	}
}
