/*
 * Wraps one CustomInput in an EventArgs so event handlers can receive it.
 */
using System;

/// <summary>
/// カスタム入力イベントクラス
/// </summary>
public class CustomInputEventArgs : EventArgs
{
    public CustomInputEventArgs(CustomInput input)
    {
        Input = input;
    }
    public CustomInput Input { get; private set; }
}
