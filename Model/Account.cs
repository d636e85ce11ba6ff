/*
 * Plain record for one account: public fields carry the column values, and two properties expose
 * subject_name and subject_id. String fields start as string.Empty, and the two dates start at
 * DateTime.MinValue.
 */
using System;

namespace Model
{
    public class Account
    {
        public int account_id = 0;

        public int tenant_id = 0;

        public int subject_id = 0;

        public int book_id = 0;

        public string account_type = string.Empty;

        public string is_cashflow = string.Empty;

        public string is_pay = string.Empty;

        public string account_no = string.Empty;

        public string org_name = string.Empty;

        public int co_subject_id = 0;

        public decimal co_amount = 0;

        public string co_day1 = string.Empty;

        public string co_day2 = string.Empty;

        public DateTime createtime;

        public DateTime co_date;

        /// <summary>
        /// Unlike the other strings, subject_name has no initializer and stays null until set. The
        /// Subject_name and Subject_id properties below read and write the same storage as these
        /// public fields.
        /// </summary>
        public string subject_name;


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
