/*
 * Shared table of codes, nearly all strings of digits, plus the database path and display text.
 * Every member is public static but neither const nor readonly, so any code can reassign one at
 * runtime and every reader then sees the new value. Because the codes are strings, "01" and "1"
 * are different values, and comparisons must use the exact text. Related groups use separate
 * prefixes (ACTION_, BIZ_, ACT_, SUBJECTCODE_, CATEGORY_), and several groups reuse the same
 * digits.
 */
namespace Model
{
    public static class Const
    {
        /// <summary>
        /// Absolute path to the local SQLite database in the program's folder, so it does not
        /// depend on the working directory.
        /// </summary>
        public static string SQLDBPath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "renravio.sqlite");

        public static string VERSION = "V6.0";

        public static string TITLE = "财客家庭版";

        public static string KEYWORDS = "帐客网-记账-记账网-网上记账-网络记账-网络账本-在线账本-在线记账";

        public static string DESC = "财客在线账客网是一个免费的网络记账工具，曾经在央视2财富故事会节目及新华网等各大媒体中专题报导过.在财客在线账客网您随时随地可以记账，帮助您弄清楚您的钱到底花在了哪儿？它还提供了数据导出功能，不怕数据丢失。";

        /// <summary>
        /// LOGIN is a path that starts with "/", so it has to be joined to a host before it forms a
        /// full address.
        /// </summary>
        public static string LOGIN = "/login.jsp";

        //用户权限
        public static int USER_INIT = 1;

        /// <summary>
        /// The role levels are ints from 1 to 4, as are the POSITIVE/MINUS pair below, unlike the
        /// string codes in the rest of this class.
        /// </summary>
        public static int USER_PASSER = 2;

        public static int USER_SYS = 3;

        public static int USER_DEMO = 4;

        /// <summary>
        /// POSITIVE and MINUS are +1 and -1, so multiplying an amount by one of them keeps or flips
        /// its sign. For example, 50 * MINUS gives -50.
        /// </summary>
        public static int POSITIVE = 1;

        public static int MINUS = -1;


        /**
         * 记账方向
         */
        public static string DEPOSIT = "0";

        public static string PAYMENT = "1";

        /**
         * 分录方向
         */
        public static string DEBIT = "0";

        /// <summary>
        /// DEBIT and CREDIT reuse the same "0" and "1" as DEPOSIT and PAYMENT, so a stored "1" only
        /// has meaning together with the field it was read from.
        /// </summary>
        public static string CREDIT = "1";

        /**
         * 账户类型
         */
        public static string ACCOUNT_CASH = "0";

        /// <summary>
        /// The account type codes are not contiguous: there is no "2" and no "11". They cannot
        /// serve as positions in an array of types.
        /// </summary>
        public static string ACCOUNT_SAVING = "1";

        public static string ACCOUNT_CARD = "3";

        public static string ACCOUNT_ASSET = "4";

        public static string ACCOUNT_CREDIT = "5";

        public static string ACCOUNT_RECEIVABLE = "6";

        public static string ACCOUNT_PAYABLE = "7";

        public static string ACCOUNT_STOCK = "8";

        public static string ACCOUNT_FUND = "9";

        public static string ACCOUNT_INVESTMENT = "10";

        public static string ACCOUNT_ONLINE_PAY = "12";

        public static string ACCOUNT_RECEIPT_ADVANCE = "13";

        public static string ACCOUNT_PAY_ADVANCE = "14";

        public static string ACCOUNT_AMORTIZE = "15";


        /**
         * 业务类型
         */
        public static string ACTION_OPEN = "0";

        /// <summary>
        /// The ACTION_ codes up to "7" carry the same values as the ACT_ codes further down, so a
        /// code in that range reads the same under either set.
        /// </summary>
        public static string ACTION_INCOME = "1";

        public static string ACTION_EXPENSE = "2";

        public static string ACTION_TRANSFER = "3";

        public static string ACTION_BORROW = "4";

        public static string ACTION_LEND = "5";

        public static string ACTION_RECEIPT = "6";

        public static string ACTION_PAYMENT = "7";

        public static string ACTION_RECEIVABLE = "8";

        public static string ACTION_PAYABLE = "9";

        public static string ACTION_SPECIAL = "10";

