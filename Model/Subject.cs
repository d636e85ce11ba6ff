/*
 * Record for one subject: its columns are public fields, plus an optional linked Account object.
 * Most flag strings default to "0", the other strings to string.Empty and the two dates to
 * DateTime.MinValue.
 */
using System;

namespace Model
{
    public class Subject
    {
        public int subject_id = 0;

        public int tenant_id = 0;

        public int book_id = 0;

        public int pid = 0;

        public string subject_name = string.Empty;

        public string subject_code = string.Empty;

        public string rank = "0";

        public int subject_cate = 0;

        public int drcr = 0;

        public string invisible = "0";

        public int sort = 0;

        public string stick = "0";

        public string is_default = "0";

        public DateTime create_time = DateTime.MinValue;

        public DateTime update_time = DateTime.MinValue;

        public string remark = string.Empty;

        public string is_account = "0";

        public int currency_id = 0;

        public string deleted = "0";

        public int ver = 0;

        public string pic = string.Empty;

        public string favorite = string.Empty;

        public int data_id = 0;

        public int co_subject_id = 0;

        public string account_type = string.Empty;

        /// <summary>
        /// account starts null, so callers must check it before reading through it. co_subject_id
        /// and account_type here are separate fields and are not copied from or to the Account
        /// members of the same names.
        /// </summary>
        public Account account = null;



        /// <summary>
        /// Like Account, these properties share storage with the public subject_name and subject_id
        /// fields.
        /// </summary>
        public string Subject_name
        {
            get { return subject_name; }
            set { subject_name = value; }
        }

        public int Subject_id
        {
            get { return subject_id; }
            set { subject_id = value; }
        }
    }
}
