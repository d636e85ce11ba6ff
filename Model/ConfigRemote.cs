/*
 * Plain data for one remote connection setting: id and text through properties, and type, address,
 * port, credentials and is_default as public fields, with no checks.
 */
namespace Model
{
    /// <summary>
    /// 网络连接方式，one row of the remotes table.
    /// </summary>
    public class ConfigRemote
    {
        private short _id;
        public short id { get { return _id; } set { _id = value; } }
        private string _text;
        public string text { get { return _text; } set { _text = value; } }
        public webType type_;
        public string address;
        public string port;
        public string userName;
        public string passWord;
        public short is_default;
    }
}
