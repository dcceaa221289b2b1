/// <summary>
/// 接触判定のインターフェイス
/// </summary>
public interface IGestureDetector
{
    /// <summary>
    /// 判定を行う
    /// </summary>
    void Enqueue(CustomInput currentInput);
}
