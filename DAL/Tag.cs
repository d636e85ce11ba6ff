/*
 * Mirrors tags per tenant and book between the server and the local SQLite tags table, and links
 * tags to vouchers through voucher_tags. GetRemoteAllTags asks the server for one book's tags and
 * maps the XML reply to Model.Tag objects, which Save inserts one by one. ClearAll and
 * GetLocalAllTags work on the same tenant and book pair. SaveByVoucher rewrites a voucher's links
 * from its semicolon-separated tag names, using Exist to look up each name. RemoteAddTag sends one
 * tag to the server as XML.
 */
using System;

using Utility;
using Model;
using System.Collections;
using System.Data;
using System.Xml;
using  System.Data.SQLite;
using API_Cat_assistant;
using System.Security.Cryptography;
namespace DAL
{
    public class Tag
    {
        /// <summary>
        /// 清除所有标签
        /// </summary>
        public void ClearAll(Model.User user,Model.Book book)
        {
            // Removes every tag of the given book and tenant, whatever its deleted or updated
            // value.
            string strSql = "DELETE FROM tags WHERE tenant_id=@tenant_id and book_id=@book_id";
            SQLiteParameter[] paras ={
                                         new SQLiteParameter("@tenant_id",user.TenantId),
                                         new SQLiteParameter("@book_id",book.book_id)
                                     };
            SQLiteDBHelper.ExecuteNonQuery(strSql, paras);
        }
        /// <summary>
        /// 获取服务器端的标签
        /// </summary>
        public Model.Tag[] GetRemoteAllTags(Model.User user,Model.Book book)
        {

            API_C api = new API_C();

            XmlDocument xmlDoc = new XmlDocument();
            // The request is the user's app auth XML with a bookId element appended under its
            // appAuth element. appAuth must exist, because a null from SelectSingleNode would make
            // AppendChild throw.
            xmlDoc.LoadXml(user.AppAuthXmlString);

            XmlNode xmlAppAuth = xmlDoc.SelectSingleNode("//appAuth");

            XmlNode xmlBookNode = xmlDoc.CreateElement("bookId");
            xmlBookNode.InnerText = book.book_id.ToString();
            xmlAppAuth.AppendChild(xmlBookNode);

            string strRes = api.qryTags(xmlDoc.OuterXml); //获取远程所有标签


            // The same XmlDocument is reloaded with the reply, discarding the request tree; each
            // tag element at any depth becomes one entry.
            xmlDoc.LoadXml(strRes);
            XmlNodeList xmlTags = xmlDoc.SelectNodes("//tag");
            Model.Tag[] tags = new Model.Tag[xmlTags.Count];



            for (int i = 0; i < xmlTags.Count; i++)
            {
                XmlNode xmlNode = xmlTags[i];

                Model.Tag tag = new Model.Tag();

                // Every child element is optional: a missing one leaves the model's default,
                // except tagName, which becomes an empty string. Numeric elements that are present
                // must hold integers, or Convert.ToInt32 throws.
                XmlNode node = xmlNode.SelectSingleNode("tagId");

                if (node != null)
                    tag.tag_id = Convert.ToInt32(node.InnerText);

                node = xmlNode.SelectSingleNode("tagName");
                if (node != null)
                    tag.tag_name = node.InnerText;
                else
                    tag.tag_name = string.Empty;


                node = xmlNode.SelectSingleNode("tenantId");
                if (node != null)
                    tag.tenant_id = Convert.ToInt32(node.InnerText);

                node = xmlNode.SelectSingleNode("bookId");
                if (node != null)
                    tag.book_id = Convert.ToInt32(node.InnerText);

                node = xmlNode.SelectSingleNode("invisible");
                if (node != null)
                    tag.invisible = node.InnerText;

                node = xmlNode.SelectSingleNode("deleted");
                if (node != null)
                    tag.deleted = node.InnerText;

                node = xmlNode.SelectSingleNode("ver");
                if (node != null)
                    tag.ver = Convert.ToInt32(node.InnerText);

                node = xmlNode.SelectSingleNode("tagType");
                if (node != null)
                    tag.tag_type = node.InnerText;

                // Fields the server does not send are fixed here: updated "0", an empty favorite,
                // and data_id equal to the server tag id, so tagId 12 gives data_id 12.
                tag.updated = "0";

                tag.favorite = "";
                tag.data_id = tag.tag_id;

                tags[i] = tag;
            }
            return tags;
        }
        /// <summary>
        /// 保存标签
        /// </summary>
        public void Save(Model.Tag tag)
        {
            // A plain insert; unlike Book.Save, this method does not look for an existing row
            // first.
            string strSql = @"INSERT INTO tags (tag_id,tenant_id,tag_name,book_id,invisible,deleted,updated,tag_type,ver,favorite,data_id)
                        VALUES(@tag_id,@tenant_id,@tag_name,@book_id,@invisible,@deleted,@updated,@tag_type,@ver,@favorite,@data_id)";
            SQLiteParameter[] paras ={
                                         new SQLiteParameter("@tag_id",tag.tag_id),
                                         new SQLiteParameter("@tenant_id",tag.tenant_id),
                                         new SQLiteParameter("@tag_name",tag.tag_name),
                                         new SQLiteParameter("@book_id",tag.book_id),
                                         new SQLiteParameter("@invisible",tag.invisible),
                                         new SQLiteParameter("@deleted",tag.deleted),
                                         new SQLiteParameter("@updated",tag.updated),
                                         new SQLiteParameter("@tag_type",tag.tag_type),
                                         new SQLiteParameter("@ver",tag.ver),
                                         new SQLiteParameter("@favorite",tag.favorite),
                                         new SQLiteParameter("@data_id",tag.data_id)
                                     };
            SQLiteDBHelper.ExecuteNonQuery(strSql, paras);
        }

