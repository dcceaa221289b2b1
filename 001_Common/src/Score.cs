/// <summary>
/// スコア
/// Hearts that fall on a character during the download count here; the download screen's OK
/// button sets it back to zero.
/// </summary>
public class Score
{
	/// <summary>スコア</summary>
	public static int score = 0;
}
