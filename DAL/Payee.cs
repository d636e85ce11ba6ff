/*
 * Moves payees between a remote service and a local SQLite PAYEES table, scoped by tenant and
 * book. GetRemoteAllPayees sends the user's appAuth XML with an added bookId through
 * API_C.qryPayees and maps each payee element into a Model.Payee; Save inserts one model as a row,
 * and ClearAll deletes a tenant and book's rows. GetLocalPayeesByUserBook reads back the undeleted
 * rows for a tenant and book as an ArrayList of Model.Payee.
 */
using System;
using System.Collections;
using System.Linq;
using Utility;
using System.Data;
using System.Data.SQLite;
using API_Cat_assistant;
using System.Xml;

namespace DAL
{
    public class Payee
    {
        public void Save(Model.Payee payee)
        {
            // Every model field is bound by its @name placeholder, so a payee built by
            // GetRemoteAllPayees is stored with whatever defaults the model holds for fields the
            // service did not send.
            string strSQL = @"INSERT INTO PAYEES 
                        (payee_id,tenant_id,payee_name,book_id,ver,deleted,updated,email,mobile,im,remark,data_id,group_code,favorite,is_default)
                                    VALUES
                        (@payee_id,@tenant_id,@payee_name,@book_id,@ver,@deleted,@updated,@email,@mobile,@im,@remark,@data_id,@group_code,@favorite,@is_default)";

            SQLiteParameter[] param = new SQLiteParameter[] {
                                          new SQLiteParameter("@payee_id",payee.payee_id),  
                                          new SQLiteParameter("@tenant_id",payee.tenant_id),
                                          new SQLiteParameter("@payee_name",payee.payee_name),
                                          new SQLiteParameter("@book_id",payee.book_id),
                                          new SQLiteParameter("@ver",payee.ver),
                                          new SQLiteParameter("@deleted",payee.deleted),
                                          new SQLiteParameter("@updated",payee.updated),
                                          new SQLiteParameter("@email",payee.email), 
                                          new SQLiteParameter("@mobile",payee.mobile),
                                          new SQLiteParameter("@im",payee.im),
                                          new SQLiteParameter("@remark",payee.remark),
                                          new SQLiteParameter("@data_id",payee.data_id),
                                          new SQLiteParameter("@group_code",payee.group_code),
                                          new SQLiteParameter("@favorite",payee.favorite),
                                          new SQLiteParameter("@is_default",payee.is_default)                                       
                                        };
            SQLiteDBHelper.ExecuteNonQuery(strSQL, param);
        }

        public Model.Payee[] GetRemoteAllPayees(Model.User user, Model.Book book)
        {
            API_C api = new API_C();
            XmlDocument xd = new XmlDocument();

            // As with accounts, the auth XML must contain an appAuth element for the bookId child
            // to be appended.
            xd.LoadXml(user.AppAuthXmlString);
            XmlNode xnAppAuth = xd.SelectSingleNode("//appAuth");
            XmlNode xnBookId = xd.CreateElement("bookId");
            xnBookId.InnerText = book.book_id.ToString();
            xnAppAuth.AppendChild(xnBookId);

            string result = api.qryPayees(xd.OuterXml);

            // Reloading the same document swaps the request for the response before any payee is
            // read.
            xd.LoadXml(result);

            XmlNodeList xnlpayees = xd.SelectNodes("//payee");

            // The array has one slot per payee element, so an empty response gives an empty array
            // rather than null.
            Model.Payee[] payees = new Model.Payee[xnlpayees.Count];

            for (int i = 0; i < xnlpayees.Count; i++)
            {
                XmlNode xnPayee = xnlpayees[i];

                Model.Payee payee = new Model.Payee();

                // payeeId, tenantId and bookId are read without a null check, so each element must
                // be present and numeric, or the fetch throws.
                payee.payee_id = Convert.ToInt32(xnPayee.SelectSingleNode("payeeId").InnerText);

                // Optional elements fall back to fixed values: an empty name, deleted "0", ver 0
                // and an empty group code.
                payee.payee_name =xnPayee.SelectSingleNode("payeeName")==null? "": xnPayee.SelectSingleNode("payeeName").InnerText;

                payee.tenant_id = Convert.ToInt32(xnPayee.SelectSingleNode("tenantId").InnerText);

                payee.book_id = Convert.ToInt32(xnPayee.SelectSingleNode("bookId").InnerText);

                payee.deleted = xnPayee.SelectSingleNode("deleted") == null ? "0" : xnPayee.SelectSingleNode("deleted").InnerText;

                payee.ver = xnPayee.SelectSingleNode("ver")==null?0: Convert.ToInt32(xnPayee.SelectSingleNode("ver").InnerText);

                // data_id copies payee_id, so a payee with payeeId 7 is stored with data_id 7 as
                // well.
                payee.data_id = payee.payee_id;

                payee.group_code = xnPayee.SelectSingleNode("groupCode") == null ? "" : xnPayee.SelectSingleNode("groupCode").InnerText;

                payees[i] = payee;
            }
            return payees;
        }

        public void ClearAll(Model.User user, Model.Book book)
        {
            // Removes only rows matching both the tenant and the book, the same scope
            // GetRemoteAllPayees fetches for.
            string strSQL = "DELETE FROM PAYEES WHERE tenant_id=@tenant_id and book_id=@book_id";

            SQLiteParameter[] param = new SQLiteParameter[]{
                    new SQLiteParameter("@tenant_id", user.TenantId),
                    new SQLiteParameter("@book_id", book.book_id)             
                };

            SQLiteDBHelper.ExecuteNonQuery(strSQL, param);
        }

        public ArrayList GetLocalPayeesByUserBook(Model.User user, Model.Book book)
        {
            ArrayList payeeList = new ArrayList();
            // Rows marked deleted are skipped, so a payee that came with deleted "1" is stored but
            // never returned here.
            string strSQL = "select * from payees where tenant_id =@tenantid and book_id=@book_id and deleted='0'";
            SQLiteParameter[] param = new SQLiteParameter[]{
                    new SQLiteParameter("@tenantid", user.TenantId),
                    new SQLiteParameter("@book_id", book.book_id)        
                };
            DataTable dt = SQLiteDBHelper.ExecuteDataTable(strSQL, param);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    Model.Payee payee = new Model.Payee();
                    // payee_id, tenant_id, book_id, ver and data_id pass through Convert.ToInt32,
                    // which throws on a null column, while the text columns turn a null into an
                    // empty string through ToString.
                    payee.payee_id = Convert.ToInt32(dr["payee_id"]);
                    payee.tenant_id = Convert.ToInt32(dr["tenant_id"]);
                    payee.payee_name = dr["payee_name"].ToString();
                    payee.book_id = Convert.ToInt32(dr["book_id"]);
                    payee.ver = Convert.ToInt32(dr["ver"]);
                    payee.deleted = dr["deleted"].ToString();
                    payee.updated = dr["updated"].ToString();
                    payee.email = dr["email"].ToString();
                    payee.mobile = dr["mobile"].ToString();
                    payee.im = dr["im"].ToString();
                    payee.remark = dr["remark"].ToString();
                    payee.data_id = Convert.ToInt32(dr["data_id"]);
                    payee.group_code = dr["group_code"].ToString();
                    payee.favorite = dr["favorite"].ToString();
                    payee.is_default = dr["is_default"].ToString();

                    // The list holds Model.Payee objects in the order the query returned them, and
                    // stays empty when no rows match.
                    payeeList.Add(payee);
                }

            }
            return payeeList;
        }
    }
}
