using System;

namespace Model
{
    /// <summary>
    /// 用户。Properties rather than fields, because the login combo binds Name and Id.
    /// </summary>
    public class User
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int TenantId { get; set; }
        /// <summary>
        /// The MD5 of the password, as sent to the service and stored locally.
        /// </summary>
        public string Password { get; set; }
        public string Pic { get; set; }
        public string Nickname { get; set; }
        public int Pwd_length { get; set; }
        public DateTime LastLoginTime { get; set; }
        /// <summary>
        /// The service's login reply, sent back as appAuth on every later call.
        /// </summary>
        public string AppAuthXmlString { get; set; }
        public string Sign { get; set; }
    }
}
