// Stand-in for the remote bookkeeping service: the endpoints that API_C posts to, answered from
// data loaded from a seed file and kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace BookkeepingService
{
    public class Service
    {
        private const int PageSize = 20;

        private readonly XElement data;
        private readonly Dictionary<string, XElement> sessions = new Dictionary<string, XElement>();
        private readonly Dictionary<string, byte[]> images = new Dictionary<string, byte[]>();
        private HttpListener listener;

        public Service(string seedPath)
        {
            data = XElement.Load(seedPath);
            foreach (XElement book in data.Element("books").Elements("book").ToList())
            {
                AddChart(book);
            }
        }

        public void Start(int port)
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        /// <summary>
        /// The picture uploaded for a voucher, or null.
        /// </summary>
        public byte[] Image(string voucherId)
        {
            lock (data)
            {
                byte[] bytes;
                return images.TryGetValue(voucherId, out bytes) ? bytes : null;
            }
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string reply;
                try
                {
                    lock (data)
                    {
                        reply = Handle(context.Request);
                    }
                }
                catch (Exception ex)
                {
                    // An unknown endpoint, or a request that lacks a field or holds bad XML.
                    context.Response.StatusCode = ex is KeyNotFoundException ? 404 : 400;
                    reply = "";
                }
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string Handle(HttpListenerRequest request)
        {
            string endpoint = request.Url.Segments.Last();
            MemoryStream body = new MemoryStream();
            request.InputStream.CopyTo(body);
            if (endpoint == "uploadImage")
            {
                return UploadImage(request.ContentType, body.ToArray());
            }
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string field in Encoding.UTF8.GetString(body.ToArray()).Split('&'))
            {
                int eq = field.IndexOf('=');
                if (eq > 0) form[field.Substring(0, eq)] = WebUtility.UrlDecode(field.Substring(eq + 1));
            }
            switch (endpoint)
            {
                case "login": return Login(form["userName"], form["password"]);
                case "reg": return Reg(XElement.Parse(form["user"]));
                case "qryNews": return QryNews(form.ContainsKey("newsIds") ? XElement.Parse(form["newsIds"]) : null);
            }
            XElement appAuth = XElement.Parse(form["appAuth"]);
            XElement user = SessionUser(appAuth);
            if (user == null)
            {
                return Error(2, "请重新登录");
            }
            string tenantId = user.Child("tenantId");
            if (endpoint == "qryBooks")
            {
                return Reply("books", data.Element("books").Elements("book").Where(b => b.Child("tenantId") == tenantId));
            }
            if (endpoint == "addTag")
            {
                // The tally field holds the tag's child elements without the tag element itself.
                XElement tag = XElement.Parse("<tag>" + form["tally"] + "</tag>");
                tag.SetElementValue("tagId", NextId("tagId"));
                data.Element("tags").Add(tag);
                return Reply("result", tag.Element("tagId"));
            }
            string bookId = appAuth.Child("bookId");
            if (!data.Element("books").Elements("book").Any(b => b.Child("bookId") == bookId && b.Child("tenantId") == tenantId))
            {
                return Error(3, "账本不存在");
            }
            IEnumerable<XElement> tallys = data.Element("tallys").Elements("tally").Where(t => t.Element("voucher").Child("bookId") == bookId);
            switch (endpoint)
            {
                case "qryPayees": return Reply("payees", OfBook("payees", bookId));
                case "qryAccounts": return Reply("accounts", OfBook("accounts", bookId));
                case "qrySubjects": return Reply("subjects", OfBook("subjects", bookId));
                case "qryTags": return Reply("tags", OfBook("tags", bookId));
                case "addVoucher": return AddVoucher(XElement.Parse(form["tally"]));
                case "updateVoucher": return UpdateVoucher(XElement.Parse(form["tally"]), tallys);
                case "qryVoucherCount":
                    int count = tallys.Count(t => t.Element("voucher").Child("deleted") != "1");
                    return Reply("result", new XElement("pageCount", (count + PageSize - 1) / PageSize));
                case "qryVouchers":
                    int page = Convert.ToInt32(form["currPage"]);
                    return Reply("tallys", tallys.Where(t => t.Element("voucher").Child("deleted") != "1").Skip((page - 1) * PageSize).Take(PageSize));
                case "qryDeletedVouchers":
                    return Reply("result", tallys.Where(t => t.Element("voucher").Child("deleted") == "1").Select(t => new XElement("voucherId", t.Element("voucher").Child("voucherId"))));
            }
            throw new KeyNotFoundException(endpoint);
        }

        private string Login(string userName, string password)
        {
            XElement user = data.Element("users").Elements("user").FirstOrDefault(u => u.Child("userName") == userName);
            if (user == null || Md5(user.Child("password")) != password)
            {
                return Error(1, "用户名或密码错误");
            }
            string sign = Guid.NewGuid().ToString("N");
            sessions[sign] = user;
            return new XElement("appAuth", user.Element("userId"), user.Element("tenantId"), new XElement("sign", sign)).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// A new user in a new tenant, with one default book.
        /// </summary>
        private string Reg(XElement posted)
        {
            if (data.Element("users").Elements("user").Any(u => u.Child("userName") == posted.Child("userName")))
            {
                return Error(4, "用户名已存在");
            }
            XElement tenantId = new XElement("tenantId", NextId("tenantId"));
            XElement user = new XElement("user", new XElement("userId", NextId("userId")), tenantId, posted.Elements());
            data.Element("users").Add(user);
            XElement book = new XElement("book", new XElement("bookId", NextId("bookId")), tenantId, new XElement("bookName", "日常账本"),
                new XElement("isDefault", 1), new XElement("createTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), new XElement("currencyId", 1), new XElement("ver", 1));
            data.Element("books").Add(book);
            AddChart(book);
            return Reply("reg", user.Element("userId"), tenantId);
        }

        /// <summary>
        /// Gives a book its own copy of the seed's chart of subjects and accounts, with new ids.
        /// </summary>
        private void AddChart(XElement book)
        {
            Dictionary<string, string> ids = new Dictionary<string, string>();
            foreach (XElement template in data.Element("chart").Elements("subject"))
            {
                XElement subject = new XElement(template);
                ids[template.Child("subjectId")] = NextId("subjectId").ToString();
                subject.SetElementValue("subjectId", ids[template.Child("subjectId")]);
                subject.Add(book.Element("tenantId"), book.Element("bookId"));
                data.Element("subjects").Add(subject);
            }
            foreach (XElement template in data.Element("chart").Elements("account"))
            {
                XElement account = new XElement(template);
                account.SetElementValue("accountId", NextId("accountId"));
                account.SetElementValue("subjectId", ids[template.Child("subjectId")]);
                if (account.Element("coSubjectId") != null) account.SetElementValue("coSubjectId", ids[template.Child("coSubjectId")]);
                account.Add(book.Element("tenantId"), book.Element("bookId"));
                data.Element("accounts").Add(account);
            }
        }

        /// <summary>
        /// Stores a new voucher and its entries under new ids; the reply gives them in request order.
        /// </summary>
        private string AddVoucher(XElement tally)
        {
            XElement voucher = tally.Element("voucher");
            voucher.AddFirst(new XElement("voucherId", NextId("voucherId")));
            XElement reply = new XElement("result", voucher.Element("voucherId"));
            int i = 0;
            foreach (XElement entry in tally.Elements("entry"))
            {
                entry.SetElementValue("voucherId", voucher.Child("voucherId"));
                entry.AddFirst(new XElement("entryId", NextId("entryId")));
                reply.Add(new XElement("entry" + i++, entry.Child("entryId")));
            }
            data.Element("tallys").Add(tally);
            return reply.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Replaces a stored voucher and its entries, keyed by their ids here, and raises its version.
        /// </summary>
        private string UpdateVoucher(XElement tally, IEnumerable<XElement> tallys)
        {
            XElement voucher = tally.Element("voucher");
            XElement stored = tallys.FirstOrDefault(t => t.Element("voucher").Child("voucherId") == voucher.Child("voucherId"));
            if (stored == null)
            {
                return Error(5, "凭证不存在");
            }
            voucher.SetElementValue("ver", Convert.ToInt32(stored.Element("voucher").Child("ver")) + 1);
            foreach (XElement entry in tally.Elements("entry").Where(e => e.Child("entryId") == "0"))
            {
                entry.SetElementValue("entryId", NextId("entryId"));
            }
            stored.ReplaceWith(tally);
            return Reply("result", voucher.Element("ver"));
        }

        private string QryNews(XElement newsIds)
        {
            HashSet<string> known = new HashSet<string>(newsIds == null ? new string[0] : newsIds.Elements("newsId").Select(n => n.Value));
            return Reply("newss", data.Element("newss").Elements("news").Where(n => !known.Contains(n.Child("newsId"))));
        }

        /// <summary>
        /// Multipart fields appAuth, fileName, voucherId, platform and file; keeps the file's bytes for the voucher.
        /// </summary>
        private string UploadImage(string contentType, byte[] body)
        {
            string boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=") + 9);
            Dictionary<string, string> fields = new Dictionary<string, string>();
            byte[] file = null;
            // Latin-1 maps every byte to one char, so the file part survives the round trip.
            foreach (string part in Encoding.Latin1.GetString(body).Split(boundary).Where(p => p.Contains("\r\n\r\n")))
            {
                int split = part.IndexOf("\r\n\r\n");
                string name = Regex.Match(part.Substring(0, split), "name=\"([^\"]*)\"").Groups[1].Value;
                byte[] content = Encoding.Latin1.GetBytes(part.Substring(split + 4, part.Length - split - 6));
                if (name == "file") file = content;
                else fields[name] = Encoding.UTF8.GetString(content);
            }
            if (SessionUser(XElement.Parse(fields["appAuth"])) == null)
            {
                return Error(2, "请重新登录");
            }
            images[fields["voucherId"]] = file;
            return Reply("upload", new XElement("voucherId", fields["voucherId"]), new XElement("fileName", fields["fileName"]));
        }

        /// <summary>
        /// The user whose login issued the appAuth's sign, or null.
        /// </summary>
        private XElement SessionUser(XElement appAuth)
        {
            XElement user;
            return sessions.TryGetValue(appAuth.Child("sign"), out user) && user.Child("userId") == appAuth.Child("userId") ? user : null;
        }

        private IEnumerable<XElement> OfBook(string list, string bookId)
        {
            return data.Element(list).Elements().Where(e => e.Child("bookId") == bookId);
        }

        private int NextId(string idName)
        {
            return data.Descendants(idName).Select(e => Convert.ToInt32(e.Value)).DefaultIfEmpty(0).Max() + 1;
        }

        private static string Reply(string root, params object[] content)
        {
            return new XElement(root, content).ToString(SaveOptions.DisableFormatting);
        }

        private static string Error(int code, string message)
        {
            return "ck_code=" + code + "&ck_msg=" + Uri.EscapeDataString(message);
        }

        private static string Md5(string text)
        {
            return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }
    }

    internal static class XElementExtensions
    {
        /// <summary>
        /// The text of a child element, or null when there is none.
        /// </summary>
        public static string Child(this XElement element, string child)
        {
            XElement e = element.Element(child);
            return e == null ? null : e.Value;
        }
    }
}
