/*
 * Keeps a local SQLite ledger of vouchers and their double-entry rows, and syncs it with a remote
 * service that exchanges XML strings. The SaveOne methods stamp a voucher and its two or three
 * entry objects with ids, tenant, book, debit/credit direction and sign (through getUnDrcr and
 * getSign), then write the entries through Entry and the voucher through Save. Each local voucher
 * row carries an updated flag and a data_id that holds the server's id for it; Save, Delete and
 * UpdateVer set or clear the flag. Upload reads both fields to decide what to push, then pulls
 * every remote page, inserts or replaces local copies whose ver differs, and applies the server's
 * deletion list. Query, Get, GetAll and GetLocalHasDataIDHash read the rows back for display or
 * for syncing.
 */
using Utility;
using System;
using System.Data.SQLite;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Model;
using API_Cat_assistant;
using System.Text;
using System.Data;

namespace DAL
{
	/// <summary>
	/// Has no instance state: every method works only through its arguments, SQLiteDBHelper's
	/// static calls and helper objects (Entry, Subject, Tag, API_C) that it creates itself, so an
	/// instance can be made per call.
	/// </summary>
	public class Vounch
	{
        /// <summary>
        /// Returns the ten most recent live vouchers of the user's tenant and the given book, one
        /// row per voucher, with a display column lx filled in after the query runs.
        /// </summary>
        public DataTable Query(Model.User user, Model.Book book)
        {
            // Joining on en.entry_no=0 keeps only each voucher's first entry, so a voucher yields
            // one row. The subselects resolve currency, payee, both subject names and the account
            // type by id and yield NULL when nothing matches. lx is selected as an empty string
            // only to create a writable column for the loop below. Ties on trade_time are broken
            // by data_id descending.
            string sql = @"select  vc.voucher_id , vc.trade_time , vc.create_time , vc.remark , vc.activity , 
                            vc.action_type , vc.tags, vc.biz_type , en.amount , en.sign , 
                            en.drcr , en.paid_status , sj.subject_cate, vc.pic, sj.currency_id,
                            sj.subject_id as accountId,sj.subject_name as accountName ,
                            (select cr.currency_name from currencys cr where sj.currency_id=cr.currency_id) as currencyName ,
                            (select payee_name from payees pe where pe.payee_id = vc.payee_id) as payee_name,
                            (select subject_name from subjects msj where msj.subject_id = en.subject_id) as accountName ,
                            (select subject_name from subjects msj where msj.subject_id = en.mate_subject_id) as  categoryName,
                            (select account_type from accounts ac where ac.subject_id = en.subject_id) as accountType,
                            
                            '' as lx
                            from entrys en,vouchers vc, subjects sj 
                            where en.voucher_id = vc.voucher_id 
                            and en.subject_id = sj.subject_id and vc.deleted='0' 
                            and vc.tenant_id=@tenant_id and vc.book_id = @book_id
                            and en.entry_no=0
                            ORDER BY vc.trade_TIME DESC,vc.data_id desc
                            limit 10" ;


            SQLiteParameter[] paras = {
                                          new SQLiteParameter("@tenant_id", user.TenantId),
                                          new SQLiteParameter("@book_id", book.book_id)
                                      };

            // The table is returned even when empty; the loop below only rewrites lx and changes
            // no other column.
            DataTable table = SQLiteDBHelper.ExecuteDataTable(sql, paras);
            if (table.Rows.Count > 0)
            {
                for (int i = 0; i < table.Rows.Count;i++ )
                {
                    DataRow row = table.Rows[i];
                    // No category name means the first entry has no resolvable mate subject, so
                    // the label is just activity and account, e.g. activity "Lunch" and account
                    // "Cash" give "Lunch|Cash".
                    if (row["categoryName"] == DBNull.Value)
                    {
                        row["lx"] = row["activity"].ToString() + "|" + row["accountName"].ToString();
                    }
                    // With a category, the activity prefix is added only when activity is not the
                    // empty string; otherwise lx keeps the empty value from the query and the
                    // arrow part is appended straight to it.
                    if (row["categoryName"] != DBNull.Value)
                    {
                        if (!row["activity"].Equals(""))
                        {
                            row["lx"] = row["activity"].ToString() + "|";
                        }
                        // The arrow shows direction from the stored sign text: a sign of "1" gives
                        // "Cash<-Food", any other sign gives "Cash->Food"; with activity "Lunch"
                        // the full label becomes "Lunch|Cash<-Food".
                        if (row["sign"].ToString().Equals("1"))
                        {
                            row["lx"] = row["lx"].ToString() + row["accountName"].ToString() + "<-" + row["categoryName"].ToString();
                        }
                        else
                        {
                            row["lx"] = row["lx"].ToString() + row["accountName"].ToString() + "->" + row["categoryName"].ToString();
                        }
                    }
                }
            }
            return table;
        }



        /// <summary>
        /// Asks the server which vouchers of this book were deleted and returns their ids as one
        /// comma-separated string, e.g. "12,15", or an empty string when none come back.
        /// DeleteLocalFromRemote takes this string and matches the ids against the local data_id
        /// column.
        /// </summary>
        public string GetRemoteDeleteVouchers(Model.User user, Model.Book book)
        {
            API_C service = new API_C();
            XmlDocument doc = new XmlDocument();
            // The user's stored auth XML must contain an appAuth element; a bookId child is
            // appended to it so the server scopes the answer to this book.
            doc.LoadXml(user.AppAuthXmlString);
            XmlNode appAuthNode = doc.SelectSingleNode("//appAuth");
            XmlNode bookNode = doc.CreateElement("bookId");
            bookNode.InnerText = book.book_id.ToString();
            appAuthNode.AppendChild(bookNode);
            //加入BookID 返回记录
            string xmldata = service.qryDeletedVouchers(doc.OuterXml);

            // The same XmlDocument is reloaded with the response, replacing the request XML, which
            // is no longer needed once OuterXml has been sent.
            doc.LoadXml(xmldata);
            XmlNodeList nodes = doc.SelectNodes("//voucherId");

            // Every voucherId element anywhere in the response is collected, whatever its parent.
            StringBuilder sb = new StringBuilder();
            if (nodes.Count > 0)
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    sb.Append(nodes[i].InnerXml);
                    sb.Append(",");
                }
                // Drops the trailing comma added after the last id, e.g. "12,15," becomes "12,15";
                // skipped when no ids were found, so the empty builder is never shortened.
                sb = sb.Remove(sb.Length - 1, 1);
            }
            
