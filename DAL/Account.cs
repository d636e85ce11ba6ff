/*
 * Moves ledger accounts between a remote service and a local SQLite ACCOUNTS table, scoped by
 * tenant and book. GetRemoteAllAccounts adds a bookId element to the user's appAuth XML, sends it
 * through API_C.qryAccounts and maps each returned account element into a Model.Account. Save
 * inserts one such model as a row, and ClearAll deletes every row for a tenant and book, the same
 * scope the remote fetch uses. GetAccountsForCombo reads local rows back, joined with SUBJECTS,
 * keeping only payable accounts whose subject is an undeleted account subject.
 */
using System;
using Utility;
using System.Data;
using System.Data.SQLite;
using API_Cat_assistant;
using System.Xml;

namespace DAL
{
    public class Account
    {        
        /// <summary>
        /// 保存本地 account
        /// </summary>
        /// <param name="account"></param>
        public void Save(Model.Account account)
        {
            // The INSERT lists every stored column once, and each @name placeholder is bound by
            // name in the array below, so the order of the array does not matter; the model's
            // createtime property feeds the create_time column.
            string strSQL = @"INSERT INTO ACCOUNTS (account_id,tenant_id,subject_id,book_id,account_type,is_cashflow,is_pay,account_no,org_name,create_time,co_subject_id,co_amount,co_date,co_day1,co_day2)
                            VALUES (@account_id,@tenant_id,@subject_id,@book_id,@account_type,@is_cashflow,@is_pay,@account_no,@org_name,@create_time,@co_subject_id,@co_amount,@co_date,@co_day1,@co_day2)";

            SQLiteParameter[] param = new SQLiteParameter[] {
                                          new SQLiteParameter("@account_id",account.account_id),  
                                          new SQLiteParameter("@tenant_id",account.tenant_id),
                                          new SQLiteParameter("@subject_id",account.subject_id),
                                          new SQLiteParameter("@book_id",account.book_id),
                                          new SQLiteParameter("@account_type",account.account_type),
                                          new SQLiteParameter("@is_cashflow",account.is_cashflow),
                                          new SQLiteParameter("@is_pay",account.is_pay),
                                          new SQLiteParameter("@account_no",account.account_no),
                                          new SQLiteParameter("@org_name",account.org_name),
                                          new SQLiteParameter("@create_time",account.createtime),
                                          new SQLiteParameter("@co_subject_id",account.co_subject_id),
                                          new SQLiteParameter("@co_amount",account.co_amount),
                                          new SQLiteParameter("@co_date",account.co_date),
                                          new SQLiteParameter("@co_day1",account.co_day1),
                                          new SQLiteParameter("@co_day2",account.co_day2)
                                        };

            // One call inserts one row; a remote result set is stored by calling Save once per
            // element.
            SQLiteDBHelper.ExecuteNonQuery(strSQL, param);
        }

        /// <summary>
        /// 删除所有本地账户
        /// </summary>
        public void ClearAll(Model.User user, Model.Book book)
        {
            // Deletes only the rows matching both the user's TenantId and the book's book_id;
            // accounts of other books or tenants stay untouched.
            string strSQL = "DELETE FROM Accounts WHERE tenant_id=@tenant_id and book_id=@book_id";
            SQLiteParameter[] param = new SQLiteParameter[]{
                    new SQLiteParameter("@tenant_id", user.TenantId),
                    new SQLiteParameter("@book_id", book.book_id)             
                };

            SQLiteDBHelper.ExecuteNonQuery(strSQL, param);
        }

