/*
 * Stores accounting entries (分录) in the SQLite table entrys and converts them to and from an XML
 * element. A row is identified by the triple entry_id, tenant_id and book_id. Save uses that
 * triple to choose between insert and update, DeleteByVoucherId removes every entry of one voucher
 * in one book, and UpdateDataId rewrites only data_id. ConvertXml builds an entry element with
 * camelCase child names, and ConvertObject reads such an element back child by child. Every
 * database call goes through the static methods of SQLiteDBHelper with named parameters.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using System.Xml;
using Utility;
namespace DAL
{
    public class Entry
    {
       
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entry"></param>
        public void Save(Model.Entry entry)
        {
            // Checks whether the row already exists by counting rows that match the key triple.
            // The result is 0 or more, and ExecuteScalar returns it as an object.
            string sql = "select count(0) from entrys where entry_id=@entry_id and tenant_id=@tenant_id and book_id =@book_id";
            SQLiteParameter[] param ={
                                         new SQLiteParameter("@entry_id",entry.entry_id),
                                         new SQLiteParameter("@tenant_id",entry.tenant_id),
                                         new SQLiteParameter("@book_id",entry.book_id)
                                     };
            object obj = SQLiteDBHelper.ExecuteScalar(sql, param);
            // A count of zero inserts and any other count updates. The check and the write are two
            // separate statements.
            if (Convert.ToInt32(obj)==0)
            {
                // Only the insert writes create_time. A null paid_status is stored as "0", the
                // same default ConvertXml uses.
                sql = "INSERT INTO entrys (entry_id,tenant_id,book_id,voucher_id,sign,drcr, subject_id,mate_subject_id,\r\n                                    showable,entry_no,create_time,trade_time,update_time,\r\n                                    input_amount, entry_type,currency_id,deleted,paid_status,data_id,amount)\r\n                        values\r\n                             (@entry_id,@tenant_id,@book_id,@voucher_id,@sign,@drcr, @subject_id,@mate_subject_id,\r\n                                    @showable,@entry_no,@create_time,@trade_time,@update_time,\r\n                                    @input_amount, @entry_type,@currency_id,@deleted,@paid_status,@data_id,@amount)";
                param = new SQLiteParameter[]{
                                         new SQLiteParameter("@entry_id",entry.entry_id),
                                         new SQLiteParameter("@tenant_id",entry.tenant_id),
                                         new SQLiteParameter("@book_id",entry.book_id),
                                         new SQLiteParameter("@voucher_id",entry.voucher_id),
                                         new SQLiteParameter("@sign",entry.sign),
                                         new SQLiteParameter("@drcr",entry.drcr),
                                         new SQLiteParameter("@subject_id",entry.subject_id),
                                         new SQLiteParameter("@mate_subject_id",entry.mate_subject_id),
                                         new SQLiteParameter("@showable",entry.showable),
                                         new SQLiteParameter("@entry_no",entry.entry_no),
                                         new SQLiteParameter("@create_time",entry.create_time),
                                         new SQLiteParameter("@trade_time",entry.trade_time),
                                         new SQLiteParameter("@update_time",entry.update_time),
                                         new SQLiteParameter("@input_amount",entry.input_amount),
                                         new SQLiteParameter("@entry_type",entry.entry_type),
                                         new SQLiteParameter("@currency_id",entry.currency_id),
                                         new SQLiteParameter("@deleted",entry.deleted),
                                         new SQLiteParameter("@paid_status",entry.paid_status==null?"0":entry.paid_status),
                                         new SQLiteParameter("@data_id",entry.data_id),
                                         new SQLiteParameter("@amount",entry.amount)
                                     };
            }
            else
            {
                // This parameter set has no @create_time, and the update statement below does not
                // set create_time, so an existing row keeps its original creation time.
                // paid_status is passed as it is here, without the "0" default applied in the
                // insert branch.
                param = new SQLiteParameter[]{
                                         new SQLiteParameter("@entry_id",entry.entry_id),
                                         new SQLiteParameter("@tenant_id",entry.tenant_id),
                                         new SQLiteParameter("@book_id",entry.book_id),
                                         new SQLiteParameter("@voucher_id",entry.voucher_id),
                                         new SQLiteParameter("@sign",entry.sign),
                                         new SQLiteParameter("@drcr",entry.drcr),
                                         new SQLiteParameter("@subject_id",entry.subject_id),
                                         new SQLiteParameter("@mate_subject_id",entry.mate_subject_id),
                                         new SQLiteParameter("@showable",entry.showable),
                                         new SQLiteParameter("@entry_no",entry.entry_no),
                                         new SQLiteParameter("@trade_time",entry.trade_time),
                                         new SQLiteParameter("@update_time",entry.update_time),
                                         new SQLiteParameter("@input_amount",entry.input_amount),
                                         new SQLiteParameter("@entry_type",entry.entry_type),
                                         new SQLiteParameter("@currency_id",entry.currency_id),
                                         new SQLiteParameter("@deleted",entry.deleted),
                                         new SQLiteParameter("@paid_status",entry.paid_status),
                                         new SQLiteParameter("@data_id",entry.data_id),
                                         new SQLiteParameter("@amount",entry.amount)
                                     };
                // The key triple appears only in the WHERE clause, so an update never moves a row
                // to another entry, tenant or book.
                sql = "update entrys\r\n                            set\r\n                                voucher_id=@voucher_id,sign=@sign,drcr=@drcr, subject_id=@subject_id,mate_subject_id=@mate_subject_id,\r\n                                    showable=@showable,entry_no=@entry_no,trade_time=@trade_time,update_time=@update_time,\r\n                                    input_amount=@input_amount, entry_type=@entry_type,currency_id=@currency_id,deleted=@deleted,paid_status=@paid_status,data_id=data_id,amount=@amount\r\n                        where entry_id=@entry_id and tenant_id=@tenant_id and book_id =@book_id";
            }
            // Runs whichever statement and parameter set the branch above chose.
            SQLiteDBHelper.ExecuteNonQuery(sql,param);
        }


        /// <summary>
        /// 删除一张凭证下所有的分录
        /// </summary>
        /// <param name="user"></param>
        /// <param name="book"></param>
        /// <param name="voucher_id"></param>
        public void DeleteByVoucherId(Model.User user,Model.Book book,int voucher_id)
        {
            // Removes every entry of that voucher, scoped by the user's TenantId and the book's
            // book_id. If no row matches, nothing is deleted and no error is raised.
            string sql = "delete from entrys where voucher_id=@voucher_id and tenant_id=@tenant_id and book_id =@book_id";
            SQLiteParameter[] param ={   
                                         new SQLiteParameter("@voucher_id",voucher_id),
                                         new SQLiteParameter("@tenant_id",user.TenantId),
                                         new SQLiteParameter("@book_id",book.book_id)
                                     };
            SQLiteDBHelper.ExecuteNonQuery(sql,param);
        }

        /// <summary>
        /// 转换实体类为XML节点
        /// </summary>
        /// <param name="e"></param>
        /// <param name="hasEntryId"></param>
        /// <returns></returns>
        public XmlNode ConvertXml(Model.Entry e, bool hasEntryId)
        {
            // The new document is used only to create elements. The returned element belongs to it
            // and is not attached, so a caller must ImportNode it into its own document before
            // AppendChild; appending a node from another document throws ArgumentException.
            XmlDocument doc = new XmlDocument();
            XmlNode node = doc.CreateElement("entry");

            // When hasEntryId is false, no entryId child is written, and ConvertObject then leaves
            // entry_id at the Model.Entry default.
            if (hasEntryId)
            {

                XmlNode entryIdNode = doc.CreateElement("entryId");
                entryIdNode.InnerText = e.entry_id.ToString();
                node.AppendChild(entryIdNode);
            }
            XmlNode tenantIdNode = doc.CreateElement("tenantId");
            tenantIdNode.InnerText = e.tenant_id.ToString();
            node.AppendChild(tenantIdNode);

            XmlNode bookIdNode = doc.CreateElement("bookId");
            bookIdNode.InnerText = e.book_id.ToString();
            node.AppendChild(bookIdNode);

            XmlNode voucherIdNode = doc.CreateElement("voucherId");
            voucherIdNode.InnerText = e.voucher_id.ToString();
            node.AppendChild(voucherIdNode);

            XmlNode signNode = doc.CreateElement("sign");
            signNode.InnerText = e.sign.ToString();
            node.AppendChild(signNode);

            XmlNode drcrNode = doc.CreateElement("drcr");
            drcrNode.InnerText = e.drcr.ToString();
            node.AppendChild(drcrNode);

            XmlNode subjectIdNode = doc.CreateElement("subjectId");
            subjectIdNode.InnerText = e.subject_id.ToString();
            node.AppendChild(subjectIdNode);

            XmlNode mateSubjectIdNode = doc.CreateElement("mateSubjectId");
            mateSubjectIdNode.InnerText = e.mate_subject_id.ToString();
            node.AppendChild(mateSubjectIdNode);

            XmlNode showableNode = doc.CreateElement("showable");
            showableNode.InnerText = e.showable.ToString();
            node.AppendChild(showableNode);

            XmlNode entryNoNode = doc.CreateElement("entryNo");
            entryNoNode.InnerText = e.entry_no.ToString();
            node.AppendChild(entryNoNode);

            XmlNode createTimeNode = doc.CreateElement("createTime");
            // Times are written in 24-hour form to whole seconds, so fractions of a second are
            // lost. ConvertObject reads them back with Convert.ToDateTime.
            createTimeNode.InnerText = e.create_time.ToString("yyyy-MM-dd HH:mm:ss");
            node.AppendChild(createTimeNode);

            XmlNode tradeTimeNode = doc.CreateElement("tradeTime");
            tradeTimeNode.InnerText = e.trade_time.ToString("yyyy-MM-dd HH:mm:ss");
            node.AppendChild(tradeTimeNode);

            XmlNode updateTimeNode = doc.CreateElement("updateTime");
            updateTimeNode.InnerText = e.update_time.ToString("yyyy-MM-dd HH:mm:ss");
            node.AppendChild(updateTimeNode);

            

            XmlNode inputAmountNode = doc.CreateElement("inputAmount");
            inputAmountNode.InnerText = e.input_amount.ToString();
            node.AppendChild(inputAmountNode);

            XmlNode entryTypeNode = doc.CreateElement("entryType");
            entryTypeNode.InnerText = e.entry_type.ToString();
            node.AppendChild(entryTypeNode);

            XmlNode currencyIdNode = doc.CreateElement("currencyId");
            currencyIdNode.InnerText = e.currency_id.ToString();
            node.AppendChild(currencyIdNode);

            XmlNode deletedNode = doc.CreateElement("deleted");
            deletedNode.InnerText =e.deleted.ToString();
            node.AppendChild(deletedNode);

            XmlNode paidStatusNode = doc.CreateElement("paidStatus");
            // A null paid_status becomes "0", the same default the insert in Save uses.
            paidStatusNode.InnerText = e.paid_status == null ? "0" : e.paid_status;
            node.AppendChild(paidStatusNode);

            // The order of the children does not matter for ConvertObject, which looks up each
            // child by name.
            XmlNode amountNode = doc.CreateElement("amount");
            amountNode.InnerText = e.amount.ToString();
            node.AppendChild(amountNode);

            XmlNode dataIdNode = doc.CreateElement("dataId");
            dataIdNode.InnerText = e.data_id.ToString();
            node.AppendChild(dataIdNode);

            return node;
        }


        /// <summary>
        /// Reverses ConvertXml. Each name is resolved as a direct child of node, a missing child
        /// leaves the Model.Entry default, and text that cannot be parsed makes the Convert call
        /// throw.
        /// </summary>
        public Model.Entry ConvertObject(XmlNode node)
        {
            Model.Entry entry=new Model.Entry();
            XmlNode subNode = null;

            subNode = node.SelectSingleNode("entryId");
            if (subNode != null)
            {
                entry.entry_id = Convert.ToInt32(subNode.InnerText);
            }
                
            
            subNode = node.SelectSingleNode("tenantId");
            if (subNode != null)
            {
                entry.tenant_id = Convert.ToInt32(subNode.InnerText);
            }
                
            
            subNode = node.SelectSingleNode("bookId");
            if (subNode != null)
            {
                entry.book_id = Convert.ToInt32(subNode.InnerText);
            }
                
            
            subNode = node.SelectSingleNode("voucherId");
            if (subNode != null)
            {
                entry.voucher_id = Convert.ToInt32(subNode.InnerText);
            }
              
            subNode = node.SelectSingleNode("amount");
            if (subNode != null)
            {
                entry.amount =Convert.ToDouble(subNode.InnerText);
            }
            subNode = node.SelectSingleNode("sign");
            if (subNode != null)
            {
                entry.sign = subNode.InnerText;
            }
                
            // ConvertXml writes no rate or writerId children, so an element produced by ConvertXml
            // leaves these two fields at their defaults.
            subNode = node.SelectSingleNode("rate");
            if (subNode != null)
            {
                entry.rate = subNode.InnerText;
            }
            
            subNode = node.SelectSingleNode("drcr");
            if (subNode != null)
            {
                entry.drcr = subNode.InnerText;
            }
            
            subNode = node.SelectSingleNode("subjectId");
            if (subNode != null)
            {
                entry.subject_id = Convert.ToInt32(subNode.InnerText);
            }
            subNode = node.SelectSingleNode("mateSubjectId");
            if (subNode != null)
            {
                entry.mate_subject_id = Convert.ToInt32(subNode.InnerText);
            }
                
            subNode = node.SelectSingleNode("showable");
            if (subNode != null)
            {
                entry.showable =Convert.ToInt32( subNode.InnerText);
            }
                
            subNode = node.SelectSingleNode("entryNo");
            if (subNode != null)
            {
                entry.entry_no = subNode.InnerText;
            }
  


            subNode = node.SelectSingleNode("writerId");
            if (subNode != null)
            {
                 entry.writerId = subNode.InnerText;
            }
            
            subNode = node.SelectSingleNode("createTime");
            if (subNode != null)
            {
                entry.create_time = Convert.ToDateTime(subNode.InnerText);
            }
             
            subNode = node.SelectSingleNode("tradeTime");
            if (subNode != null)
            {
                entry.trade_time = Convert.ToDateTime(subNode.InnerText);
            }

            subNode = node.SelectSingleNode("updateTime");
            if (subNode != null)
            {
                entry.update_time = Convert.ToDateTime(subNode.InnerText);
            }
            subNode = node.SelectSingleNode("inputAmount");
            if (subNode != null)
            {
                entry.input_amount =Convert.ToDouble( subNode.InnerText);
            }
            subNode = node.SelectSingleNode("currencyId");
            if (subNode != null)
            {
                // currency_id, entry_type, deleted and paid_status are taken as raw strings,
                // without any conversion.
                entry.currency_id = subNode.InnerText;
            }
            subNode = node.SelectSingleNode("entryType");
            if (subNode != null)
            {
                entry.entry_type = subNode.InnerText;
            }
            subNode = node.SelectSingleNode("deleted");
            if (subNode != null)
            {
                entry.deleted = subNode.InnerText;
            }
            subNode = node.SelectSingleNode("paidStatus");
            if (subNode != null)
            {
                entry.paid_status = subNode.InnerText;
            }
            subNode = node.SelectSingleNode("dataId");
            if (subNode != null)
            {
                entry.data_id = Convert.ToInt32(subNode.InnerText);
            }
            
            
            
            return entry;
        }
        /// <summary>
        /// Changes only data_id on the row matching the key triple. If no row matches, nothing is
        /// updated and no error is raised.
        /// </summary>
        public void UpdateDataId(Model.Entry e)
        {
            string sql = "UPDATE entrys SET data_id=@data_id WHERE  entry_id=@entry_id and tenant_id=@tenant_id and book_id =@book_id";
            SQLiteParameter[] param ={new SQLiteParameter("@entry_id",e.entry_id),
                                         new SQLiteParameter("@data_id",e.data_id),
                                         new SQLiteParameter("@tenant_id",e.tenant_id),
                                         new SQLiteParameter("@book_id",e.book_id)
                                     };
            SQLiteDBHelper.ExecuteNonQuery(sql, param);
        }
    }
}