            return sb.ToString();
        }

        /// <summary>
        /// 保存支出凭证
        /// </summary>
        /// <param name="vounch">凭证</param>
        /// <param name="entry0">取出</param>
        /// <param name="entry1">存入</param>
        /// <remarks>
        /// <list type="number">
        /// <item>保存凭证</item>
        /// <item>标签实体对象本地保存</item>
        /// <item>保存存入</item>
        /// <item>保存取出</item>
        /// </list>
        /// </remarks>
        public void SaveOneEXPENSE(Model.User user, Model.Book book, Model.Vounch vounch, Model.Entry entry0, Model.Entry entry1)
        {
            //判断凭证id是否小于1，小于1则获取一个新的凭证id
            Entry entry = new Entry();
            // Records an expense: entry0 is the credited source and entry1 the debited target. A
            // voucher id below 1 means the caller has not allocated one yet, so the next id for
            // its table is taken from SQLiteDBHelper; a positive id is kept, which makes Save
            // update that row instead of inserting.
            if (vounch.voucher_id < 1)
            {
                vounch.voucher_id = SQLiteDBHelper.GetId(vounch.tableName);
            }
            // Tenant, book, action and business type are forced here, whatever the caller set, so
            // the stored voucher always matches the method that saved it.
            vounch.tenant_id = user.TenantId;
            vounch.book_id = book.book_id;
            vounch.action_type = Const.ACT_EXPENSE;
            vounch.biz_type = Const.BIZ_EXPENSE;
            // create_time is reset to now on every call, including when an existing voucher id is
            // being saved again.
            vounch.create_time = DateTime.Now;
            vounch.update_time = DateTime.Now;
            vounch.delete = 0;

           


            //保存标签
            new Tag().SaveByVoucher(vounch);
            //获取取出科目
            Subject subject = new Subject();
            // The source subject supplies the category used for the sign, the is_account flag used
            // for showable, and the currency copied onto both entries.
            Model.Subject outSubject = subject.GetSubjectByID(user, book, entry0.subject_id);

            //保存取出分录
            entry0.voucher_id = vounch.voucher_id;
            // Same allocation rule as the voucher id: only entries without an id get a new one.
            if (entry0.entry_id < 1)
            {
                entry0.entry_id = SQLiteDBHelper.GetId(entry0.tableName);
            }
            entry0.tenant_id = user.TenantId;
            entry0.book_id = book.book_id;
            // The source of an expense sits on the credit side; entry1 takes the opposite side
            // below through getUnDrcr.
            entry0.drcr = Const.CREDIT;
            // Example: crediting a subject of category CATEGORY_ASSET gives Const.MINUS from
            // getSign, stored as text; a category outside the four handled ones makes getSign
            // throw before anything is written.
            entry0.sign = getSign(entry0.drcr, outSubject.subject_cate.ToString()).ToString();
            // entry0 points at entry1's subject as its mate; entry1 is dereferenced
            // unconditionally further down.
            if (entry1 != null)
            {
                entry0.mate_subject_id = entry1.subject_id;
            }
            // Only the entry on an account subject is marked showable; entry1 below takes the
            // inverse, so one entry of the pair is shown and one hidden.
            if (outSubject.is_account == Const.YES)
            {
                entry0.showable = 1;
            }
            else
            {
                entry0.showable = 0;
            }
            // entry_no "0" marks the entry that Query joins on, so this entry's subject becomes
            // accountName in the list view.
            entry0.entry_no = "0";
            entry0.trade_time = vounch.trade_time;
            entry0.update_time = DateTime.Now;
            entry0.entry_type = Const.NO;
            // The voucher's currency comes from the source subject's currency id, converted to
            // text.
            entry0.currency_id = outSubject.currency_id.ToString();
            entry0.deleted = Const.NO;
            entry0.paid_status = Const.NO;
            // The stored amount is the amount as entered, with no conversion between currencies.
            entry0.amount = entry0.input_amount;

            //获取存入科目
            Model.Subject inSubject = subject.GetSubjectByID(user, book, entry1.subject_id);
            //保存存入分录
            entry1.voucher_id = vounch.voucher_id;
            if (entry1.entry_id < 1)
            {
                entry1.entry_id = SQLiteDBHelper.GetId(entry1.tableName);
            }
            entry1.tenant_id = user.TenantId;
            entry1.book_id = book.book_id;
            // The target entry is always on the opposite side of entry0, which keeps the pair
            // balanced in direction.
            entry1.drcr = getUnDrcr(entry0.drcr);

            // Example: the debited target of an expense with category CATEGORY_EXPENSE gives
            // Const.POSITIVE from getSign.
            entry1.sign = getSign(entry1.drcr, inSubject.subject_cate.ToString()).ToString();
            // The mates point at each other: entry1's mate is the source subject, and entry0's
            // mate was set to entry1's subject above.
            entry1.mate_subject_id = outSubject.subject_id;
            // Compares entry0's 0/1 showable, as text, with Const.YES: when they match entry1 is
            // hidden, otherwise shown.
            if (entry0.showable.ToString().Equals(Const.YES))
            {
                entry1.showable = 0;
            }
            else
            {
                entry1.showable = 1;
            }
            entry1.entry_no = "1";
            entry1.trade_time = vounch.trade_time;
            // Unlike entry0, whose create_time is left as the caller set it, entry1 gets a fresh
            // create_time here.
            entry1.create_time = DateTime.Now;
            entry1.update_time = DateTime.Now;
            entry1.entry_type = Const.NO;
            // The target entry inherits the source entry's currency rather than its own subject's,
            // so both rows of an expense share one currency.
            entry1.currency_id = entry0.currency_id;
            entry1.deleted = Const.NO;
            entry1.paid_status = Const.NO;
            entry1.amount = entry1.input_amount;


            // save entrys
            entry.Save(entry0);
            // Entries are written before the voucher row, and tags before both; Save(vounch) goes
            // through the local-update path, so re-saving an existing voucher flags it updated="1"
            // for the next Upload.
            entry.Save(entry1);
            // save Vouncher
            Save(vounch);
        }

        /// <summary>
        /// 保存收入凭证
        /// </summary>
        /// <param name="vounch">凭证</param>
        /// <param name="entry0">存入</param>
        /// <param name="entry1">取出</param>
        /// <remarks>
        /// <list type="number">
        /// <item>保存凭证</item>
        /// <item>标签实体对象本地保存</item>
        /// <item>保存存入</item>
        /// <item>保存取出</item>
        /// </list>
        /// </remarks>
        public void SaveOneINCOME(Model.User user, Model.Book book, Model.Vounch vounch, Model.Entry entry0, Model.Entry entry1)
        {
            //判断凭证id是否小于1，小于1则获取一个新的凭证id
            Entry entry = new Entry();
            // Records income: entry0 is the debited account receiving money and entry1 the
            // credited income source; allocation and stamping follow the same rules as
            // SaveOneEXPENSE.
            if (vounch.voucher_id < 1)
            {
                vounch.voucher_id = SQLiteDBHelper.GetId(vounch.tableName);
            }
            vounch.tenant_id = user.TenantId;
            vounch.book_id = book.book_id;
            vounch.action_type = Const.ACT_INCOME;
            vounch.biz_type = Const.BIZ_INCOME;
            vounch.create_time = DateTime.Now;
            vounch.update_time = DateTime.Now;
            vounch.delete = 0;

           


            //保存标签
            new Tag().SaveByVoucher(vounch);
            //获取存入科目
            Subject subject = new Subject();
            // The receiving subject's currency is later used for both entries of the voucher.
            Model.Subject inSubject = subject.GetSubjectByID(user, book, entry0.subject_id);

            //保存存入分录
            entry0.voucher_id = vounch.voucher_id;
            if (entry0.entry_id < 1)
            {
                entry0.entry_id = SQLiteDBHelper.GetId(entry0.tableName);
            }
            entry0.tenant_id = user.TenantId;
            entry0.book_id = book.book_id;
            // The receiving side of income is the debit side.
            entry0.drcr = Const.DEBIT;
            // Example: debiting a CATEGORY_ASSET subject gives Const.POSITIVE from getSign.
            entry0.sign = getSign(entry0.drcr, inSubject.subject_cate.ToString()).ToString();
            if (entry1 != null)
            {
                entry0.mate_subject_id = entry1.subject_id;
            }
            if (inSubject.is_account == Const.YES)
            {
                entry0.showable = 1;
            }
            else
            {
                entry0.showable = 0;
            }
            entry0.entry_no = "0";
            entry0.trade_time = vounch.trade_time;
            entry0.update_time = DateTime.Now;
            entry0.entry_type = Const.NO;
            entry0.currency_id = inSubject.currency_id.ToString();
            entry0.deleted = Const.NO;
            entry0.paid_status = Const.NO;
            entry0.amount = entry0.input_amount;

            //获取取出科目
            Model.Subject outSubject = subject.GetSubjectByID(user, book, entry1.subject_id);
            //保存取出分录
            entry1.voucher_id = vounch.voucher_id;
            if (entry1.entry_id < 1)
            {
                entry1.entry_id = SQLiteDBHelper.GetId(entry1.tableName);
            }
            entry1.tenant_id = user.TenantId;
            entry1.book_id = book.book_id;
            // The income source takes the credit side, opposite to entry0.
            entry1.drcr = getUnDrcr(entry0.drcr);

            // Example: crediting a CATEGORY_INCOME subject gives Const.POSITIVE, so both rows of a
            // typical income voucher carry a positive sign.
            entry1.sign = getSign(entry1.drcr, outSubject.subject_cate.ToString()).ToString();
            // entry1's mate is the receiving subject, mirroring entry0's mate set from entry1.
            entry1.mate_subject_id = inSubject.subject_id;
            if (entry0.showable.ToString().Equals(Const.YES))
            {
                entry1.showable = 0;
            }
            else
            {
                entry1.showable = 1;
            }
            entry1.entry_no = "1";
            entry1.trade_time = vounch.trade_time;
            entry1.create_time = DateTime.Now;
            entry1.update_time = DateTime.Now;
            entry1.entry_type = Const.NO;
            // Both entries carry the receiving subject's currency; entry1's own subject currency
            // is not consulted.
            entry1.currency_id = inSubject.currency_id.ToString();
            entry1.deleted = Const.NO;
            entry1.paid_status = Const.NO;
            entry1.amount = entry1.input_amount;


            // save entrys
            entry.Save(entry0);
            // Same write order as the other SaveOne methods: tags, entries, then the voucher
            // through the local-update path.
            entry.Save(entry1);
            // save Vouncher
            Save(vounch);
        }


        /// <summary>
        /// 保存转账凭证
        /// </summary>
        /// <param name="vounch">凭证</param>
        /// <param name="entry0">转出</param>
        /// <param name="entry1">转入</param>
        /// <remarks>
        /// <list type="number">
        /// <item>保存凭证</item>
        /// <item>标签实体对象本地保存</item>
        /// <item>保存转入</item>
        /// <item>保存转出</item>
        /// </list>
        /// </remarks>
        public void SaveOneTRANSFER(Model.User user, Model.Book book, Model.Vounch vounch, Model.Entry entry0, Model.Entry entry1)
        {
            //判断凭证id是否小于1，小于1则获取一个新的凭证id
            Entry entry = new Entry();
            // Records a transfer: entry0 is the credited source account and entry1 the debited
            // target account; allocation and stamping follow SaveOneEXPENSE.
            if (vounch.voucher_id < 1)
            {
                vounch.voucher_id = SQLiteDBHelper.GetId(vounch.tableName);
            }
            vounch.tenant_id = user.TenantId;
            vounch.book_id = book.book_id;
            vounch.action_type = Const.ACT_TRANSFER;
            vounch.biz_type = Const.BIZ_TRANSFER;
            vounch.create_time = DateTime.Now;
            vounch.update_time = DateTime.Now;
            vounch.delete = 0;

           
            //保存标签
            new Tag().SaveByVoucher(vounch);
             //获取转出科目
            Subject subject = new Subject();
            Model.Subject outSubject = subject.GetSubjectByID(user, book, entry0.subject_id);
           
            //保存转出分录
            entry0.voucher_id = vounch.voucher_id;
            if (entry0.entry_id < 1)
            {
                entry0.entry_id = SQLiteDBHelper.GetId(entry0.tableName);
            }
            entry0.tenant_id = user.TenantId;
            entry0.book_id = book.book_id;
            // The transfer source sits on the credit side.
            entry0.drcr = Const.CREDIT;
            // Example: crediting a CATEGORY_ASSET account gives Const.MINUS, so the source balance
            // is shown as decreasing.
            entry0.sign = getSign(entry0.drcr,outSubject.subject_cate.ToString()).ToString();
            if (entry1 != null)
            {
                entry0.mate_subject_id = entry1.subject_id;
            }
            if (outSubject.is_account == Const.YES)
            {
                entry0.showable = 1;
            }
            else
            {
                entry0.showable = 0;
            }
            entry0.entry_no = "0";
            entry0.trade_time = vounch.trade_time;
            entry0.update_time = DateTime.Now;
            entry0.entry_type = Const.NO;
            entry0.currency_id = outSubject.currency_id.ToString();
            entry0.deleted = Const.NO;
            entry0.paid_status = Const.NO;
            entry0.amount = entry0.input_amount;
            //获取转入科目
            Model.Subject inSubject = subject.GetSubjectByID(user, book, entry1.subject_id);
            //保存转入分录
            entry1.voucher_id = vounch.voucher_id;
            if (entry1.entry_id < 1)
            {
                entry1.entry_id = SQLiteDBHelper.GetId(entry1.tableName);
            }
            entry1.tenant_id = user.TenantId;
            entry1.book_id = book.book_id;
            // The target is debited, opposite to the source.
            entry1.drcr = getUnDrcr(entry0.drcr);

            // Example: debiting a CATEGORY_ASSET account gives Const.POSITIVE, the mirror of the
            // source's MINUS.
            entry1.sign = getSign(entry1.drcr, inSubject.subject_cate.ToString()).ToString();
            entry1.mate_subject_id = outSubject.subject_id;
            if (entry0.showable.ToString().Equals(Const.YES))
            {
                entry1.showable = 0;
            }
            else
            {
                entry1.showable = 1;
            }
            entry1.entry_no = "1";
            entry1.trade_time = vounch.trade_time;
            entry1.create_time = DateTime.Now;
            entry1.update_time = DateTime.Now;
            entry1.entry_type = Const.NO;
            // Unlike an expense, each side of a transfer keeps its own subject's currency, so the
            // two rows may differ in currency.
            entry1.currency_id = inSubject.currency_id.ToString();
            entry1.deleted = Const.NO;
            entry1.paid_status = Const.NO;
            entry1.amount = entry1.input_amount;

           
            // save entrys
            entry.Save(entry0);
            // Both entries are saved before the voucher row, as in every SaveOne method.
            entry.Save(entry1);
            // save Vouncher
            Save(vounch);
        }

        /// <summary>
        /// 保存借款凭证
        /// </summary>
        /// <param name="vounch">凭证</param>
        /// <param name="entry0">存入</param>
        /// <param name="entry1">记录</param>
        /// <remarks>
        /// <list type="number">
        /// <item>保存凭证</item>
        /// <item>标签实体对象本地保存</item>
        /// <item>保存左分录</item>
        /// <item>保存右分录</item>
        /// </list>
        /// </remarks>
        public void SaveOneBORROW(Model.User user, Model.Book book, Model.Vounch vounch, Model.Entry entry0, Model.Entry entry1)
        {
            //判断凭证id是否小于1，小于1则获取一个新的凭证id
            Entry entry = new Entry();
            // Records money borrowed: entry0 is the debited account receiving the money and entry1
            // the credited record subject; allocation and stamping follow SaveOneEXPENSE.
            if (vounch.voucher_id < 1)
            {
                vounch.voucher_id = SQLiteDBHelper.GetId(vounch.tableName);
            }
            vounch.tenant_id = user.TenantId;
            vounch.book_id = book.book_id;
            vounch.action_type = Const.ACT_BORROW;
            vounch.biz_type = Const.BIZ_BORROW;
            vounch.create_time = DateTime.Now;
            vounch.update_time = DateTime.Now;
            vounch.delete = 0;

           


            //保存标签
            new Tag().SaveByVoucher(vounch);
            //获取科目
            Subject subject = new Subject();
            // The left subject supplies category, is_account flag and currency for entry0 only.
            Model.Subject leftSubject = subject.GetSubjectByID(user, book, entry0.subject_id);

            //保存借方科目
            entry0.voucher_id = vounch.voucher_id;
            if (entry0.entry_id < 1)
            {
                entry0.entry_id = SQLiteDBHelper.GetId(entry0.tableName);
            }
            entry0.tenant_id = user.TenantId;
            entry0.book_id = book.book_id;
            // The receiving account of a borrow is the debit side.
            entry0.drcr = Const.DEBIT;
            // Example: debiting a CATEGORY_ASSET account gives Const.POSITIVE.
            entry0.sign = getSign(entry0.drcr, leftSubject.subject_cate.ToString()).
ToString();
            if (entry1 != null)
            {
                entry0.mate_subject_id = entry1.subject_id;
            }
            if (leftSubject.is_account == Const.YES)
            {
                entry0.showable = 1;
            }
            else
            {
                entry0.showable = 0;
            }
            entry0.entry_no = "0";
            entry0.trade_time = vounch.trade_time;
            entry0.update_time = DateTime.Now;
            entry0.entry_type = Const.NO;
            entry0.currency_id = leftSubject.currency_id.ToString();
            entry0.deleted = Const.NO;
            entry0.paid_status = Const.NO;
            entry0.amount = entry0.input_amount;
            //获取科目
            Model.Subject rightSubject = subject.GetSubjectByID(user, book, entry1.subject_id);
            //保存贷方分录
            entry1.voucher_id = vounch.voucher_id;
            if (entry1.entry_id < 1)
            {
                entry1.entry_id = SQLiteDBHelper.GetId(entry1.tableName);
            }
            entry1.tenant_id = user.TenantId;
            entry1.book_id = book.book_id;
            // The record entry takes the credit side, opposite to entry0.
            entry1.drcr = getUnDrcr(entry0.drcr);

            // Example: crediting a CATEGORY_LIABILITY subject gives Const.POSITIVE, so both rows
            // of such a borrow carry a positive sign.
            entry1.sign = getSign(entry1.drcr, rightSubject.subject_cate.ToString()).ToString();
            entry1.mate_subject_id = leftSubject.subject_id;
            if (entry0.showable.ToString().Equals(Const.YES))
            {
                entry1.showable = 0;
            }
            else
            {
                entry1.showable = 1;
            }
            entry1.entry_no = "1";
            entry1.trade_time = vounch.trade_time;
            entry1.create_time = DateTime.Now;
            entry1.update_time = DateTime.Now;
            entry1.entry_type = Const.NO;
            // Each side keeps its own subject's currency.
            entry1.currency_id = rightSubject.currency_id.ToString();
            entry1.deleted = Const.NO;
            entry1.paid_status = Const.NO;
            entry1.amount = entry1.input_amount;

           
            // save entrys
            entry.Save(entry0);
            entry.Save(entry1);
            // save Vouncher
            Save(vounch);
        }

        /// <summary>
        /// 保存借出凭证
        /// </summary>
        /// <param name="vounch">凭证</param>
        /// <param name="entry0">取出</param>
        /// <param name="entry1">记录</param>
        /// <remarks>
        /// <list type="number">
        /// <item>保存凭证</item>
        /// <item>标签实体对象本地保存</item>
        /// <item>保存左分录</item>
        /// <item>保存右分录</item>
        /// </list>
        /// </remarks>
        public void SaveOneLEND(Model.User user, Model.Book book, Model.Vounch vounch, Model.Entry entry0, Model.Entry entry1)
        {
            //判断凭证id是否小于1，小于1则获取一个新的凭证id
            Entry entry = new Entry();
            // Records money lent out: entry0 is the credited account paying out and entry1 the
            // debited record subject; allocation and stamping follow SaveOneEXPENSE.
            if (vounch.voucher_id < 1)
            {
                vounch.voucher_id = SQLiteDBHelper.GetId(vounch.tableName);
            }
            vounch.tenant_id = user.TenantId;
            vounch.book_id = book.book_id;
            vounch.action_type = Const.ACT_LEND;
            vounch.biz_type = Const.BIZ_LEND;
            vounch.create_time = DateTime.Now;
            vounch.update_time = DateTime.Now;
            vounch.delete = 0;

           


            //保存标签
            new Tag().SaveByVoucher(vounch);
            //获取科目
            Subject subject = new Subject();
            Model.Subject leftSubject = subject.GetSubjectByID(user, book, entry0.subject_id);
            
            //保存贷方科目
            entry0.voucher_id = vounch.voucher_id;
            if (entry0.entry_id < 1)
            {
                entry0.entry_id = SQLiteDBHelper.GetId(entry0.tableName);
            }
            entry0.tenant_id = user.TenantId;
            entry0.book_id = book.book_id;
            // The account paying out sits on the credit side.
            entry0.drcr = Const.CREDIT;
            // Example: crediting a CATEGORY_ASSET account gives Const.MINUS.
            entry0.sign = getSign(entry0.drcr, leftSubject.subject_cate.ToString()).ToString();
            if (entry1 != null)
            {
                entry0.mate_subject_id = entry1.subject_id;
            }
            if (leftSubject.is_account == Const.YES)
            {
                entry0.showable = 1;
            }
            else
            {
                entry0.showable = 0;
            }
            entry0.entry_no = "0";
            entry0.trade_time = vounch.trade_time;
            entry0.update_time = DateTime.Now;
            entry0.entry_type = Const.NO;
            entry0.currency_id = leftSubject.currency_id.ToString();
            entry0.deleted = Const.NO;
            entry0.paid_status = Const.NO;
            entry0.amount = entry0.input_amount;
            //获取科目
            Model.Subject rightSubject = subject.GetSubjectByID(user, book, entry1.subject_id);
            //保存借方分录
            entry1.voucher_id = vounch.voucher_id;
            if (entry1.entry_id < 1)
            {
                entry1.entry_id = SQLiteDBHelper.GetId(entry1.tableName);
            }
            entry1.tenant_id = user.TenantId;
            entry1.book_id = book.book_id;
            // The record entry is debited, opposite to the paying account.
            entry1.drcr = getUnDrcr(entry0.drcr);

            // Example: debiting a CATEGORY_ASSET record subject gives Const.POSITIVE; debiting a
            // CATEGORY_LIABILITY one would give Const.MINUS.
            entry1.sign = getSign(entry1.drcr, rightSubject.subject_cate.ToString()).ToString();
            entry1.mate_subject_id = leftSubject.subject_id;
            if (entry0.showable.ToString().Equals(Const.YES))
            {
                entry1.showable = 0;
            }
            else
            {
                entry1.showable = 1;
            }
            entry1.entry_no = "1";
            entry1.trade_time = vounch.trade_time;
            entry1.create_time = DateTime.Now;
            entry1.update_time = DateTime.Now;
            entry1.entry_type = Const.NO;
            // Each side keeps its own subject's currency.
            entry1.currency_id = rightSubject.currency_id.ToString();
            entry1.deleted = Const.NO;
            entry1.paid_status = Const.NO;
            entry1.amount = entry1.input_amount;

           
            // save entrys
            entry.Save(entry0);
            entry.Save(entry1);
            // save Vouncher
            Save(vounch);
        }

        /// <summary>
        /// 保存收到凭证
        /// </summary>
        /// <param name="vounch">凭证</param>
        /// <param name="entry0">存入</param>
        /// <param name="entry1">收到</param>
        /// <param name="entry2">应收</param>
        /// <remarks>
        /// <list type="number">
        /// <item>保存凭证</item>
        /// <item>标签实体对象本地保存</item>
        /// <item>保存左分录</item>
        /// <item>保存右分录</item>
        /// </list>
        /// </remarks>
        public void SaveOneRECEIPT(Model.User user, Model.Book book, Model.Vounch vounch, Model.Entry entry0, Model.Entry entry1, Model.Entry entry2)
        {
            //判断凭证id是否小于1，小于1则获取一个新的凭证id
            Entry entry = new Entry();
            // Records a receipt with an optional third entry: entry0 is the debited receiving
            // account, entry1 the credited subject and entry2, only when its subject_id is
            // non-zero, a second credited subject. Allocation and stamping of the voucher follow
            // SaveOneEXPENSE.
            if (vounch.voucher_id < 1)
            {
                vounch.voucher_id = SQLiteDBHelper.GetId(vounch.tableName);
            }
            vounch.tenant_id = user.TenantId;
            vounch.book_id = book.book_id;
            vounch.action_type = Const.ACT_RECEIPT;
            vounch.biz_type = Const.BIZ_RECEIPT;
            vounch.create_time = DateTime.Now;
            vounch.update_time = DateTime.Now;
            vounch.delete = 0;

           


            //保存标签
            new Tag().SaveByVoucher(vounch);
            //获取科目
            Subject subject = new Subject();
            // The left subject is shared by all entries as their mate and decides the showable
            // flags of the others.
            Model.Subject leftSubject = subject.GetSubjectByID(user, book, entry0.subject_id);
           
            //保存左分录
            entry0.voucher_id = vounch.voucher_id;
            if (entry0.entry_id < 1)
            {
                entry0.entry_id = SQLiteDBHelper.GetId(entry0.tableName);
            }
            entry0.tenant_id = user.TenantId;
            entry0.book_id = book.book_id;
            // The receiving account is debited; both other entries take the opposite side.
            entry0.drcr = Const.DEBIT;
            entry0.sign = getSign(entry0.drcr, leftSubject.subject_cate.ToString()).ToString();
            // With up to two counter-entries there is no single mate, so entry0's mate is set to 0
            // rather than to entry1's subject.
            entry0.mate_subject_id = 0;
            if (leftSubject.is_account == Const.YES)
            {
                entry0.showable = 1;
            }
            else
            {
                entry0.showable = 0;
            }
            entry0.entry_no = "0";
            entry0.trade_time = vounch.trade_time;
            entry0.update_time = DateTime.Now;
            entry0.entry_type = Const.NO;
            entry0.currency_id = leftSubject.currency_id.ToString();
            entry0.deleted = Const.NO;
            entry0.paid_status = Const.NO;
            entry0.amount = entry0.input_amount;
            //获取科目
            Model.Subject rightSubject = subject.GetSubjectByID(user, book, entry1.subject_id);
            //保存右分录
            entry1.voucher_id = vounch.voucher_id;
            if (entry1.entry_id < 1)
            {
                entry1.entry_id = SQLiteDBHelper.GetId(entry1.tableName);
            }
            entry1.tenant_id = user.TenantId;
            entry1.book_id = book.book_id;
            entry1.drcr = getUnDrcr(entry0.drcr);
            entry1.sign = getSign(entry1.drcr, rightSubject.subject_cate.ToString()).ToString();
            // entry1 points back at the receiving subject as its mate.
            entry1.mate_subject_id = leftSubject.subject_id;
            if (entry0.showable.ToString().Equals(Const.YES))
            {
                entry1.showable = 0;
            }
            else
            {
                entry1.showable = 1;
            }
            entry1.entry_no = "1";
            entry1.trade_time = vounch.trade_time;
            entry1.create_time = DateTime.Now;
            entry1.update_time = DateTime.Now;
            entry1.entry_type = Const.NO;
            entry1.currency_id = rightSubject.currency_id.ToString();
            entry1.deleted = Const.NO;
            entry1.paid_status = Const.NO;
            entry1.amount = entry1.input_amount;
            // A zero subject id on entry2 means no third entry: it is neither stamped nor saved,
            // but entry2 itself must still be non-null for this check.
            if (entry2.subject_id != 0)
            {
                Model.Subject shouldBeCollectedSubject = subject.GetSubjectByID(user, book, entry2.subject_id);
                //保存右分录
                entry2.voucher_id = vounch.voucher_id;
                if (entry2.entry_id < 1)
                {
                    entry2.entry_id = SQLiteDBHelper.GetId(entry2.tableName);
                }
                entry2.tenant_id = user.TenantId;
                entry2.book_id = book.book_id;
                // entry2 sits on the same side as entry1, opposite to entry0; amounts are taken
                // from each entry's input_amount, and no balancing check is made here.
                entry2.drcr = getUnDrcr(entry0.drcr);
                // Example: crediting a CATEGORY_ASSET subject gives Const.MINUS, while crediting a
                // CATEGORY_LIABILITY subject gives Const.POSITIVE.
                entry2.sign = getSign(entry2.drcr, shouldBeCollectedSubject.subject_cate.ToString()).ToString();
                entry2.mate_subject_id = leftSubject.subject_id;
                // entry2 gets the same showable value as entry1, since both are decided from
                // entry0's flag.
                if (entry0.showable.ToString().Equals(Const.YES))
                {
                    entry2.showable = 0;
                }
                else
                {
                    entry2.showable = 1;
                }
                // entry_no "2" keeps entry2 after the other two when Get orders entries by
                // entry_no.
                entry2.entry_no = "2";
                entry2.trade_time = vounch.trade_time;
                entry2.create_time = DateTime.Now;
                entry2.update_time = DateTime.Now;
                entry2.entry_type = Const.NO;
                // entry2 uses entry1's subject currency, not its own subject's.
                entry2.currency_id = rightSubject.currency_id.ToString();
                entry2.deleted = Const.NO;
                entry2.paid_status = Const.NO;
                entry2.amount = entry2.input_amount;
            }
           
            // save entrys
            entry.Save(entry0);
            entry.Save(entry1);
            // The same non-zero subject test guards the save, so a skipped entry2 is never
            // written.
            if (entry2.subject_id != 0)  entry.Save(entry2);
            // save Vouncher
            Save(vounch);
        }

        /// <summary>
        /// 保存付款凭证
        /// </summary>
        /// <param name="vounch">凭证</param>
        /// <param name="entry0">取出</param>
        /// <param name="entry1">付款</param>
        /// <param name="entry2">应付</param>
        /// <remarks>
        /// <list type="number">
        /// <item>保存凭证</item>
        /// <item>标签实体对象本地保存</item>
        /// <item>保存左分录</item>
        /// <item>保存右分录</item>
        /// </list>
        /// </remarks>
        public void SaveOnePAYMENT(Model.User user, Model.Book book, Model.Vounch vounch, Model.Entry entry0, Model.Entry entry1, Model.Entry entry2)
        {
            //判断凭证id是否小于1，小于1则获取一个新的凭证id
            Entry entry = new Entry();
            // Records a payment with an optional third entry: entry0 is the credited paying
            // account, entry1 the debited subject and entry2, only when its subject_id is
            // non-zero, a second debited subject; this mirrors SaveOneRECEIPT with the sides
            // reversed.
            if (vounch.voucher_id < 1)
            {
                vounch.voucher_id = SQLiteDBHelper.GetId(vounch.tableName);
            }
            vounch.tenant_id = user.TenantId;
            vounch.book_id = book.book_id;
            vounch.action_type = Const.ACT_PAYMENT;
            vounch.biz_type = Const.BIZ_PAYMENT;
            vounch.create_time = DateTime.Now;
            vounch.update_time = DateTime.Now;
            vounch.delete = 0;

           


            //保存标签
            new Tag().SaveByVoucher(vounch);
            //获取科目
            Subject subject = new Subject();
            Model.Subject leftSubject = subject.GetSubjectByID(user, book, entry0.subject_id);
            
            //保存左分录
            entry0.voucher_id = vounch.voucher_id;
            if (entry0.entry_id < 1)
            {
                entry0.entry_id = SQLiteDBHelper.GetId(entry0.tableName);
            }
            entry0.tenant_id = user.TenantId;
            entry0.book_id = book.book_id;
            // The paying account is credited; the other entries take the debit side.
            entry0.drcr = Const.CREDIT;
            // Example: crediting a CATEGORY_ASSET account gives Const.MINUS.
            entry0.sign = getSign(entry0.drcr, leftSubject.subject_cate.ToString()).ToString();
            // As in a receipt, entry0 has no single mate and stores 0.
            entry0.mate_subject_id = 0;
            if (leftSubject.is_account == Const.YES)
            {
                entry0.showable = 1;
            }
            else
            {
                entry0.showable = 0;
            }
            entry0.entry_no = "0";
            entry0.trade_time = vounch.trade_time;
            entry0.update_time = DateTime.Now;
            entry0.entry_type = Const.NO;
            entry0.currency_id = leftSubject.currency_id.ToString();
            entry0.deleted = Const.NO;
            entry0.paid_status = Const.NO;
            entry0.amount = entry0.input_amount;
            //获取科目
            Model.Subject rightSubject = subject.GetSubjectByID(user, book, entry1.subject_id);
            //保存右分录
            entry1.voucher_id = vounch.voucher_id;
            if (entry1.entry_id < 1)
            {
                entry1.entry_id = SQLiteDBHelper.GetId(entry1.tableName);
            }
            entry1.tenant_id = user.TenantId;
            entry1.book_id = book.book_id;
            // Example: debiting a CATEGORY_EXPENSE subject gives Const.POSITIVE from getSign.
            entry1.drcr = getUnDrcr(entry0.drcr);
            entry1.sign = getSign(entry1.drcr, rightSubject.subject_cate.ToString()).ToString();
            entry1.mate_subject_id = leftSubject.subject_id;
            if (entry0.showable.ToString().Equals(Const.YES))
            {
                entry1.showable = 0;
            }
            else
            {
                entry1.showable = 1;
            }
            entry1.entry_no = "1";
            entry1.trade_time = vounch.trade_time;
            entry1.create_time = DateTime.Now;
            entry1.update_time = DateTime.Now;
            entry1.entry_type = Const.NO;
            entry1.currency_id = rightSubject.currency_id.ToString();
            entry1.deleted = Const.NO;
            entry1.paid_status = Const.NO;
            entry1.amount = entry1.input_amount;
            // entry2 is optional; a zero subject id skips it entirely, but entry2 must still be
            // non-null.
            if (entry2.subject_id != 0)
            {
                Model.Subject shouldBePaidsubject = subject.GetSubjectByID(user, book, entry2.subject_id);
                //保存右分录
                entry2.voucher_id = vounch.voucher_id;
                if (entry2.entry_id < 1)
                {
                    entry2.entry_id = SQLiteDBHelper.GetId(entry2.tableName);
                }
                entry2.tenant_id = user.TenantId;
                entry2.book_id = book.book_id;
                // entry2 is debited like entry1; debiting a CATEGORY_LIABILITY subject gives
                // Const.MINUS.
                entry2.drcr = getUnDrcr(entry0.drcr);
                entry2.sign = getSign(entry2.drcr, shouldBePaidsubject.subject_cate.ToString()).ToString();
                entry2.mate_subject_id = leftSubject.subject_id;
                if (entry0.showable.ToString().Equals(Const.YES))
                {
                    entry2.showable = 0;
                }
                else
                {
                    entry2.showable = 1;
                }
                entry2.entry_no = "2";
                entry2.trade_time = vounch.trade_time;
                entry2.create_time = DateTime.Now;
                entry2.update_time = DateTime.Now;
                entry2.entry_type = Const.NO;
                // entry2 takes entry1's subject currency.
                entry2.currency_id = rightSubject.currency_id.ToString();
                entry2.deleted = Const.NO;
                entry2.paid_status = Const.NO;
                entry2.amount = entry2.input_amount;
            }
           
            // save entrys
            entry.Save(entry0);
            entry.Save(entry1);
            // Saved only when its subject id is non-zero, matching the stamping guard above.
            if (entry2.subject_id != 0) entry.Save(entry2);
            // save Vouncher
            Save(vounch);
        }


        /// <summary>
        /// 根据分录借贷方向，得到反方法方向
        /// </summary>
        /// <param name="drcr">借贷方向</param>
        /// <returns></returns>
        public string getUnDrcr(string drcr)
        {
            // Returns the opposite of Const.DEBIT or Const.CREDIT; every SaveOne method uses it so
            // that entry1 and entry2 sit opposite entry0.
            if (drcr.Equals(Const.DEBIT))
            {
                return Const.CREDIT;
            }else if (drcr.Equals(Const.CREDIT)){
                return Const.DEBIT;
            }
            // Any other direction, including an empty string, throws with an empty message; a null
            // drcr throws NullReferenceException at Equals first.
            throw new Exception("");
        }
        /// <summary>
        /// 根据方法类型，得到分录所在借贷方向
        /// </summary>
        /// <param name="methodType">方法类型</param>
        /// <returns></returns>
        public string getDrCr(string methodType)
        {
            // Maps a method type to a side: Const.PAYMENT to credit, Const.DEPOSIT to debit.
            if (methodType.Equals(Const.PAYMENT))
            {
                return Const.CREDIT;
            }
            else if (methodType.Equals(Const.DEPOSIT))
            {
                return Const.DEBIT;
            }
            // Any other method type throws with an empty message.
            throw new Exception("");
        }

        /// <summary>
        /// 根据借贷方向和科目类型得到分录符号
        /// </summary>
        /// <param name="drcr">借贷方向</param>
        /// <param name="subjectCate">科目类别</param>
        /// <returns></returns>
        public int getSign(string drcr, string subjectCate)
        {
            // Sign table: CATEGORY_ASSET and CATEGORY_EXPENSE are MINUS on credit and POSITIVE on
            // debit; CATEGORY_INCOME and CATEGORY_LIABILITY are the reverse. The zero default
            // means no combination matched.
            int sign = 0;
            // Example: (Const.CREDIT, CATEGORY_EXPENSE) gives Const.MINUS and (Const.CREDIT,
            // CATEGORY_LIABILITY) gives Const.POSITIVE.
            if (drcr.Equals(Const.CREDIT))
            {
                if (subjectCate.Equals(Const.CATEGORY_ASSET) || subjectCate.Equals(Const.CATEGORY_EXPENSE))
                {
                    sign = Const.MINUS;
                }else if (subjectCate.Equals(Const.CATEGORY_INCOME) || subjectCate.Equals(Const.CATEGORY_LIABILITY))
                {
                    sign = Const.POSITIVE;
                }
            }
            else if (drcr.Equals(Const.DEBIT))
            {
                // Example: (Const.DEBIT, CATEGORY_ASSET) gives Const.POSITIVE and (Const.DEBIT,
                // CATEGORY_INCOME) gives Const.MINUS.
                if (subjectCate.Equals(Const.CATEGORY_ASSET) || subjectCate.Equals(Const.CATEGORY_EXPENSE))
                {
                    sign = Const.POSITIVE;
                }
                else if (subjectCate.Equals(Const.CATEGORY_INCOME) || subjectCate.Equals(Const.CATEGORY_LIABILITY))
                {
                    sign = Const.MINUS;
                }
            }
            // An unknown direction or category leaves sign at 0 and throws, so the SaveOne methods
            // stop before writing any entry.
            if (sign.Equals(0))
            {
                throw new Exception("");
            }
            return sign;
        }
		#region Save
        /// <summary>
        /// Default save, used by the SaveOne methods, treats the change as a local edit so that an
        /// existing row gets flagged for upload.
        /// </summary>
        public void Save(Model.Vounch vounch)
        {
            Save(vounch, true);
        }

		/// <summary>
		/// 保存
		/// </summary>
		/// <param name="vounch"></param>
		public void Save(Model.Vounch vounch,bool localUpdate)
		{
            // Existence is checked on the triple of voucher id, tenant and book, so the same id
            // under another tenant or book counts as absent and is inserted.
            string sql = "select count(0) from vouchers where voucher_id=@voucher_id and tenant_id=@tenant_id and book_id =@book_id";
			SQLiteParameter[] paras = {
									   new SQLiteParameter("@voucher_id",vounch.voucher_id),
                                       new SQLiteParameter("@tenant_id", vounch.tenant_id),
                                       new SQLiteParameter("@book_id", vounch.book_id) 
                                      };
   
			object num = SQLiteDBHelper.ExecuteScalar(sql, paras);
			// No matching row: insert. New rows always start with updated="0"; Upload finds them
			// through data_id being 0 instead of through the flag.
			if (Convert.ToInt32(num) == 0)
			{
                sql = @"insert into vouchers 
                                (voucher_id,tenant_id,book_id,action_type,trade_time,activity,create_time,
                                 update_time,remark,payee_id,tags,deleted,ver,updated,pic,biz_type,data_id)
                                values
                                    (@voucher_id,@tenant_id,@book_id,@action_type,@trade_time,@activity,@create_time,
                                 @update_time,@remark,@payee_id,@tags,@deleted,@ver,@updated,@pic,@biz_type,@data_id)" ;
                vounch.updated = "0";
                // An empty ver defaults to "1"; a ver already set, such as one taken from the
                // server during Upload, is kept.
                if (vounch.ver.Equals(string.Empty))
                {
                    vounch.ver = "1";
                }
                // Tags are stored with a leading ';', e.g. "food;trip" becomes ";food;trip"; Get
                // strips it again. An empty tag string is stored as is.
                if (vounch.tags.Length > 0)
                {
                    if (vounch.tags[0] != ';')
                    {
                        vounch.tags = ";" + vounch.tags;
                    }
                }
				// data_id is inserted from the object; during Upload it already holds the server
				// id, and UpdateDataId writes it again afterwards.
				paras = new SQLiteParameter[]{
									   new SQLiteParameter("@voucher_id",vounch.voucher_id),
                                       new SQLiteParameter("@tenant_id", vounch.tenant_id),
                                       new SQLiteParameter("@book_id", vounch.book_id),
										new SQLiteParameter("@action_type",vounch.action_type),
										new SQLiteParameter("@trade_time",vounch.trade_time),
										new SQLiteParameter("@activity",vounch.activity),
										new SQLiteParameter("@create_time",vounch.create_time),
										new SQLiteParameter("@update_time",vounch.update_time),
										new SQLiteParameter("@remark",vounch.remark),
										new SQLiteParameter("@payee_id",vounch.payee_id),
										new SQLiteParameter("@tags",vounch.tags),
										new SQLiteParameter("@deleted",vounch.delete),
										new SQLiteParameter("@ver",vounch.ver),
                                        new SQLiteParameter("@updated",vounch.updated),
                                        new SQLiteParameter("@deleted","0"),
                                        new SQLiteParameter("@pic",vounch.pic),
                                        new SQLiteParameter("@biz_type",vounch.biz_type),
                                        new SQLiteParameter("@data_id",vounch.data_id)
									  };
			}
			else
			{
                // Row exists: localUpdate true marks a user edit with updated="1" so Upload pushes
                // it; false is used when applying a server copy and clears the flag instead.
                if (localUpdate)
                {
                    vounch.updated = "1";
                    // The local-edit update leaves ver, create_time and data_id untouched, so the
                    // server version stays known until UpdateVer replaces it.
                    sql = @"update 
                            vouchers
                        set
                        action_type=@action_type,trade_time=@trade_time,activity=@activity,
                                 update_time=@update_time,remark=@remark,payee_id=@payee_id,tags=@tags,deleted=@deleted,updated=@updated,pic=@pic,biz_type=@biz_type
                        where voucher_id=@voucher_id and tenant_id=@tenant_id and book_id =@book_id";
                    paras = new SQLiteParameter[]{
									   new SQLiteParameter("@voucher_id",vounch.voucher_id),
                                       new SQLiteParameter("@tenant_id", vounch.tenant_id),
                                       new SQLiteParameter("@book_id", vounch.book_id),
										new SQLiteParameter("@action_type",vounch.action_type),
										new SQLiteParameter("@trade_time",vounch.trade_time),
										new SQLiteParameter("@activity",vounch.activity),
										new SQLiteParameter("@update_time",vounch.update_time),
										new SQLiteParameter("@remark",vounch.remark),
										new SQLiteParameter("@payee_id",vounch.payee_id),
										new SQLiteParameter("@tags",vounch.tags),
                                        new SQLiteParameter("@updated",vounch.updated),
                                        new SQLiteParameter("@deleted","0"),
                                        new SQLiteParameter("@pic",vounch.pic),
                                        new SQLiteParameter("@biz_type",vounch.biz_type)
									  };
                }
                else
                {
                    // The server-copy update also writes ver, which lets the next Upload compare
                    // local and remote versions.
                    vounch.updated = "0";
                    // Both update paths bind deleted to the literal "0", so saving an existing
                    // voucher revives it if it had been soft-deleted.
                    sql = @"update 
                            vouchers
                        set
                        action_type=@action_type,trade_time=@trade_time,activity=@activity,ver=@ver,
                                 update_time=@update_time,remark=@remark,payee_id=@payee_id,tags=@tags,deleted=@deleted,updated=@updated,pic=@pic,biz_type=@biz_type
                        where voucher_id=@voucher_id and tenant_id=@tenant_id and book_id =@book_id";
                    paras = new SQLiteParameter[]{
									   new SQLiteParameter("@voucher_id",vounch.voucher_id),
                                       new SQLiteParameter("@tenant_id", vounch.tenant_id),
                                       new SQLiteParameter("@book_id", vounch.book_id),
										new SQLiteParameter("@action_type",vounch.action_type),
										new SQLiteParameter("@trade_time",vounch.trade_time),
										new SQLiteParameter("@activity",vounch.activity),
										new SQLiteParameter("@update_time",vounch.update_time),
										new SQLiteParameter("@remark",vounch.remark),
										new SQLiteParameter("@payee_id",vounch.payee_id),
										new SQLiteParameter("@tags",vounch.tags),
										new SQLiteParameter("@ver",vounch.ver),
                                        new SQLiteParameter("@updated",vounch.updated),
                                        new SQLiteParameter("@deleted","0"),
                                        new SQLiteParameter("@pic",vounch.pic),
                                        new SQLiteParameter("@biz_type",vounch.biz_type)
									  };
                }
                
			}
			// Runs whichever statement was chosen above with its own parameter set.
			SQLiteDBHelper.ExecuteNonQuery(sql, paras);
		}

        /// <summary>
        /// 删除凭证
        /// </summary>
        /// <param name="voucher_id"></param>
        public void Delete(string voucher_id)
        {
            // Soft delete for a user action: updated=1 makes Upload push the voucher as an edit,
            // carrying deleted=1 to the server through ConvertXml. The filter is on voucher_id
            // alone, not tenant or book.
            string sql = "update vouchers set deleted=1 ,updated=1 where voucher_id=@voucher_id";
            SQLiteParameter[] paras = { new SQLiteParameter("@voucher_id", voucher_id) };

            // All three statements run in one transaction, so the voucher, its entries and its tag
            // links change together.
            try
            {
                SQLiteDBHelper.BeginTrans();
                SQLiteDBHelper.ExecuteNonQuery(sql, paras);

                // The same parameter array is reused; all three statements bind only @voucher_id.
                sql = "update entrys set deleted=1 where voucher_id=@voucher_id";
                SQLiteDBHelper.ExecuteNonQuery(sql, paras);

                // Tag links are removed outright rather than flagged.
                sql = "delete from voucher_tags where voucher_id=@voucher_id";
                SQLiteDBHelper.ExecuteNonQuery(sql, paras);

                SQLiteDBHelper.CommitTrans();
            }
            catch
            {
                // On any failure the three statements are rolled back and the exception is not
                // rethrown, so the caller returns normally with nothing changed.
                SQLiteDBHelper.RollbackTrans();
            }
        }


        /// <summary>
        /// 删除凭证
        /// </summary>
        /// <param name="voucher_id"></param>
        public void DeleteNoUpdate(string voucher_id)
        {
            // Same soft delete as Delete, but the updated flag is left alone, so Upload does not
            // push the change back. It opens no transaction of its own and runs in whatever
            // transaction the caller holds.
            string sql = "update vouchers set deleted=1 where voucher_id=@voucher_id";
            SQLiteParameter[] paras = { new SQLiteParameter("@voucher_id", voucher_id) };
           
                SQLiteDBHelper.ExecuteNonQuery(sql, paras);

                sql = "update entrys set deleted=1 where voucher_id=@voucher_id";
                SQLiteDBHelper.ExecuteNonQuery(sql, paras);

                sql = "delete from voucher_tags where voucher_id=@voucher_id";
                SQLiteDBHelper.ExecuteNonQuery(sql, paras);
        }

        /// <summary>
        /// 根据dataID 把本地的删除
        /// </summary>
        /// <param name="vouchers_id"></param>
        public void DeleteLocalFromRemote(string vouchers_id)
        {
            // Turns "12, 15" into the placeholder list "@data_id0,@data_id1" bound to "12" and
            // "15"; each id is trimmed, and none is spliced into the SQL text itself.
            List<SQLiteParameter> paraList = new List<SQLiteParameter>();
            StringBuilder names = new StringBuilder();
            if (!string.IsNullOrEmpty(vouchers_id))
            {
                string[] ids = vouchers_id.Split(',');
                for (int i = 0; i < ids.Length; i++)
                {
                    if (names.Length > 0)
                    {
                        names.Append(",");
                    }
                    // The numeric suffix keeps parameter names unique for any number of ids.
                    names.Append("@data_id" + i);
                    paraList.Add(new SQLiteParameter("@data_id" + i, ids[i].Trim()));
                }
            }
            string inList = names.ToString();
            // With an empty input no parameters are bound and the IN list stays empty.
            SQLiteParameter[] paras = paraList.Count > 0 ? paraList.ToArray() : null;

            // Matches on data_id, the server's id, because the list comes from
            // GetRemoteDeleteVouchers; rows already deleted are left alone.
            string sql = "update vouchers set deleted=1 where deleted = 0 and data_id in(" + inList + ")";

            SQLiteDBHelper.ExecuteNonQuery(sql, paras);

            // Entries are found through a subselect on vouchers by data_id; that subselect ignores
            // the voucher's deleted flag, so running after the voucher update still finds them.
            sql = "update entrys set deleted=1 where deleted = 0 and  voucher_id IN(select voucher_id from vouchers where data_id in(" + inList + "))";
            SQLiteDBHelper.ExecuteNonQuery(sql, paras);

            // Tag links of the matched vouchers are removed outright.
            sql = "delete from voucher_tags where voucher_id IN(select voucher_id from vouchers where data_id in(" + inList + "))";
            SQLiteDBHelper.ExecuteNonQuery(sql, paras);
        }
		#endregion

		#region UpdateDataId
		/// <summary>
		/// 更新服务端返回的新增DataId
		/// </summary>
		/// <param name="v"></param>
		private void UpdateDataId(Model.Vounch v)
		{
            // Records the server id on the local voucher row, matched by local voucher_id; Upload
            // calls it after adding a voucher and after pulling one down.
            string sql = @"UPDATE vouchers SET data_id=@data_id WHERE  voucher_id=@voucher_id";
			SQLiteParameter[] paras = {
									   new SQLiteParameter("@voucher_id",v.voucher_id),
									   new SQLiteParameter("@data_id",v.data_id),
								   };
			SQLiteDBHelper.ExecuteNonQuery(sql, paras);
		}
		#endregion

		#region UpdateVer
		/// <summary>
		/// 更新服务端返回的版本号
		/// </summary>
		/// <param name="v"></param>
		private void UpdateVer(Model.Vounch v)
		{
			// Matched by data_id, not voucher_id, so it still hits the right row after Upload has
			// swapped the in-memory voucher_id for the server id. Clearing updated marks the edit
			// as pushed.
			string sql = @"UPDATE vouchers SET updated='0',ver=@ver WHERE  data_id=@data_id";
			SQLiteParameter[] paras = {
									   new SQLiteParameter("@ver",v.ver),
									   new SQLiteParameter("@data_id",v.data_id),
								   };
			SQLiteDBHelper.ExecuteNonQuery(sql, paras);
		}
		#endregion

		#region Get
		/// <summary>
		/// 根据VoucherId获取凭证对象
		/// </summary>
		/// <param name="voucher_id">主键</param>
		/// <returns>凭证对象</returns>
		public Model.Vounch Get(int voucher_id,int tenant_id,int book_id)
		{
            // Loads one voucher with its entries; returns null when no row matches the id, tenant
            // and book.
            string sql = "SELECT * FROM vouchers where voucher_id=@voucher_id and tenant_id=@tenant_id and book_id=@book_id";
			SQLiteParameter[] paras = {
									  new SQLiteParameter("@voucher_id",voucher_id),
                                      new SQLiteParameter("@tenant_id",tenant_id),
                                      new SQLiteParameter("@book_id",book_id)
								  };
			DataTable table = SQLiteDBHelper.ExecuteDataTable(sql, paras);
			Model.Vounch vounch = null;
			if (table.Rows.Count > 0)
			{
				DataRow row = table.Rows[0];
				vounch = new Model.Vounch();
				vounch.voucher_id = voucher_id;
				vounch.tenant_id = tenant_id;
				vounch.book_id = book_id;
				vounch.action_type = row["action_type"].ToString();
				vounch.trade_time = Convert.ToDateTime(row["trade_time"]);
				vounch.activity = row["activity"].ToString();
				vounch.create_time = Convert.ToDateTime(row["create_time"]);
				vounch.update_time = Convert.ToDateTime(row["update_time"]);
				vounch.remark = row["remark"].ToString();
				vounch.payee_id = Convert.ToInt32(row["payee_id"]);
				vounch.tags = row["tags"].ToString();
				// tagNames is split before the leading ';' is stripped, so ";food;trip" yields
				// tagNames {"", "food", "trip"} while tags becomes "food;trip".
				vounch.tagNames = vounch.tags.Split(';');
				if (vounch.tags.Length > 0)
				{
					if (vounch.tags[0] == ';')
					{
						vounch.tags = vounch.tags.Substring(1);
					}
				}
				vounch.ver = row["ver"].ToString();
				vounch.updated = row["updated"].ToString();
                vounch.pic = row["pic"].ToString();
                vounch.biz_type = row["biz_type"].ToString();
                // A null data_id, meaning the voucher was never matched to the server, reads as 0.
                vounch.data_id = row["data_id"] == DBNull.Value ? 0 : Convert.ToInt32(row["data_id"]);
				// The entry query reuses the voucher's parameter array, whose three names match
				// this statement too; entries come back ordered by entry_no.
				sql = "SELECT * FROM entrys where voucher_id=@voucher_id and tenant_id=@tenant_id and book_id=@book_id order by entry_no";
				DataTable table1 = SQLiteDBHelper.ExecuteDataTable(sql, paras);
				for (int i = 0; i < table1.Rows.Count; i++)
				{
					DataRow row1 = table1.Rows[i];
					Model.Entry entry = new Model.Entry();
					entry.entry_id = Convert.ToInt32(row1["entry_id"]);
					entry.tenant_id = tenant_id;
					entry.book_id = book_id;
					entry.voucher_id = voucher_id;
					entry.sign = row1["sign"].ToString();
					entry.drcr = row1["drcr"].ToString();
					entry.subject_id = Convert.ToInt32(row1["subject_id"]);
					entry.mate_subject_id = Convert.ToInt32(row1["mate_subject_id"]);
					entry.showable = Convert.ToInt32(row1["showable"]);
					entry.entry_no = row1["entry_no"].ToString();
					entry.create_time = Convert.ToDateTime(row1["create_time"]);
					entry.trade_time = Convert.ToDateTime(row1["trade_time"]);
					entry.update_time = Convert.ToDateTime(row1["update_time"]);
					// Both input_amount and amount are read back; the SaveOne methods set amount
					// equal to input_amount.
					entry.input_amount = Convert.ToDouble(row1["input_amount"]);
					entry.entry_type = row1["entry_type"].ToString();
					entry.currency_id = row1["currency_id"].ToString();
					entry.deleted = row1["deleted"].ToString();
					entry.paid_status = row1["paid_status"].ToString();
                    entry.data_id = Convert.ToInt32(row1["data_id"]);
                    entry.amount = Convert.ToDouble(row1["amount"]);

					vounch.entrys.Add(entry);
				}
			}

			return vounch;
		}
		#endregion

		#region 获取远程所有用户的凭证 用于上传使用
		/// <summary>
		/// Downloads every voucher of the book from the server, page by page, into a Hashtable
		/// keyed by the server's voucher id, each value carrying its parsed entries.
		/// </summary>
		public Hashtable GetRemoteAllVounchers(Model.User user,Model.Book book)
		{
			Entry entry = new Entry();
			API_C service = new API_C();
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(user.AppAuthXmlString);
			XmlNode appAuthNode = doc.SelectSingleNode("//appAuth");
			XmlNode bookNode = doc.CreateElement("bookId");
			bookNode.InnerText = book.book_id.ToString();
			appAuthNode.AppendChild(bookNode);
			//加入BookID 返回记录
			Hashtable hash = new Hashtable();

			// The request XML is captured before doc is reused for responses, so every page
			// request sends the same auth and bookId.
			string xmldata = doc.OuterXml;
			//获取总页数目录
			int pageCount = qryVoucherCount(user, book);
			if (pageCount > 0)
			{
				for (int i = 1; i <= pageCount; i++)
				{
					string xmlResult = service.qryVouchers(xmldata, i);
					doc.LoadXml(xmlResult);
					// Each tally element holds one voucher element and its entry elements.
					XmlNodeList tallys = doc.SelectNodes("//tally");
					for (int j = 0; j < tallys.Count; j++)
					{
						XmlNode voucherNode = tallys[j].SelectSingleNode("voucher");
						// The voucher id parsed here is the server's id, so the hashtable key is a
						// server id, not a local one.
						Model.Vounch v = ConvertObject(voucherNode);
						XmlNodeList entrys = tallys[j].SelectNodes("entry");
						ArrayList al = new ArrayList();
						for (int k = 0; k < entrys.Count; k++)
						{
							// Entries are parsed by Entry.ConvertObject, the entry counterpart of
							// ConvertObject.
							Model.Entry e = entry.ConvertObject(entrys[k]);
							al.Add(e);
						}
						v.entrys = al;
						// Hashtable.Add throws if the same voucher id appears twice across pages.
						hash.Add(v.voucher_id, v);
					}
				}
			}
			return hash;
		}
		#endregion

		#region 获取本地所有的凭证 用于上传使用
		/// <summary>
		/// Loads every local voucher of the book, deleted ones included, with its entries ordered
		/// by entry_id; returns null when there are none. HasDirectoryDel is set when any entry or
		/// its mate refers to a deleted subject.
		/// </summary>
		public Model.Vounch[] GetAll(Model.User user,Model.Book book)
		{
            // Deleted subject ids are loaded once into a set keyed by their text form, so each
            // entry check below is a hash lookup instead of a query.
            string sql = @"Select subject_id from subjects where deleted=1";
            DataTable deletedSubjectTable = SQLiteDBHelper.ExecuteDataTable(sql, null);

            Hashtable deletedHash = new Hashtable();
            for (int i = 0; i < deletedSubjectTable.Rows.Count; i++)
            {
                deletedHash.Add(deletedSubjectTable.Rows[i]["subject_id"].ToString(), true);
            }


			sql = "SELECT * FROM vouchers where tenant_id=@tenant_id and book_id=@book_id";
			SQLiteParameter[] paras = {
                                          new SQLiteParameter("@tenant_id",user.TenantId),
                                          new SQLiteParameter("@book_id",book.book_id)
			                          };
			Model.Vounch[] result = null;
			DataTable table = SQLiteDBHelper.ExecuteDataTable(sql, paras);
			if (table.Rows.Count > 0)
			{
				result = new Model.Vounch[table.Rows.Count];
				for (int i = 0; i < table.Rows.Count; i++)
				{
					DataRow row = table.Rows[i];
					Model.Vounch v = new Model.Vounch();
					v.voucher_id = Convert.ToInt32(row["voucher_id"]);
                    v.tenant_id = user.TenantId;
                    v.book_id = book.book_id;
					v.action_type = row["action_type"].ToString();
					v.trade_time = Convert.ToDateTime(row["trade_time"]);
					v.activity = row["activity"].ToString();
					v.create_time = Convert.ToDateTime(row["create_time"]);
					v.update_time = Convert.ToDateTime(row["update_time"]);
					v.remark = row["remark"].ToString();
					v.payee_id = Convert.ToInt32(row["payee_id"]);
					v.tags = row["tags"].ToString();
					v.ver = row["ver"].ToString();
					v.updated = row["updated"].ToString();
                    v.pic = row["pic"].ToString();
                    v.biz_type = row["biz_type"].ToString();
                    v.delete = Convert.ToInt32(row["deleted"]);
                    v.data_id = row["data_id"] == DBNull.Value ? 0 : Convert.ToInt32(row["data_id"]);

					// Ordering by entry_id fixes the entry positions that Upload pairs with the
					// server's entry0, entry1 … response nodes.
					sql = "SELECT * FROM entrys where voucher_id=@voucher_id and tenant_id=@tenant_id and book_id=@book_id order by entry_id";
					paras = new SQLiteParameter[]{
					                             new SQLiteParameter("@voucher_id",v.voucher_id),
					                             new SQLiteParameter("@tenant_id",user.TenantId),
					                             new SQLiteParameter("@book_id",book.book_id)
					                         };
					DataTable table1 = SQLiteDBHelper.ExecuteDataTable(sql, paras);
					for (int j = 0; j < table1.Rows.Count; j++)
					{
						DataRow row1 = table1.Rows[j];
						Model.Entry entry = new Model.Entry();
						entry.entry_id = Convert.ToInt32(row1["entry_id"]);
                        entry.tenant_id = user.TenantId;
                        entry.book_id = book.book_id;
                        entry.voucher_id = v.voucher_id;
						entry.sign = row1["sign"].ToString();
						entry.drcr = row1["drcr"].ToString();
						entry.subject_id = Convert.ToInt32(row1["subject_id"]);

                        // Keys are compared as strings, so the integer subject id is converted the
                        // same way the set was filled.
                        if (deletedHash.ContainsKey(entry.subject_id.ToString()))
                        {
                            v.HasDirectoryDel = true;//该科目被删除
                        }


                        entry.mate_subject_id = Convert.ToInt32(row1["mate_subject_id"]);
                       
                        if (deletedHash.ContainsKey(entry.mate_subject_id.ToString()))
                        {
                            v.HasDirectoryDel = true;//该科目被删除
                        }

						entry.showable = Convert.ToInt32(row1["showable"]);
                        
						entry.entry_no = row1["entry_no"].ToString();
						entry.create_time = Convert.ToDateTime(row1["create_time"]);
						entry.trade_time = Convert.ToDateTime(row1["trade_time"]);
						entry.update_time = Convert.ToDateTime(row1["update_time"]);
						entry.input_amount = Convert.ToDouble(row1["input_amount"]);
						entry.entry_type = row1["entry_type"].ToString();
						entry.currency_id = row1["currency_id"].ToString();
						entry.deleted = row1["deleted"].ToString();
						entry.paid_status = row1["paid_status"].ToString();
                        entry.data_id = Convert.ToInt32(row1["data_id"]);
                        entry.amount = Convert.ToDouble(row1["amount"]);
						v.entrys.Add(entry);
					}
					// Each array slot lines up with a voucher row; the array length equals the row
					// count.
					result[i] = v;
				}
			}
			return result;
		}
		#endregion
        #region 获取本地所有的有DataID 的凭证 用于历史删除
        /// <summary>
        /// Same loading as GetAll but only for vouchers that have a data_id, returned in a
        /// Hashtable keyed by data_id so Upload can look local copies up by server id.
        /// </summary>
        public Hashtable GetLocalHasDataIDHash(Model.User user, Model.Book book)
        {
            string sql = @"Select subject_id from subjects where deleted=1";
            DataTable deletedSubjectTable = SQLiteDBHelper.ExecuteDataTable(sql, null);

            Hashtable deletedHash = new Hashtable();
            Hashtable hash = new Hashtable();
            for (int i = 0; i < deletedSubjectTable.Rows.Count; i++)
            {
                deletedHash.Add(deletedSubjectTable.Rows[i]["subject_id"].ToString(), true);
            }


            // data_id is not null selects vouchers already matched to the server; deleted ones
            // stay included, so a locally deleted voucher still counts as present during download.
            sql = "SELECT * FROM vouchers where tenant_id=@tenant_id and book_id=@book_id and data_id is not null";
            SQLiteParameter[] paras = {
                                          new SQLiteParameter("@tenant_id",user.TenantId),
                                          new SQLiteParameter("@book_id",book.book_id)
			                          };
            
            DataTable table = SQLiteDBHelper.ExecuteDataTable(sql, paras);
            if (table.Rows.Count > 0)
            {
                
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    DataRow row = table.Rows[i];
                    Model.Vounch v = new Model.Vounch();
                    v.voucher_id = Convert.ToInt32(row["voucher_id"]);
                    v.tenant_id = user.TenantId;
                    v.book_id = book.book_id;
                    v.action_type = row["action_type"].ToString();
                    v.trade_time = Convert.ToDateTime(row["trade_time"]);
                    v.activity = row["activity"].ToString();
                    v.create_time = Convert.ToDateTime(row["create_time"]);
                    v.update_time = Convert.ToDateTime(row["update_time"]);
                    v.remark = row["remark"].ToString();
                    v.payee_id = Convert.ToInt32(row["payee_id"]);
                    v.tags = row["tags"].ToString();
                    v.ver = row["ver"].ToString();
                    v.updated = row["updated"].ToString();
                    v.pic = row["pic"].ToString();
                    v.biz_type = row["biz_type"].ToString();
                    v.delete = Convert.ToInt32(row["deleted"]);
                    v.data_id = row["data_id"] == DBNull.Value ? 0 : Convert.ToInt32(row["data_id"]);

                    sql = "SELECT * FROM entrys where voucher_id=@voucher_id and tenant_id=@tenant_id and book_id=@book_id order by entry_id";
                    paras = new SQLiteParameter[]{
					                             new SQLiteParameter("@voucher_id",v.voucher_id),
					                             new SQLiteParameter("@tenant_id",user.TenantId),
					                             new SQLiteParameter("@book_id",book.book_id)
					                         };
                    DataTable table1 = SQLiteDBHelper.ExecuteDataTable(sql, paras);
                    for (int j = 0; j < table1.Rows.Count; j++)
                    {
                        DataRow row1 = table1.Rows[j];
                        Model.Entry entry = new Model.Entry();
                        entry.entry_id = Convert.ToInt32(row1["entry_id"]);
                        entry.tenant_id = user.TenantId;
                        entry.book_id = book.book_id;
                        entry.voucher_id = v.voucher_id;
                        entry.sign = row1["sign"].ToString();
                        entry.drcr = row1["drcr"].ToString();
                        entry.subject_id = Convert.ToInt32(row1["subject_id"]);

                        if (deletedHash.ContainsKey(entry.subject_id.ToString()))
                        {
                            v.HasDirectoryDel = true;//该科目被删除
                        }


                        entry.mate_subject_id = Convert.ToInt32(row1["mate_subject_id"]);

                        if (deletedHash.ContainsKey(entry.mate_subject_id.ToString()))
                        {
                            v.HasDirectoryDel = true;//该科目被删除
                        }

                        entry.showable = Convert.ToInt32(row1["showable"]);
                        
                        entry.entry_no = row1["entry_no"].ToString();
                        entry.create_time = Convert.ToDateTime(row1["create_time"]);
                        entry.trade_time = Convert.ToDateTime(row1["trade_time"]);
                        entry.update_time = Convert.ToDateTime(row1["update_time"]);
                        entry.input_amount = Convert.ToDouble(row1["input_amount"]);
                        entry.entry_type = row1["entry_type"].ToString();
                        entry.currency_id = row1["currency_id"].ToString();
                        entry.deleted = row1["deleted"].ToString();
                        entry.paid_status = row1["paid_status"].ToString();
                        entry.data_id = Convert.ToInt32(row1["data_id"]);
                        entry.amount = Convert.ToDouble(row1["amount"]);
                        v.entrys.Add(entry);
                    }
                    // Keyed by the integer data_id; Hashtable.Add throws if two local rows share a
                    // data_id.
                    hash.Add(v.data_id, v);
                    
                }
            }
            return hash;
        }
        #endregion
		#region 上传
		/// <summary>
		/// Full sync for one book in five committed phases: classify local vouchers, push new ones,
		/// push edited ones, pull remote vouchers that are missing or have another ver, then apply
		/// remote deletions. The order matters because the pull compares versions that the push
		/// phases have just updated.
		/// </summary>
		public void Upload(Model.User user, Model.Book book)
		{
			API_C service = new API_C();
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(user.AppAuthXmlString);
			XmlNode appAuthNode = doc.SelectSingleNode("//appAuth");
			XmlNode bookNode = doc.CreateElement("bookId");
			bookNode.InnerText = book.book_id.ToString();
			appAuthNode.AppendChild(bookNode);
			//加入BookID 返回记录
			string appAuthXmlString = doc.OuterXml;

			Entry entry = new Entry();
			SQLiteDBHelper.BeginTrans();
			Model.Vounch[] vounches = GetAll(user, book);

		   ArrayList alAdd =new ArrayList();
		   ArrayList alEdit =new ArrayList();
			if (vounches != null)
			{
				for (int i = 0; i < vounches.Length; i++)
				{
					// data_id 0 means the server has never seen the voucher, so it goes to the add
					// list regardless of its updated flag.
					if (vounches[i].data_id == 0)
					{
						alAdd.Add(vounches[i]);
					}
					else if (vounches[i].data_id != 0 &&  vounches[i].updated == "1")//修改
					{
                        alEdit.Add(vounches[i]);
					}
				}
			}
			SQLiteDBHelper.CommitTrans();

			// Phase two: each new voucher is sent alone as a tally of its voucher node, without
			// voucherId, followed by its entry nodes.
			SQLiteDBHelper.BeginTrans();
			if (vounches != null)
			{
                for (int i = 0; i < alAdd.Count; i++)
                {
                    string xmlVouchers = string.Empty;
                    Model.Vounch v = (Model.Vounch)alAdd[i];
                    XmlNode voucherNode = ConvertXml(v, false);
                    xmlVouchers += voucherNode.OuterXml;
                    for (int j = 0; j < v.entrys.Count; j++)
                    {
                        Model.Entry e = (Model.Entry)v.entrys[j];
                        XmlNode entryNode = entry.ConvertXml(e, false);
                        xmlVouchers += entryNode.OuterXml;
                    }
                    xmlVouchers = "<tally>" + xmlVouchers + "</tally>";
                    // The server's answer carries the new voucher id and one id per entry.
                    string xmlResult = service.addVouchers(xmlVouchers, appAuthXmlString);
                    doc.LoadXml(xmlResult);
                    XmlNode dataIdNode = doc.SelectSingleNode("//voucherId");

                    // The server's voucher id becomes the local data_id, which later phases and
                    // GetLocalHasDataIDHash key on.
                    v.data_id = Convert.ToInt32(dataIdNode.InnerText);
                    for (int j = 0; j < v.entrys.Count; j++)
                    {
                        Model.Entry e = (Model.Entry)v.entrys[j];
                        // Response nodes entry0, entry1 … are matched by position to v.entrys,
                        // which GetAll ordered by entry_id.
                        XmlNode entryDataIdNode = doc.SelectSingleNode("//entry" + j.ToString());
                        e.data_id = Convert.ToInt32(entryDataIdNode.InnerText);
                        entry.UpdateDataId(e);
                    }
                    // Writes the data_id by local voucher_id; the in-memory voucher_id is still
                    // the local one here.
                    UpdateDataId(v);
                }
			}
			SQLiteDBHelper.CommitTrans();

			SQLiteDBHelper.BeginTrans();
			if (vounches != null)
			{
				for (int i = 0; i < alEdit.Count; i++)
				{
					string xmlVouchers = string.Empty;
                    Model.Vounch v = (Model.Vounch)alEdit[i];
					// For edits the server expects its own ids, so the voucher and entry ids are
					// replaced in memory by their data_ids before building the XML; nothing is
					// saved through these ids.
					v.voucher_id = v.data_id;
					XmlNode voucherNode = ConvertXml(v, true);
					xmlVouchers += voucherNode.OuterXml;
					for (int j = 0; j < v.entrys.Count; j++)
					{
						Model.Entry e = (Model.Entry)v.entrys[j];
						e.voucher_id = v.data_id;
						e.entry_id = e.data_id;
						XmlNode entryNode = entry.ConvertXml(e, true);
						xmlVouchers += entryNode.OuterXml;
					}
					xmlVouchers = "<tally>" + xmlVouchers + "</tally>";
					// The server returns the voucher's new ver, which UpdateVer stores while
					// clearing the updated flag.
					string xmlResult = service.updateVouchers(xmlVouchers, appAuthXmlString);
					doc.LoadXml(xmlResult);
					XmlNode verNode = doc.SelectSingleNode("//ver");
					v.ver = verNode.InnerText;
					UpdateVer(v);
				}
			}
			SQLiteDBHelper.CommitTrans();

			SQLiteDBHelper.BeginTrans();
			// Phase four: pull the whole remote book and index local copies by server id.
			Hashtable remoteVounchersHash = GetRemoteAllVounchers(user, book);

            Hashtable localHasDataIDHash = GetLocalHasDataIDHash(user, book);
			IDictionaryEnumerator ide = remoteVounchersHash.GetEnumerator();
			while (ide.MoveNext())
			{
				Model.Vounch v = (Model.Vounch)ide.Value;
                // The remote key is the server id, the local key is data_id, so a miss means the
                // voucher exists only on the server.
                if (!localHasDataIDHash.ContainsKey(v.voucher_id))
                {
                    // A new local copy keeps the server id in data_id and gets fresh local ids for
                    // itself and its entries; each entry's server id moves into its data_id first.
                    v.data_id = v.voucher_id;
                    v.voucher_id = SQLiteDBHelper.GetId(v.tableName);
                    for (int j = 0; j < v.entrys.Count; j++)
                    {
                        Model.Entry e = (Model.Entry)v.entrys[j];
                        e.data_id = e.entry_id;
                        e.voucher_id = v.voucher_id;
                        e.entry_id = SQLiteDBHelper.GetId(e.tableName);
                        entry.Save(e);
                    }
                    // With a freshly allocated id the existence check finds no row, so Save
                    // inserts with updated="0".
                    Save(v);
                    UpdateDataId(v);
                }
                else
                {
                    Model.Vounch localV = (Model.Vounch)localHasDataIDHash[v.voucher_id];
                    // Same ver means the local copy is current; pushed edits compare equal here
                    // when the server reports the ver it returned from updateVouchers.
                    if (!localV.ver.Equals(v.ver))
                    {
                        v.data_id = v.voucher_id;
                        v.voucher_id = localV.voucher_id;
                        // A changed remote version replaces the local entries wholesale: old
                        // entries are deleted, remote ones saved with fresh ids under the existing
                        // local voucher id.
                        entry.DeleteByVoucherId(user, book, localV.voucher_id);

                        for (int j = 0; j < v.entrys.Count; j++)
                        {
                            Model.Entry e = (Model.Entry)v.entrys[j];
                            e.data_id = e.entry_id;
                            e.voucher_id = v.voucher_id;
                            e.entry_id = SQLiteDBHelper.GetId(e.tableName);
                            entry.Save(e);
                        }
                        // localUpdate false writes the server's ver and clears updated, so this
                        // pulled change is not pushed back.
                        Save(v,false);
                        UpdateDataId(v);
                    }
                }
			}
			SQLiteDBHelper.CommitTrans();

			SQLiteDBHelper.BeginTrans();
			// Phase five: vouchers the server lists as deleted are soft-deleted locally by
			// data_id.
			string remoteDelString =   GetRemoteDeleteVouchers(user,book);
			DeleteLocalFromRemote(remoteDelString);
			SQLiteDBHelper.CommitTrans();
		}
		#endregion

		#region 获取服务器凭证页数
		/// <summary>
		/// 获取服务帐页数
		/// </summary>
		/// <param name="user">用户</param>
		/// <param name="book">帐套</param>
		/// <returns>页数</returns>
		public int qryVoucherCount(Model.User user, Model.Book book)
		{
			// Asks the server how many pages of vouchers the book has, sending the auth XML with a
			// bookId appended.
			API_C service = new API_C();
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(user.AppAuthXmlString);
			XmlNode appAuthNode = doc.SelectSingleNode("//appAuth");
			XmlNode bookNode = doc.CreateElement("bookId");
			bookNode.InnerText = book.book_id.ToString();
			appAuthNode.AppendChild(bookNode);
			//加入BookID 返回记录
			string xmldata = service.qryVoucherCount(doc.OuterXml);

			doc.LoadXml(xmldata);
			XmlNode pageCountNode = doc.SelectSingleNode("//pageCount");
			// Reads the first pageCount element anywhere in the response and converts its text to
			// an int.
			return Convert.ToInt32(pageCountNode.InnerText);
		}
		#endregion

		#region ToXml
		public XmlNode ConvertXml(Model.Vounch v,bool hasVoucherId)
		{
			// Each call builds the element in a new XmlDocument; callers only use its OuterXml, so
			// the owning document does not matter.
			XmlDocument doc = new XmlDocument();
			XmlNode voucherNode = doc.CreateElement("voucher");
            // voucherId is included only for edits, where Upload has already put the server id
            // into voucher_id; new vouchers are sent without it.
            if (hasVoucherId)
            {
                XmlNode voucherIdNode = doc.CreateElement("voucherId");
                voucherIdNode.InnerText = v.voucher_id.ToString();
                voucherNode.AppendChild(voucherIdNode);
            }
			XmlNode tenantIdNode = doc.CreateElement("tenantId");
			tenantIdNode.InnerText = v.tenant_id.ToString();
			voucherNode.AppendChild(tenantIdNode);

			XmlNode bookIdNode = doc.CreateElement("bookId");
			bookIdNode.InnerText = v.book_id.ToString();
			voucherNode.AppendChild(bookIdNode);

			XmlNode actionTypeNode = doc.CreateElement("actionType");
			actionTypeNode.InnerText = v.action_type.ToString();
			voucherNode.AppendChild(actionTypeNode);

			XmlNode tradeTimeNode = doc.CreateElement("tradeTime");
			// All three times are formatted with the pattern yyyy-MM-dd HH:mm:ss.
			tradeTimeNode.InnerText = v.trade_time.ToString("yyyy-MM-dd HH:mm:ss");
			voucherNode.AppendChild(tradeTimeNode);

			XmlNode activityNode = doc.CreateElement("activity");
			activityNode.InnerText = v.activity.ToString();
			voucherNode.AppendChild(activityNode);

			XmlNode createTimeNode = doc.CreateElement("createTime");
			createTimeNode.InnerText = v.create_time.ToString("yyyy-MM-dd HH:mm:ss");
			voucherNode.AppendChild(createTimeNode);

			XmlNode updateTimeNode = doc.CreateElement("updateTime");
			updateTimeNode.InnerText = v.update_time.ToString("yyyy-MM-dd HH:mm:ss");
			voucherNode.AppendChild(updateTimeNode);

			XmlNode remarkNode = doc.CreateElement("remark");
			remarkNode.InnerText = v.remark.ToString();
			voucherNode.AppendChild(remarkNode);

			XmlNode payeeIdNode = doc.CreateElement("payeeId");
			payeeIdNode.InnerText = v.payee_id.ToString();
			voucherNode.AppendChild(payeeIdNode);

			XmlNode tagsNode = doc.CreateElement("tags");
			tagsNode.InnerText = v.tags.ToString();
			voucherNode.AppendChild(tagsNode);

			// deleted carries the voucher's soft-delete state, so a voucher deleted through Delete
			// is pushed as an edit with this flag set.
			XmlNode deletedNode = doc.CreateElement("deleted");
			deletedNode.InnerText = v.delete.ToString();
			voucherNode.AppendChild(deletedNode);

			XmlNode verNode = doc.CreateElement("ver");
			verNode.InnerText = v.ver.ToString();
			voucherNode.AppendChild(verNode);

			XmlNode updatedNode = doc.CreateElement("updated");
			updatedNode.InnerText = v.updated.ToString();
			voucherNode.AppendChild(updatedNode);

            XmlNode picNode = doc.CreateElement("pic");
            picNode.InnerText = v.pic.ToString();
            voucherNode.AppendChild(picNode);

            // dataId is sent along with the other fields; for new vouchers it holds 0.
            XmlNode dataIdNode = doc.CreateElement("dataId");
            dataIdNode.InnerText = v.data_id.ToString();
            voucherNode.AppendChild(dataIdNode);

            XmlNode bizTypeNode = doc.CreateElement("bizType");
            bizTypeNode.InnerText = v.biz_type.ToString();
            voucherNode.AppendChild(bizTypeNode);

			return voucherNode;
		}

		public Model.Vounch ConvertObject(XmlNode node)
		{
			// Reads a voucher element from the server; every child is optional, and a missing one
			// leaves the Model.Vounch default. voucherId here is the server's id.
			XmlNode voucherIdNode = node.SelectSingleNode("voucherId");
			Model.Vounch v = new Model.Vounch();
			if (voucherIdNode != null)
			{
				v.voucher_id = Convert.ToInt32(voucherIdNode.InnerText);
			}
			XmlNode tenantIdNode = node.SelectSingleNode("tenantId");
			if (tenantIdNode != null)
			{
				v.tenant_id = Convert.ToInt32(tenantIdNode.InnerText);
			}
			XmlNode bookIdNode = node.SelectSingleNode("bookId");
			if (bookIdNode != null)
			{
				v.book_id = Convert.ToInt32(bookIdNode.InnerText);
			}
			XmlNode actionTypeNode = node.SelectSingleNode("actionType");
			if (actionTypeNode != null)
			{
				v.action_type = actionTypeNode.InnerText;
			}
			XmlNode tradeTimeNode = node.SelectSingleNode("tradeTime");
			if (tradeTimeNode != null)
			{
				v.trade_time = Convert.ToDateTime(tradeTimeNode.InnerText);
			}
            // amount and writerId are read here although ConvertXml does not write them.
            XmlNode amountNode = node.SelectSingleNode("amount");
            if (amountNode != null)
            {
                v.amount = Convert.ToDouble(amountNode.InnerText);
            }
			XmlNode activityNode = node.SelectSingleNode("activity");
			if (activityNode != null)
			{
				v.activity = activityNode.InnerText;
			}
			XmlNode writerIdNode = node.SelectSingleNode("writerId");
			if (writerIdNode != null)
			{
				v.writerId = writerIdNode.InnerText;
			}
			XmlNode createTimeNode = node.SelectSingleNode("createTime");
			if (createTimeNode != null)
			{
				v.create_time = Convert.ToDateTime(createTimeNode.InnerText);
			}
			XmlNode updateTimeNode = node.SelectSingleNode("updateTime");
			if (updateTimeNode != null)
			{
				v.update_time = Convert.ToDateTime(updateTimeNode.InnerText);
			}
			XmlNode remarkNode = node.SelectSingleNode("remark");
			if (remarkNode != null)
			{
				v.remark = remarkNode.InnerText;
			}
			XmlNode payeeIdNode = node.SelectSingleNode("payeeId");
			if (payeeIdNode != null)
			{
				v.payee_id = Convert.ToInt32(payeeIdNode.InnerText);
			}
			XmlNode tagsNode = node.SelectSingleNode("tags");
			if (tagsNode != null)
			{
				v.tags = tagsNode.InnerText;
			}
			XmlNode deletedNode = node.SelectSingleNode("deleted");
			if (deletedNode != null)
			{
				v.delete = Convert.ToInt32(deletedNode.InnerText);
			}
			XmlNode verNode = node.SelectSingleNode("ver");
			if (verNode != null)
			{
				v.ver = verNode.InnerText;
			}
			XmlNode picNode = node.SelectSingleNode("pic");
			if (picNode != null)
			{
				v.pic = picNode.InnerText;
			}
            XmlNode biz_typeNode = node.SelectSingleNode("bizType");
            if (biz_typeNode != null)
            {
                v.biz_type = biz_typeNode.InnerText;
            }
			// updated and dataId are not read, so a downloaded voucher gets its flag from Save and
			// its data_id from Upload.
			return v;
		}
		#endregion

		
	}
}
