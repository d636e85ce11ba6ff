/*
 * Runs the online flows against the bookkeeping service that each Online fixture starts. xUnit
 * makes a new instance per test, so every test gets its own local store and service, and Dispose
 * stops the service. LoginAndSync, SyncBook and SyncNow repeat the login, book-switch and sync-now
 * sequences step by step, so tests can check what those sequences leave in the local store and on
 * the service. Vouchers are written with LocalBook.Record. Another client's changes are sent
 * straight through API_C with the user's auth XML plus a bookId element.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using API_Cat_assistant;
using Model;
using Utility;
using Xunit;

namespace Catassistant.Tests
{
    /// <summary>
    /// The online jobs, run through the DAL as Login and MainWindow run them, against the stand-in.
    /// </summary>
    public class OnlineTests : IDisposable
    {
        private readonly Online online = new Online();

        public void Dispose()
        {
            online.Dispose();
        }

        /// <summary>
        /// Login.login: remote login, then books and the default book's base data, then the user,
        /// in one transaction.
        /// </summary>
        private static Model.User LoginAndSync(string name, string typed, out Model.Book defaultBook)
        {
            // The typed password is hashed with MD5 before it is sent, the same form the local
            // users table stores.
            Model.User user = new DAL.User().LoginRemote(name, Util.MD5(typed));
            // Everything after the remote login runs in one transaction. ClearAll drops the user's
            // local books first, so only what the service returns remains.
            SQLiteDBHelper.BeginTrans();
            DAL.Book bookDAL = new DAL.Book();
            bookDAL.ClearAll(user);
            defaultBook = null;
            foreach (Model.Book book in bookDAL.GetRemoteAllBooks(user))
            {
                // The last book flagged is_def becomes the default. With none, defaultBook stays
                // null and is passed to SyncBook as is.
                if (book.is_def == 1) defaultBook = book;
                bookDAL.Save(book);
            }
            SyncBook(user, defaultBook);
            // Saving the user last is what lets the same name and password log in offline later.
            new DAL.User().Save(user);
            SQLiteDBHelper.CommitTrans();
            return user;
        }

        /// <summary>
        /// The base data of one book, as Login.login and MainWindow.initBookBaseData bring it down.
        /// </summary>
        private static void SyncBook(Model.User user, Model.Book book)
        {
            DAL.Payee payees = new DAL.Payee();
            // Each kind is cleared for this book only and then refilled from the service, so other
            // books' rows stay, as the book-switch test checks. The caller must hold the
            // transaction.
            payees.ClearAll(user, book);
            foreach (Model.Payee p in payees.GetRemoteAllPayees(user, book)) payees.Save(p);
            DAL.Account accounts = new DAL.Account();
            accounts.ClearAll(user, book);
            foreach (Model.Account a in accounts.GetRemoteAllAccounts(user, book)) accounts.Save(a);
            DAL.Subject subjects = new DAL.Subject();
            subjects.ClearAll(user, book);
            foreach (Model.Subject s in subjects.GetRemoteAllSubjects(user, book)) subjects.Save(s);
            DAL.Tag tags = new DAL.Tag();
            tags.ClearAll(user, book);
            foreach (Model.Tag t in tags.GetRemoteAllTags(user, book)) tags.Save(t);
        }

        /// <summary>
        /// MainWindow.Update: log in again, refresh books and base data, upload each book, then
        /// refresh accounts and subjects.
        /// </summary>
        private static Model.User SyncNow(Model.User user)
        {
            // user.Password is already the MD5 hash, so it is passed as is. The returned user
            // replaces the old object for the rest of the flow.
            user = new DAL.User().LoginRemote(user.Name, user.Password);
            SQLiteDBHelper.BeginTrans();
            DAL.Book bookDAL = new DAL.Book();
            bookDAL.ClearAll(user);
            Model.Book[] books = bookDAL.GetRemoteAllBooks(user);
            foreach (Model.Book book in books)
            {
                bookDAL.Save(book);
                // Base data is refreshed for every book, not only the default.
                SyncBook(user, book);
            }
            SQLiteDBHelper.CommitTrans();
            // Uploads run after the commit, outside the transaction, one book at a time.
            foreach (Model.Book book in books)
            {
                new DAL.Vounch().Upload(user, book);
            }
            return user;
        }

        private static int SubjectId(Model.User user, Model.Book book, string name)
        {
            // Null filters return every subject. The stored name is trimmed before comparing, and
            // Single throws unless exactly one subject matches.
            return new DAL.Subject().GetSubjectType(user, book, null, null, null, null).Single(s => s.subject_name.Trim() == name).subject_id;
        }

        private static string[] QueryTab(Model.User user, Model.Book book)
        {
            // Unlike the local tests, only lx and amount are kept.
            return new DAL.Vounch().Query(user, book).Rows.Cast<DataRow>().Select(r => r["lx"] + " " + Convert.ToDecimal(r["amount"])).ToArray();
        }

        [Fact]
        public void RemoteLoginBringsDownWhatTheServiceHolds()
        {
            Model.Book book;
            Model.User user = LoginAndSync("demo", "123456", out book);

            // The book flagged is_def on the service comes back as the default.
            Assert.Equal("日常账本", book.book_name);
            Assert.Equal(new[] { "日常账本", "装修账本" }, new DAL.Book().GetLocalBooksByUser(user).Cast<Model.Book>().Select(b => b.book_name));
            Assert.Equal(new[] { "张三", "李四" }, new DAL.Payee().GetLocalPayeesByUserBook(user, book).Cast<Model.Payee>().Select(p => p.payee_name));
            Assert.Equal(new[] { "现金", "银行卡" }, new DAL.Subject().GetSubjectType(user, book, null, "1", "1", null).Select(s => s.subject_name));
            Assert.Equal(new[] { "日常", "旅行" }, new DAL.Tag().GetLocalAllTags(user, book).Select(t => t.tag_name));
            // The stored password equals the hash that was sent, so an offline login with the same
            // password succeeds.
            Assert.Equal(Util.MD5("123456"), new DAL.User().Login("demo", Util.MD5("123456")).Password);
        }

        [Fact]
        public void AWrongPasswordShowsTheServiceMessageAndAStoppedServiceFallsBackToTheLocalUser()
        {
            // A refused login is a plain Exception whose message is the service's reply, beginning
            // with ck_code=.
            Exception refused = Assert.Throws<Exception>(() => new DAL.User().LoginRemote("demo", Util.MD5("wrong")));
            Assert.StartsWith("ck_code=", refused.Message);
            // After unescaping, splitting on the two markers leaves the code at index 0 and the
            // message at index 1.
            string[] parts = Uri.UnescapeDataString(refused.Message).Split(new string[] { "ck_code=", "ck_msg=" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("用户名或密码错误", parts[1]);

            Model.Book book;
            LoginAndSync("demo", "123456", out book);
            // With the service stopped, the remote call fails with WebException. The user saved by
            // the earlier sync still logs in locally.
            online.Service.Stop();
            Assert.Throws<WebException>(() => new DAL.User().LoginRemote("demo", Util.MD5("123456")));
            DAL.User local = new DAL.User();
            Assert.True(local.IsLocalUser("demo", local.GetUsers()));
            Assert.Equal(1, local.Login("demo", Util.MD5("123456")).Id);
        }

        [Fact]
        public void AnUnreachableServiceGivesWebException()
        {
            // Port 0 lets the system pick a free port. Stopping the listener at once leaves
            // nothing listening there, so the post cannot connect.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Assert.Throws<WebException>(() => Util.PostData("http://localhost:" + port + "/login", "userName=demo", Encoding.UTF8, Encoding.UTF8));
        }

        [Fact]
        public void SwitchingBookBringsDownThatBooksBaseData()
        {
            Model.Book book;
            Model.User user = LoginAndSync("demo", "123456", out book);
            Model.Book other = new DAL.Book().GetLocalBooksByUser(user).Cast<Model.Book>().Single(b => b.book_name == "装修账本");

            // SyncBook needs an open transaction, as in LoginAndSync.
            SQLiteDBHelper.BeginTrans();
            SyncBook(user, other);
            SQLiteDBHelper.CommitTrans();

            Assert.Equal(new[] { "王师傅" }, new DAL.Payee().GetLocalPayeesByUserBook(user, other).Cast<Model.Payee>().Select(p => p.payee_name));
            Assert.Equal(new[] { "材料" }, new DAL.Tag().GetLocalAllTags(user, other).Select(t => t.tag_name));
            Assert.Equal(new[] { "餐饮", "交通", "利息支出" }, new DAL.Subject().GetSubjectType(user, other, "4", "0", null, null).Select(s => s.subject_name));
            // The default book's payees are still there, since each ClearAll touches only the book
            // it is given.
            Assert.Equal(new[] { "张三", "李四" }, new DAL.Payee().GetLocalPayeesByUserBook(user, book).Cast<Model.Payee>().Select(p => p.payee_name));
        }

        [Fact]
        public void SyncNowSendsLocalAddsEditsAndDeletes()
        {
            Model.Book book;
            Model.User user = LoginAndSync("demo", "123456", out book);
            DAL.Vounch dal = new DAL.Vounch();
            int cash = SubjectId(user, book, "现金"), food = SubjectId(user, book, "餐饮");
            // Two local expenses, an hour apart; the second is deleted before the second sync.
            int kept = LocalBook.Record(user, book, Const.ACT_EXPENSE, cash, food, 30, DateTime.Now.AddHours(-2), "日常");
            int dropped = LocalBook.Record(user, book, Const.ACT_EXPENSE, cash, food, 12, DateTime.Now.AddHours(-1));

            user = SyncNow(user);
            // After the upload, the local voucher holds the service's id in data_id, and that id
            // keys the remote Hashtable.
            Model.Vounch sent = dal.Get(kept, user.TenantId, book.book_id);
            Assert.NotEqual(0, sent.data_id);
            Hashtable remote = dal.GetRemoteAllVounchers(user, book);
            Assert.Equal(2, remote.Count);
            // Both entries of an expense carry the same amount, so a 30 expense shows 30 twice.
            Assert.Equal(new[] { 30.0, 30.0 }, ((Model.Vounch)remote[sent.data_id]).entrys.Cast<Model.Entry>().Select(e => e.amount));

            // Passing the uploaded voucher as edit turns the change into an update of the same
            // voucher, which the next sync sends.
            LocalBook.Record(user, book, Const.ACT_EXPENSE, cash, food, 45, sent.trade_time, "日常", edit: sent);
            dal.Delete(dropped.ToString());
            user = SyncNow(user);

            Model.Vounch edited = dal.Get(kept, user.TenantId, book.book_id);
            // The second upload raised ver to 2 and set updated back to 0.
            Assert.Equal("2", edited.ver);
            Assert.Equal("0", edited.updated);
            remote = dal.GetRemoteAllVounchers(user, book);
            Assert.Equal(new object[] { sent.data_id }, remote.Keys.Cast<object>());
            Assert.Equal("2", ((Model.Vounch)remote[sent.data_id]).ver);
            Assert.Equal(new[] { 45.0, 45.0 }, ((Model.Vounch)remote[sent.data_id]).entrys.Cast<Model.Entry>().Select(e => e.amount));
            // The deleted voucher is gone from the remote list, and GetRemoteDeleteVouchers
            // reports it by its data id.
            Assert.Equal(dal.Get(dropped, user.TenantId, book.book_id).data_id.ToString(), dal.GetRemoteDeleteVouchers(user, book));
            Assert.Equal(new[] { "支出|现金->餐饮 45" }, QueryTab(user, book));
        }

        [Fact]
        public void SyncNowBringsDownWhatAnotherClientAddedEditedAndDeleted()
        {
            Model.Book book;
            Model.User user = LoginAndSync("demo", "123456", out book);
            DAL.Vounch dal = new DAL.Vounch();
            API_C api = new API_C();
            string appAuth = AppAuth(user, book);
            int card = SubjectId(user, book, "银行卡"), salary = SubjectId(user, book, "工资");
            // This voucher and its two entries act as another client's income of 500 from salary
            // to card. They are written to the service through API_C directly, not through the
            // DAL.
            Model.Vounch v = new Model.Vounch { tenant_id = user.TenantId, book_id = book.book_id, action_type = Const.ACT_INCOME, biz_type = Const.BIZ_INCOME, activity = "奖金", trade_time = DateTime.Now.AddDays(-1), ver = "1", pic = "file:///voucherimages/a.png" };
            Model.Entry e0 = new Model.Entry { tenant_id = user.TenantId, book_id = book.book_id, subject_id = card, mate_subject_id = salary, sign = "1", drcr = Const.DEBIT, entry_no = "0", entry_type = "0", currency_id = "1", deleted = "0", paid_status = "0", amount = 500, input_amount = 500 };
            Model.Entry e1 = new Model.Entry { tenant_id = user.TenantId, book_id = book.book_id, subject_id = salary, mate_subject_id = card, sign = "1", drcr = Const.CREDIT, entry_no = "1", entry_type = "0", currency_id = "1", deleted = "0", paid_status = "0", amount = 500, input_amount = 500 };
            // tally(false) builds the add request without ids. tally(true) includes the ids the
            // service assigned, which the updates below need.
            Func<bool, string> tally = withIds => "<tally>" + dal.ConvertXml(v, withIds).OuterXml + new DAL.Entry().ConvertXml(e0, withIds).OuterXml + new DAL.Entry().ConvertXml(e1, withIds).OuterXml + "</tally>";
            XmlDocument added = new XmlDocument();
            // The reply carries voucherId, entry0 and entry1, which are read back below for the
            // update.
            added.LoadXml(api.addVouchers(tally(false), appAuth));

            user = SyncNow(user);
            Assert.Equal(new[] { "奖金|银行卡<-工资 500" }, QueryTab(user, book));
            // The picture path set on the voucher comes down unchanged into the query row.
            Assert.Equal(v.pic, new DAL.Vounch().Query(user, book).Rows[0]["pic"]);

            v.voucher_id = Convert.ToInt32(added.SelectSingleNode("//voucherId").InnerText);
            e0.entry_id = Convert.ToInt32(added.SelectSingleNode("//entry0").InnerText);
            e1.entry_id = Convert.ToInt32(added.SelectSingleNode("//entry1").InnerText);
            e0.amount = e1.amount = 600;
            // Both entry amounts move to 600 under the same ids, so the sync replaces the row
            // instead of adding one.
            api.updateVouchers(tally(true), appAuth);
            user = SyncNow(user);
            Assert.Equal(new[] { "奖金|银行卡<-工资 600" }, QueryTab(user, book));
            Assert.Equal(v.pic, new DAL.Vounch().Query(user, book).Rows[0]["pic"]);

            // Setting delete and updating again removes the voucher from the local query after the
            // next sync.
            v.delete = 1;
            api.updateVouchers(tally(true), appAuth);
            user = SyncNow(user);
            Assert.Empty(QueryTab(user, book));
        }

        private static string AppAuth(Model.User user, Model.Book book)
        {
            XmlDocument doc = new XmlDocument();
            // The auth XML from the login gets a bookId child on its root, and the voucher calls
            // in this class send that XML.
            doc.LoadXml(user.AppAuthXmlString);
            XmlElement bookId = doc.CreateElement("bookId");
            bookId.InnerText = book.book_id.ToString();
            doc.DocumentElement.AppendChild(bookId);
            return doc.OuterXml;
        }

        [Fact]
        public void OnlyNewNewsComesDownAndIsStored()
        {
            Model.Book book;
            Model.User user = LoginAndSync("demo", "123456", out book);
            DAL.News dal = new DAL.News();

            // Passing in the local news lets the service return only items not yet stored: two at
            // first, then one, then null.
            Model.News[] remote = dal.GetRemoteNews(user, dal.GetLocalNews(user));
            Assert.Equal(2, remote.Length);
            dal.Save(remote[0], user);
            remote = dal.GetRemoteNews(user, dal.GetLocalNews(user));
            Assert.Equal(new[] { "同步说明" }, remote.Select(n => n.title));
            dal.Save(remote[0], user);

            Assert.Null(dal.GetRemoteNews(user, dal.GetLocalNews(user)));
            Assert.Equal(new[] { "同步说明", "欢迎使用" }, dal.GetLocalNews(user).Select(n => n.title));
        }

        [Fact]
        public void ARegisteredUserCanLogIn()
        {
            // The password contains +, & and %, which have meaning in form data, and it must still
            // log in through LoginAndSync.
            new DAL.User().RegUser("xiaoming", "p+ss&word%1", "13800000000", "xm@example.com");
            Model.Book book;
            Model.User user = LoginAndSync("xiaoming", "p+ss&word%1", out book);
            // The new user gets its own tenant and a default book that holds the cash and card
            // accounts.
            Assert.NotEqual(1, user.TenantId);
            Assert.Equal(new[] { "现金", "银行卡" }, new DAL.Subject().GetSubjectType(user, book, null, "1", "1", null).Select(s => s.subject_name));
            // Registering the same name again is refused with a ck_code= message.
            Exception taken = Assert.Throws<Exception>(() => new DAL.User().RegUser("xiaoming", "x", "", ""));
            Assert.StartsWith("ck_code=", taken.Message);
        }

        [Fact]
        public void ATagIsCreatedOnTheService()
        {
            Model.Book book;
            Model.User user = LoginAndSync("demo", "123456", out book);
            // The test passes as long as the remote add does not throw.
            new DAL.Tag().RemoteAddTag(new Model.Tag { tenant_id = user.TenantId, tag_name = "搬家", invisible = "0", deleted = "0", tag_type = "0" }, user, book);
        }

        [Fact]
        public void AMalformedSubjectFromTheServiceFailsTheSync()
        {
            // The fixture's service is stopped so a second one can start on the same port, from a
            // copy of the seed with one sort value emptied.
            online.Service.Stop();
            string seed = Path.Combine(online.Folder, "seed.xml");
            File.WriteAllText(seed, File.ReadAllText("seed.xml").Replace("<sort>5</sort>", "<sort></sort>"));
            BookkeepingService.Service service = new BookkeepingService.Service(seed);
            service.Start(new Uri(System.Configuration.ConfigurationManager.AppSettings["login"]).Port);
            try
            {
                Model.User user = new DAL.User().LoginRemote("demo", Util.MD5("123456"));
                Model.Book book = new DAL.Book().GetRemoteAllBooks(user)[0];
                // The empty sort fails to parse as a number, and GetRemoteAllSubjects lets the
                // FormatException through.
                Assert.Throws<FormatException>(() => new DAL.Subject().GetRemoteAllSubjects(user, book));
            }
            finally
            {
                // Stopping in finally frees the port even when the assertion fails.
                service.Stop();
            }
        }

        [Fact]
        public void APictureIsUploadedForAVoucher()
        {
            Model.Book book;
            Model.User user = LoginAndSync("demo", "123456", out book);
            string picture = Path.Combine(online.Folder, "receipt.png");
            // A fixed byte array; the test only checks that the service stores the same bytes.
            byte[] bytes = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0xFF, 0x2D, 0x2D };
            File.WriteAllBytes(picture, bytes);

            // The file is uploaded under voucher id 42 with the user's auth XML, and the service's
            // Image returns what it stored for that id.
            new API_C().uploadImage(picture, "receipt.png", "42", user.AppAuthXmlString);
            Assert.Equal(bytes, online.Service.Image("42"));
        }
    }
}