        public Model.Tag[] GetLocalAllTags(Model.User user,Model.Book book)
        {
            // Returns null, not an empty array, when nothing matches.
            string strSql = "SELECT * FROM tags where tenant_id=@tenant_id and book_id=@book_id";
            SQLiteParameter[] paras ={
                                         new SQLiteParameter("@tenant_id",user.TenantId),
                                          new SQLiteParameter("@book_id",book.book_id)
                                     };
            DataTable dt = SQLiteDBHelper.ExecuteDataTable(strSql, paras);
            if (dt.Rows.Count > 0)
            {
                Model.Tag[] tags = new Model.Tag[dt.Rows.Count];
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    Model.Tag tag = new Model.Tag();
                    tag.tag_id = Convert.ToInt32(dr["tag_id"]);
                    // tenant_id and book_id are taken from the arguments rather than the row, and
                    // the WHERE clause makes the two equal. ver and data_id must be non-null
                    // integers.
                    tag.tenant_id = user.TenantId;
                    tag.book_id=book.book_id;
                    tag.tag_name = dr["tag_name"].ToString();
                    tag.invisible = dr["invisible"].ToString();
                    tag.deleted = dr["deleted"].ToString();
                    tag.updated = dr["updated"].ToString();
                    tag.tag_type = dr["tag_type"].ToString();
                    tag.ver = Convert.ToInt32(dr["ver"]);
                    tag.favorite = dr["favorite"].ToString();
                    tag.data_id = Convert.ToInt32(dr["data_id"]);
                    tags[i] = tag;
                }

                return tags;
            }

