namespace Common
{
    /// <summary>
    /// 罫線の種類 (PrintRow/PrintColumn borders, drawn by PrintHelper)
    /// </summary>
    public enum LineStye
    {
        None,
        Solid,
        Dot,
        Bold
    }

    /// <summary>
    /// 印刷列の文字配置 (PrintColumn.TextAlignment)
    /// </summary>
    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }
}