        public static string ACTION_BUY_ASSERT = "14";

        public static string ACTION_ASSERT_REALIZE = "15";

        /// <summary>
        /// The values here are not in numeric order: "12" and "13" come after "14" and "15". Look a
        /// code up by its value, not by its position in the list.
        /// </summary>
        public static string ACTION_BADDEBT = "12";

        public static string ACTION_BADLOAN = "13"; // 呆账

        public static string ACTION_EXCHANGE = "16"; // 钱币兑换

        public static string ACTION_AMORTIZE = "17"; // 摊销

        public static string ACTION_STOCKBUY = "21";

        public static string ACTION_STOCKSELL = "22";

        public static string ACTION_STOCKSHARE = "23";

        public static string ACTION_FUNDBUY = "41";

        public static string ACTION_FUNDSELL = "42";

        public static string ACTION_FUNDBONUS = "43";

        public static string ACTION_RECEIPT_BATCH = "14";

        public static string ACTION_PAYMENT_BATCH = "15";

        //调账
        public static string ACTION_ADJUST = "11";

        /**
         * 业务类别
         */
        public static string BIZ_OPEN_ACCOUNT = "10";

        // 收入：工资，奖金
        public static string BIZ_INCOME = "11";

        /// <summary>
        /// Two-digit BIZ_ codes share a tens digit within each group: 11–15 income side, 20–23
        /// expense side, 30–34 transfers, then 40–43, 50, 60, 70–71, 80–81 and 90–92. Stock and
        /// fund cases use three digits starting with 10 and 20. Because these are strings, a prefix
        /// test such as StartsWith("10") matches both "10" and "101"–"105".
        /// </summary>
        public static string BIZ_INCOME_ARREAR = "12";

        public static string BIZ_ASSERT_UP = "13";

        public static string BIZ_BONUS = "14";

        // 呆账回收
        public static string BIZ_BADDEBT_INCOME = "15";

        // 支出：餐饮，话费
        public static string BIZ_EXPENSE = "20";

        public static string BIZ_EXPENSE_ARREAR = "21";

        public static string BIZ_ASSERT_DOWN = "22";

        public static string BIZ_BADDEBT_EXPENSE = "23";

        public static string BIZ_TRANSFER = "30";

        public static string BIZ_WITHDRAW = "31";

        public static string BIZ_DEPOSIT = "32";

        public static string BIZ_RECHARGE = "33";

        public static string BIZ_PAY_CREDIT = "34";

        public static string BIZ_LEND = "40";

        public static string BIZ_REIMBURSE = "41";

        public static string BIZ_REIMBURSE_EXPENSE = "42";

        public static string BIZ_PAY_DEPOSIT = "43";

        public static string BIZ_BORROW = "50";

        // 币币兑换: 币币兑换
        public static string BIZ_EXCHANGE = "60";

        // 付款、收款: 付款、收款
        public static string BIZ_PAYMENT = "70";

        public static string BIZ_RECEIPT = "71";

        // 预收/预付：收预收款、付预付款
        public static string BIZ_RECEIVE_ADVANCE = "80";

        public static string BIZ_PAY_ADVANCE = "81";

        // 摊销：摊销
        public static string BIZ_AMORTIZE = "90";

        // 买入固定资产：买入
        public static string BIZ_BUY_ASSERT = "91";

        // 固定资产处置：处置
        public static string BIZ_ASSERT_REALIZATION = "92";

        // 买入股票：手续费，登记费等
        public static string BIZ_BUY_STOCK = "101";

        // 卖出股票：手续费，佣金等
        public static string BIZ_SELL_STOCK = "102";

        // 分红股票：红利个税，分红所得
        public static string BIZ_SHARE_STOCK = "104";

        public static string BIZ_GIVE_STOCK = "105";

        // 买入基金：申购费，登记费等 交易费用:佣金、过户费
        public static string BIZ_BUY_FUND = "201";

        // 卖出基金：赎回费，登记费等
        public static string BIZ_SELL_FUND = "202";

        // 拆分合并：拆分
        public static string BIZ_SPLIT_FUND = "203";

        // 分红基金：红利再投资，分红
        public static string BIZ_BONUS_INVEST_FUND = "204";

        //业务类型标准化

