/*
 * Record for one row of the "entrys" table, with tableName and primaryKey kept as instance fields
 * next to the column values. No column field has an initializer, so strings start null, numbers
 * start at 0 and dates start at DateTime.MinValue.
 */
using System;

namespace Model
{
    public class Entry
    {
        public string tableName="entrys";

        public string primaryKey = "entry_id";

        public int entry_id;

        public int tenant_id;

        public int book_id;

        public int voucher_id;

        public String sign;

        public  String drcr;

        public int subject_id;

        public int mate_subject_id;

        public int showable;

        public String entry_no;

        public DateTime create_time;

        public DateTime trade_time;

        public DateTime update_time;

        /// <summary>
        /// input_amount and amount are doubles, while Account.co_amount is a decimal, so moving
        /// values between them needs a conversion.
        /// </summary>
        public double input_amount;

        public String entry_type;

        public string currency_id;

        public string deleted;


        public string paid_status;

        public string rate;


        public int data_id;

        public double amount;

        public String writerId;

    }
}