        /// <summary>
        /// 获取远程的所有 可用科目
        /// </summary>
        /// <param name="user"></param>
        /// <param name="book"></param>
        /// <returns>Account[] ----没有任何科目的话，返回null</returns>
        public Model.Account[] GetRemoteAllAccounts(Model.User user, Model.Book book)
        {
            // A fresh API client and XML document are made on every call, so no state carries over
            // between calls.
            API_C api = new API_C();
            XmlDocument xd = new XmlDocument();

            // AppAuthXmlString must parse as XML and contain an appAuth element somewhere,
            // otherwise xnAppAuth is null and AppendChild throws.
            xd.LoadXml(user.AppAuthXmlString);
            XmlNode xnAppAuth = xd.SelectSingleNode("//appAuth");
            // The book id travels as a child of appAuth, so a book_id of 12 makes the request
            // carry <bookId>12</bookId> inside the auth block.
            XmlNode xnBookId = xd.CreateElement("bookId");
            xnBookId.InnerText = book.book_id.ToString();
            xnAppAuth.AppendChild(xnBookId);

            string result = api.qryAccounts(xd.OuterXml);

            // The same document object is reloaded with the response, which replaces the request
            // content entirely.
            xd.LoadXml(result);

            // The // path matches account elements at any depth, in document order, so the array
            // keeps the order the service returned.
            XmlNodeList xnlAccounts = xd.SelectNodes("//account");

            // An empty response gives null rather than an empty array, so callers must check for
            // null before looping.
            if (xnlAccounts.Count > 0)
            {
                Model.Account[] accounts = new Model.Account[xnlAccounts.Count];

                for (int i = 0; i < xnlAccounts.Count; i++)
                {
                    Model.Account account = new Model.Account();

                    XmlNode xn = xnlAccounts[i];
                    // Each child element is optional: a missing one leaves that property at the
                    // model's default, while a present but non-numeric value makes Convert.ToInt32
                    // throw a FormatException and aborts the whole fetch.
                    XmlNode xnTmp = xn.SelectSingleNode("accountId");
                    if (xnTmp != null)
                        account.account_id = Convert.ToInt32(xnTmp.InnerText);
                    xnTmp = xn.SelectSingleNode("tenantId");
                    if (xnTmp != null)
                        account.tenant_id = Convert.ToInt32(xnTmp.InnerText);
                    xnTmp = xn.SelectSingleNode("bookId");
                    if (xnTmp != null)
                        account.book_id = Convert.ToInt32(xnTmp.InnerText);
                    xnTmp = xn.SelectSingleNode("subjectId");
                    if (xnTmp != null)
                        account.subject_id = Convert.ToInt32(xnTmp.InnerText);
                    // Flag and type fields are copied as raw text with no conversion, so they are
                    // stored exactly as the service sent them.
                    xnTmp = xn.SelectSingleNode("accountType");
                    if (xnTmp != null)
                        account.account_type = xnTmp.InnerText;
                    xnTmp = xn.SelectSingleNode("isCashflow");
                    if (xnTmp != null)
                        account.is_cashflow = xnTmp.InnerText;
                    xnTmp = xn.SelectSingleNode("isPay");
                    if (xnTmp != null)
                        account.is_pay = xnTmp.InnerText;
                    //account_no
                    //org_name
                    xnTmp = xn.SelectSingleNode("coSubjectId");
                    if (xnTmp != null)
                        account.co_subject_id = Convert.ToInt32(xnTmp.InnerText);
                    //co_amount
                    //co_date
                    xnTmp = xn.SelectSingleNode("coDay1");
                    if (xnTmp != null)
                        account.co_day1 = xnTmp.InnerText;
                    xnTmp = xn.SelectSingleNode("coDay2");
                    if (xnTmp != null)
                        account.co_day2 = xnTmp.InnerText;
                    xnTmp = xn.SelectSingleNode("createTime");
                    // Convert.ToDateTime parses with the current culture, so the createTime text
                    // must be in a format that culture accepts.
                    if (xnTmp != null)
                        account.createtime = Convert.ToDateTime(xnTmp.InnerText);

                    accounts[i] = account;
                }

                return accounts;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// 获取当前可用的账户，用于账户收付
        /// </summary>
        /// <param name="user"></param>
        /// <param name="book"></param>
        /// <param name="isAccount"></param>
        /// <param name="subject_cate"></param>
        /// <returns></returns>
        public Model.Account[] GetAccountsForCombo(Model.User user, Model.Book book,string isAccount,string subject_cate)
        {
            // The inner join keeps only accounts whose subject exists in SUBJECTS, and the filters
            // keep rows where is_pay is '1', the subject's IS_ACCOUNT is '1' and its DELETED is
            // '0'; S.SUBJECT_NAME is added so each account can be shown by its subject's name.
            string strSQL = @"SELECT S.SUBJECT_NAME,A.account_id,A.tenant_id,A.subject_id,A.book_id,A.account_type,A.is_cashflow,
                            A.is_pay,A.account_no,A.org_name,A.create_time,A.co_subject_id,
                            A.co_amount,A.co_date,A.co_day1,A.co_day2
                            FROM ACCOUNTS A
                            INNER JOIN SUBJECTS S ON A.SUBJECT_ID = S.SUBJECT_ID
                            WHERE A.tenant_id=@tenant_id 
                            AND A.book_id=@book_id 
                            AND A.is_pay='1' AND S.IS_ACCOUNT='1' AND S.DELETED='0'  
                            order by account_id";
            SQLiteParameter[] param = new SQLiteParameter[]{
                new SQLiteParameter("@tenant_id", user.TenantId),
                new SQLiteParameter("@book_id", book.book_id)
            };

            // Stays null when the query finds no rows, matching the null-on-empty rule of
            // GetRemoteAllAccounts.
            Model.Account[] result = null;
            DataTable dt = SQLiteDBHelper.ExecuteDataTable(strSQL, param);
            if (dt.Rows.Count > 0)
            {
                result = new Model.Account[dt.Rows.Count];
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    Model.Account account = new Model.Account();
                    DataRow dr = dt.Rows[i];
                    // The four id columns are converted without a DBNull check, so those columns
                    // must never be null in a selected row, or Convert.ToInt32 throws.
                    account.subject_name = dr["subject_name"].ToString();
                    account.account_id = Convert.ToInt32(dr["account_id"]);
                    account.tenant_id = Convert.ToInt32(dr["tenant_id"]);
                    account.subject_id = Convert.ToInt32(dr["subject_id"]);
                    account.book_id = Convert.ToInt32(dr["book_id"]);
                    // The remaining columns may be null; each is copied only when present,
                    // otherwise the property keeps the model's default.
                    if (dr["account_type"] != DBNull.Value)
                        account.account_type = dr["account_type"].ToString();
                    if (dr["is_cashflow"] != DBNull.Value)
                        account.is_cashflow = dr["is_cashflow"].ToString();
                    if (dr["is_pay"] != DBNull.Value)
                        account.is_pay = dr["is_pay"].ToString();
                    if (dr["account_no"] != DBNull.Value)
                        account.account_no = dr["account_no"].ToString();
                    if (dr["org_name"] != DBNull.Value)
                        account.org_name = dr["org_name"].ToString();
                    if (dr["create_time"] != DBNull.Value)
                        account.createtime = Convert.ToDateTime(dr["create_time"]);
                    if (dr["co_subject_id"] != DBNull.Value)
                        account.co_subject_id = Convert.ToInt32(dr["co_subject_id"]);
                    if (dr["co_amount"] != DBNull.Value)
                        account.co_amount = Convert.ToDecimal(dr["co_amount"]);
                    if (dr["co_date"] != DBNull.Value)
                        account.co_date = Convert.ToDateTime(dr["co_date"]);
                    if (dr["co_day1"] != DBNull.Value)
                        account.co_day1 = dr["co_day1"].ToString();
                    if (dr["co_day2"] != DBNull.Value)
                        account.co_day2 = dr["co_day2"].ToString();

                    result[i] = account;
                }
            }

            // Rows come back sorted by account_id, so index 0 holds the lowest id.
            return result;

        }
    }
}
