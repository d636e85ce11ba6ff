/*
 * Exercises the local-store DAL without the network. Each test builds its own store through
 * LocalBook or LocalBook.NewStore, writes rows as the windows do, and reads them back through the
 * DAL queries the windows use. Vouchers are saved with LocalBook.Record and checked through
 * QueryTab, which flattens each query row to its display text, sign and amount. Other tests cover
 * offline login, the Config.xml settings, connection choices, news, the combo lists, the XML form
 * of an entry, and transactions shared across threads.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Model;
using Utility;
using Xunit;

namespace Catassistant.Tests
{
    /// <summary>
    /// The jobs that read and write only the local store, called as the windows call the DAL.
    /// </summary>
    public class LocalStoreTests
    {
        /// <summary>
        /// A fixed trade time. Tests offset it by minutes or days so the query order is known.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 5, 1, 12, 0, 0);

        private static string[] QueryTab(LocalBook b)
        {
            DataTable list = new DAL.Vounch().Query(b.User, b.Book);
            // Each row becomes the lx text, the sign as a number and the amount as a decimal, so
            // 30.0 prints as 30 and tests can compare plain strings.
            return list.Rows.Cast<DataRow>().Select(r => r["lx"] + " " + Convert.ToInt16(r["sign"].ToString()) + " " + Convert.ToDecimal(r["amount"])).ToArray();
        }

        [Fact]
        public void EachOfTheSevenEntryKindsIsRecordedAndListedInTheQueryTab()
        {
            LocalBook b = new LocalBook();
            // The third tag is not among the two seeded tags. The stored tags keep only the two
            // known ones, each followed by a semicolon.
            int expense = b.Record(Const.ACT_EXPENSE, LocalBook.Cash, LocalBook.Food, 30, Day.AddMinutes(1), "日常;旅行;搬家", 1);
            b.Record(Const.ACT_INCOME, LocalBook.Card, LocalBook.Salary, 8000, Day.AddMinutes(2));
            b.Record(Const.ACT_TRANSFER, LocalBook.Card, LocalBook.Cash, 500, Day.AddMinutes(3));
            b.Record(Const.ACT_BORROW, LocalBook.Cash, LocalBook.Payable, 1000, Day.AddMinutes(4), payee: 1);
            b.Record(Const.ACT_LEND, LocalBook.Cash, LocalBook.Receivable, 200, Day.AddMinutes(5), payee: 1);
            // Receipt and payment pass interest, so the account entry holds principal plus
            // interest: 200 + 10 = 210 and 1000 + 20 = 1020.
            b.Record(Const.ACT_RECEIPT, LocalBook.Cash, LocalBook.Receivable, 200, Day.AddMinutes(6), payee: 1, interestSubject: LocalBook.InterestIn, interest: 10);
            b.Record(Const.ACT_PAYMENT, LocalBook.Card, LocalBook.Payable, 1000, Day.AddMinutes(7), payee: 1, interestSubject: LocalBook.InterestOut, interest: 20);

            // Rows come back newest trade time first. Moves out of an account have sign -1 and
            // moves in have +1. Receipts and payments list only the account, while the other kinds
            // show both sides with an arrow.
            Assert.Equal(new[] {
                "还钱|银行卡 -1 1020", "收钱|现金 1 210", "借出|现金->应收款 -1 200", "借入|现金<-应付款 1 1000",
                "转账|银行卡->现金 -1 500", "收入|银行卡<-工资 1 8000", "支出|现金->餐饮 -1 30" }, QueryTab(b));
            Model.Vounch v = new DAL.Vounch().Get(expense, 1, 1);
            Assert.Equal("日常;旅行;", v.tags);
            Assert.Equal(1, v.payee_id);
        }

        [Fact]
        public void TheQueryTabShowsTheTenNewestRecords()
        {
            LocalBook b = new LocalBook();
            // Eleven expenses of 1 to 11 on successive days. The list keeps the ten newest, so 11
            // comes first, 2 comes last and 1 is left out.
            for (int i = 1; i <= 11; i++)
            {
                b.Record(Const.ACT_EXPENSE, LocalBook.Cash, LocalBook.Food, i, Day.AddDays(i));
            }
            string[] list = QueryTab(b);
            Assert.Equal(10, list.Length);
            Assert.Equal("支出|现金->餐饮 -1 11", list[0]);
            Assert.Equal("支出|现金->餐饮 -1 2", list[9]);
        }

        [Fact]
        public void ARecordIsEditedCopiedAndDeleted()
        {
            LocalBook b = new LocalBook();
            DAL.Vounch dal = new DAL.Vounch();
            int id = b.Record(Const.ACT_EXPENSE, LocalBook.Cash, LocalBook.Food, 30, Day, "日常");

            // Passing the stored voucher as edit makes Record reuse its ids, so this overwrites
            // the same voucher instead of adding one.
            b.Record(Const.ACT_EXPENSE, LocalBook.Card, LocalBook.Food, 45, Day, "旅行", edit: dal.Get(id, 1, 1));
            Model.Vounch edited = dal.Get(id, 1, 1);
            Assert.Equal("旅行;", edited.tags);
            // The edit leaves updated at 1; OnlineTests checks that it reads 0 again after an
            // upload.
            Assert.Equal("1", edited.updated);
            Assert.Equal(new[] { LocalBook.Card, LocalBook.Food }, edited.entrys.Cast<Model.Entry>().Select(e => e.subject_id));
            Assert.Equal(new[] { "支出|银行卡->餐饮 -1 45" }, QueryTab(b));

            // Without edit, the same fields become a new voucher with a new id, which is how a
            // copy is saved.
            int copy = b.Record(Const.ACT_EXPENSE, LocalBook.Card, LocalBook.Food, 45, Day.AddHours(1), edited.tags);
            Assert.NotEqual(id, copy);
            Assert.Equal(2, QueryTab(b).Length);

            // Delete takes the id as a string. The voucher leaves the query tab, but Get still
            // returns it, with every entry's deleted flag set to 1.
            dal.Delete(copy.ToString());
            Assert.Equal(new[] { "支出|银行卡->餐饮 -1 45" }, QueryTab(b));
            Assert.All(dal.Get(copy, 1, 1).entrys.Cast<Model.Entry>(), e => Assert.Equal("1", e.deleted));
        }

        [Fact]
        public void AStoredUserLogsInOffline()
        {
            new LocalBook();
            DAL.User dal = new DAL.User();
            Model.User[] users = dal.GetUsers();
            Assert.True(dal.IsLocalUser("demo", users));
            Assert.False(dal.IsLocalUser("guest", users));
            // Login takes the already hashed password and returns null for a wrong one.
            Model.User user = dal.Login("demo", Util.MD5("123456"));
            Assert.Equal(1, user.Id);
            Assert.Equal(1, user.TenantId);
            Assert.Equal("demo", user.Nickname);
            Assert.Null(dal.Login("demo", Util.MD5("654321")));

            // With pwd_length cleared in the users table, Login throws InvalidCastException
            // instead of returning a user.
            SQLiteDBHelper.ExecuteNonQuery("UPDATE users SET pwd_length=NULL");
            Assert.Throws<InvalidCastException>(() => dal.Login("demo", Util.MD5("123456")));
        }

        [Fact]
        public void SettingsAreSavedToConfigXmlAndReadBack()
        {
            // NewStore is used here only to get a fresh folder. Config.path is static, so every
            // config call reads and writes the copy it points to.
            string folder = LocalBook.NewStore();
            Model.Config.path = Path.Combine(folder, "Config.xml");
            File.Copy("Config.xml", Model.Config.path);
            DAL.Config config = new DAL.Config();
            // Read straight after the copy, the file gives autoLogin off and no upload time.
            config.initConfig();
            Assert.False(Model.Config.autoLogin);
            Assert.Equal(DateTime.MinValue, Model.Config.lastUploadTime);

            // Each save method writes its own group of settings, and the two update calls stamp
            // the current time.
            Model.Config.autoLogin = Model.Config.savePwd = Model.Config.topMost = Model.Config.hideIcon = true;
            config.saveConfig();
            Model.Config.remind = true;
            Model.Config.remindTime = 3;
            config.saveRemindConfig();
            Model.Config.autoUpload = true;
            Model.Config.uploadTime = 9;
            Model.Config.autoState = 7;
            config.saveUploadConfig();
            config.updateLastRemindTime();
            config.updateLastUploadTime();

            // All the statics are reset before reading again, so the asserted values can only come
            // from the file.
            Model.Config.autoLogin = Model.Config.savePwd = Model.Config.topMost = Model.Config.hideIcon = Model.Config.remind = Model.Config.autoUpload = false;
            Model.Config.remindTime = Model.Config.uploadTime = Model.Config.autoState = 0;
            Model.Config.lastRemindTime = Model.Config.lastUploadTime = DateTime.MinValue;
            config.initConfig();
            Assert.True(Model.Config.autoLogin && Model.Config.savePwd && Model.Config.topMost && Model.Config.hideIcon);
            // autoStartUp is never set, so it keeps the value from the copied file.
            Assert.False(Model.Config.autoStartUp);
            Assert.True(Model.Config.remind && Model.Config.autoUpload);
            Assert.Equal(new[] { 3, 9, 7 }, new[] { Model.Config.remindTime, Model.Config.uploadTime, Model.Config.autoState });
            Assert.InRange(Model.Config.lastRemindTime, DateTime.Now.AddMinutes(-1), DateTime.Now);
            Assert.InRange(Model.Config.lastUploadTime, DateTime.Now.AddMinutes(-1), DateTime.Now);

            // Once the file is gone, each of the three save methods throws FileNotFoundException.
            File.Delete(Model.Config.path);
            Assert.Throws<FileNotFoundException>(() => config.saveConfig());
            Assert.Throws<FileNotFoundException>(() => config.saveRemindConfig());
            Assert.Throws<FileNotFoundException>(() => config.saveUploadConfig());
        }

        [Fact]
        public void TheConnectionChoicesKeepOneDefaultAndTheProxyLogin()
        {
            LocalBook.NewStore();
            DAL.ConfigRemote dal = new DAL.ConfigRemote();
            // A new store holds four connection choices in this order, and only the first is the
            // default.
            Model.ConfigRemote[] rows = dal.Get();
            Assert.Equal(new[] { webType.none, webType.http, webType.sockts5, webType.ie }, rows.Select(r => r.type_));
            Assert.Equal(new short[] { 1, 0, 0, 0 }, rows.Select(r => r.is_default));

            rows[2].address = "proxy.lan";
            rows[2].port = "1080";
            rows[2].userName = "me";
            rows[2].passWord = "secret";
            SQLiteDBHelper.BeginTrans();
            // Set saves the row and makes it the only default, clearing is_default on the other
            // three.
            dal.Set(rows[2]);
            SQLiteDBHelper.CommitTrans();
            rows = dal.Get();
            Assert.Equal(new short[] { 0, 0, 1, 0 }, rows.Select(r => r.is_default));
            Assert.Equal(new[] { "proxy.lan", "1080", "me", "secret" }, new[] { rows[2].address, rows[2].port, rows[2].userName, rows[2].passWord });

            // Set also works outside an explicit transaction.
            dal.Set(rows[3]);
            Assert.Equal(new short[] { 0, 0, 0, 1 }, dal.Get().Select(r => r.is_default));
        }

        [Fact]
        public void NewsIsStoredOnceAndMarkedRead()
        {
            LocalBook b = new LocalBook();
            DAL.News dal = new DAL.News();
            // GetLocalNews returns null, not an empty array, when nothing is stored.
            Assert.Null(dal.GetLocalNews(b.User));
            Model.News first = new Model.News { news_id = 7, title = "欢迎", content = "内容", create_time = Day };
            dal.Save(first, b.User);
            // Saving the same news_id twice keeps a single row.
            dal.Save(first, b.User);
            dal.Save(new Model.News { news_id = 8, title = "通知", content = "内容", create_time = Day.AddDays(1) }, b.User);

            Model.News[] local = dal.GetLocalNews(b.User);
            // The newest create_time comes first, and the service's news_id is read back as
            // data_id.
            Assert.Equal(new[] { 8, 7 }, local.Select(n => n.data_id));
            Assert.Equal(new[] { "0", "0" }, local.Select(n => n.scanned));
            // Scan marks only the given item as read; ScanAll then marks the rest.
            dal.Scan(local[1], b.User);
            Assert.Equal(new[] { "0", "1" }, dal.GetLocalNews(b.User).Select(n => n.scanned));
            dal.ScanAll(b.User);
            Assert.Equal(new[] { "1", "1" }, dal.GetLocalNews(b.User).Select(n => n.scanned));
        }

        [Fact]
        public void TheWindowsFillTheirListsFromTheLocalStore()
        {
            LocalBook b = new LocalBook();
            // A second book with no is_def set, so the list order and the filters below are
            // checked with two books present.
            new DAL.Book().Save(new Model.Book { book_id = 2, tenant_id = 1, book_name = "旅行账本", currencyid = 1 });
            DAL.Subject subjects = new DAL.Subject();
            Func<Model.Subject[], string[]> names = list => list.Select(s => s.subject_name).ToArray();

            ArrayList books = new DAL.Book().GetLocalBooksByUser(b.User);
            Assert.Equal(new[] { "日常账本", "旅行账本" }, books.Cast<Model.Book>().Select(x => x.book_name));
            Assert.Equal(new[] { "张三" }, new DAL.Payee().GetLocalPayeesByUserBook(b.User, b.Book).Cast<Model.Payee>().Select(p => p.payee_name));
            // The combo lists only cash and card, the two accounts saved with is_pay 1.
            Assert.Equal(new[] { "现金", "银行卡" }, new DAL.Account().GetAccountsForCombo(b.User, b.Book, "1", null).Select(a => a.subject_name));
            Assert.Equal(new[] { "日常", "旅行" }, new DAL.Tag().GetLocalAllTags(b.User, b.Book).Select(t => t.tag_name));

            // The filters are category, is_account, a third flag and account type, and null means
            // no filter. Setting the third flag to 1 leaves cash and card, the accounts saved with
            // is_pay 1.
            Assert.Equal(new[] { "现金", "银行卡" }, names(subjects.GetSubjectType(b.User, b.Book, null, "1", "1", null)));
            Assert.Equal(new[] { "餐饮", "利息支出" }, names(subjects.GetSubjectType(b.User, b.Book, "4", "0", null, null)));
            Assert.Equal(new[] { "工资", "利息收入" }, names(subjects.GetSubjectType(b.User, b.Book, "3", "0", null, null)));
            // Single throws unless exactly one subject matches. The co_subject_id ties payable to
            // interest expense and receivable to interest income.
            Model.Subject payable = subjects.GetSubjectType(b.User, b.Book, "2", "1", null, Const.ACCOUNT_PAYABLE).Single();
            Assert.Equal(LocalBook.InterestOut, payable.co_subject_id);
            Model.Subject receivable = subjects.GetSubjectType(b.User, b.Book, "1", "1", null, Const.ACCOUNT_RECEIVABLE).Single();
            Assert.Equal(LocalBook.InterestIn, receivable.co_subject_id);

            // All four account subjects come back. Card carries its account row, while the
            // receivable subject comes back without one.
            Model.Subject[] accounts = subjects.GetAccountSubject(b.User, b.Book);
            Assert.Equal(new[] { "现金", "银行卡", "应收款", "应付款" }, names(accounts));
            Assert.Equal(Const.ACCOUNT_CARD, accounts[1].account.account_type);
            Assert.Null(accounts[2].account);
        }

        [Fact]
        public void AnEntryKeepsItsFieldsThroughTheXmlOfTheSync()
        {
            DAL.Entry dal = new DAL.Entry();
            Model.Entry e = new Model.Entry { entry_id = 5, voucher_id = 4, sign = "1", drcr = Const.DEBIT, entry_no = "0", entry_type = "0", currency_id = "1", deleted = "0", paid_status = "1", data_id = 9, amount = 12.5 };
            // ConvertXml with ids followed by ConvertObject must round-trip the id, paid status,
            // data id and amount.
            Model.Entry back = dal.ConvertObject(dal.ConvertXml(e, true));
            Assert.Equal(new object[] { 5, "1", 9, 12.5 }, new object[] { back.entry_id, back.paid_status, back.data_id, back.amount });
            e.paid_status = null;
            // A null paid status is written as 0 in the paidStatus element.
            Assert.Equal("0", dal.ConvertXml(e, true).SelectSingleNode("paidStatus").InnerText);
        }

        [Fact]
        public void ARolledBackTransactionLeavesNothingAlsoFromAnotherThread()
        {
            LocalBook b = new LocalBook();
            // The transaction is opened on this thread, and the Save on the other thread joins it.
            // That is why three payees are seen before the rollback and only the seeded one after
            // it.
            SQLiteDBHelper.BeginTrans();
            new DAL.Payee().Save(new Model.Payee { payee_id = 2, tenant_id = 1, book_id = 1, payee_name = "李四", deleted = "0" });
            Thread other = new Thread(() => new DAL.Payee().Save(new Model.Payee { payee_id = 3, tenant_id = 1, book_id = 1, payee_name = "王五", deleted = "0" }));
            other.Start();
            other.Join();
            Assert.Equal(3, new DAL.Payee().GetLocalPayeesByUserBook(b.User, b.Book).Count);
            SQLiteDBHelper.RollbackTrans();
            Assert.Equal(new[] { "张三" }, new DAL.Payee().GetLocalPayeesByUserBook(b.User, b.Book).Cast<Model.Payee>().Select(p => p.payee_name));
        }
    }
}
