/*
 * Record for one payee, with its columns as public fields. All string fields start as string.Empty
 * except is_default, which starts as "0", so an unset deleted or favorite is empty rather than
 * "0".
 */
using System;

namespace Model
{
    public class Payee
    {
        public int payee_id = 0;

        public int tenant_id = 0;

        public string payee_name = string.Empty;

        public int book_id = 0;

        public int ver = 0;

        public string deleted = string.Empty;

        public string updated = string.Empty;

        public string email = string.Empty;

        public string mobile = string.Empty;

        public string im = string.Empty;

        public string remark = string.Empty;

        public int data_id = 0;

        public string group_code = string.Empty;

        public string favorite = string.Empty;

        public string is_default = "0";
        /// <summary>
        /// Payee_name and Payee_id read and write the same storage as the public payee_name and
        /// payee_id fields, so either form reaches one value.
        /// </summary>
        public String Payee_name
        {
            get { return payee_name; }
            set { payee_name = value; }
        }

        public int Payee_id
        {
            get { return payee_id; }
            set { payee_id = value; }
        }
    }
}
