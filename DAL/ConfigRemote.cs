/*
 * Loads and saves the connection settings kept in the local SQLite remotes table. Get turns every
 * row into a Model.ConfigRemote, choosing its webType from the row id: 0 none, 1 http, 2 sockts5,
 * 3 ie. Set first clears the default flag on all rows and then marks one row as default, storing
 * address, port and credentials only for the http and sockts5 types.
 */
using System;
using Utility;
using System.Data;
using System.Data.SQLite;

namespace DAL
{
    public class ConfigRemote
    {
        /// <summary>
        /// 获取 所有配置
        /// </summary>
        /// <returns></returns>
        public Model.ConfigRemote[] Get()
        {
            // Rows are read in id order, so the returned array index follows that order.
            string strSQL = "SELECT * FROM remotes order by id";

            DataTable dt = SQLiteDBHelper.ExecuteDataTable(strSQL);

            // An empty table gives an empty array, not null.
            Model.ConfigRemote[] config_remote = new Model.ConfigRemote[dt.Rows.Count];

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                Model.ConfigRemote r = new Model.ConfigRemote();

                DataRow dr = dt.Rows[i];

                // The id decides the type; a row with any other id keeps the model's default type_
                // but still gets its id, text and default values below.
                if (dr["id"].ToString().Equals("0"))
                {
                    r.type_ = Model.webType.none;
                }
                if (dr["id"].ToString().Equals("1"))
                {
                    r.type_ = Model.webType.http;
                    // Only the two proxy types read connection fields, and a null column becomes
                    // an empty string, so these properties are never null for ids 1 and 2.
                    r.address = dr["address"] == DBNull.Value ? "" : dr["address"].ToString();
                    r.port = dr["port"]  == DBNull.Value ? "" : dr["port"].ToString();
                    r.userName = dr["username"] == DBNull.Value ? "" : dr["username"].ToString();
                    r.passWord = dr["password"] == DBNull.Value ? "" : dr["password"].ToString();
                }
                if (dr["id"].ToString().Equals("2"))
                {
                    r.type_ = Model.webType.sockts5;
                    r.address = dr["address"] == DBNull.Value ? "" : dr["address"].ToString();
                    r.port = dr["port"] == DBNull.Value ? "" : dr["port"].ToString();
                    r.userName = dr["username"] == DBNull.Value ? "" : dr["username"].ToString();
                    r.passWord = dr["password"] == DBNull.Value ? "" : dr["password"].ToString();
                }
                if (dr["id"].ToString().Equals("3"))
                {
                    r.type_ = Model.webType.ie;
                }
                // The id and default columns are converted with Convert.ToInt16, which throws if
                // either is null or outside the Int16 range.
                r.id = Convert.ToInt16( dr["id"]);
                r.text = dr["text"].ToString();
                r.is_default = Convert.ToInt16(dr["default"]);

                config_remote[i] = r;

            }

            return config_remote;

        }

        /// <summary>
        /// 设置默认值
        /// </summary>
        /// <param name="r"></param>
        public void Set(Model.ConfigRemote r)
        {
            // Clearing every row first ensures that at most one row is default once the matching
            // update below has run.
            string strSQL = "UPDATE remotes set[default]=0";
            SQLiteDBHelper.ExecuteNonQuery(strSQL);
            // Exactly one of the following branches runs, chosen by type_; if type_ matches none
            // of them, every row is left with default 0.
            if (r.type_ == Model.webType.none)
            {
                // r.id is written straight into the SQL text here, while the proxy branches pass
                // it as a parameter.
                string strSQLOP = string.Format("UPDATE remotes set [default] =1 where id={0}", r.id);
                SQLiteDBHelper.ExecuteNonQuery(strSQLOP);
            }
            if (r.type_ == Model.webType.http)
            {
                // For an http setting with id 1, row 1 gets the new address, port, username and
                // password and becomes the single default row.
                string strSQLOP = "UPDATE remotes set address=@address,port=@port,username=@username,password=@password,[default] =1 where id=@id";
                SQLiteParameter[] param = new SQLiteParameter[]{
                    new SQLiteParameter("@id", r.id),
                    new SQLiteParameter("@address", r.address),
                    new SQLiteParameter("@port", r.port),
                    new SQLiteParameter("@username", r.userName),
                    new SQLiteParameter("@password", r.passWord)
                };
                SQLiteDBHelper.ExecuteNonQuery(strSQLOP, param);
            }
            if (r.type_ == Model.webType.sockts5)
            {
                string strSQLOP = "UPDATE remotes set address=@address,port=@port,username=@username,password=@password,[default] =1 where id=@id";
                SQLiteParameter[] param = new SQLiteParameter[]{
                    new SQLiteParameter("@id", r.id),
                    new SQLiteParameter("@address", r.address),
                    new SQLiteParameter("@port", r.port),
                    new SQLiteParameter("@username", r.userName),
                    new SQLiteParameter("@password", r.passWord)
                };
                SQLiteDBHelper.ExecuteNonQuery(strSQLOP, param);
            }
            if (r.type_ == Model.webType.ie)
            {
                // The ie branch always targets row 3, whatever r.id holds.
                string strSQLOP = "UPDATE remotes set [default] =1 where id=3";
                SQLiteDBHelper.ExecuteNonQuery(strSQLOP);
            }
        }
    
        

    }
}
