/*
 * Moves notification messages between the server and the local SQLite newss table. GetRemoteNews
 * sends the server the ids of messages already known and turns the XML reply into Model.News
 * objects through ConvertObject. Save stores a server message once, keeping its server id in
 * data_id and giving it a fresh local news_id. GetLocalNews reads a tenant's messages back, and
 * Scan and ScanAll set their scanned flag to '1'. Both read paths return null rather than an empty
 * array when nothing is found.
 */
using System;
using System.Text;
using API_Cat_assistant;
using System.Xml;
using  System.Data.SQLite;
using System.Data;
using Utility;
using Model;

namespace DAL
{
    public class News
    {
        /// <summary>
        /// 从服务器端获取所有的消息
        /// </summary>
        public Model.News[] GetRemoteNews(Model.User user, Model.News[] newss)
        {
            API_C api = new API_C();
            System.Text.StringBuilder xmlPara = new System.Text.StringBuilder();

            // Builds newsIds with one newsId per known message, taken from data_id, which holds
            // the server id. For data_ids 3 and 8 it sends
            // <newsIds><newsId>3</newsId><newsId>8</newsId></newsIds>; with a null or empty array
            // the request string stays empty.
            if (newss != null && newss.Length > 0)
            {
                xmlPara.Append("<newsIds>");
                for (int i = 0; i < newss.Length; i++)
                {
                    xmlPara.Append("<newsId>");
                    xmlPara.Append(newss[i].data_id);
                    xmlPara.Append("</newsId>");
                }
               
                xmlPara.Append("</newsIds>");
            }
          
            // The reply is handed to ConvertObject, so it must be well-formed XML or LoadXml
            // throws.
            string xmlRes = api.qryNews(xmlPara.ToString());

      

            return ConvertObject(xmlRes);
        }

        /// <summary>
        /// 从本地获取消息
        /// </summary>
        public Model.News[] GetLocalNews(Model.User user)
        {
            // Returns rows newest first, or null, not an empty array, when the tenant has no rows.
            string strSql = "SELECT * FROM newss where tenant_id=@tenant_id order by create_time DESC";
            SQLiteParameter[] paras ={
                                         new SQLiteParameter("@tenant_id",user.TenantId)
                                     };
            DataTable dt = SQLiteDBHelper.ExecuteDataTable(strSql, paras);
            if (dt.Rows.Count > 0)
            {
                Model.News[] news = new Model.News[dt.Rows.Count];
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    Model.News item = new Model.News();
                    item.news_id = Convert.ToInt32(dr["news_id"]);
                    item.tenant_id = Convert.ToInt32(dr["tenant_id"]);
                    // NULL text columns become empty strings, a NULL create_time becomes
                    // DateTime.MinValue and a NULL scanned counts as "0". news_id, tenant_id and
                    // data_id must be non-null.
                    item.content = dr["content"] == System.DBNull.Value ? "" : dr["content"].ToString();
                    item.title =  dr["title"] == System.DBNull.Value ? "" : dr["title"].ToString();
                    item.create_time = dr["create_time"] == System.DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(dr["create_time"]);
                    item.scanned = dr["scanned"] == System.DBNull.Value ? "0" : dr["scanned"].ToString();
                    item.data_id = Convert.ToInt32(dr["data_id"]);
                    news[i] = item;
                }
                return news;
            }
            return null;
        }

        public void Save(Model.News news, Model.User user)
        {
            // The incoming news_id is the server id and is compared with data_id. A message
            // already stored for this tenant is therefore skipped, and a repeated Save adds no
            // second row.
            string strSql = "SELECT COUNT(0) FROM newss where tenant_id=@tenant_id and data_id=@data_id";
            SQLiteParameter[] paras ={
                                         new SQLiteParameter("@tenant_id",user.TenantId),
                                         new SQLiteParameter("@data_id",news.news_id)
                                     };
            object obj = SQLiteDBHelper.ExecuteScalar(strSql, paras);
            if (Convert.ToInt16(obj) == 0)
            {
                strSql = @"INSERT INTO newss (news_id,tenant_id,content,title,create_time,scanned,data_id) values
                                        (@news_id,@tenant_id,@content,@title,@create_time,@scanned,@data_id)";
                SQLiteParameter[] parass ={
                                         new SQLiteParameter("@tenant_id",user.TenantId),
                                         new SQLiteParameter("@news_id",SQLiteDBHelper.GetId("newss")),
                                         new SQLiteParameter("@content",news.content),
                                         new SQLiteParameter("@title",news.title),
                                         new SQLiteParameter("@create_time",news.create_time),
                                         new SQLiteParameter("@scanned",DbType.AnsiString),
                                         new SQLiteParameter("@data_id",news.news_id)
                                     };
                SQLiteDBHelper.ExecuteNonQuery(strSql, parass);
            }
        }

        public void Scan(Model.News news,Model.User user)
        {
            // Matches on the local news_id, so the object must come from GetLocalNews rather than
            // straight from the server reply.
            string strSql = "UPDATE newss set scanned='1' where tenant_id=@tenant_id and news_id=@news_id";

            SQLiteParameter[] paras ={
                                        new SQLiteParameter("@tenant_id",user.TenantId),
                                        new SQLiteParameter("@news_id",news.news_id),
                                        new SQLiteParameter("@scanned","1")
                                     };
            SQLiteDBHelper.ExecuteNonQuery(strSql, paras);
        }

        /// <summary>
        /// 将消息XML转换为Model.News[]
        /// </summary>
        public Model.News[] ConvertObject(string xml)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);
            // Each news element at any depth becomes one entry. Missing child elements give empty
            // strings, DateTime.MinValue or news_id 0, and a reply with no news elements gives
            // null.
            XmlNodeList xmlNewss = xmlDoc.SelectNodes("//news");
            if (xmlNewss.Count > 0)
            {
                Model.News[] newss = new Model.News[xmlNewss.Count];
                for (int i = 0; i < xmlNewss.Count; i++)
                {
                    Model.News news = new Model.News();
                    XmlNode xmlNews = xmlNewss[i];
                    XmlNode node = xmlNews.SelectSingleNode("content");
                    news.content = (node == null) ? "" : node.InnerText;
                    node = xmlNews.SelectSingleNode("createTime");
                    news.create_time = node == null ? DateTime.MinValue : Convert.ToDateTime(node.InnerText);
                    node = xmlNews.SelectSingleNode("title");
                    news.title = (node == null) ? "" : node.InnerText;
                    node = xmlNews.SelectSingleNode("newsId");
                    news.news_id = (node == null) ? 0 : Convert.ToInt32(node.InnerText);
                    newss[i] = news;
                }

                
                return newss;
            }
            return null;
        }

        public void ScanAll(Model.User user)
        {
            string strSql = "UPDATE newss set scanned='1' where tenant_id=@tenant_id";

            SQLiteParameter[] paras ={
                                        new SQLiteParameter("@tenant_id",user.TenantId)
                                     };
            SQLiteDBHelper.ExecuteNonQuery(strSql, paras);
        }
    }


}
