/*
 * Reads and writes the accounting subjects of one tenant's book in the local SQLite SUBJECTS
 * table, and also fetches the same subjects from a remote service as XML. Every local query is
 * scoped by the user's TenantId and the book's book_id, which are bound as parameters through
 * SQLiteDBHelper. The two list readers turn each DataTable row into a Model.Subject at the same
 * array index, and they return null rather than an empty array when nothing matches.
 * GetSubjectType rewrites subject_name for display, so the names it returns differ from what is
 * stored. ClearAll deletes a book's rows, and Save inserts one row whose subject_id the caller
 * supplies.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SQLite;
using System.Xml;
using Utility;

namespace DAL
{
    /// <summary>
    /// Holds no state: each method runs its own statement through static SQLiteDBHelper calls, or
    /// its own remote call, so the methods share nothing but the database.
    /// </summary>
    public class Subject
    {

        /// <summary>
        /// 获取指定账本的科目列表（科目类型为账户）
        /// </summary>
        public Model.Subject[] GetAccountSubject(Model.User user,Model.Book book)
        {
            // The is_pay = 1 condition sits in the ON clause, not in WHERE, so subjects without a
            // paying account still come back, with every a.* column NULL. A subject with several
            // paying accounts comes back once per account. The _a aliases keep account columns
            // such as tenant_id, subject_id, book_id and create_time from colliding in the
            // DataTable with the subject columns of the same name.
            string Sql = @"SELECT 
                            S.SUBJECT_ID,S.tenant_id,s.book_id,s.pid,s.subject_name,s.subject_code,
                            s.rank,s.subject_cate,s.drcr,s.invisible,s.sort,s.stick,s.is_default,s.create_time,
                            s.update_time,s.remark,s.is_account,s.[currency_id],s.[deleted],s.[ver],s.[pic],s.[favorite],s.[data_id],
                            a.account_id as account_id_a,a.tenant_id as tenant_id_a,a.subject_id as subject_id_a,
                            a.book_id as book_id_a,
                            a.account_type as account_type_a,a.is_cashflow as is_cashflow_a,a.is_pay as is_pay_a,a.account_no as account_no_a,
                            a.org_name as org_name_a,a.create_time as create_time_a,a.co_subject_id as co_subject_id_a,a.co_amount as co_amount_a ,
                            a.co_date as co_date_a,a.co_day1 as co_day1_a,a.co_day2 as co_day2_a
                            FROM SUBJECTS S
                            LEFT JOIN ACCOUNTS a ON S.[subject_id] = a.[subject_id] AND a.[is_pay] = 1
                            WHERE S.tenant_id =@tenant_id and S.book_id = @book_id AND S.deleted = 0 AND S.is_account =1 AND S.invisible=0";
           


            // Only tenant and book are bound here; the other filters (not deleted, is an account,
            // visible) are fixed in the SQL text.
            SQLiteParameter[] paras ={
                                         new SQLiteParameter("@tenant_id",user.TenantId),
                                         new SQLiteParameter("@book_id",book.book_id),
                                     };

            // Stays null when no row matches, so callers must test for null rather than for an
            // empty array.
            Model.Subject[] subject_List = null;
            DataTable dt = SQLiteDBHelper.ExecuteDataTable(Sql,paras);
            if (dt.Rows.Count>0)
            {
                // There is one slot per row, and rows keep whatever order SQLite returns, because
                // this query has no ORDER BY.
                subject_List = new Model.Subject[dt.Rows.Count];

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                   DataRow dr = dt.Rows[i];
                   Model.Subject subject = new Model.Subject();
                   subject.subject_id = Convert.ToInt32(dr["subject_id"]);
                   subject.tenant_id = Convert.ToInt32(dr["tenant_id"]);
                   subject.book_id = Convert.ToInt32(dr["book_id"]);
                   subject.pid = Convert.ToInt32(dr["pid"]);
                   subject.subject_name = dr["subject_name"].ToString();
                   if (dr["subject_code"] != null)
                       subject.subject_code = dr["subject_code"].ToString();
                   if (dr["rank"] != null)
                       subject.rank = dr["rank"].ToString();
                   if (dr["subject_cate"] != null)
                       subject.subject_cate = Convert.ToInt32(dr["subject_cate"]);
                   if (dr["drcr"] != null)
                       subject.drcr = Convert.ToInt32(dr["drcr"]);
                   if (dr["invisible"] != null)
                        subject.invisible = dr["invisible"].ToString();
                    if (dr["sort"] != null)
                       subject.sort = Convert.ToInt32(dr["sort"]);
                    if (dr["stick"] != null)
                        subject.stick = dr["stick"].ToString();
                    if (dr["is_default"] != null)
                        subject.is_default = dr["is_default"].ToString();
                    if (dr["create_time"] != null)
                        subject.create_time = Convert.ToDateTime(dr["create_time"]);
                    if (dr["update_time"] != null)
                        subject.update_time = Convert.ToDateTime(dr["update_time"]);
                    if (dr["remark"] != null)
                        subject.remark = dr["remark"].ToString();
                    if (dr["is_account"] != null)
                        subject.is_account = dr["is_account"].ToString();
                   subject.currency_id = Convert.ToInt32(dr["currency_id"]);
                    if (dr["deleted"] != null)
                        subject.deleted = dr["deleted"].ToString();
                   subject.ver = Convert.ToInt32(dr["ver"]);
                    if (dr["pic"] != null)
                        subject.pic = dr["pic"].ToString();
                    if (dr["favorite"] != null)
                        subject.favorite = dr["favorite"].ToString();
                   subject.data_id = Convert.ToInt32(dr["data_id"]);

                   // The account is built only when the LEFT JOIN actually found a paying account;
                   // a subject without one keeps its account field unset. The DBNull test matters
                   // because Convert.ToInt32 on DBNull.Value throws InvalidCastException.
                   if (subject.is_account=="1" && dr["account_id_a"] != DBNull.Value)
                   {
                       Model.Account account = new Model.Account();
                       account.account_id = Convert.ToInt32(dr["account_id_a"]);
                       account.tenant_id = Convert.ToInt32(dr["tenant_id_a"]);
                       account.subject_id = Convert.ToInt32(dr["subject_id_a"]);
                       account.book_id = Convert.ToInt32(dr["book_id_a"]);
                       if (dr["account_type_a"] != null) account.account_type = dr["account_type_a"].ToString();
                       if (dr["is_cashflow_a"] != null) account.is_cashflow = dr["is_cashflow_a"].ToString();
                       if (dr["is_pay_a"] != null) account.is_pay = dr["is_pay_a"].ToString();
                       if (dr["account_no_a"] != null) account.account_no = dr["account_no_a"].ToString();
                       if (dr["org_name_a"] != null) account.org_name = dr["org_name_a"].ToString();
                       if (dr["create_time_a"] != null)account.createtime = Convert.ToDateTime(dr["create_time_a"]);
                       account.co_subject_id = Convert.ToInt32(dr["co_subject_id_a"]);
                       account.co_amount = Convert.ToDecimal(dr["co_amount_a"]);
                       account.co_date = Convert.ToDateTime(dr["co_date_a"]);
                       if (dr["co_day1_a"] != null) account.co_day1 = dr["co_day1_a"].ToString();
                       if (dr["co_day2_a"] != null) account.co_day2 = dr["co_day2_a"].ToString();
                       subject.account = account;
                   }

                   subject_List[i] = subject;
                }
            }

            return subject_List;
        }


        /// <summary>
        /// Returns the book's visible, non-deleted subjects sorted by sort. Each of subject_cate,
        /// isAccount, isPay and account_type adds one AND condition when it is not null and is
        /// ignored when it is null. Names come back formatted for display, so subject_name no
        /// longer equals the stored value.
        /// </summary>
        public Model.Subject[] GetSubjectType(Model.User user, Model.Book book,string subject_cate,
                                              string isAccount, string isPay, string account_type)
        {
            // Accounts is joined without an is_pay condition, so a subject linked to several
            // accounts appears once per account. Currencys supplies the code used for the name
            // suffix further down.
            string Sql = @"SELECT 
                            S.SUBJECT_ID,S.tenant_id,s.book_id,s.pid,
                            s.subject_name,s.subject_code,
                            s.rank,s.subject_cate,s.drcr,s.invisible,s.sort,s.stick,s.is_default,s.create_time,s.currency_id,
                            s.update_time,s.remark,s.is_account,s.[currency_id],s.[deleted],s.[ver],s.[pic],s.[favorite],s.[data_id],
                            a.co_subject_id,a.account_type,
                            c.code as currency_code,c.symbol
                            FROM SUBJECTS S
                            LEFT JOIN Accounts a on S.subject_id = a.subject_id
                            LEFT JOIN Currencys c on c.currency_id = s.currency_id
                            WHERE S.tenant_id =@tenant_id and S.book_id = @book_id AND S.deleted = 0 AND invisible=0
                            ";

            // An ArrayList collects the parameters because their number depends on which filters
            // are non-null. At the end it is copied into the array that ExecuteDataTable takes.
            ArrayList paras = new ArrayList();
            paras.Add(new SQLiteParameter("@tenant_id", user.TenantId));
            paras.Add(new SQLiteParameter("@book_id", book.book_id));

            if (subject_cate != null)
            {
                Sql += " AND S.subject_cate=@subject_cate";
                paras.Add(new SQLiteParameter("@subject_cate", subject_cate));
            }

            if (isAccount !=null)
            {
                Sql += " AND S.is_account=@is_account";
                paras.Add(new SQLiteParameter("@is_account", isAccount));
            }
            // These two conditions test columns of the LEFT JOINed Accounts row inside WHERE. When
            // either filter is given, subjects with no account row drop out, because NULL never
            // equals the bound value.
            if (isPay != null)
            {
                Sql += " AND a.is_pay=@is_pay";
                paras.Add(new SQLiteParameter("@is_pay", isPay));
            }

            if (account_type != null)
            {
                Sql += " AND a.account_type=@account_type";
                paras.Add(new SQLiteParameter("@account_type", account_type));
            }
            // ORDER BY is appended after all the optional filters so that it ends the statement.
            Sql += " ORDER BY s.sort";

            SQLiteParameter[] sqlParams = new SQLiteParameter[paras.Count];

            for (int i = 0; i < paras.Count; i++)
            {
                sqlParams[i] = (SQLiteParameter)paras[i];
            }


            Model.Subject[] subject_List = null;
            DataTable dt = SQLiteDBHelper.ExecuteDataTable(Sql, sqlParams);
            if (dt.Rows.Count > 0)
            {
                subject_List = new Model.Subject[dt.Rows.Count];

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    Model.Subject subject = new Model.Subject();
                    subject.subject_id = Convert.ToInt32(dr["subject_id"]);
                    subject.tenant_id = Convert.ToInt32(dr["tenant_id"]);
                    subject.book_id = Convert.ToInt32(dr["book_id"]);
                    subject.pid = Convert.ToInt32(dr["pid"]);
                    subject.subject_name = dr["subject_name"].ToString();
                    if (dr["subject_code"] != DBNull.Value)
                        subject.subject_code = dr["subject_code"].ToString();
                    if (dr["rank"] != DBNull.Value)
                        subject.rank = dr["rank"].ToString();
                    // Indents the name by three spaces per rank level; for example, rank "2" turns
                    // "Cash" into six spaces followed by "Cash". Convert.ToInt32 of a null string
                    // gives 0, so a subject without a rank is not indented, while a non-numeric
                    // rank throws FormatException.
                    for (int j = 0; j < Convert.ToInt32(subject.rank); j++)
                    {
                        subject.subject_name = "   " + subject.subject_name;
                    }
                    if (dr["subject_cate"] != DBNull.Value)
                        subject.subject_cate = Convert.ToInt32(dr["subject_cate"]);
                    if (dr["drcr"] != DBNull.Value)
                        subject.drcr = Convert.ToInt32(dr["drcr"]);
                    if (dr["invisible"] != DBNull.Value)
                        subject.invisible = dr["invisible"].ToString();
                    if (dr["sort"] != DBNull.Value)
                        subject.sort = Convert.ToInt32(dr["sort"]);
                    if (dr["stick"] != DBNull.Value)
                        subject.stick = dr["stick"].ToString();
                    if (dr["is_default"] != DBNull.Value)
                        subject.is_default = dr["is_default"].ToString();
                    if (dr["create_time"] != DBNull.Value)
                        subject.create_time = Convert.ToDateTime(dr["create_time"]);
                    if (dr["update_time"] != DBNull.Value)
                        subject.update_time = Convert.ToDateTime(dr["update_time"]);
                    if (dr["remark"] != DBNull.Value)
                        subject.remark = dr["remark"].ToString();
                    if (dr["is_account"] != DBNull.Value)
                        subject.is_account = dr["is_account"].ToString();
                    subject.currency_id = Convert.ToInt32(dr["currency_id"]);
                    if (dr["deleted"] != DBNull.Value)
                        subject.deleted = dr["deleted"].ToString();
                    subject.ver = Convert.ToInt32(dr["ver"]);
                    if (dr["pic"] != DBNull.Value)
                        subject.pic = dr["pic"].ToString();
                    if (dr["favorite"] != DBNull.Value)
                        subject.favorite = dr["favorite"].ToString();
                    if (dr["co_subject_id"] != DBNull.Value)
                        subject.co_subject_id = Convert.ToInt32(dr["co_subject_id"]);
                    if (dr["account_type"] != DBNull.Value)
                        subject.account_type = dr["account_type"].ToString();
                    subject.data_id = Convert.ToInt32(dr["data_id"]);

                    // Any subject whose currency_id is not 1 gets its code appended, provided the
                    // join found a code. For example, currency_id 2 with code "USD" turns "
                    // Cash" into "   Cash(USD)". The suffix is added after indenting, so the
                    // leading spaces stay in front.
                    if (!dr["currency_id"].ToString().Equals("1")&&dr["currency_code"]!=DBNull.Value)
                    {
                        subject.subject_name = subject.subject_name + "(" + dr["currency_code"].ToString() +")";
                    }



                    subject_List[i] = subject;
                }
            }

            return subject_List;
        }


        /// <summary>
        /// Fetches the book's subjects from the remote service instead of SQLite.
        /// user.AppAuthXmlString must parse as XML and contain an appAuth element; if that element
        /// is missing, appAuth is null and AppendChild throws NullReferenceException.
        /// </summary>
        public Model.Subject[] GetRemoteAllSubjects(Model.User user,Model.Book book)
        {
            API_Cat_assistant.API_C api = new API_Cat_assistant.API_C();
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities that the XML
            // refers to.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(user.AppAuthXmlString);
            XmlNode appAuth=xmlDoc.SelectSingleNode("//appAuth");

            // The book id travels as a bookId child of appAuth, and the whole document, not just
            // appAuth, is sent to qrySubjects.
            XmlNode bookIdNode = xmlDoc.CreateElement("bookId");
            bookIdNode.InnerText = book.book_id.ToString();
            appAuth.AppendChild(bookIdNode);

            string subjectsXml = api.qrySubjects(xmlDoc.OuterXml);

            // Reloading the same XmlDocument discards the request document. The //subject query
            // then matches subject elements at any depth of the reply.
            xmlDoc.LoadXml(subjectsXml);
            XmlNodeList subjectListNode = xmlDoc.SelectNodes("//subject");
            // The array is sized to the number of subject nodes up front; a node that fails to
            // convert throws to the caller.
            Model.Subject[] subjects = new Model.Subject[subjectListNode.Count];

            try
            {
                for (int i = 0; i < subjectListNode.Count; i++)
                {
                    XmlNode subjectNode = subjectListNode[i];
                    Model.Subject subject = new Model.Subject();

                    // subjectId is the only element read without a null check, so a subject node
                    // that lacks it throws NullReferenceException and ends the whole call.
                    XmlNode itemNode = subjectNode.SelectSingleNode("subjectId");
                    subject.subject_id = Convert.ToInt32(itemNode.InnerText);
                    // Tenant and book come from the arguments, not from the reply.
                    subject.tenant_id = user.TenantId;
                    subject.book_id = book.book_id;

                    // From here on, each element is optional: when it is absent, the property
                    // keeps whatever value a new Model.Subject starts with.
                    itemNode = subjectNode.SelectSingleNode("pid");
                    if (itemNode != null)
                        subject.pid = Convert.ToInt32(itemNode.InnerText);


                    itemNode = subjectNode.SelectSingleNode("subjectName");
                    if (itemNode != null)
                        subject.subject_name = itemNode.InnerText;


                    itemNode = subjectNode.SelectSingleNode("rank");
                    if (itemNode != null)
                        subject.rank = itemNode.InnerText;


                    itemNode = subjectNode.SelectSingleNode("subjectCate");
                    // An empty subjectCate becomes 0 instead of failing in Convert.ToInt32. The
                    // other numeric elements (pid, drcr, sort, currencyId, ver) have no such guard
                    // and throw FormatException when empty.
                    if (itemNode != null)
                        subject.subject_cate = itemNode.InnerText.Equals("")?0:Convert.ToInt32(itemNode.InnerText);

                    itemNode = subjectNode.SelectSingleNode("drcr");
                    if (itemNode != null)
                        subject.drcr = Convert.ToInt32(itemNode.InnerText);


                    itemNode = subjectNode.SelectSingleNode("invisible");
                    if (itemNode != null)
                        subject.invisible = itemNode.InnerText;

                    itemNode = subjectNode.SelectSingleNode("sort");
                    if (itemNode != null)
                        subject.sort = Convert.ToInt32(itemNode.InnerText);


                    itemNode = subjectNode.SelectSingleNode("stick");
                    if (itemNode != null)
                        subject.stick = itemNode.InnerText;


                    itemNode = subjectNode.SelectSingleNode("isDefault");
                    if (itemNode != null)
                        subject.is_default = itemNode.InnerText;


                    itemNode = subjectNode.SelectSingleNode("createTime");
                    if (itemNode != null)
                        subject.create_time = Convert.ToDateTime(itemNode.InnerText);


                    itemNode = subjectNode.SelectSingleNode("remark");
                    if (itemNode!=null)
                        subject.remark = itemNode.InnerText;


                    itemNode = subjectNode.SelectSingleNode("isAccount");
                    if (itemNode != null)
                        subject.is_account = itemNode.InnerText;


                    itemNode = subjectNode.SelectSingleNode("currencyId");
                    if (itemNode != null)
                        subject.currency_id = Convert.ToInt32(itemNode.InnerText);


                    itemNode = subjectNode.SelectSingleNode("deleted");
                    if (itemNode != null)
                        subject.deleted = itemNode.InnerText;
                    

                    itemNode = subjectNode.SelectSingleNode("ver");
                    if (itemNode != null)
                        subject.ver = Convert.ToInt32(itemNode.InnerText);

                    // data_id is set equal to subject_id because this method reads no separate
                    // value for it from the reply.
                    subject.data_id = subject.subject_id;

                    subjects[i] = subject;

                }
            }
            catch (Exception)
            {
                throw;
            }

            

            return subjects;
        }

        //添加科目
        public void Save(Model.Subject subject)
        {
            // Every column, including subject_id, comes from the passed object, so the caller
            // chooses the key, for example an id taken from GetRemoteAllSubjects.
            string Sql = @"INSERT INTO SUBJECTS (subject_id,tenant_id,book_id,pid,subject_name,subject_code,rank,subject_cate,
drcr,invisible,sort,stick,is_default,create_time,update_time,remark,is_account,currency_id,deleted,ver,pic,favorite,data_id)
            values(@subject_id,@tenant_id,@book_id,@pid,@subject_name,@subject_code,@rank,@subject_cate,@drcr,@invisible,@sort,@stick,@is_default,@create_time,@update_time,@remark,@is_account,@currency_id,@deleted,@ver,@pic,@favorite,@data_id)";

            // SQLite matches these by name, so their order does not matter, but each name must
            // match a placeholder in the statement above.
            SQLiteParameter[] parameters ={
                                              new SQLiteParameter("@subject_id",subject.subject_id),
                                              new SQLiteParameter("@tenant_id",subject.tenant_id),
                                              new SQLiteParameter("@book_id",subject.book_id),
                                              new SQLiteParameter("@pid",subject.pid),
                                              new SQLiteParameter("@subject_name",subject.subject_name),
                                              new SQLiteParameter("@subject_code",subject.subject_code),
                                              new SQLiteParameter("@rank",subject.rank),
                                              new SQLiteParameter("@subject_cate",subject.subject_cate),
                                              new SQLiteParameter("@drcr",subject.drcr),
                                              new SQLiteParameter("@invisible",subject.invisible),
                                              new SQLiteParameter("@sort",subject.sort),
                                              new SQLiteParameter("@stick",subject.stick),
                                              new SQLiteParameter("@is_default",subject.is_default),
                                              new SQLiteParameter("@create_time",subject.create_time),
                                              new SQLiteParameter("@update_time",subject.update_time),
                                              new SQLiteParameter("@remark",subject.remark),
                                              new SQLiteParameter("@is_account",subject.is_account),
                                              new SQLiteParameter("@currency_id",subject.currency_id),
                                              new SQLiteParameter("@deleted",subject.deleted),
                                              new SQLiteParameter("@ver",subject.ver),
                                              new SQLiteParameter("@pic",subject.pic),
                                              new SQLiteParameter("@favorite",subject.favorite),
                                              new SQLiteParameter("@data_id",subject.data_id)
                                          };

            SQLiteDBHelper.ExecuteNonQuery(Sql, parameters);
        }

        /// <summary>
        /// Returns the single subject with this id in the book, or null when none matches. Unlike
        /// the list readers, it has no deleted or invisible filter, so flagged rows are returned
        /// too.
        /// </summary>
        public Model.Subject GetSubjectByID(Model.User user, Model.Book book, int ID)
        {
            Model.Subject subject = null;
            string Sql = "SELECT * FROM subjects WHERE subject_id=@subject_id and tenant_id=@tenant_id and book_id=@book_id";

            SQLiteParameter[] paras ={
                                         new SQLiteParameter("@subject_id",ID),
                                         new SQLiteParameter("@tenant_id",user.TenantId),
                                         new SQLiteParameter("@book_id",book.book_id)
                                     };

            DataTable dt = SQLiteDBHelper.ExecuteDataTable(Sql, paras);
            if (dt.Rows.Count>0)
            {
                // Only the first row is read.
                DataRow dr = dt.Rows[0];
                subject = new Model.Subject();
                subject.subject_id = Convert.ToInt32(dr["subject_id"]);
                // tenant_id and book_id are copied from the arguments; they equal the row's values
                // because the WHERE clause matched them.
                subject.tenant_id = user.TenantId;
                subject.book_id = book.book_id;
                subject.pid = Convert.ToInt32(dr["pid"]);
                subject.subject_name = dr["subject_name"].ToString();
                subject.subject_code = dr["subject_code"].ToString();
                subject.rank = dr["rank"].ToString();
                subject.subject_cate = Convert.ToInt32(dr["subject_cate"]);
                subject.drcr = Convert.ToInt32(dr["drcr"]);
                subject.invisible = dr["invisible"].ToString();
                subject.sort = Convert.ToInt32(dr["sort"]);
                subject.stick = dr["stick"].ToString();
                subject.is_default = dr["is_default"].ToString();
                subject.create_time = Convert.ToDateTime(dr["create_time"]);
                subject.update_time =Convert.ToDateTime(dr["update_time"]);
                subject.remark = dr["remark"].ToString();
                subject.is_account = dr["is_account"].ToString();
                subject.currency_id =Convert.ToInt32(dr["currency_id"]);
                subject.deleted = dr["deleted"].ToString();
                subject.ver = Convert.ToInt32(dr["ver"]);
                // pic and favorite become an empty string when the column is NULL.
                subject.pic = dr["pic"] == DBNull.Value ? "" : dr["pic"].ToString();
                subject.favorite = dr["favorite"] == DBNull.Value ? "" : dr["favorite"].ToString();
                subject.data_id =Convert.ToInt32(dr["data_id"]);
            }


            return subject;
        }

        /// <summary>
        /// Deletes every subject row of the book for this tenant, including rows flagged deleted or
        /// invisible. Only the SUBJECTS table is touched, so Accounts rows that refer to these
        /// subjects remain.
        /// </summary>
        public void ClearAll(Model.User user,Model.Book book)
        {
            string Sql = "DELETE FROM subjects WHERE tenant_id=@tenant_id and book_id=@book_id";

            SQLiteParameter[] paras ={
                                         new SQLiteParameter("@tenant_id",user.TenantId),
                                         new SQLiteParameter("@book_id",book.book_id)
                                     };
            SQLiteDBHelper.ExecuteNonQuery(Sql, paras);
        }
    }
}
