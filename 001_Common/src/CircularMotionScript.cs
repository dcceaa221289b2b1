using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Moves _gachaObj on a 500-unit circle around the centre at 2 degrees per frame, so one turn takes
/// 180 frames and the speed follows the frame rate.
/// </summary>
public class CircularMotionScript : MonoBehaviour
{
    [SerializeField]
    public GameObject _gachaObj;
    
	private float degree = 0;     // 角度
	private float centerx = 0;    // 中心座標
	private float centery = 0;    // 中心座標
	private float radian;         // ラジアン
	private float r = 500f;       // 回転半径

	// Use this for initialization
	void Start ()
	{
    }
	
	// Update is called once per frame
	void Update ()
	{
		radian = Mathf.Deg2Rad * degree;

		// 円運動の位置を計算[cos(θ), sin(θ)]
		float x = (float)(centerx + r * System.Math.Cos(radian)) ;
		float y = (float)(centery + r * System.Math.Sin(radian));

		// グルグル移動させている確認用のオブジェクトの座標に上記で計算した値をセット
		_gachaObj.transform.localPosition = new Vector3(x, y, 0f);

		// degreeを増やして円運動を行う
		degree += 2f;
    }

}
