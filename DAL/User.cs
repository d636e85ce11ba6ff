/*
 * Handles user accounts, both locally in the SQLite users table and remotely through API_C. Login
 * matches a username and password against the local table, loads the full record with GetUserById
 * and records the login time. GetUsers lists local users with the most recent login first, and
 * Save replaces a row by deleting it and then inserting it again. LoginRemote builds a Model.User
 * from the XML returned by API_C.Login, and IsLocalUser checks a name against an array such as the
 * one GetUsers returns.
 */
using Model;
using System;
using System.Data;
using System.Data.SQLite;
using System.Xml;
using Utility;
using API_Cat_assistant;
namespace DAL
{
    public class User
    {
        /// <summary>
        /// 判断是否本地用户
        /// </summary>
        /// <param name="username"></param>
        /// <param name="users"></param>
        /// <returns></returns>
        public bool IsLocalUser(string username, Model.User[] users)
        {
            // A null or empty array gives false, so the null that GetUsers returns when there are
            // no rows can be passed in directly.
            if (users == null || users.Length == 0)
                return false;
            for (int i = 0; i < users.Length; i++)
            {
                Model.User user = users[i];
                // String == is an exact, case-sensitive ordinal comparison, and the loop returns
                // at the first matching name.
                if (user.Name == username)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// 根据用户编号返回一个用户
        /// </summary>
        /// <param name="userid"></param>
        /// <returns></returns>
        public Model.User GetUserById(string userid)
        { 
            string sql="SELECT * FROM users WHERE user_id=@user_id";
            SQLiteParameter[] param ={ new SQLiteParameter ("@user_id",userid) };
            Model.User user = new Model.User();
            SQLiteDataReader reader=null;
            try
            {
                 reader = SQLiteDBHelper.ExecuteReader(sql, param);
                // A NULL in user_id, tenant_id or pwd_length makes Convert.ToInt32 throw, while
                // NULL text columns become empty strings through DBNull.ToString().
                user.Id = Convert.ToInt32(reader["user_id"].ToString());
                user.Name = reader["username"].ToString();
                user.TenantId =Convert.ToInt32(reader["tenant_id"]);
                user.Password = reader["password"].ToString();
                user.Pic = reader["pic"].ToString();
                user.Nickname = reader["nickname"].ToString();
                user.Pwd_length = Convert.ToInt32(reader["pwd_length"]);
            }catch(Exception)
            {
                throw;
            }
            finally
            {
                // The finally block closes and disposes the reader whether reading succeeds or
                // throws; the catch above only rethrows.
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
            }
            return user;
 
        }

        /// <summary>
        /// 保存用户
        /// </summary>
        /// <param name="user"></param>
        public void Save(Model.User user)
        {
            // Replaces the row keyed by user_id and tenant_id with a delete followed by an insert.
            // The insert lists no pic column, so a pic stored in the deleted row is not carried
            // into the new one.
            string sql = "DELETE FROM USERS WHERE USER_ID=@user_id AND TENANT_ID=@tenant_id";
            SQLiteParameter[] deleteParam ={
                                new SQLiteParameter ("@user_id",user.Id),
                                  new SQLiteParameter ("@tenant_id",user.TenantId)
                              };
            SQLiteDBHelper.ExecuteNonQuery(sql, deleteParam);
             sql = "INSERT INTO USERS (user_id,tenant_id,username,password,pwd_length,nickname,last_login_time)\r\n                                    VALUES(@user_id,@tenant_id,@username,@password,@pwd_length,@nickname,@last_login_time)";
             SQLiteParameter[] param ={ 
                                new SQLiteParameter ("@user_id",user.Id),
                                  new SQLiteParameter ("@tenant_id",user.TenantId),
                                  new SQLiteParameter ("@username",user.Name), 
                                  new SQLiteParameter ("@password",user.Password),
                                  new SQLiteParameter ("@pwd_length",user.Pwd_length), 
                                  new SQLiteParameter ("@nickname",user.Nickname),
                                  new SQLiteParameter ("@last_login_time",user.LastLoginTime)
                              };
            SQLiteDBHelper.ExecuteNonQuery(sql, param);
        }

        /// <summary>
        /// 返回用户
        /// </summary>
        /// <returns></returns>
        public Model.User[] GetUsers()
        {
            // Because of the descending order, index 0 is the user who logged in most recently.
            // When there are no rows, the method returns null rather than an empty array.
            string sql="SELECT * FROM USERS ORDER BY LAST_LOGIN_TIME DESC";
           DataTable table= SQLiteDBHelper.ExecuteDataTable(sql, null);
           if (table.Rows.Count==0) {
                return null;
           }
           else
           {
                Model.User[]users=new Model.User[table.Rows.Count];
                for(int i=0;i<table.Rows.Count;i++)
                {
                    DataRow dr = table.Rows[i];
                    Model.User user=new Model.User();
                    // Column conversions follow the same NULL rules as GetUserById.
                    user.Id=Convert.ToInt32(dr["user_id"].ToString());
                    user.TenantId=Convert.ToInt32(dr["tenant_id"]);
                    user.Name= dr["username"].ToString();
                    user.Password=dr["password"].ToString();
                    user.Pic=dr["pic"].ToString();
                    user.Nickname = dr["nickname"].ToString();
                    user.Pwd_length = Convert.ToInt32(dr["pwd_length"]);
                    users[i] = user;
                }
                return users;
           }
        }

        public Model.User Login(string username, string password)
        {
            // Both username and password must equal the stored values exactly. A null result is
            // treated as no match and leads to a null return.
            string sql="SELECT user_id FROM users WHERE username=@username AND password=@password";
            SQLiteParameter[] loginParam ={
                    new SQLiteParameter ("@username",username),
                  new SQLiteParameter ("@password",password)
                };
            object obj= SQLiteDBHelper.ExecuteScalar(sql, loginParam);
            Model.User user=null;
            if (null!=obj)
            {
                // The user is loaded before LAST_LOGIN_TIME is updated, so the returned object
                // does not carry the new login time.
                user = GetUserById(obj.ToString());
                SQLiteParameter[] param ={ 
                    new SQLiteParameter ("@LAST_LOGIN_TIME",DateTime.Now),
                  new SQLiteParameter ("@USER_ID",user.Id)
                };
                // The update is keyed by user_id alone, without tenant_id.
                sql = "UPDATE users SET LAST_LOGIN_TIME=@LAST_LOGIN_TIME WHERE user_id=@USER_ID";
                SQLiteDBHelper.ExecuteNonQuery(sql, param);
            }
            return user;
            

        }
        /// <summary>
        /// 远程登录猫账
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public Model.User LoginRemote(string username, string password)
        {
            Model.User user = new Model.User();
            user.Name = username;
            // Fields are filled from the arguments before the remote call; a null password throws
            // here, before anything is sent.
            user.Pwd_length = password.Length;
            user.Password = password;
            user.Nickname = username;
            try
            {
                //1、远程验证
                API_Cat_assistant.API_C api_c =new API_Cat_assistant.API_C();
                // AppAuthXmlString keeps the raw response. sign, tenantId and userId are found
                // anywhere in it through //. A missing node throws NullReferenceException,
                // non-numeric text throws FormatException, and either one reaches the caller.
                string xmlstr =api_c.Login(user.Name, user.Password);
                user.LastLoginTime = DateTime.Now;
                user.AppAuthXmlString = xmlstr;
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(xmlstr);
                XmlNode node = xmldoc.SelectSingleNode("//sign");
                user.Sign = node.InnerText;
                XmlNode node2 = xmldoc.SelectSingleNode("//tenantId");
                user.TenantId = Convert.ToInt32(node2.InnerText);
                XmlNode node3 = xmldoc.SelectSingleNode("//userId");
                user.Id = Convert.ToInt32(node3.InnerText);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            
            return user;
        }
        /// <summary>
        /// 用户注册远程接口
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="phoneNo"></param>
        /// <param name="email"></param>
        /// <returns></returns>
        public Model.User RegUser(string username, string password, string phoneNo, string email)
        {
            // Passes email before phoneNo to API_C.RegUser. The method returns null whatever the
            // call does, and any exception from the call reaches the caller.
            API_C api_c = new API_C();
            api_c.RegUser(username, password, email, phoneNo);
            return null;
        }
    }
}
