/*
 * Scrolls each assigned Transform one unit to the right per frame in local space, and once it
 * passes x = 990 it jumps back to x = -1625, so the movement loops without end. Start also records
 * each Transform's starting world position in FirstLogoPos.
 */
using UnityEngine;using System.Collections;
using System.Collections.Generic;
public class BG_LogCTR : MonoBehaviour
{
	/// <summary>X座標を移動するオブジェクト.</summary>
	[SerializeField]
	List<Transform> Logo;

	/// <summary>初期位置を格納する場所.</summary>
	List<Vector3> FirstLogoPos = new List<Vector3>();


	/// <summary>
	/// 最初の位置を取得.
	/// </summary>
	void Start ()
	{
		Logo.ForEach(logos => FirstLogoPos.Add(logos.transform.position));
	}

	/// <summary>
	/// 移動して通った次に指定した位置に移動する.
	/// </summary>
	void Update ()
	{
			Vector3 tr = Vector3.zero;

			Logo.ForEach(n => 
			{
				tr = new Vector3(n.localPosition.x + 1, n.localPosition.y, n.localPosition.z);
				n.localPosition = tr;
				if (n.localPosition.x > 990)
				{
					tr.x = -1625;
					n.localPosition = tr;
				}
			});


	}
}
