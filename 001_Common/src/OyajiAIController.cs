using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// 捕獲画面おやじクラス
/// The capture map spawns its characters with this component. It is an OyajiController, so the
/// net (NetController) and the tutorial find the same character through OyajiController; this
/// class only reads the spawn parameters MainManager packs as params.param.
/// </summary>
public class OyajiAIController : OyajiController
{
	/// <summary>
	/// キャラの設定
	/// </summary>
	/// <param name="param">params.param に mapsize(RectTransform), oyaji_id などが入った生成情報</param>
	public void CharaSetting(Dictionary<string, Dictionary<string, Dictionary<string, object>>> param)
	{
		Dictionary<string, object> setting = param["params"]["param"];
		RectTransform map = setting["mapsize"] as RectTransform;

		// Speed, exp and the other values come with the master row that oyaji_id selects, which
		// OyajiController keeps and returns on capture.
		CharaSetting(Convert.ToInt32(setting["oyaji_id"]), map.sizeDelta.x, map.sizeDelta.y);
	}
}