        public static string ACT_OPEN = "0";

        /// <summary>
        /// ACT_ reuses the ACTION_ numbers 0–7, 21, 22, 41 and 42. It adds 61–63 and 71–73 for the
        /// purchase and sales cases, which no ACTION_ value uses.
        /// </summary>
        public static string ACT_INCOME = "1";

        public static string ACT_EXPENSE = "2";

        public static string ACT_TRANSFER = "3";

        public static string ACT_BORROW = "4";

        public static string ACT_LEND = "5";

        public static string ACT_RECEIPT = "6";

        public static string ACT_PAYMENT = "7";

        public static string ACT_STOCKBUY = "21";

        public static string ACT_STOCKSELL = "22";

        public static string ACT_FUNDBUY = "41";

        public static string ACT_FUNDSELL = "42";

        public static string ACT_PURCHASE = "61";

        public static string ACT_PURCHASE_RETURN = "62";

        public static string ACT_OTHERIN = "63";

        public static string ACT_SALES = "71";

        public static string ACT_SALES_RETURN = "72";

        public static string ACT_OTHEROUT = "73";

        // 科目代码
        public static string SUBJECTCODE_INCOME_OTHER = "3006";

        /// <summary>
        /// The leading digit of each subject code equals the CATEGORY_ value that fits its name.
        /// For example, 3006 starts with "3", which is CATEGORY_INCOME; 4006 with "4",
        /// CATEGORY_EXPENSE; 1112 with "1", CATEGORY_ASSET; and 2001 with "2", CATEGORY_LIABILITY.
        /// </summary>
        public static string SUBJECTCODE_EXPENSE_OTHER = "4006";

        public static string SUBJECTCODE_INTEREST_IN = "3005";

        public static string SUBJECTCODE_INTEREST_OUT = "4005";

        public static string SUBJECTCODE_INVEST_IN = "3007";

        public static string SUBJECTCODE_INVEST_OUT = "4007";

        public static string SUBJECTCODE_OPEN_IN = "3008";

        public static string SUBJECTCODE_OPEN_OUT = "4008";

        public static string SUBJECTCODE_RECEIVABLE = "1112";

        public static string SUBJECTCODE_LEND = "1902";

        public static string SUBJECTCODE_BORROW = "2001";

        public static string SUBJECTCODE_PAYABLE = "2202";

        public static string SUBJECTCODE_ALIPAY = "1011";// 支付宝

        public static string SUBJECTCODE_AMORTIZE = "1012";// 待摊费用

        public static string SUBJECTCODE_RECEIPT_ADVANCE = "2204";// 预收账款

        public static string SUBJECTCODE_PAY_ADVANCE = "1114";// 预付账款

        public static string CATEGORY_ASSET = "1";

        public static string CATEGORY_LIABILITY = "2";

        public static string CATEGORY_INCOME = "3";

        public static string CATEGORY_EXPENSE = "4";

        public static string MALE = "0";

        public static string FEMALE = "1";

        /// <summary>
        /// YES is "1" and NO is "0", the same strings the model classes use as defaults for flags
        /// such as Book.deleted and Subject.invisible.
        /// </summary>
        public static string YES = "1";

        public static string NO = "0";

        // 回帖状态; 0:论坛回帖,1:日志回帖,2:安nn,3:在线问答
        public static string REPLY_TOPIC = "0";

        public static string REPLY_DIARY = "1";

        public static string REPLY_ANNO = "2";

        public static string REPLY_FAQ = "3";

        // RENRAVIO 公共项目状态; 0:个人文件,1:我的公共文件,2:团队公共文件,3:匿名文件
        public static string PUBLIC_NO = "0";

        public static string PUBLIC_OUT = "1";

        public static string PUBLIC_IN = "2";

        public static string PUBLIC_ANON = "3";

        // 数据来源: 0: 系统录入, 1: 文件录入, 2: 手机录入
        public static string ENTER_SYSETEM = "0";

        /// <summary>
        /// Vounch.enter is an int, so comparing it with these string codes needs a conversion, for
        /// example int.Parse(ENTER_FILE) gives 1.
        /// </summary>
        public static string ENTER_FILE = "1";

        public static string ENTER_MOBILE = "2";
    }
}
