/*
 * Keeps the local SQLite BOOKS table and the server's list of books for a tenant in step.
 * GetRemoteAllBooks turns the server's XML reply into Model.Book objects. Save writes one such
 * object into the local table by deleting any row with the same book and tenant ids and inserting
 * it again. GetLocalBooksByUser reads the tenant's rows back, and ClearAll empties them. Books
 * coming from the server get data_id set to their book id, so local rows keep the server id in
 * that column.
 */
using System;
using System.Collections;
using System.Data;
using Utility;
using Model;
using API_Cat_assistant;
using System.Xml;
using  System.Data.SQLite;

namespace DAL
{
    public class Book
    {

        /// <summary>
        /// 获取本地帐套列表
        /// </summary>
        public ArrayList GetLocalBooksByUser(Model.User user)
        {
            // Rows flagged DELETED are skipped. Ordering by is_default descending puts the default
            // book first, with ties broken by book_id: with is_default 1 on book 5 and 0 on books
            // 2 and 9, the list is 5, 2, 9.
            string strSql = "SELECT * FROM BOOKS WHERE TENANT_ID=@tenant_id AND DELETED=0 order by is_default desc,book_id";
            SQLiteParameter[] paras ={
                                           new SQLiteParameter("@tenant_id",user.TenantId)
                                       };
            DataTable dt = SQLiteDBHelper.ExecuteDataTable(strSql, paras);

            // Returns an empty ArrayList, not null, when the tenant has no books; each element is
            // a Model.Book.
            ArrayList books = new ArrayList();

            // Numeric columns are parsed through their string form, so book_id, currency_id and
            // is_default must each hold an integer; an empty value makes Convert.ToInt32 throw.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                Model.Book book = new Model.Book();
                book.book_id = Convert.ToInt32(dt.Rows[i]["book_id"].ToString());
                book.book_name = dt.Rows[i]["book_name"].ToString();
                book.create_time = Convert.ToDateTime(dt.Rows[i]["create_time"]);
                book.remark =dt.Rows[i]["remark"].ToString();
                book.currencyid = Convert.ToInt32(dt.Rows[i]["currency_id"].ToString());
                book.last_time = Convert.ToDateTime(dt.Rows[i]["last_time"]);
                book.ver =dt.Rows[i]["ver"].ToString();
                book.data_id = dt.Rows[i]["data_id"].ToString(); 

                book.is_def = Convert.ToInt32(dt.Rows[i]["is_default"].ToString());

                books.Add(book);
            }
            return books;
        }
        /// <summary>
        /// 获取服务器端帐套列表
        /// </summary>
        public Model.Book[] GetRemoteAllBooks(Model.User user)
        {
            API_C api = new API_C();

            // The user's app auth XML is passed unchanged as the request. The reply is parsed as
            // XML, and every book element at any depth becomes one array entry.
            string strRes = api.qryAllBooks(user.AppAuthXmlString);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(strRes);

            XmlNodeList xmlBooks = xmlDoc.SelectNodes("//book");
            Model.Book[] books = new Model.Book[xmlBooks.Count];
            for (int i = 0; i < xmlBooks.Count; i++)
            {
                 
                XmlNode xmlBook = xmlBooks[i];
                Model.Book book = new Model.Book();
                
                // bookId and tenantId are required: if either element is missing, SelectSingleNode
                // returns null and reading InnerText throws.
                book.book_id =Convert.ToInt32( xmlBook.SelectSingleNode("bookId").InnerText);
                book.tenant_id = Convert.ToInt32(xmlBook.SelectSingleNode("tenantId").InnerText);
                // Optional fields fall back to defaults: an empty name and remark, is_def 0,
                // create_time DateTime.MinValue and ver "0".
                book.book_name = xmlBook.SelectSingleNode("bookName") == null ? "" : xmlBook.SelectSingleNode("bookName").InnerText;
                book.is_def = xmlBook.SelectSingleNode("isDefault") == null ? 0 : Convert.ToInt32(xmlBook.SelectSingleNode("isDefault").InnerText);

                book.create_time = xmlBook.SelectSingleNode("createTime") == null ? DateTime.MinValue : Convert.ToDateTime(xmlBook.SelectSingleNode("createTime").InnerText);
                book.remark = xmlBook.SelectSingleNode("remark") == null ? "" : xmlBook.SelectSingleNode("remark").InnerText;

                // lastTime and currencyId are set only when present and non-empty; otherwise the
                // model's own defaults stay.
                if(xmlBook.SelectSingleNode("lastTime")!=null&&xmlBook.SelectSingleNode("lastTime").InnerText!=string.Empty)
                    book.last_time = Convert.ToDateTime(xmlBook.SelectSingleNode("lastTime").InnerText);

                if (xmlBook.SelectSingleNode("currencyId") != null && xmlBook.SelectSingleNode("currencyId").InnerText != string.Empty)
                    book.currencyid = Convert.ToInt32(xmlBook.SelectSingleNode("currencyId").InnerText);


                book.ver = xmlBook.SelectSingleNode("ver") == null ? "0" : xmlBook.SelectSingleNode("ver").InnerText;

                // The server id doubles as data_id, so bookId 7 gives data_id "7".
                book.data_id = book.book_id.ToString();

                books[i] = book;
            }

            return books;
        }
        /// <summary>
        /// 保存帐套
        /// </summary>
        public void Save(Model.Book book)
        {
            // Acts as an upsert keyed on book_id and tenant_id: an existing row is deleted, then
            // the full object is inserted.
            string strSql = "SELECT ver FROM books where book_id=@book_id and tenant_id=@tenant_id";
            SQLiteParameter[] parasSel ={
                                       new SQLiteParameter("book_id",book.book_id),
                                       new SQLiteParameter("tenant_id",book.tenant_id)
                                   };
            SQLiteDataReader sdr = SQLiteDBHelper.ExecuteReader(strSql, parasSel);
            // The reader is closed and disposed on both branches before the next statement runs.
            if (sdr.HasRows)
            {
                sdr.Close();
                sdr.Dispose();
                strSql = "DELETE FROM books WHERE  book_id=@book_id and tenant_id=@tenant_id";
                SQLiteDBHelper.ExecuteNonQuery(strSql, parasSel);
            }
            else
            {
                sdr.Close();
                sdr.Dispose();
            }
            strSql = @"INSERT INTO books 
                        (book_id,tenant_id,book_name,create_time,remark,currency_id,last_time,deleted,ver,updated,data_id,is_default)
                            VALUES
                        (@book_id,@tenant_id,@book_name,@create_time,@remark,@currency_id,@last_time,@deleted,@ver,@updated,@data_id,@is_default)";

            SQLiteParameter[] paras ={
                                       new SQLiteParameter("@book_id",book.book_id),
                                       new SQLiteParameter("@tenant_id",book.tenant_id),
                                       new SQLiteParameter("@book_name",book.book_name),
                                       new SQLiteParameter("@create_time",book.create_time),
                                       new SQLiteParameter("@remark",book.remark),
                                       new SQLiteParameter("@currency_id",book.currencyid),
                                       new SQLiteParameter("@last_time",book.last_time),
                                       new SQLiteParameter("@deleted",book.deleted),
                                       new SQLiteParameter("@ver",book.ver),
                                       new SQLiteParameter("@updated",book.updated),
                                       new SQLiteParameter("@data_id",book.data_id),
                                       new SQLiteParameter("@is_default",book.is_def)
                                   };
            
            SQLiteDBHelper.ExecuteNonQuery(strSql, paras);

        }
        /// <summary>
        /// 清除某个租户所有本地数据帐套数据
        /// </summary>
        public void ClearAll(Model.User user)
        {
            // Unlike GetLocalBooksByUser, this also removes rows flagged DELETED, leaving the
            // tenant with no book rows at all.
            string strSql = "DELETE FROM BOOKS WHERE tenant_id=@tenant_id";
            SQLiteParameter[] paras ={
                                           new SQLiteParameter("@tenant_id",user.TenantId)
                                       };
            SQLiteDBHelper.ExecuteNonQuery(strSql, paras);
        }
    }
}
