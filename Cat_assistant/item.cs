namespace Cat_assistant
{
    /// <summary>
    /// 设置窗口下拉框的选项: id is the stored setting, text what the box shows.
    /// </summary>
    public class item
    {
        private int _id;
        public int id { get { return _id; } set { _id = value; } }
        private string _text;
        public string text { get { return _text; } set { _text = value; } }

        public item(int id, string text)
        {
            this._id = id;
            this._text = text;
        }
    }
}
