/*
 * Record for the "tags" table, with tableName and primaryKey as instance fields next to the
 * property-wrapped columns. Each property reads and writes only its own private backing field.
 */
using System;

namespace Model
{
    public class Tag
    {
        public String tableName="tags";

        public String primaryKey = "tag_id";

        private int _tag_id;
        public int tag_id { get { return _tag_id; } set { _tag_id = value; } }

        private int _tenant_id;
        public int tenant_id { get { return _tenant_id; } set { _tenant_id = value; } }

        private String _tag_name;
        public String tag_name { get { return _tag_name; } set { _tag_name = value; } }

        private int _book_id;
        public int book_id { get { return _book_id; } set { _book_id = value; } }

        /// <summary>
        /// invisible, deleted, updated and favorite have no initializer, so a new Tag holds null in
        /// them, not the "0" default that Subject uses. A test such as invisible == "0" stays false
        /// until a value is assigned.
        /// </summary>
        private String _invisible;
        public String invisible { get { return _invisible; } set { _invisible = value; } }

        private String _deleted;
        public String deleted { get { return _deleted; } set { _deleted = value; } }

        private String _updated;
        public String updated { get { return _updated; } set { _updated = value; } }

        private String _tag_type;
        public String tag_type { get { return _tag_type; } set { _tag_type = value; } }

        /// <summary>
        /// ver is an int here, while Book.ver and Vounch.ver are strings.
        /// </summary>
        private int _ver;
        public int ver { get { return _ver; } set { _ver = value; } }

        private String _favorite;
        public String favorite { get { return _favorite; } set { _favorite = value; } }

        private int _data_id;
        public int data_id { get { return _data_id; } set { _data_id = value; } }

    }
}
