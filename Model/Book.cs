/*
 * Plain record for one book. The flag-like strings deleted and updated, and data_id, start as "0",
 * while is_def is an int.
 */
using System;

namespace Model
{
    public class Book
    {
        public int book_id = 0;

        public int tenant_id = 0;

        public string book_name = string.Empty;

        public int currencyid = 0;

        public DateTime create_time;

        public DateTime last_time;

        public string remark = string.Empty;

        public string ver = string.Empty;

        public string data_id = "0";

        public int is_def = 0;

        public string deleted = "0";

        public string updated = "0";
    }
}
