/*
 * Wraps the HTTP calls the program makes to its remote service. Each method looks up an endpoint
 * URL in appSettings under a fixed key, builds a form body and hands it to Utility.Util.PostData
 * with UTF-8 for both request and response, returning the reply text unparsed. Most query methods
 * take a caller-built appAuth string and append it to the body as given. Methods keep no state
 * between calls, so they can be called in any order.
 */
using System;
using System.Collections;
using System.Text;
using System.Configuration;
using System.Net;
using System.Security;

namespace API_Cat_assistant
{
    /// <summary>
    /// Each method reads its endpoint URL from appSettings under a fixed key, posts a UTF-8 form
    /// body and returns the response text as received. Fields that carry the user's text are
    /// URL-encoded.
    /// </summary>
    public class API_C
    {


        /// <summary>
        /// 登录操作
        /// </summary>
        /// <param name="username">用户名</param>
        /// <param name="password">密码</param>
        public string Login( string username, string password)
        { 
            
            string ret=string.Empty ;
            try
            {
                // The reader is created per call, so any change to the config that the reader sees
                // takes effect on the next call; a missing "login" key makes GetValue throw, and
                // that is rethrown.
                AppSettingsReader reader = new AppSettingsReader();

                string url = reader.GetValue("login", typeof(string)).ToString();
                // Only the credentials are URL-encoded; api_version is a fixed literal, so a
                // password like "a&b" goes out as "a%26b" and cannot split into an extra field.
                string data = string.Format("userName={0}&password={1}&api_version=2.0", WebUtility.UrlEncode(username), WebUtility.UrlEncode(password));
                ret = Utility.Util.PostData(url, data, Encoding.UTF8, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;

        }

        /// <summary>
        /// 注册用户 
        /// </summary>
        public string RegUser(string  username,string  password ,string email,string phoneNo)
        {
            AppSettingsReader reader = new AppSettingsReader();
            string url = reader.GetValue("reg", typeof(string)).ToString();
            // Element order is user name, password, phone, email, which differs from the parameter
            // order; the format arguments below map phoneNo to {2} and email to {3} to match.
            string xml = "<user><userName>{0}</userName><password>{1}</password><phoneNo>{2}</phoneNo><email>{3}</email></user>";
            // Values are XML-escaped first, so "a&b" becomes "a&amp;b" inside the element.
            xml = string.Format(xml, SecurityElement.Escape(username), SecurityElement.Escape(password), SecurityElement.Escape(phoneNo), SecurityElement.Escape(email));
            // The whole XML document is then URL-encoded as one field, turning "a&amp;b" into
            // "a%26amp%3Bb" so neither layer's special characters leak into the other.
            string ret = Utility.Util.PostData(url, "user=" + WebUtility.UrlEncode(xml), Encoding.UTF8, Encoding.UTF8);
            return ret;
        }

        public string qryAllBooks(string appAuthXmlString)
        {
            AppSettingsReader reader = new AppSettingsReader();

            string url = reader.GetValue("qryBooks", typeof(string)).ToString();
            // Unlike the voucher and tag methods, the body here is only the appAuth field, with no
            // platform value.
            appAuthXmlString = "appAuth=" + appAuthXmlString;
            string ret = Utility.Util.PostData(url, appAuthXmlString, Encoding.UTF8, Encoding.UTF8);
            return ret;
        }

        public string qrySubjects(string appAuthXmlString)
        {

            AppSettingsReader reader = new AppSettingsReader();

            string url = reader.GetValue("qrySubjects", typeof(string)).ToString();
            appAuthXmlString = "appAuth=" + appAuthXmlString;
            string ret = Utility.Util.PostData(url, appAuthXmlString, Encoding.UTF8, Encoding.UTF8);
            return ret;
        }

        public string qryPayees(string appAuthXmlString)
        {
            AppSettingsReader reader = new AppSettingsReader();
            string url = reader.GetValue("qryPayees", typeof(string)).ToString();
            appAuthXmlString = "appAuth=" + appAuthXmlString;
            string ret = Utility.Util.PostData(url, appAuthXmlString, Encoding.UTF8, Encoding.UTF8);
            return ret;
        }

        public string qryAccounts(string appAuthXmlString)
        {
            AppSettingsReader reader = new AppSettingsReader();
            string url = reader.GetValue("qryAccounts", typeof(string)).ToString();
            appAuthXmlString = "appAuth=" + appAuthXmlString;
            string ret = Utility.Util.PostData(url, appAuthXmlString, Encoding.UTF8, Encoding.UTF8);
            return ret;
        }
        public string qryTags(string appAuthXmlString)
        {
            AppSettingsReader reader = new AppSettingsReader();
            string url = reader.GetValue("qryTags", typeof(string)).ToString(); 
            appAuthXmlString="appAuth=" + appAuthXmlString;
            string ret = Utility.Util.PostData(url, appAuthXmlString, Encoding.UTF8, Encoding.UTF8);
            return ret;
        }
        /// <summary>
        /// Sends the voucher XML as the encoded "tally" field beside appAuth and platform=4;
        /// updateVouchers builds the identical body and differs only in the config key.
        /// </summary>
        public string addVouchers(string xml, string appAuthXmlString)
        {
            AppSettingsReader reader = new AppSettingsReader();
            string url = reader.GetValue("addVoucher", typeof(string)).ToString(); 
            appAuthXmlString = "appAuth=" + appAuthXmlString;
            xml = "tally=" + WebUtility.UrlEncode(xml);
            string ret = Utility.Util.PostData(url, appAuthXmlString + "&" + xml + "&platform=4", Encoding.UTF8, Encoding.UTF8);
            return ret;

        }
        public string updateVouchers(string xml, string appAuthXmlString)
        {
            AppSettingsReader reader = new AppSettingsReader();
            string url = reader.GetValue("updateVoucher", typeof(string)).ToString();
            appAuthXmlString = "appAuth=" + appAuthXmlString;
            xml = "tally=" + WebUtility.UrlEncode(xml);
            string ret = Utility.Util.PostData(url, appAuthXmlString + "&" + xml + "&platform=4", Encoding.UTF8, Encoding.UTF8);
            return ret;

        }
        public string addTag(string xml, string appAuthXmlString)
        {
            AppSettingsReader reader = new AppSettingsReader();
            string url = reader.GetValue("addTag", typeof(string)).ToString(); 
            appAuthXmlString = "appAuth=" + appAuthXmlString;
            // This body carries no platform field, unlike addVouchers and updateVouchers.
            string data=appAuthXmlString+"&tally=" + WebUtility.UrlEncode(xml);
            var ret = Utility.Util.PostData(url, data, Encoding.UTF8, Encoding.UTF8);
            return ret;
        }

        public string qryNews(string xml)
        {
            // An empty argument sends an empty body; any other value is appended after "newsIds="
            // without encoding.
            if(xml!=string.Empty)
            {
                xml = "newsIds=" + xml;
            }
            AppSettingsReader reader = new AppSettingsReader();
            string url = reader.GetValue("qryNews", typeof(string)).ToString(); 
            string ret = Utility.Util.PostData(url, xml, Encoding.UTF8, Encoding.UTF8);
            return ret;
        }

        /// <summary>
        /// 查询凭证
        /// </summary>
        /// <param name="appAuthXmlString"></param>
        /// <param name="currPage"></param>
        public string qryVouchers(string appAuthXmlString,int currPage)
        {
            AppSettingsReader reader = new AppSettingsReader();
            string url = reader.GetValue("qryVouchers", typeof(string)).ToString(); 
            appAuthXmlString = "appAuth=" + appAuthXmlString;
            // The date window runs from DateTime.MinValue, formatted as "0001-01-01 00:00:00", to
            // the current local time, so the query spans all vouchers up to now; currPage is
            // appended as its integer text, e.g. "&currPage=2".
            string ret = Utility.Util.PostData(url, appAuthXmlString + "&dateFrom=" + DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss") + "&dateTo=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "&currPage=" + currPage+ "&platform=4", Encoding.UTF8, Encoding.UTF8);
            return ret;

        }

        public string qryVoucherCount(string appAuthXmlString)
        {
            AppSettingsReader reader = new AppSettingsReader();
            string url = reader.GetValue("qryVoucherCount", typeof(string)).ToString(); 
            appAuthXmlString = "appAuth=" + appAuthXmlString;
            // Uses the same all-time window as qryVouchers but omits currPage, giving one figure
            // for the whole range.
            string ret = Utility.Util.PostData(url, appAuthXmlString + "&dateFrom=" + DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss") + "&dateTo=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")+ "&platform=4", Encoding.UTF8, Encoding.UTF8);
            return ret;
        }

        public string qryDeletedVouchers(string appAuthXmlString)
        {
            AppSettingsReader reader = new AppSettingsReader();
            string url = reader.GetValue("qryDeletedVouchers", typeof(string)).ToString(); 
            appAuthXmlString = "appAuth=" + appAuthXmlString;
            // The window matches qryVouchers, so deleted vouchers from any date up to now are
            // covered.
            string ret = Utility.Util.PostData(url, appAuthXmlString + "&dateFrom=" + DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss") + "&dateTo=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "&platform=4", Encoding.UTF8, Encoding.UTF8);
            return ret;
        }

        public string uploadImage(string file,string filename, string  voucherId, string appAuthXmlString) 
        {
            AppSettingsReader reader = new AppSettingsReader();
            string url = reader.GetValue("uploadImage", typeof(string)).ToString();
            // The table holds the named fields for the multipart request, with platform stored as
            // the integer 4 rather than text.
            Hashtable data = new Hashtable();
            data.Add("appAuth", appAuthXmlString);
            data.Add("fileName", filename);
            data.Add("voucherId", voucherId);
            data.Add("platform", 4);
            data.Add("file", file);
            // This overload receives both a joined string body and the field table, together with
            // the "multipart/form-data" content type.
            string ret = Utility.Util.PostData(url, appAuthXmlString + "&"+filename+"&"  + voucherId + "&platform=4", Encoding.UTF8, Encoding.UTF8,"multipart/form-data",data);
            return ret;
        }


    }
}
