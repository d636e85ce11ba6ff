using System.Windows.Controls;

namespace Cat_assistant
{
    /// <summary>
    /// 记账窗口的文字标签
    /// </summary>
    public class TextBlockExtender : TextBlock
    {
    }
}
