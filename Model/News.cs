/*
 * Record for the "newss" table. Its columns are properties over private backing fields, and each
 * property only reads or writes its field. Nothing is initialized, so content, title and scanned
 * start null, the ids start at 0 and create_time starts at DateTime.MinValue.
 */
using System;

namespace Model
{
    public class News
    {
        public String tableName = "newss";

        private int _news_id;
        public int news_id { get { return _news_id; } set { _news_id = value; } }

        private int _tenant_id;
        public int tenant_id { get { return _tenant_id; } set { _tenant_id = value; } }

        private String _content;
        public String content { get { return _content; } set { _content = value; } }

        private String _title;
        public String title { get { return _title; } set { _title = value; } }


        private DateTime _create_time;
        public DateTime create_time { get { return _create_time; } set { _create_time = value; } }

        /// <summary>
        /// scanned is stored as a string, not a bool.
        /// </summary>
        private String _scanned;
        public String scanned { get { return _scanned; } set { _scanned = value; } }

        private int _data_id;
        public int data_id { get { return _data_id; } set { _data_id = value; } }
    }
}
