using UnityEngine.UI;

/// <summary>
/// 円形アウトライン
/// A text outline drawn all round the glyphs; the tabs change its colour through effectColor,
/// which it takes from Outline.
/// </summary>
public class CircleOutLine : Outline
{
}
