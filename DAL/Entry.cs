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
            string sql = "select count(0) from entrys where entry_id=@entry_id and tenant_id=@tenant_id and book_id =@book_id";
            SQLiteParameter[] param ={
                                         new SQLiteParameter("@entry_id",entry.entry_id),
                                         new SQLiteParameter("@tenant_id",entry.tenant_id),
                                         new SQLiteParameter("@book_id",entry.book_id)
                                     };
            object obj = SQLiteDBHelper.ExecuteScalar(sql, param);
            if (Convert.ToInt32(obj)==0)
            {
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
                sql = "update entrys\r\n                            set\r\n                                voucher_id=@voucher_id,sign=@sign,drcr=@drcr, subject_id=@subject_id,mate_subject_id=@mate_subject_id,\r\n                                    showable=@showable,entry_no=@entry_no,trade_time=@trade_time,update_time=@update_time,\r\n                                    input_amount=@input_amount, entry_type=@entry_type,currency_id=@currency_id,deleted=@deleted,paid_status=@paid_status,data_id=data_id,amount=@amount\r\n                        where entry_id=@entry_id and tenant_id=@tenant_id and book_id =@book_id";
            }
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
            XmlDocument doc = new XmlDocument();
            XmlNode node = doc.CreateElement("entry");

            if (hasEntryId)
            {

                XmlNode node1 = doc.CreateElement("entryId");
                node1.InnerText = e.entry_id.ToString();
                node.AppendChild(node1);
            }
            XmlNode node2 = doc.CreateElement("tenantId");
            node2.InnerText = e.tenant_id.ToString();
            node.AppendChild(node2);

            XmlNode node3 = doc.CreateElement("bookId");
            node3.InnerText = e.book_id.ToString();
            node.AppendChild(node3);

            XmlNode node4 = doc.CreateElement("voucherId");
            node4.InnerText = e.voucher_id.ToString();
            node.AppendChild(node4);

            XmlNode node5 = doc.CreateElement("sign");
            node5.InnerText = e.sign.ToString();
            node.AppendChild(node5);

            XmlNode node6 = doc.CreateElement("drcr");
            node6.InnerText = e.drcr.ToString();
            node.AppendChild(node6);

            XmlNode node7 = doc.CreateElement("subjectId");
            node7.InnerText = e.subject_id.ToString();
            node.AppendChild(node7);

            XmlNode node8 = doc.CreateElement("mateSubjectId");
            node8.InnerText = e.mate_subject_id.ToString();
            node.AppendChild(node8);

            XmlNode node9 = doc.CreateElement("showable");
            node9.InnerText = e.showable.ToString();
            node.AppendChild(node9);

            XmlNode node10 = doc.CreateElement("entryNo");
            node10.InnerText = e.entry_no.ToString();
            node.AppendChild(node10);

            XmlNode node11 = doc.CreateElement("createTime");
            node11.InnerText = e.create_time.ToString("yyyy-MM-dd HH:mm:ss");
            node.AppendChild(node11);

            XmlNode node12 = doc.CreateElement("tradeTime");
            node12.InnerText = e.trade_time.ToString("yyyy-MM-dd HH:mm:ss");
            node.AppendChild(node12);

            XmlNode node13 = doc.CreateElement("updateTime");
            node13.InnerText = e.update_time.ToString("yyyy-MM-dd HH:mm:ss");
            node.AppendChild(node13);

            

            XmlNode node14 = doc.CreateElement("inputAmount");
            node14.InnerText = e.input_amount.ToString();
            node.AppendChild(node14);

            XmlNode node15 = doc.CreateElement("entryType");
            node15.InnerText = e.entry_type.ToString();
            node.AppendChild(node15);

            XmlNode node16 = doc.CreateElement("currencyId");
            node16.InnerText = e.currency_id.ToString();
            node.AppendChild(node16);

            XmlNode node17 = doc.CreateElement("deleted");
            node17.InnerText =e.deleted.ToString();
            node.AppendChild(node17);

            XmlNode node18 = doc.CreateElement("paidStatus");
            node18.InnerText = e.paid_status == null ? "0" : e.paid_status;
            node.AppendChild(node18);

            XmlNode node19 = doc.CreateElement("amount");
            node19.InnerText = e.amount.ToString();
            node.AppendChild(node19);

            XmlNode node20 = doc.CreateElement("dataId");
            node20.InnerText = e.data_id.ToString();
            node.AppendChild(node20);

            return node;
        }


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
