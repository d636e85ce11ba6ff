/*
 * Record for the "vouchers" table. It mixes property-wrapped values (amount, writerId, enter) with
 * public column fields and an untyped entrys list. entrys is created empty for each instance, so
 * it is non-null unless reassigned, but its items are plain objects that need a cast when read.
 */
using System;
using System.Collections;

namespace Model
{
    public class Vounch
    {
        /// <summary>
        /// tagNames has no initializer and starts null, while tags starts as string.Empty. Nothing
        /// here keeps the two in step.
        /// </summary>
        public string[] tagNames;


        private double _amount;

        public double amount { get { return _amount; } set { _amount = value; } }

        private string _writerId;

        public string writerId { get { return _writerId; } set { _writerId = value; } }

        private int _enter;

        public int enter { get { return _enter; } set { _enter = value; } }

        public string tableName = "vouchers";

        public string primaryKey = "voucher_id";

        public int voucher_id = 0;

        public int tenant_id = 0;

        public int book_id = 0;

        public string action_type = string.Empty;

        public DateTime trade_time = DateTime.MinValue;

        public string activity = string.Empty;

        public DateTime create_time = DateTime.MinValue;

        public DateTime update_time = DateTime.MinValue;

        public string remark = string.Empty;

        public int payee_id = 0;

        public string tags = string.Empty;

        /// <summary>
        /// delete is an int, while the deleted flags in the other model classes are strings.
        /// </summary>
        public int delete = 0;

        public string ver = string.Empty;

        public string updated = "0";

        public string pic = string.Empty;

        public string biz_type = string.Empty;

        public int data_id = 0;

        public ArrayList entrys = new ArrayList();

        //是否存在删除的分录
        public bool HasDirectoryDel = false;
    }
}
