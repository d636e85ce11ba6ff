/*
 * Builds the test fixtures. LocalBook points the shared SQLite connection at a new file, then uses
 * the DAL's Save methods to seed one user, one book, eight subjects with four accounts, a payee
 * and two tags. Its Record methods save vouchers the way the entry window does. Online gives each
 * use a new local store and starts the bookkeeping service from seed.xml. The connection string is
 * a static on SQLiteDBHelper, so a LocalBook or Online must be created before any DAL call in a
 * test, and tests run one at a time.
 */
using System;
using System.Configuration;
using System.IO;
using Utility;
using Xunit;

// SQLiteDBHelper and the service's port are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Catassistant.Tests
{
    /// <summary>
    /// A fresh local store holding one user and book, written through the DAL's own Save methods.
    /// </summary>
    public class LocalBook
    {
        /// <summary>
        /// Subject ids. Each account subject also gets an account row with the same id, and the id
        /// also serves as its sort and data_id.
        /// </summary>
        public const int Cash = 101, Card = 102, Receivable = 103, Payable = 104;
        public const int Food = 201, InterestOut = 202, Salary = 301, InterestIn = 302;

        /// <summary>
        /// The name each entry tab fills in, by action type.
        /// </summary>
        public static readonly string[] Names = { "", "收入", "支出", "转账", "借入", "借出", "收钱", "还钱" };

        public readonly Model.User User;
        public readonly Model.Book Book;

        public LocalBook()
        {
            // The store must be switched before the first Save, or the rows would go into whatever
            // file the connection last pointed at.
            NewStore();
            User = new Model.User { Id = 1, TenantId = 1, Name = "demo", Password = Util.MD5("123456"), Pwd_length = 10, Nickname = "demo", LastLoginTime = DateTime.Now };
            new DAL.User().Save(User);
            Book = new Model.Book { book_id = 1, tenant_id = 1, book_name = "日常账本", is_def = 1, currencyid = 1, create_time = DateTime.Now, last_time = DateTime.Now };
            new DAL.Book().Save(Book);
            // The arguments are id, name, category, is_account, account type, is_pay and
            // co-subject. Receivable links to interest income and payable to interest expense, the
            // subjects the receipt and payment actions use.
            Subject(Cash, "现金", 1, "1", Model.Const.ACCOUNT_CASH, "1", 0);
            Subject(Card, "银行卡", 1, "1", Model.Const.ACCOUNT_CARD, "1", 0);
            Subject(Receivable, "应收款", 1, "1", Model.Const.ACCOUNT_RECEIVABLE, "0", InterestIn);
            Subject(Payable, "应付款", 2, "1", Model.Const.ACCOUNT_PAYABLE, "0", InterestOut);
            // A null account type saves only the subject, so the four category subjects get no
            // account row.
            Subject(Food, "餐饮", 4, "0", null, null, 0);
            Subject(InterestOut, "利息支出", 4, "0", null, null, 0);
            Subject(Salary, "工资", 3, "0", null, null, 0);
            Subject(InterestIn, "利息收入", 3, "0", null, null, 0);
            new DAL.Payee().Save(new Model.Payee { payee_id = 1, tenant_id = 1, book_id = 1, payee_name = "张三", deleted = "0" });
            new DAL.Tag().Save(new Model.Tag { tag_id = 1, tenant_id = 1, book_id = 1, tag_name = "日常", invisible = "0", deleted = "0", updated = "0", data_id = 1 });
            new DAL.Tag().Save(new Model.Tag { tag_id = 2, tenant_id = 1, book_id = 1, tag_name = "旅行", invisible = "0", deleted = "0", updated = "0", data_id = 2 });
        }

        /// <summary>
        /// Points the program's store at a new file in a new folder.
        /// </summary>
        public static string NewStore()
        {
            // A new GUID folder on each call keeps each store's file apart, even though the temp
            // root is shared.
            string folder = Path.Combine(Path.GetTempPath(), "catassistant-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Every later DAL call in the process opens this file, because the connection string
            // is static.
            SQLiteDBHelper.connectionString = "Data Source=" + Path.Combine(folder, "caakee.dll");
            return folder;
        }

        private void Subject(int id, string name, int cate, string isAccount, string accountType, string isPay, int coSubject)
        {
            new DAL.Subject().Save(new Model.Subject { subject_id = id, tenant_id = 1, book_id = 1, subject_name = name, subject_cate = cate, is_account = isAccount, currency_id = 1, sort = id, data_id = id });
            if (accountType != null)
            {
                new DAL.Account().Save(new Model.Account { account_id = id, tenant_id = 1, book_id = 1, subject_id = id, account_type = accountType, is_pay = isPay, co_subject_id = coSubject });
            }
        }

        /// <summary>
        /// Saves a record the way the entry window's save buttons do, inside BeginTrans/CommitTrans;
        /// edit is the voucher being edited (its ids are reused), null for a new record or a copy.
        /// </summary>
        public int Record(string action, int account, int other, double amount, DateTime time, string tags = "", int payee = 0, Model.Vounch edit = null, int interestSubject = 0, double interest = 0)
        {
            return Record(User, Book, action, account, other, amount, time, tags, payee, edit, interestSubject, interest);
        }

        public static int Record(Model.User user, Model.Book book, string action, int account, int other, double amount, DateTime time, string tags = "", int payee = 0, Model.Vounch edit = null, int interestSubject = 0, double interest = 0)
        {
            // Names is indexed by the action code parsed as an integer, so action must parse to an
            // index inside Names, or Convert or the indexer throws.
            Model.Vounch v = new Model.Vounch { tenant_id = user.TenantId, book_id = book.book_id, action_type = action, trade_time = time, activity = Names[Convert.ToInt32(action)], payee_id = payee, tags = tags };
            // The account side carries principal plus interest. A receipt of 200 with 10 interest
            // gives e1 210, e2 200 and e3 10, and 210 is what the query tab lists for it.
            Model.Entry e1 = new Model.Entry { subject_id = account, input_amount = amount + interest };
            Model.Entry e2 = new Model.Entry { subject_id = other, input_amount = amount };
            Model.Entry e3 = new Model.Entry { subject_id = interestSubject, input_amount = interest };
            // Editing reuses the stored voucher and entry ids by position, so the DAL writes over
            // those rows. The third entry id is copied only when the edited voucher has three
            // entries.
            if (edit != null)
            {
                v.voucher_id = edit.voucher_id;
                e1.entry_id = ((Model.Entry)edit.entrys[0]).entry_id;
                e2.entry_id = ((Model.Entry)edit.entrys[1]).entry_id;
                if (edit.entrys.Count == 3) e3.entry_id = ((Model.Entry)edit.entrys[2]).entry_id;
            }
            DAL.Vounch dal = new DAL.Vounch();
            // The save runs between BeginTrans and CommitTrans, as the window's buttons do. Any
            // action not matched below falls through to SaveOnePAYMENT.
            SQLiteDBHelper.BeginTrans();
            if (action == Model.Const.ACT_EXPENSE) dal.SaveOneEXPENSE(user, book, v, e1, e2);
            else if (action == Model.Const.ACT_INCOME) dal.SaveOneINCOME(user, book, v, e1, e2);
            else if (action == Model.Const.ACT_TRANSFER) dal.SaveOneTRANSFER(user, book, v, e1, e2);
            else if (action == Model.Const.ACT_BORROW) dal.SaveOneBORROW(user, book, v, e1, e2);
            else if (action == Model.Const.ACT_LEND) dal.SaveOneLEND(user, book, v, e1, e2);
            else if (action == Model.Const.ACT_RECEIPT) dal.SaveOneRECEIPT(user, book, v, e1, e2, e3);
            else dal.SaveOnePAYMENT(user, book, v, e1, e2, e3);
            SQLiteDBHelper.CommitTrans();
            // The id is read after the save, so for a new voucher it is the one the DAL assigned.
            // Tests pass it to Get, Delete and edit.
            return v.voucher_id;
        }
    }

    /// <summary>
    /// The bookkeeping stand-in from stubs/, started from its seed on the port that the program's
    /// App.config names, with a fresh local store.
    /// </summary>
    public class Online : IDisposable
    {
        public readonly BookkeepingService.Service Service;
        public readonly string Folder;

        public Online()
        {
            // The store is replaced first, so the local data the sync writes starts empty. Folder
            // stays available for tests that write files beside the store.
            Folder = LocalBook.NewStore();
            Service = new BookkeepingService.Service("seed.xml");
            // The port comes from the login URL in App.config, so the DAL's requests reach this
            // service with no other settings.
            Service.Start(new Uri(ConfigurationManager.AppSettings["login"]).Port);
        }

        public void Dispose()
        {
            // Stopping the service after each test frees the port for the next Online.
            Service.Stop();
        }
    }
}