            return null;
        }
        /// <summary>
        /// 判断某个标签是否已经存在
        /// </summary>
        public int Exist(int tenant_id, int book_id, string tag_name)
        {
            // Returns the tag_id of a row matching the exact name in this tenant and book, or 0
            // when the scalar is null because no row matched. With several matches, the first row
            // returned supplies the id.
            string strSql = "SELECT tag_id FROM tags where tenant_id=@tenant_id and book_id=@book_id and tag_name=@tag_name";
            SQLiteParameter[] paras ={
                                         new SQLiteParameter("@tenant_id",tenant_id),
                                         new SQLiteParameter("@tag_name",tag_name),
                                         new SQLiteParameter("@book_id",book_id)
                                     };
            object obj = SQLiteDBHelper.ExecuteScalar(strSql, paras);
            if (obj != null)
                return Convert.ToInt32(obj);

            return 0;
        }
        /// <summary>
        /// 根据凭证信息保存当前凭证的标签信息
        /// </summary>
        public string SaveByVoucher(Model.Vounch voucher)
        {
            // All existing links of the voucher are removed first, so the links afterwards reflect
            // only the current tag string. A null or empty tags string leaves the voucher with no
            // links.
            string strSql = @"delete from voucher_tags where tenant_id=@tenant_id and book_id=@book_id and voucher_id=@voucher_id";
            SQLiteParameter[] paras ={
                                         new SQLiteParameter("@tenant_id",voucher.tenant_id),
                                         new SQLiteParameter("@book_id",voucher.book_id),
                                          new SQLiteParameter("@voucher_id",voucher.voucher_id)
                                     };
            SQLiteDBHelper.ExecuteNonQuery(strSql, paras);

            if (voucher.tags != null && voucher.tags != string.Empty)
            {
                // voucher.tags is rebuilt from scratch as the names are processed. Empty pieces
                // from doubled or trailing separators are skipped, and each linked name is
                // appended with a trailing semicolon. For "A;;B;" where only A exists locally, one
                // link is inserted and the result is "A;".
                string[] names = voucher.tags.Split(';');


                voucher.tags = string.Empty;
                for (int i = 0; i < names.Length; i++)
                {
                    if (names[i].Equals(string.Empty))
                        continue;

                    // A name that is not found locally gets no link row and is left out of the
                    // returned list.
                    int tag_id = this.Exist(voucher.tenant_id, voucher.book_id, names[i]);
                    if (tag_id == 0)
                        continue;
                    strSql = @"insert into voucher_tags 
                            (voucher_tag_id,tenant_id,tag_id,voucher_id,book_id,ver)
                            values
                             (@voucher_tag_id,@tenant_id,@tag_id,@voucher_id,@book_id,@ver)";
                    SQLiteParameter[] paras1 ={
                                         new SQLiteParameter("@voucher_tag_id",SQLiteDBHelper.GetId("voucher_tags")),
                                         new SQLiteParameter("@tenant_id",voucher.tenant_id),
                                         new SQLiteParameter("@tag_id",tag_id),
                                         new SQLiteParameter("@voucher_id",voucher.voucher_id),
                                         new SQLiteParameter("@book_id",voucher.book_id),
                                         new SQLiteParameter("@ver","1")
                                     };
                    SQLiteDBHelper.ExecuteNonQuery(strSql, paras1);
                    voucher.tags += names[i]+";";
                }

            }
            // Returns the cleaned list, which also stays in voucher.tags; a null or empty input is
            // returned unchanged.
            return voucher.tags;
        }
        /// <summary>
        /// 数据上传
        /// </summary>
        public bool Upload(Model.User user,Model.Book book)
        {
            //获取所有的凭据标签
            Model.Tag[] tags = GetLocalAllTags(user,book);
            ArrayList alTag = new ArrayList();
            // The null check in the loop condition covers GetLocalAllTags returning null; tags
            // whose data_id is 0 are gathered into alTag.
            for (int i = 0; tags != null && i < tags.Length; i++)
            {
                if (tags[i].data_id == 0)
                    alTag.Add(tags[i]);
            }


            return false;
        }
        /// <summary>
        /// 在服务器端创建标签
        /// </summary>
        public string RemoteAddTag(Model.Tag tag, Model.User user,Model.Book book)
        {
            // The elements are created by this document but never attached to it; they serve only
            // to build the string sent to the server.
            XmlDocument xmlDoc = new XmlDocument();

            XmlNode xmlTag = xmlDoc.CreateElement("tag");
            XmlNode xmlTagId = xmlDoc.CreateElement("tagId");
            xmlTagId.InnerText = tag.tag_id.ToString();
            xmlTag.AppendChild(xmlTagId);
            XmlNode xmlTagName = xmlDoc.CreateElement("tagName");
            xmlTagName.InnerText = tag.tag_name;
            xmlTag.AppendChild(xmlTagName);
            XmlNode xmlTenantId = xmlDoc.CreateElement("tenantId");
            xmlTenantId.InnerText = tag.tenant_id.ToString();
            xmlTag.AppendChild(xmlTenantId);
            XmlNode xmlInvisible = xmlDoc.CreateElement("invisible");
            // invisible, deleted and tagType go out as their stored strings, while ver and the ids
            // are written with ToString.
            xmlInvisible.InnerText = tag.invisible.ToString();
            xmlTag.AppendChild(xmlInvisible);
            XmlNode xmlDeleted = xmlDoc.CreateElement("deleted");
            xmlDeleted.InnerText = tag.deleted;
            xmlTag.AppendChild(xmlDeleted);
            XmlNode xmlVer = xmlDoc.CreateElement("ver");
            xmlVer.InnerText = tag.ver.ToString();
            xmlTag.AppendChild(xmlVer);
            XmlNode xmlTagType = xmlDoc.CreateElement("tagType");
            xmlTagType.InnerText = tag.tag_type;
            xmlTag.AppendChild(xmlTagType);


            // InnerXml holds the child elements without the enclosing tag element. The string sent
            // with the user's app auth XML is therefore the sequence of tagId, tagName, tenantId,
            // invisible, deleted, ver and tagType elements.
            string strTag = xmlTag.InnerXml;//将当前标签生成XML字符串
            API_C api = new API_C();


            string res = api.addTag(strTag, user.AppAuthXmlString);
            // The reply must be well-formed XML, or LoadXml throws.
            xmlDoc.LoadXml(res);

            return "";
        }
    }
}
