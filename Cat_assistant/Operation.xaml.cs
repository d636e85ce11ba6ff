/*
 * Runs the window where one user enters and maintains bookkeeping vouchers for one book. Each of
 * seven entry tabs in tabControl2 fills its combo boxes from DAL.Subject and from the shared
 * payees and tags lists. An XXCheck method validates the form, and an XXSave method builds a
 * Model.Vounch with two or three Model.Entry objects and writes it inside an SQLiteDBHelper
 * transaction. The second tab of tabControl1 lists saved vouchers as hand-built Grid rows whose
 * hover links edit, copy or delete a voucher through ClickEditVoucher and DAL.Vounch. While
 * EditVoucher is set, the next save reuses the stored voucher and entry ids. During that time
 * setControlEnable keeps the list tab and the other entry tabs disabled until a successful save or
 * buttonCancel_Click resets the form.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DAL;
using Xceed.Wpf.Toolkit;
using System.Collections;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Cat_assistant
{
    /// <summary>
    /// Operation.xaml 的交互逻辑
    /// </summary>
    public partial class Operation : Window
    {
        /// <summary>
        /// user and book scope every DAL query in this window, and each save copies user.TenantId
        /// and book.book_id into the voucher it builds; both are set once in the constructor.
        /// </summary>
        private Model.User user = null;
        private Model.Book book = null;
        /// <summary>
        /// The voucher currently being edited; only ClickEditVoucher with isEdit true sets it.
        /// While non-null, each XXSave copies its voucher_id and the entry_id of entrys[0] and
        /// entrys[1], plus entrys[2] for three-entry vouchers, into the objects it builds. A
        /// successful save or buttonCancel_Click sets it back to null.
        /// </summary>
        private Model.Vounch EditVoucher = null;
        private DAL.Account DALAccount = new Account();
        /// <summary>
        /// tags and payees are loaded only in the constructor and given as ItemsSource to the tag
        /// and payee combo boxes of all seven entry tabs, so every tab shows the same two lists for
        /// the life of the window.
        /// </summary>
        public Model.Tag[] tags = null;
        public ArrayList payees = null;
        /// <summary>
        /// Stores user and book before InitializeComponent, then loads the payee and tag lists for
        /// them. Any exception in these steps is shown in the msg dialog with its stack trace and
        /// construction still completes, so a list whose load failed stays null.
        /// </summary>
        public Operation(Model.User user, Model.Book book)
        {
            try
            {

                this.user = user;
                this.book = book;
                InitializeComponent();
                payees = new DAL.Payee().GetLocalPayeesByUserBook(user, book);
                tags = new DAL.Tag().GetLocalAllTags(user, book);

            }
            catch (Exception ee)
            {
                msg(ee.Message + ee.StackTrace);
            }

        }
        /// <summary>
        /// Hides the window instead of closing it, so the instance, its loaded lists and any form
        /// contents survive and the same window can be shown again.
        /// </summary>
        private void hyperlinkClose_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Minimises the window, the same effect as button1_Click.
        /// </summary>
        private void hyperlinkMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// Lets the user move the borderless window by dragging anywhere on it; DragMove needs the
        /// left button to be down, which holds inside this handler.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// 初始化支出界面
        /// </summary>
        private void initZC()
        {
            //账户
            Model.Subject[] subjects = new DAL.Subject().GetSubjectType(user, book, null, "1", "1", null);
            // The account list uses the same GetSubjectType filter arguments as the account combo
            // of every other tab. SelectedValuePath makes SelectedValue the Subject_id that ZCSave
            // converts into entry1's subject_id, and index 0 preselects the first account.
            ZCcomboBoxAccount.ItemsSource = subjects;
            ZCcomboBoxAccount.SelectedValuePath = "Subject_id";
            ZCcomboBoxAccount.DisplayMemberPath = "Subject_name";
            ZCcomboBoxAccount.SelectedIndex = 0;

            //费用科目
            Model.Subject[] subject_types = new DAL.Subject().GetSubjectType(user, book, "4", "0", null, null);
            // The category list comes from a differently filtered GetSubjectType call; its
            // Subject_id becomes entry2's subject_id in ZCSave, and the first category is
            // preselected.
            ZCcomboBoxSubjectType.ItemsSource = subject_types;
            ZCcomboBoxSubjectType.SelectedValuePath = "Subject_id";
            ZCcomboBoxSubjectType.DisplayMemberPath = "Subject_name";
            ZCcomboBoxSubjectType.SelectedIndex = 0;

            //人员
            ZCcomboBoxPayee.ItemsSource = payees;
            // The payee starts empty. ZCSave turns a null SelectedValue into payee_id 0 through
            // Convert.ToInt32, and ZCCheck demands a payee only for receivable, payable or
            // amortize accounts.
            ZCcomboBoxPayee.SelectedValuePath = "Payee_id";
            ZCcomboBoxPayee.DisplayMemberPath = "Payee_name";
            ZCcomboBoxPayee.SelectedValue = null;

            //时间
            ZCDatetimePickerTradeTime.Value = DateTime.Now;

            //名称
            ZCtextBoxActi.Text = "支出";

            // ZCSave stores ZCcomboBoxTag.Text as the voucher's tag string, so Text is cleared
            // together with the selection to avoid carrying tags over to a new entry.
            ZCcomboBoxTag.ItemsSource = tags;
            ZCcomboBoxTag.DisplayMemberPath = "tag_name";
            ZCcomboBoxTag.SelectedValue = null;
            ZCcomboBoxTag.Text = "";
            //图片
            imgPicExpese.Source = null;
            // imgPic_SourceUpdated hides the Border around the picture once Source is null, so no
            // frame from an earlier picture stays visible on the fresh form.
            imgPic_SourceUpdated(imgPicExpese);

            // 金额
            ZCtextBoxAmount.Text = string.Empty;


            // 备注
            ZCtextBoxRemark.Text = string.Empty;

            imgPicExpese.Source = null;
            imgPic_SourceUpdated(imgPicExpese);
        }
        /// <summary>
        /// 初始化收入界面
        /// </summary>
        private void initSR()
        {
            //账户
            Model.Subject[] subjects = new DAL.Subject().GetSubjectType(user, book, null, "1", "1", null);
            // Same account list and filter as the other tabs. The income categories below come
            // from a GetSubjectType call whose first filter argument differs from the one the ZC
            // category list uses.
            SRcomboBoxAccount.ItemsSource = subjects;
            SRcomboBoxAccount.SelectedValuePath = "Subject_id";
            SRcomboBoxAccount.DisplayMemberPath = "Subject_name";
            SRcomboBoxAccount.SelectedIndex = 0;

            //收入类别
            Model.Subject[] subject_types = new DAL.Subject().GetSubjectType(user, book, "3", "0", null, null);
            SRcomboBoxSubjectType.ItemsSource = subject_types;
            SRcomboBoxSubjectType.SelectedValuePath = "Subject_id";
            SRcomboBoxSubjectType.DisplayMemberPath = "Subject_name";
            SRcomboBoxSubjectType.SelectedIndex = 0;

            //人员
            SRcomboBoxPayee.ItemsSource = payees;
            SRcomboBoxPayee.SelectedValuePath = "Payee_id";
            SRcomboBoxPayee.DisplayMemberPath = "Payee_name";
            SRcomboBoxPayee.SelectedValue = null;

            //时间
            SRDatetimePickerTradeTime.Value = DateTime.Now;

            //名称
            SRtextBoxActi.Text = "收入";

            //标签
            SRCheckComboBoxTag.ItemsSource = tags;
            // SRSave reads SRCheckComboBoxTag.Text as the tag string, so Text is reset along with
            // SelectedValue.
            SRCheckComboBoxTag.DisplayMemberPath = "tag_name";
            SRCheckComboBoxTag.SelectedValue = null;
            SRCheckComboBoxTag.Text = "";

            //图片
            imgPicIncome.Source = null;
            imgPic_SourceUpdated(imgPicIncome);

            // 金额
            SRtextBoxAmount.Text = string.Empty;

            // 备注
            SRtextBoxRemark.Text = string.Empty;


            //图片
            imgPicIncome.Source = null;
            imgPic_SourceUpdated(imgPicIncome);
        }
        /// <summary>
        /// 初始化转账界面
        /// </summary>
        private void initZZ()
        {
            //账户
            Model.Subject[] subjects = new DAL.Subject().GetSubjectType(user, book, null, "1", "1", null);
            // The source and target combos share one subjects array and both start at index 0, so
            // a fresh transfer form has the same account selected on both sides. ZZCheck refuses
            // to save that until the user changes one of them.
            ZZcomboBoxAccount.ItemsSource = subjects;
            ZZcomboBoxAccount.SelectedValuePath = "Subject_id";
            ZZcomboBoxAccount.DisplayMemberPath = "Subject_name";
            ZZcomboBoxAccount.SelectedIndex = 0;
            ZZcomboBoxAccountTo.ItemsSource = subjects;
            ZZcomboBoxAccountTo.SelectedValuePath = "Subject_id";
            ZZcomboBoxAccountTo.DisplayMemberPath = "Subject_name";
            ZZcomboBoxAccountTo.SelectedIndex = 0;


            //人员
            ZZcomboBoxPayee.ItemsSource = payees;
            ZZcomboBoxPayee.SelectedValuePath = "Payee_id";
            ZZcomboBoxPayee.DisplayMemberPath = "Payee_name";
            ZZcomboBoxPayee.SelectedValue = null;

            //时间
            ZZDatetimePickerTradeTime.Value = DateTime.Now;

            //名称
            ZZtextBoxActi.Text = "转账";

            //标签
            ZZCheckComboBoxTag.ItemsSource = tags;
            ZZCheckComboBoxTag.DisplayMemberPath = "tag_name";
            ZZCheckComboBoxTag.SelectedValue = null;
            ZZCheckComboBoxTag.Text = "";

            // 金额
            ZZtextBoxAmount.Text = string.Empty;


            // 备注
            ZZtextBoxRemark.Text = string.Empty;
        }
        /// <summary>
        /// 初始化借出界面
        /// </summary>
        private void initJC()
        {
            //账户
            Model.Subject[] subjects = new DAL.Subject().GetSubjectType(user, book, null, "1", "1", null);
            // Source account list, with the same filter and first-item preselection as the other
            // tabs.
            JCcomboBoxAccount.ItemsSource = subjects;
            JCcomboBoxAccount.SelectedValuePath = "Subject_id";
            JCcomboBoxAccount.DisplayMemberPath = "Subject_name";
            JCcomboBoxAccount.SelectedIndex = 0;
            //人员
            JCcomboBoxPayee.ItemsSource = payees;
            JCcomboBoxPayee.SelectedValuePath = "Payee_id";
            JCcomboBoxPayee.DisplayMemberPath = "Payee_name";
            JCcomboBoxPayee.SelectedValue = null;

            //时间
            JCDatetimePickerTradeTime.Value = DateTime.Now;

            // Only receivable accounts are listed here. When there is exactly one, it is selected
            // and the picker and label are hidden.
            Model.Subject[] subjects4 = new DAL.Subject().GetSubjectType(user, book, "1", "1", null, Model.Const.ACCOUNT_RECEIVABLE);
            // With several receivable accounts nothing is preselected, so JCCheck asks the user to
            // choose one. With none, item5_GotFocus offers a page where one can be added. JCSave
            // reads the choice as entry2's subject_id.
            JCComboBoxAccountTo.ItemsSource = subjects4;
            JCComboBoxAccountTo.SelectedValuePath = "Subject_id";
            JCComboBoxAccountTo.DisplayMemberPath = "Subject_name";
            if (subjects4 != null && subjects4.Length == 1)
            {
                JCComboBoxAccountTo.SelectedIndex = 0;
                JCComboBoxAccountTo.Visibility = System.Windows.Visibility.Hidden;
                JCLabelAccountTo.Visibility = System.Windows.Visibility.Hidden;
            }
            //标签
            JCCheckComboBoxTag.ItemsSource = tags;
            JCCheckComboBoxTag.DisplayMemberPath = "tag_name";
            JCCheckComboBoxTag.SelectedValue = null;
            JCCheckComboBoxTag.Text = "";
            // 金额
            JCtextBoxAmount.Text = string.Empty;


            // 备注
            JCtextBoxRemark.Text = string.Empty;
        }
        /// <summary>
        /// 初始化借入界面
        /// </summary>
        private void initJR()
        {
            //账户
            Model.Subject[] subjects = new DAL.Subject().GetSubjectType(user, book, null, "1", "1", null);
            // Fund account list for the borrow form, with the same filter and preselection as the
            // other tabs.
            JRcomboBoxAccount.ItemsSource = subjects;
            JRcomboBoxAccount.SelectedValuePath = "Subject_id";
            JRcomboBoxAccount.DisplayMemberPath = "Subject_name";
            JRcomboBoxAccount.SelectedIndex = 0;

            //人员
            JRcomboBoxPayee.ItemsSource = payees;
            JRcomboBoxPayee.SelectedValuePath = "Payee_id";
            JRcomboBoxPayee.DisplayMemberPath = "Payee_name";
            JRcomboBoxPayee.SelectedValue = null;

            //时间
            JRDatetimePickerTradeTime.Value = DateTime.Now;

            // Only payable accounts are listed here. When there is exactly one, it is selected
            // and the picker and label are hidden.
            Model.Subject[] subjects3 = new DAL.Subject().GetSubjectType(user, book, "2", "1", null, Model.Const.ACCOUNT_PAYABLE);
            // JRSave reads the chosen payable account as entry2's subject_id. With several
            // accounts nothing is preselected and JRCheck asks for a choice. With none,
            // item4_GotFocus offers a page where one can be added.
            JRComboBoxAccountTo.ItemsSource = subjects3;
            JRComboBoxAccountTo.SelectedValuePath = "Subject_id";
            JRComboBoxAccountTo.DisplayMemberPath = "Subject_name";
            if (subjects3 != null && subjects3.Length == 1)
            {
                JRComboBoxAccountTo.SelectedIndex = 0;
                JRComboBoxAccountTo.Visibility = System.Windows.Visibility.Hidden;
                JRLabelAccountTo.Visibility = System.Windows.Visibility.Hidden;
            }
            //标签
            JRCheckComboBoxTag.ItemsSource = tags;
            JRCheckComboBoxTag.DisplayMemberPath = "tag_name";
            JRCheckComboBoxTag.SelectedValue = null;
            JRCheckComboBoxTag.Text = "";
            // 金额
            JRtextBoxAmount.Text = string.Empty;


            // 备注
            JRtextBoxRemark.Text = string.Empty;
        }
        /// <summary>
        /// 初始化收钱界面
        /// </summary>
        private void initSQ()
        {
            //账户
            Model.Subject[] subjects = new DAL.Subject().GetSubjectType(user, book, null, "1", "1", null);
            // Fund account list for this form; its Subject_id becomes entry1's subject_id in
            // SQSave.
            SQcomboBoxAccount.ItemsSource = subjects;
            SQcomboBoxAccount.SelectedValuePath = "Subject_id";
            SQcomboBoxAccount.DisplayMemberPath = "Subject_name";
            SQcomboBoxAccount.SelectedIndex = 0;

            //人员
            SQcomboBoxPayee.ItemsSource = payees;
            SQcomboBoxPayee.SelectedValuePath = "Payee_id";
            SQcomboBoxPayee.DisplayMemberPath = "Payee_name";
            SQcomboBoxPayee.SelectedValue = null;

            //时间
            SQDatetimePickerTradeTime.Value = DateTime.Now;

            // Unlike initJC, index 0 is selected whatever the count, and the picker and its label
            // are hidden only when there is exactly one account. The selection made here drives
            // the preselection and locking of SQcomboBoxLXLB just below.
            Model.Subject[] subjects5 = new DAL.Subject().GetSubjectType(user, book, "1", "1", null, Model.Const.ACCOUNT_RECEIVABLE);
            SQComboBoxAccountTo.ItemsSource = subjects5;
            SQComboBoxAccountTo.SelectedValuePath = "Subject_id";
            SQComboBoxAccountTo.DisplayMemberPath = "Subject_name";
            SQComboBoxAccountTo.SelectedIndex = 0;
            if (subjects5 != null && subjects5.Length == 1)
            {
                SQComboBoxAccountTo.Visibility = System.Windows.Visibility.Hidden;
                SQLabelAccountTo.Visibility = System.Windows.Visibility.Hidden;
            }
            // SQcomboBoxLXLB lists subjects from a call filtered on the first argument only. It
            // starts with no selection, and its Subject_id becomes entry3's subject_id in SQSave.
            Model.Subject[] subjects1 = new DAL.Subject().GetSubjectType(user, book, "3", null, null, null);
            SQcomboBoxLXLB.ItemsSource = subjects1;
            SQcomboBoxLXLB.SelectedValuePath = "Subject_id";
            SQcomboBoxLXLB.DisplayMemberPath = "Subject_name";
            // If the preselected receivable account has a positive co_subject_id, that subject is
            // picked in SQcomboBoxLXLB and the combo is locked, tying the third entry to the
            // account. Example: co_subject_id 57 selects the item whose Subject_id is 57. A value
            // of 0 leaves the combo's enabled state as it was.
            if (SQComboBoxAccountTo.SelectedItem != null)
            {
                int subject_id = ((Model.Subject)SQComboBoxAccountTo.SelectedItem).co_subject_id;
                if (subject_id > 0)
                {
                    SQcomboBoxLXLB.SelectedValue = subject_id;
                    SQcomboBoxLXLB.IsEnabled = false;
                }
            }
            // The handler is removed before it is added, so re-entering the tab keeps one
            // subscription.
            this.SQComboBoxAccountTo.SelectionChanged -= new SelectionChangedEventHandler(SQComboBoxAccountTo_SelectionChanged);
            this.SQComboBoxAccountTo.SelectionChanged += new SelectionChangedEventHandler(SQComboBoxAccountTo_SelectionChanged);
            //标签
            SQCheckComboBoxTag.ItemsSource = tags;
            SQCheckComboBoxTag.DisplayMemberPath = "tag_name";
            SQCheckComboBoxTag.SelectedValue = null;
            SQCheckComboBoxTag.Text = "";
            // 金额
            SQtextBoxAmount.Text = string.Empty;


            // 备注
            SQtextBoxRemark.Text = string.Empty;

            // Clearing SQcomboBoxLX makes SQSave treat the extra amount as 0 and makes SQCheck
            // skip its subject test until the user enters a value.
            SQcomboBoxLX.Value = null;
        }

        /// <summary>
        /// Keeps SQcomboBoxLXLB in step with a receivable account chosen later. A positive
        /// co_subject_id selects and locks that subject; any other value unlocks the combo but
        /// keeps its current selection. A null SelectedItem, as while the list is replaced, changes
        /// nothing.
        /// </summary>
        private void SQComboBoxAccountTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SQComboBoxAccountTo.SelectedItem != null)
            {
                if (((Model.Subject)SQComboBoxAccountTo.SelectedItem).co_subject_id > 0)
                {
                    SQcomboBoxLXLB.SelectedValue = ((Model.Subject)SQComboBoxAccountTo.SelectedItem).co_subject_id;
                    SQcomboBoxLXLB.IsEnabled = false;
                }
                else
                {
                    SQcomboBoxLXLB.IsEnabled = true;
                }
            }
        }
        /// <summary>
        /// 初始化还钱界面
        /// </summary>
        private void initHQ()
        {
            //账户
            Model.Subject[] subjects = new DAL.Subject().GetSubjectType(user, book, null, "1", "1", null);
            // Fund account list for this form; its Subject_id becomes entry1's subject_id in
            // HQSave.
            HQcomboBoxAccount.ItemsSource = subjects;
            HQcomboBoxAccount.SelectedValuePath = "Subject_id";
            HQcomboBoxAccount.DisplayMemberPath = "Subject_name";
            HQcomboBoxAccount.SelectedIndex = 0;

            //人员
            HQcomboBoxPayee.ItemsSource = payees;
            HQcomboBoxPayee.SelectedValuePath = "Payee_id";
            HQcomboBoxPayee.DisplayMemberPath = "Payee_name";
            HQcomboBoxPayee.SelectedValue = null;

            //时间
            HQDatetimePickerTradeTime.Value = DateTime.Now;

            // HQcomboBoxLXLB is filled from a call filtered on the first argument and preselects
            // its first item. On the SQ tab, by contrast, SQcomboBoxLXLB starts with no selection.
            Model.Subject[] subjects2 = new DAL.Subject().GetSubjectType(user, book, "4", null, null, null);
            HQcomboBoxLXLB.ItemsSource = subjects2;
            HQcomboBoxLXLB.SelectedValuePath = "Subject_id";
            HQcomboBoxLXLB.DisplayMemberPath = "Subject_name";
            HQcomboBoxLXLB.SelectedIndex = 0;

            // Payable account list; index 0 is selected whatever the count, and the picker and its
            // label are hidden only when exactly one account exists.
            Model.Subject[] subjects3 = new DAL.Subject().GetSubjectType(user, book, "2", "1", null, Model.Const.ACCOUNT_PAYABLE);
            HQComboBoxAccountTo.ItemsSource = subjects3;
            HQComboBoxAccountTo.SelectedValuePath = "Subject_id";
            HQComboBoxAccountTo.DisplayMemberPath = "Subject_name";
            HQComboBoxAccountTo.SelectedIndex = 0;
            if (subjects3 != null && subjects3.Length == 1)
            {
                HQComboBoxAccountTo.Visibility = System.Windows.Visibility.Hidden;
                HQLabelAccountTo.Visibility = System.Windows.Visibility.Hidden;
            }
            // A nonzero co_subject_id on the preselected payable account is chosen in
            // HQcomboBoxLXLB, and the combo is locked so the third entry goes to that subject.
            if (HQComboBoxAccountTo.SelectedItem != null)
            {
                if (((Model.Subject)HQComboBoxAccountTo.SelectedItem).co_subject_id != 0)
                {
                    HQcomboBoxLXLB.SelectedValue = ((Model.Subject)HQComboBoxAccountTo.SelectedItem).co_subject_id;
                    HQcomboBoxLXLB.IsEnabled = false;
                }
            }
            // initHQ runs on every visit to the tab. Detaching before attaching stops the handler
            // from stacking, and the -= step does nothing when the delegate is not yet attached.
            this.HQComboBoxAccountTo.SelectionChanged -= new SelectionChangedEventHandler(HQComboBoxAccountTo_SelectionChanged);
            this.HQComboBoxAccountTo.SelectionChanged += new SelectionChangedEventHandler(HQComboBoxAccountTo_SelectionChanged);
            //标签
            HQCheckComboBoxTag.ItemsSource = tags;
            HQCheckComboBoxTag.DisplayMemberPath = "tag_name";
            HQCheckComboBoxTag.SelectedValue = null;
            HQCheckComboBoxTag.Text = "";
            // 金额
            HQtextBoxAmount.Text = string.Empty;


            // 备注
            HQtextBoxRemark.Text = string.Empty;

            HQcomboBoxLX.Value = null;

        }

        /// <summary>
        /// HQ counterpart of SQComboBoxAccountTo_SelectionChanged. A positive co_subject_id selects
        /// and locks that subject in HQcomboBoxLXLB; any other value unlocks it.
        /// </summary>
        private void HQComboBoxAccountTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (HQComboBoxAccountTo.SelectedItem != null)
            {
                if (((Model.Subject)HQComboBoxAccountTo.SelectedItem).co_subject_id > 0)
                {
                    HQcomboBoxLXLB.SelectedValue = ((Model.Subject)HQComboBoxAccountTo.SelectedItem).co_subject_id;
                    HQcomboBoxLXLB.IsEnabled = false;
                }
                else
                {
                    HQcomboBoxLXLB.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// 最小化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Minimises the window, the same effect as hyperlinkMin_Click.
            this.WindowState = System.Windows.WindowState.Minimized;
        }
        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // Hides rather than closes, matching hyperlinkClose_Click.
            this.Visibility = System.Windows.Visibility.Hidden;
        }
        /// <summary>
        /// 显示消息框
        /// </summary>
        /// <param name="msg"></param>
        private void msg(string msg)
        {
            // Shows the text in a modal msg dialog owned by this window. ShowDialog blocks, so in
            // the save handlers the list reload and tab switch happen only after the user
            // dismisses the success message.
            msg m = new msg(msg);
            m.Owner = this;
            m.ShowDialog();
        }
        /// <summary>
        /// 支出界面的统一检查
        /// </summary>
        /// <returns></returns>
        private bool ZCCheck()
        {
            // Checks run in a fixed order, and the first failure shows one message and returns
            // false. ZCSave depends on these checks having passed, because it dereferences the
            // account and category SelectedValue and reads the date without testing them again.
            if (ZCtextBoxActi.Text.Length > 20)
            {
                msg("名称不能大于20位");
                return false;
            }
            if (ZCcomboBoxAccount.SelectedItem == null)
            {
                msg("请选择账户");
                return false;
            }
            if (ZCcomboBoxSubjectType.SelectedItem == null)
            {
                msg("请选择类别");
                return false;
            }
            // Only a null Text on the date picker counts as a missing date here; ZCSave later
            // reads Value.Value.
            if (ZCDatetimePickerTradeTime.Text == null)
            {
                msg("请选择日期");
                return false;
            }
            try
            {
                // Value is a nullable decimal. With an empty box, Value.Value throws
                // InvalidOperationException, and the catch turns that into the same message as a
                // zero or negative amount. Example: empty and 0 both fail, 0.01 passes.
                if (ZCtextBoxAmount.Value.Value <= 0)
                {
                    msg("请填写金额");
                    return false;
                }
            }
            catch
            {
                msg("请填写金额");
                return false;
            }


            // A payee is required only when the account's account_type equals ACCOUNT_RECEIVABLE,
            // ACCOUNT_PAYABLE or ACCOUNT_AMORTIZE; any other type accepts an empty payee, saved as
            // 0. Equals is called on account_type, so a subject must not come back with a null
            // type.
            Model.Subject subject = (Model.Subject)ZCcomboBoxAccount.SelectedItem;
            if ((subject.account_type.Equals(Model.Const.ACCOUNT_RECEIVABLE)
                || subject.account_type.Equals(Model.Const.ACCOUNT_PAYABLE)
                || subject.account_type.Equals(Model.Const.ACCOUNT_AMORTIZE)) && ZCcomboBoxPayee.SelectedItem == null)
            {
                msg("请选择人员");
                return false;
            }
            // The 120-character remark limit counts string Length, so each UTF-16 code unit counts
            // as one character.
            if (ZCtextBoxRemark.Text.Length > 120)
            {
                msg("说明不能超过120个字");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 支出界面的保存
        /// </summary>
        /// <returns></returns>
        private bool ZCSave()
        {

            // Builds one voucher and two entries carrying the same amount: entry1 on the chosen
            // account and entry2 on the chosen category. Example: 35.50 from account 3 to category
            // 12 gives entry1 (3, 35.5) and entry2 (12, 35.5). Call only after ZCCheck, because a
            // null SelectedValue makes ToString throw.
            double amount = Convert.ToDouble(ZCtextBoxAmount.Value);
            int account_id = Convert.ToInt32(ZCcomboBoxAccount.SelectedValue.ToString());//账户
            int subject_id = Convert.ToInt32(ZCcomboBoxSubjectType.SelectedValue.ToString());//类别
            string tag = ZCcomboBoxTag.Text;
            string activity = ZCtextBoxActi.Text;
            string biz_type = Model.Const.BIZ_EXPENSE;
            string remark = ZCtextBoxRemark.Text;
            // Convert.ToInt32 of a null object returns 0, so an empty payee is stored as payee_id
            // 0.
            int payee_id = Convert.ToInt32(ZCcomboBoxPayee.SelectedValue);
            DateTime trade_time = ZCDatetimePickerTradeTime.Value.Value;

            Model.Vounch vounch = new Model.Vounch();
            // In edit mode the stored voucher_id is reused; otherwise voucher_id keeps the default
            // of a new Model.Vounch.
            if (EditVoucher != null) vounch.voucher_id = EditVoucher.voucher_id;
            vounch.tenant_id = user.TenantId;
            vounch.book_id = book.book_id;
            vounch.action_type = Model.Const.ACT_EXPENSE;
            vounch.trade_time = trade_time;
            vounch.activity = activity;
            vounch.remark = remark;
            vounch.payee_id = payee_id;
            vounch.tags = tag;
            // The picture is stored as the string form of the image source, which saveImgSource
            // points at a copied file. Without a picture, pic keeps its default.
            if(imgPicExpese.Source != null)
            {
                vounch.pic = imgPicExpese.Source.ToString();
            }
            Model.Entry entry1 = new Model.Entry();
            if (EditVoucher != null)
            {
                // Entry order is a contract shared with ClickEditVoucher: entrys[0] is the account
                // side and entrys[1] the category side. That is why the ids are reused in that
                // order.
                entry1.entry_id = ((Model.Entry)EditVoucher.entrys[0]).entry_id;
            }
            entry1.subject_id = account_id;
            entry1.input_amount = amount;

            Model.Entry entry2 = new Model.Entry();
            if (EditVoucher != null)
            {
                entry2.entry_id = ((Model.Entry)EditVoucher.entrys[1]).entry_id;
            }
            entry2.subject_id = subject_id;
            entry2.input_amount = amount;


            DAL.Vounch dALVounch = new DAL.Vounch();
            try
            {
                // The DAL write and the commit run in one transaction on the static
                // SQLiteDBHelper. Any exception rolls it back, is reported, and makes the method
                // return false with EditVoucher still set, so the same edit can be retried.
                Utility.SQLiteDBHelper.BeginTrans();
                dALVounch.SaveOneEXPENSE(user, book, vounch, entry1, entry2);
                Utility.SQLiteDBHelper.CommitTrans();
                // Edit mode ends only after a commit. Clearing EditVoucher and re-enabling all
                // tabs means the next save from this form carries no existing ids.
                EditVoucher = null;
                setControlEnable(true);
                return true;
            }
            catch (Exception ee)
            {
                Utility.SQLiteDBHelper.RollbackTrans();
                msg(ee.Message + ee.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// 支出界面的继续保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZCbuttonSaveContinue_Click(object sender, RoutedEventArgs e)
        {
            // Saves and stays on the form. On success only remark, amount and picture are cleared,
            // so account, category, payee, date, name and tags carry over to the next entry.
            // During an edit this button is hidden by buttonCancelVisible.
            if (ZCCheck())
            {
                bool save = ZCSave();
                if (save)
                {
                    msg("保存成功");
                    ZCtextBoxRemark.Text = string.Empty;
                    ZCtextBoxAmount.Text = "";
                    imgPicExpese.Source = null;
                    imgPic_SourceUpdated(imgPicExpese);
                }
            }
        }
        /// <summary>
        /// 支出界面的保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZCbuttonSave_Click(object sender, RoutedEventArgs e)
        {
            // Saves and leaves the form. On success the list is rebuilt, tabControl1 switches to
            // the list tab, initZC resets this tab, and the cancel buttons are hidden while the
            // save-continue buttons return.
            if (ZCCheck())
            {
                bool save = ZCSave();
                if (save)
                {
                    msg("保存成功");
                    tabQuary_Loaded(null, null);
                    tabControl1.SelectedIndex = 1;
                    initZC();
                    buttonCancelVisible(false, true);
                }
            }
        }
        /// <summary>
        /// 收入界面的统一检查
        /// </summary>
        /// <returns></returns>
        private bool SRCheck()
        {
            // Same checks, in the same order and with the same limits, as ZCCheck, applied to the
            // SR controls.
            if (SRtextBoxActi.Text.Length > 20)
            {
                msg("名称不能大于20位");
                return false;
            }
            if (SRcomboBoxAccount.SelectedItem == null)
            {
                msg("请选择账户");
                return false;
            }
            if (SRcomboBoxSubjectType.SelectedItem == null)
            {
                msg("请选择类别");
                return false;
            }
            if (SRDatetimePickerTradeTime.Text == null)
            {
                msg("请选择日期");
                return false;
            }
            try
            {
                if (SRtextBoxAmount.Value.Value <= 0)
                {
                    msg("请填写金额");
                    return false;
                }
            }
            catch
            {
                msg("请填写金额");
                return false;
            }
            Model.Subject subject = (Model.Subject)SRcomboBoxAccount.SelectedItem;
            if ((subject.account_type.Equals(Model.Const.ACCOUNT_RECEIVABLE)
                || subject.account_type.Equals(Model.Const.ACCOUNT_PAYABLE)
                || subject.account_type.Equals(Model.Const.ACCOUNT_AMORTIZE)) && SRcomboBoxPayee.SelectedItem == null)
            {
                msg("请选择人员");
                return false;
            }

            if (SRtextBoxRemark.Text.Length > 120)
            {
                msg("说明不能超过120个字");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 收入界面的保存
        /// </summary>
        /// <returns></returns>
        private bool SRSave()
        {

            // Same two-entry layout as ZCSave: entry1 on the chosen account and entry2 on the
            // income category, both with the full amount. The voucher gets action_type ACT_INCOME
            // and biz_type BIZ_INCOME, and its tags come from SRCheckComboBoxTag.Text.
            double amount = Convert.ToDouble(SRtextBoxAmount.Value);
            int account_id = Convert.ToInt32(SRcomboBoxAccount.SelectedValue.ToString());//账户
            int subject_id = Convert.ToInt32(SRcomboBoxSubjectType.SelectedValue.ToString());//类别
            string tag = SRCheckComboBoxTag.Text;
            string activity = SRtextBoxActi.Text;
            string biz_type = Model.Const.BIZ_INCOME;
            string remark = SRtextBoxRemark.Text;
            int payee_id = Convert.ToInt32(SRcomboBoxPayee.SelectedValue);
            DateTime trade_time = SRDatetimePickerTradeTime.Value.Value;

            Model.Vounch vounch = new Model.Vounch();
            if (EditVoucher != null) vounch.voucher_id = EditVoucher.voucher_id;
            vounch.tenant_id = user.TenantId;
            vounch.book_id = book.book_id;
            vounch.action_type = Model.Const.ACT_INCOME;
            vounch.biz_type = biz_type;
            vounch.trade_time = trade_time;
            vounch.activity = activity;
            vounch.remark = remark;
            vounch.payee_id = payee_id;
            vounch.tags = tag;
            if (imgPicIncome.Source != null)
            {
                vounch.pic = imgPicIncome.Source.ToString();
            }
            Model.Entry entry1 = new Model.Entry();
            if (EditVoucher != null)
            {
                // entrys[0] and entrys[1] keep the account-then-category order that
                // ClickEditVoucher reads back for income vouchers.
                entry1.entry_id = ((Model.Entry)EditVoucher.entrys[0]).entry_id;
            }
            entry1.subject_id = account_id;
            entry1.input_amount = amount;

            Model.Entry entry2 = new Model.Entry();
            if (EditVoucher != null)
            {
                entry2.entry_id = ((Model.Entry)EditVoucher.entrys[1]).entry_id;
            }
            entry2.subject_id = subject_id;
            entry2.input_amount = amount;


            DAL.Vounch dALVounch = new DAL.Vounch();
            try
            {
                // One transaction around the write and the commit; a failure rolls back, reports,
                // returns false and keeps EditVoucher.
                Utility.SQLiteDBHelper.BeginTrans();
                dALVounch.SaveOneINCOME(user, book, vounch, entry1, entry2);
                Utility.SQLiteDBHelper.CommitTrans();
                EditVoucher = null;
                setControlEnable(true);
                return true;
            }
            catch (Exception ee)
            {
                Utility.SQLiteDBHelper.RollbackTrans();
                msg(ee.Message + ee.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// 收入界面的保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SRbuttonSave_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as ZCbuttonSave_Click, with initSR resetting the income form after the
            // list is rebuilt.
            if (SRCheck())
            {
                bool save = SRSave();
                if (save)
                {
                    msg("保存成功");
                    tabQuary_Loaded(null, null);
                    tabControl1.SelectedIndex = 1;
                    initSR();
                    buttonCancelVisible(false, true);
                }
            }
        }
        /// <summary>
        /// 收入界面的继续保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SRbuttonSaveContinue_Click(object sender, RoutedEventArgs e)
        {
            // On success clears amount, remark and the income picture; every other field carries
            // over to the next entry.
            if (SRCheck())
            {
                bool save = SRSave();
                if (save)
                {
                    msg("保存成功");
                    SRtextBoxAmount.Text = string.Empty;
                    SRtextBoxRemark.Text = string.Empty;
                    imgPicIncome.Source = null;
                    imgPic_SourceUpdated(imgPicIncome);
                }
            }
        }
        /// <summary>
        /// 转账界面的统一检查
        /// </summary>
        /// <returns></returns>
        private bool ZZCheck()
        {
            // Transfer checks add two rules: the accounts must differ, compared by the string form
            // of their Subject_id, and both must have equal currency_id. Example: 3 and 3 fail; 3
            // and 5 with currency ids 1 and 2 fail; 3 and 5 with the same currency pass.
            if (ZZtextBoxActi.Text.Length > 20)
            {
                msg("名称不能大于20位");
                return false;
            }
            if (ZZcomboBoxAccount.SelectedItem == null)
            {
                msg("请选择转出账户");
                return false;
            }
            if (ZZcomboBoxAccountTo.SelectedItem == null)
            {
                msg("请选择转入");
                return false;
            }
            if (ZZcomboBoxAccount.SelectedValue.ToString().Equals(ZZcomboBoxAccountTo.SelectedValue.ToString()))
            {
                msg("转入账户与账出账户不可以相同");
                return false;
            }
            if (((Model.Subject)ZZcomboBoxAccount.SelectedItem).currency_id != ((Model.Subject)ZZcomboBoxAccountTo.SelectedItem).currency_id)
            {

                msg("账户的币种不同");
                return false;
            }
            if (ZZDatetimePickerTradeTime.Text == null)
            {
                msg("请选择日期");
                return false;
            }
            try
            {
                if (ZZtextBoxAmount.Value.Value <= 0)
                {
                    msg("请填写金额");
                    return false;
                }
            }
            catch
            {
                msg("请填写金额");
                return false;
            }
            Model.Subject subject1 = (Model.Subject)ZZcomboBoxAccount.SelectedItem;
            Model.Subject subject2 = (Model.Subject)ZZcomboBoxAccountTo.SelectedItem;
            // A payee is required when either side of the transfer has a receivable, payable or
            // amortize account_type.
            if ((subject1.account_type.Equals(Model.Const.ACCOUNT_RECEIVABLE)
                || subject1.account_type.Equals(Model.Const.ACCOUNT_PAYABLE)
                || subject1.account_type.Equals(Model.Const.ACCOUNT_AMORTIZE)
                || subject2.account_type.Equals(Model.Const.ACCOUNT_RECEIVABLE)
                || subject2.account_type.Equals(Model.Const.ACCOUNT_PAYABLE)
                || subject2.account_type.Equals(Model.Const.ACCOUNT_AMORTIZE)) && ZZcomboBoxPayee.SelectedItem == null)
            {
                msg("请选择人员");
                return false;
            }

            if (ZZtextBoxRemark.Text.Length > 120)
            {
                msg("说明不能超过120个字");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 转账界面的保存
        /// </summary>
        /// <returns></returns>
        private bool ZZSave()
        {

            // entry1 takes ZZcomboBoxAccount's subject and entry2 ZZcomboBoxAccountTo's, each with
            // the full amount. ClickEditVoucher puts entrys[0] and entrys[1] back into those two
            // combos in that order. Transfers carry no picture.
            double amount = Convert.ToDouble(ZZtextBoxAmount.Value);
            int account_id_to = Convert.ToInt32(ZZcomboBoxAccount.SelectedValue.ToString());//账户
            int account_id_from = Convert.ToInt32(ZZcomboBoxAccountTo.SelectedValue.ToString());//转入
            string tag = ZZCheckComboBoxTag.Text;
            string activity = ZZtextBoxActi.Text;
            string biz_type = Model.Const.BIZ_TRANSFER;
            string remark = ZZtextBoxRemark.Text;
            int payee_id = Convert.ToInt32(ZZcomboBoxPayee.SelectedValue);
            DateTime trade_time = ZZDatetimePickerTradeTime.Value.Value;
            Model.Vounch vounch = new Model.Vounch();
            if (EditVoucher != null) vounch.voucher_id = EditVoucher.voucher_id;
            vounch.tenant_id = user.TenantId;
            vounch.book_id = book.book_id;
            vounch.action_type = Model.Const.ACT_TRANSFER;
            vounch.biz_type = biz_type;
            vounch.trade_time = trade_time;
            vounch.activity = activity;
            vounch.remark = remark;
            vounch.payee_id = payee_id;
            vounch.tags = tag;
            Model.Entry entry1 = new Model.Entry();
            if (EditVoucher != null)
            {
                entry1.entry_id = ((Model.Entry)EditVoucher.entrys[0]).entry_id;
            }
            entry1.subject_id = account_id_to;
            entry1.input_amount = amount;

            Model.Entry entry2 = new Model.Entry();
            if (EditVoucher != null)
            {
                entry2.entry_id = ((Model.Entry)EditVoucher.entrys[1]).entry_id;
            }
            entry2.subject_id = account_id_from;
            entry2.input_amount = amount;


            DAL.Vounch dALVounch = new DAL.Vounch();
            try
            {
                // Same transaction pattern as the other saves: rollback, message and false on any
                // exception.
                Utility.SQLiteDBHelper.BeginTrans();
                dALVounch.SaveOneTRANSFER(user, book, vounch, entry1, entry2);
                Utility.SQLiteDBHelper.CommitTrans();
                EditVoucher = null;
                setControlEnable(true);
                return true;
            }
            catch (Exception ee)
            {
                Utility.SQLiteDBHelper.RollbackTrans();
                msg(ee.Message + ee.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// 转账保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZZbuttonSave_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as ZCbuttonSave_Click, with initZZ resetting the transfer form.
            if (ZZCheck())
            {
                bool save = ZZSave();
                if (save)
                {
                    msg("保存成功");
                    tabQuary_Loaded(null, null);
                    tabControl1.SelectedIndex = 1;
                    initZZ();
                    buttonCancelVisible(false, true);
                }
            }
        }
        /// <summary>
        /// 转账界面的继续保存按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZZbuttonSaveContinue_Click(object sender, RoutedEventArgs e)
        {
            // On success clears amount and remark only; both accounts, payee, date, name and tags
            // stay for the next transfer.
            if (ZZCheck())
            {
                bool save = ZZSave();
                if (save)
                {
                    msg("保存成功");
                    ZZtextBoxAmount.Text = string.Empty;
                    ZZtextBoxRemark.Text = string.Empty;
                }
            }
        }
        /// <summary>
        /// 借入界面的统一检查
        /// </summary>
        /// <returns></returns>
        private bool JRCheck()
        {
            // Borrow checks: fund account, debt account and payee must all be chosen. The two
            // accounts must differ and share a currency_id. Equals compares the boxed Subject_id
            // values, so equal ids fail even though the two combos use different item arrays.
            if (JRcomboBoxAccount.SelectedItem == null)
            {
                msg("请选择存入账户");
                return false;
            }
            if (JRComboBoxAccountTo.SelectedItem == null)
            {
                msg("请选择债务账户");
                return false;
            }
            if (JRcomboBoxPayee.SelectedItem == null)
            {
                msg("请选择债权人");
                return false;
            }
            if (JRComboBoxAccountTo.SelectedValue.Equals(JRcomboBoxAccount.SelectedValue))
            {
                msg("资金账户与债务账户不能相同");
                return false;
            }
            if (((Model.Subject)JRcomboBoxAccount.SelectedItem).currency_id != ((Model.Subject)JRComboBoxAccountTo.SelectedItem).currency_id)
            {

                msg("账户的币种不同");
                return false;
            }
            if (JRDatetimePickerTradeTime.Text == null)
            {
                msg("请选择日期");
                return false;
            }
            try
            {
                if (JRtextBoxAmount.Value.Value <= 0)
                {
                    msg("请填写金额");
                    return false;
                }
            }
            catch
            {
                msg("请填写金额");
                return false;
            }
            Model.Subject subject1 = (Model.Subject)JRcomboBoxAccount.SelectedItem;
            Model.Subject subject2 = (Model.Subject)JRComboBoxAccountTo.SelectedItem;
            if ((subject1.account_type.Equals(Model.Const.ACCOUNT_RECEIVABLE)
                || subject1.account_type.Equals(Model.Const.ACCOUNT_PAYABLE)
                || subject1.account_type.Equals(Model.Const.ACCOUNT_AMORTIZE)
                || subject2.account_type.Equals(Model.Const.ACCOUNT_RECEIVABLE)
                || subject2.account_type.Equals(Model.Const.ACCOUNT_PAYABLE)
                || subject2.account_type.Equals(Model.Const.ACCOUNT_AMORTIZE)) && JRcomboBoxPayee.SelectedItem == null)
            {
                msg("请选择债权人");
                return false;
            }
            if (JRtextBoxRemark.Text.Length > 120)
            {
                msg("说明不能超过120个字");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 借入界面的保存
        /// </summary>
        /// <returns></returns>
        private bool JRSave()
        {

            // The activity is a fixed string for every borrow voucher. entry1 goes to the fund
            // account and entry2 to the payable account, each with the full amount, in the order
            // ClickEditVoucher reads back.
            double amount = Convert.ToDouble(JRtextBoxAmount.Value);
            int account_id = Convert.ToInt32(JRcomboBoxAccount.SelectedValue.ToString());//账户
            int account_id_to = Convert.ToInt32(JRComboBoxAccountTo.SelectedValue.ToString());//账户
            string tag = JRCheckComboBoxTag.Text;
            string activity = "借入";
            string biz_type = Model.Const.BIZ_BORROW;
            string remark = JRtextBoxRemark.Text;
            int payee_id = Convert.ToInt32(JRcomboBoxPayee.SelectedValue);
            DateTime trade_time = JRDatetimePickerTradeTime.Value.Value;
            Model.Vounch vounch = new Model.Vounch();
            if (EditVoucher != null) vounch.voucher_id = EditVoucher.voucher_id;
            vounch.tenant_id = user.TenantId;
            vounch.book_id = book.book_id;
            vounch.action_type = Model.Const.ACT_BORROW;
            vounch.biz_type = biz_type;
            vounch.trade_time = trade_time;
            vounch.activity = activity;
            vounch.remark = remark;
            vounch.payee_id = payee_id;
            vounch.tags = tag;
            Model.Entry entry1 = new Model.Entry();
            if (EditVoucher != null)
            {
                entry1.entry_id = ((Model.Entry)EditVoucher.entrys[0]).entry_id;
            }
            entry1.subject_id = account_id;
            entry1.input_amount = amount;

            Model.Entry entry2 = new Model.Entry();
            if (EditVoucher != null)
            {
                entry2.entry_id = ((Model.Entry)EditVoucher.entrys[1]).entry_id;
            }
            entry2.subject_id = account_id_to;
            entry2.input_amount = amount;


            DAL.Vounch dALVounch = new DAL.Vounch();
            try
            {
                // The borrow write and commit share one transaction; on failure it rolls back,
                // reports, returns false and keeps EditVoucher for a retry.
                Utility.SQLiteDBHelper.BeginTrans();
                dALVounch.SaveOneBORROW(user, book, vounch, entry1, entry2);
                Utility.SQLiteDBHelper.CommitTrans();
                EditVoucher = null;
                setControlEnable(true);
                return true;
            }
            catch (Exception ee)
            {
                Utility.SQLiteDBHelper.RollbackTrans();
                msg(ee.Message + ee.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// 借入界面的保存按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void JRbuttonSave_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as ZCbuttonSave_Click, with initJR resetting the borrow form.
            if (JRCheck())
            {
                bool save = JRSave();
                if (save)
                {
                    msg("保存成功");
                    tabQuary_Loaded(null, null);
                    tabControl1.SelectedIndex = 1;
                    initJR();
                    buttonCancelVisible(false, true);
                }
            }
        }
        /// <summary>
        /// 借入界面的继续保存按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void JRbuttonSaveContinue_Click(object sender, RoutedEventArgs e)
        {
            // On success clears amount and remark; the accounts, payee, date and tags carry over.
            if (JRCheck())
            {
                bool save = JRSave();
                if (save)
                {
                    msg("保存成功");
                    JRtextBoxAmount.Text = string.Empty;
                    JRtextBoxRemark.Text = string.Empty;
                }
            }
        }
        /// <summary>
        /// 借出界面的统一检查
        /// </summary>
        /// <returns></returns>
        private bool JCCheck()
        {
            // Lend checks follow JRCheck, except that a payee is demanded only when either account
            // has a receivable, payable or amortize account_type.
            if (JCcomboBoxAccount.SelectedItem == null)
            {
                msg("请选择存入账户");
                return false;
            }
            if (JCComboBoxAccountTo.SelectedItem == null)
            {
                msg("请选择债务账户");
                return false;
            }
            if (JCComboBoxAccountTo.SelectedValue.Equals(JCcomboBoxAccount.SelectedValue))
            {
                msg("资金账户与债务账户不能相同");
                return false;
            }
            if (((Model.Subject)JCcomboBoxAccount.SelectedItem).currency_id != ((Model.Subject)JCComboBoxAccountTo.SelectedItem).currency_id)
            {

                msg("账户的币种不同");
                return false;
            }
            if (JCDatetimePickerTradeTime.Text == null)
            {
                msg("请选择日期");
                return false;
            }
            try
            {
                if (JCtextBoxAmount.Value.Value <= 0)
                {
                    msg("请填写金额");
                    return false;
                }
            }
            catch
            {
                msg("请填写金额");
                return false;
            }
            Model.Subject subject1 = (Model.Subject)JCcomboBoxAccount.SelectedItem;
            Model.Subject subject2 = (Model.Subject)JCComboBoxAccountTo.SelectedItem;
            if ((subject1.account_type.Equals(Model.Const.ACCOUNT_RECEIVABLE)
                || subject1.account_type.Equals(Model.Const.ACCOUNT_PAYABLE)
                || subject1.account_type.Equals(Model.Const.ACCOUNT_AMORTIZE)
                || subject2.account_type.Equals(Model.Const.ACCOUNT_RECEIVABLE)
                || subject2.account_type.Equals(Model.Const.ACCOUNT_PAYABLE)
                || subject2.account_type.Equals(Model.Const.ACCOUNT_AMORTIZE)) && JCcomboBoxPayee.SelectedItem == null)
            {
                msg("请选择债权人");
                return false;
            }
            if (JCtextBoxRemark.Text.Length > 120)
            {
                msg("说明不能超过120个字");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 借出界面的保存按钮
        /// </summary>
        /// <returns></returns>
        private bool JCSave()
        {

            // The activity is a fixed string for every lend voucher. entry1 goes to the fund
            // account and entry2 to the receivable account, each with the full amount.
            double amount = Convert.ToDouble(JCtextBoxAmount.Value);
            int account_id = Convert.ToInt32(JCcomboBoxAccount.SelectedValue.ToString());//账户
            int account_id_to = Convert.ToInt32(JCComboBoxAccountTo.SelectedValue.ToString());//账户
            string tag = JCCheckComboBoxTag.Text;
            string activity = "借出";
            string biz_type = Model.Const.BIZ_LEND;
            string remark = JCtextBoxRemark.Text;
            int payee_id = Convert.ToInt32(JCcomboBoxPayee.SelectedValue);
            DateTime trade_time = JCDatetimePickerTradeTime.Value.Value;
            Model.Vounch vounch = new Model.Vounch();
            if (EditVoucher != null) vounch.voucher_id = EditVoucher.voucher_id;
            vounch.tenant_id = user.TenantId;
            vounch.book_id = book.book_id;
            vounch.action_type = Model.Const.ACT_LEND;
            vounch.biz_type = biz_type;
            vounch.trade_time = trade_time;
            vounch.activity = activity;
            vounch.remark = remark;
            vounch.payee_id = payee_id;
            vounch.tags = tag;
            Model.Entry entry1 = new Model.Entry();
            if (EditVoucher != null)
            {
                entry1.entry_id = ((Model.Entry)EditVoucher.entrys[0]).entry_id;
            }
            entry1.subject_id = account_id;
            entry1.input_amount = amount;

            Model.Entry entry2 = new Model.Entry();
            if (EditVoucher != null)
            {
                entry2.entry_id = ((Model.Entry)EditVoucher.entrys[1]).entry_id;
            }
            entry2.subject_id = account_id_to;
            entry2.input_amount = amount;


            DAL.Vounch dALVounch = new DAL.Vounch();
            try
            {
                // Same transaction pattern as the other saves.
                Utility.SQLiteDBHelper.BeginTrans();
                dALVounch.SaveOneLEND(user, book, vounch, entry1, entry2);
                Utility.SQLiteDBHelper.CommitTrans();
                EditVoucher = null;
                setControlEnable(true);
                return true;
            }
            catch (Exception ee)
            {
                Utility.SQLiteDBHelper.RollbackTrans();
                msg(ee.Message + ee.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// 借出界面的保存按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void JCbuttonSave_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as ZCbuttonSave_Click, with initJC resetting the lend form.
            if (JCCheck())
            {
                bool save = JCSave();
                if (save)
                {
                    msg("保存成功");
                    tabQuary_Loaded(null, null);
                    tabControl1.SelectedIndex = 1;
                    initJC();
                    buttonCancelVisible(false, true);
                }
            }
        }
        /// <summary>
        /// 借出界面的继续保存按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void JCbuttonSaveContinue_Click(object sender, RoutedEventArgs e)
        {
            // On success clears amount and remark; the other fields carry over.
            if (JCCheck())
            {
                bool save = JCSave();
                if (save)
                {
                    msg("保存成功");
                    JCtextBoxAmount.Text = string.Empty;
                    JCtextBoxRemark.Text = string.Empty;
                }
            }
        }
        /// <summary>
        /// 收钱界面的统一检查
        /// </summary>
        /// <returns></returns>
        private bool SQCheck()
        {
            // Checks for this tab follow JCCheck and add one rule for the extra amount in
            // SQcomboBoxLX.
            if (SQcomboBoxAccount.SelectedItem == null)
            {
                msg("请选择存入账户");
                return false;
            }
            if (SQComboBoxAccountTo.SelectedItem == null)
            {
                msg("请选择债务账户");
                return false;
            }
            if (SQComboBoxAccountTo.SelectedValue.Equals(SQcomboBoxAccount.SelectedValue))
            {
                msg("资金账户与债务账户不能相同");
                return false;
            }
            if (((Model.Subject)SQcomboBoxAccount.SelectedItem).currency_id != ((Model.Subject)SQComboBoxAccountTo.SelectedItem).currency_id)
            {

                msg("账户的币种不同");
                return false;
            }
            if (SQDatetimePickerTradeTime.Text == null)
            {
                msg("请选择日期");
                return false;
            }
            try
            {
                if (SQtextBoxAmount.Value.Value <= 0)
                {
                    msg("请填写金额");
                    return false;
                }
            }
            catch
            {
                msg("请填写金额");
                return false;
            }
            try
            {
                // This check relies on an exception. With SQcomboBoxLX empty, Value.Value throws
                // and the empty catch skips the test, so only a positive extra amount requires a
                // subject in SQcomboBoxLXLB. Example: 50 with no subject fails; 0 or empty passes.
                if (SQcomboBoxLX.Value.Value > 0)
                {
                    if (SQcomboBoxLXLB.SelectedValue == null)
                    {
                        msg("填写利息必须选择利息类别");
                        return false;
                    }
                }
            }
            catch
            { }
            Model.Subject subject1 = (Model.Subject)SQcomboBoxAccount.SelectedItem;
            Model.Subject subject2 = (Model.Subject)SQComboBoxAccountTo.SelectedItem;
            if ((subject1.account_type.Equals(Model.Const.ACCOUNT_RECEIVABLE)
                || subject1.account_type.Equals(Model.Const.ACCOUNT_PAYABLE)
                || subject1.account_type.Equals(Model.Const.ACCOUNT_AMORTIZE)
                || subject2.account_type.Equals(Model.Const.ACCOUNT_RECEIVABLE)
                || subject2.account_type.Equals(Model.Const.ACCOUNT_PAYABLE)
                || subject2.account_type.Equals(Model.Const.ACCOUNT_AMORTIZE)) && SQcomboBoxPayee.SelectedItem == null)
            {
                msg("请选择债权人");
                return false;
            }
            if (SQtextBoxRemark.Text.Length > 120)
            {
                msg("说明不能超过120个字");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 收钱界面的保存
        /// </summary>
        /// <returns></returns>
        private bool SQSave()
        {

            // Builds three entries. entry1 is on the fund account with principal plus extra
            // amount, entry2 on the receivable account with the principal, and entry3 on the
            // SQcomboBoxLXLB subject with the extra amount. Example: 1000 and 50 give 1050, 1000
            // and 50. With no extra amount, lx is 0 and entry3 carries subject 0 and amount 0.
            double amount = Convert.ToDouble(SQtextBoxAmount.Value);
            double lx = SQcomboBoxLX.Value == null ? 0 : Convert.ToDouble(SQcomboBoxLX.Value.Value);
            int account_id_to = Convert.ToInt32(SQcomboBoxAccount.SelectedValue.ToString());//账户
            int account_id = Convert.ToInt32(SQComboBoxAccountTo.SelectedValue.ToString());//账户
            int subject_id = SQcomboBoxLXLB.SelectedValue == null ? 0 : Convert.ToInt32(SQcomboBoxLXLB.SelectedValue.ToString());
            string tag = SQCheckComboBoxTag.Text;
            string activity = "收钱";
            string biz_type = Model.Const.BIZ_RECEIPT;
            string remark = SQtextBoxRemark.Text;
            int payee_id = Convert.ToInt32(SQcomboBoxPayee.SelectedValue);
            DateTime trade_time = SQDatetimePickerTradeTime.Value.Value;
            Model.Vounch vounch = new Model.Vounch();
            if (EditVoucher != null) vounch.voucher_id = EditVoucher.voucher_id;
            vounch.tenant_id = user.TenantId;
            vounch.book_id = book.book_id;
            vounch.action_type = Model.Const.ACT_RECEIPT;
            vounch.biz_type = biz_type;
            vounch.trade_time = trade_time;
            vounch.activity = activity;
            vounch.remark = remark;
            vounch.payee_id = payee_id;
            vounch.tags = tag;
            Model.Entry entry1 = new Model.Entry();
            if (EditVoucher != null)
            {
                entry1.entry_id = ((Model.Entry)EditVoucher.entrys[0]).entry_id;
            }
            entry1.subject_id = account_id_to;
            entry1.input_amount = amount + lx;

            Model.Entry entry2 = new Model.Entry();
            if (EditVoucher != null)
            {
                entry2.entry_id = ((Model.Entry)EditVoucher.entrys[1]).entry_id;
            }
            entry2.subject_id = account_id;
            entry2.input_amount = amount;
            Model.Entry entry3 = new Model.Entry();
            // entry3's id is reused only when the edited voucher already had three entries;
            // otherwise it keeps its default even in edit mode.
            if (EditVoucher != null && EditVoucher.entrys.Count == 3)
            {
                entry3.entry_id = ((Model.Entry)EditVoucher.entrys[2]).entry_id;
            }
            entry3.subject_id = subject_id;
            entry3.input_amount = lx;

            DAL.Vounch dALVounch = new DAL.Vounch();
            try
            {
                Utility.SQLiteDBHelper.BeginTrans();
                // Receives all three entries, including a zero entry3, inside the same transaction
                // as the commit.
                dALVounch.SaveOneRECEIPT(user, book, vounch, entry1, entry2, entry3);
                Utility.SQLiteDBHelper.CommitTrans();
                EditVoucher = null;
                setControlEnable(true);
                return true;
            }
            catch (Exception ee)
            {
                Utility.SQLiteDBHelper.RollbackTrans();
                msg(ee.Message + ee.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// 收钱界面的保存按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SQbuttonSave_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as ZCbuttonSave_Click, with initSQ resetting the form and reattaching its
            // selection handler.
            if (SQCheck())
            {
                bool save = SQSave();
                if (save)
                {
                    msg("保存成功");
                    tabQuary_Loaded(null, null);
                    tabControl1.SelectedIndex = 1;
                    initSQ();
                    buttonCancelVisible(false, true);
                }
            }
        }
        /// <summary>
        /// 收钱界面的继续保存按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SQbuttonSaveContinue_Click(object sender, RoutedEventArgs e)
        {
            if (SQCheck())
            {
                bool save = SQSave();
                if (save)
                {
                    msg("保存成功");
                    // Also clears SQcomboBoxLX, so the extra amount of one entry is not repeated
                    // in the next.
                    SQtextBoxAmount.Text = string.Empty;
                    SQtextBoxRemark.Text = string.Empty;
                    SQcomboBoxLX.Text = string.Empty;
                }
            }
        }
        /// <summary>
        /// 还钱界面的统一检查
        /// </summary>
        /// <returns></returns>
        private bool HQCheck()
        {
            // Same checks as SQCheck for the HQ controls, with a principal-specific amount
            // message.
            if (HQcomboBoxAccount.SelectedItem == null)
            {
                msg("请选择存入账户");
                return false;
            }
            if (HQComboBoxAccountTo.SelectedItem == null)
            {
                msg("请选择债务账户");
                return false;
            }
            if (HQComboBoxAccountTo.SelectedValue.Equals(HQcomboBoxAccount.SelectedValue))
            {
                msg("资金账户与债务账户不能相同");
                return false;
            }
            if (((Model.Subject)HQcomboBoxAccount.SelectedItem).currency_id != ((Model.Subject)HQComboBoxAccountTo.SelectedItem).currency_id)
            {

                msg("账户的币种不同");
                return false;
            }
            if (HQDatetimePickerTradeTime.Text == null)
            {
                msg("请选择日期");
                return false;
            }
            try
            {
                if (HQtextBoxAmount.Value.Value <= 0)
                {
                    msg("请填写本金");
                    return false;
                }
            }
            catch
            {
                msg("请填写本金");
                return false;
            }
            try
            {
                // As in SQCheck, an empty HQcomboBoxLX throws and is ignored, so only a positive
                // extra amount requires a subject in HQcomboBoxLXLB.
                if (HQcomboBoxLX.Value.Value > 0)
                {
                    if (HQcomboBoxLXLB.SelectedValue == null)
                    {
                        msg("填写利息必须选择利息类别");
                        return false;
                    }
                }
            }
            catch
            { }
            Model.Subject subject1 = (Model.Subject)HQcomboBoxAccount.SelectedItem;
            Model.Subject subject2 = (Model.Subject)HQComboBoxAccountTo.SelectedItem;
            if ((subject1.account_type.Equals(Model.Const.ACCOUNT_RECEIVABLE)
                || subject1.account_type.Equals(Model.Const.ACCOUNT_PAYABLE)
                || subject1.account_type.Equals(Model.Const.ACCOUNT_AMORTIZE)
                || subject2.account_type.Equals(Model.Const.ACCOUNT_RECEIVABLE)
                || subject2.account_type.Equals(Model.Const.ACCOUNT_PAYABLE)
                || subject2.account_type.Equals(Model.Const.ACCOUNT_AMORTIZE)) && HQcomboBoxPayee.SelectedItem == null)
            {
                msg("请选择债权人");
                return false;
            }
            if (HQtextBoxRemark.Text.Length > 120)
            {
                msg("说明不能超过120个字");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 还钱界面的保存
        /// </summary>
        /// <returns></returns>
        private bool HQSave()
        {

            // Same three-entry layout as SQSave. entry1 is on HQcomboBoxAccount with principal
            // plus extra amount, entry2 on the payable account with the principal, and entry3 on
            // the HQcomboBoxLXLB subject with the extra amount, or subject 0 when none is chosen.
            double amount = Convert.ToDouble(HQtextBoxAmount.Value);
            double lx = HQcomboBoxLX.Value == null ? 0 : Convert.ToDouble(HQcomboBoxLX.Value.Value);
            int account_id_to = Convert.ToInt32(HQcomboBoxAccount.SelectedValue.ToString());//账户
            int account_id = Convert.ToInt32(HQComboBoxAccountTo.SelectedValue.ToString());//账户
            int subject_id = HQcomboBoxLXLB.SelectedValue == null ? 0 : Convert.ToInt32(HQcomboBoxLXLB.SelectedValue.ToString());
            string tag = HQCheckComboBoxTag.Text;
            string activity = "还钱";
            string biz_type = Model.Const.PAYMENT;
            string remark = HQtextBoxRemark.Text;
            int payee_id = Convert.ToInt32(HQcomboBoxPayee.SelectedValue);
            DateTime trade_time = HQDatetimePickerTradeTime.Value.Value;
            Model.Vounch vounch = new Model.Vounch();
            if (EditVoucher != null) vounch.voucher_id = EditVoucher.voucher_id;
            vounch.tenant_id = user.TenantId;
            vounch.book_id = book.book_id;
            vounch.action_type = Model.Const.ACT_PAYMENT;
            vounch.biz_type = biz_type;
            vounch.trade_time = trade_time;
            vounch.activity = activity;
            vounch.remark = remark;
            vounch.payee_id = payee_id;
            vounch.tags = tag;
            Model.Entry entry1 = new Model.Entry();
            if (EditVoucher != null)
            {
                entry1.entry_id = ((Model.Entry)EditVoucher.entrys[0]).entry_id;
            }
            entry1.subject_id = account_id_to;
            entry1.input_amount = amount + lx;

            Model.Entry entry2 = new Model.Entry();
            if (EditVoucher != null)
            {
                entry2.entry_id = ((Model.Entry)EditVoucher.entrys[1]).entry_id;
            }
            entry2.subject_id = account_id;
            entry2.input_amount = amount;

            Model.Entry entry3 = new Model.Entry();
            // As in SQSave, the third entry's id is reused only when the stored voucher had three
            // entries.
            if (EditVoucher != null && EditVoucher.entrys.Count == 3)
            {
                entry3.entry_id = ((Model.Entry)EditVoucher.entrys[2]).entry_id;
            }
            entry3.subject_id = subject_id;
            entry3.input_amount = lx;

            DAL.Vounch dALVounch = new DAL.Vounch();
            try
            {
                Utility.SQLiteDBHelper.BeginTrans();
                // All three entries are written inside one transaction with the commit; any
                // exception rolls back and returns false.
                dALVounch.SaveOnePAYMENT(user, book, vounch, entry1, entry2, entry3);
                Utility.SQLiteDBHelper.CommitTrans();
                EditVoucher = null;
                setControlEnable(true);
                return true;
            }
            catch (Exception ee)
            {
                Utility.SQLiteDBHelper.RollbackTrans();
                msg(ee.Message + ee.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// 还钱保存按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HQbuttonSave_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as ZCbuttonSave_Click, with initHQ resetting the form.
            if (HQCheck())
            {
                bool save = HQSave();
                if (save)
                {
                    msg("保存成功");
                    tabQuary_Loaded(null, null);
                    tabControl1.SelectedIndex = 1;
                    initHQ();
                    buttonCancelVisible(false, true);
                }
            }
        }
        /// <summary>
        /// 还钱继续保存按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HQbuttonSaveContinue_Click(object sender, RoutedEventArgs e)
        {
            if (HQCheck())
            {
                bool save = HQSave();
                if (save)
                {
                    msg("保存成功");
                    HQtextBoxAmount.Text = string.Empty;
                    HQtextBoxRemark.Text = string.Empty;
                    // Also clears HQcomboBoxLX so the extra amount does not carry over.
                    HQcomboBoxLX.Text = string.Empty;
                }
            }
        }
        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tabQuary_Loaded(object sender, RoutedEventArgs e)//标签页--查询
        {
            // Rebuilds the voucher list from scratch. Every call clears StackPanel and adds one
            // row per DataTable row from Query, in the table's order. Saves and deletes call it
            // with null arguments, which works because sender and e are never read.
            DAL.Vounch dALVounch = new DAL.Vounch();
            StackPanel.Children.Clear();
            StackPanel.CanVerticallyScroll = true;
            DataTable dt = dALVounch.Query(user, book);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                StackPanel.Children.Add(this.createRowControl(dt.Rows[i]));
            }
        }

        /// <summary>
        /// 创造单元行
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        private UIElement createRowControl(DataRow r)
        {
            // Builds one row for a query result. The handlers later walk this exact tree, so its
            // shape is a contract: the hidden Label with VOUCHER_ID is the grid's first child at
            // column 0, row 0. Column 2 holds Border b, whose Canvas has the amount Border first
            // and the link StackPanel second.
            string biz_type = r["biz_type"].ToString();
            string action_type = r["action_type"].ToString();
            // sign must parse as a 16-bit integer; -1 paints the amount red, any other value
            // green.
            int sign = Convert.ToInt16(r["sign"].ToString());

            Label label = new Label();
            // The Label is added to the grid before b1, which also sits at column 0, row 0.
            // Because GetGridControl returns the first match, this order lets the edit, copy and
            // delete links find the voucher id.
            label.Content = r["VOUCHER_ID"];
            label.Visibility = System.Windows.Visibility.Hidden;
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, 0);

            TextBlockExtender t1 = new TextBlockExtender();
            t1.Margin = new System.Windows.Thickness(7,0,0,0);
            t1.Foreground = new SolidColorBrush(Color.FromRgb(221,134,56));
            // Only the date part of trade_time is shown, as year, month and day joined by dashes.
            t1.Text = Convert.ToDateTime(r["trade_time"]).ToString("yyyy-MM-dd");
            t1.FontSize = 9;
            t1.HorizontalAlignment = HorizontalAlignment.Center;
            t1.VerticalAlignment = VerticalAlignment.Center;
            Border b1 = new Border();
            b1.BorderBrush = new SolidColorBrush(Color.FromRgb(221,134,56));
            b1.BorderThickness = new Thickness(0,0,0,1);
            b1.VerticalAlignment = VerticalAlignment.Stretch;
            b1.HorizontalAlignment = HorizontalAlignment.Stretch;
            b1.Child = t1;
            Grid.SetRow(b1, 0);
            Grid.SetColumn(b1, 0);

            TextBlock t2 = new TextBlock();
            // The middle column shows the lx value of the query row as plain text, wrapping when
            // it is long.
            t2.Text = r["lx"].ToString();
            t2.FontSize = 12;
            t2.HorizontalAlignment = HorizontalAlignment.Left;
            t2.VerticalAlignment = VerticalAlignment.Center;
            t2.Foreground = new SolidColorBrush(Color.FromRgb(221,134,56));
            t2.TextWrapping = TextWrapping.Wrap ;
            t2.Margin = new Thickness(4,0,0,0);
            Border b2 = new Border();
            b2.BorderBrush = new SolidColorBrush(Color.FromRgb(221,134,56));
            b2.BorderThickness = new Thickness(1,0,0,1);
            b2.VerticalAlignment = VerticalAlignment.Stretch;
            b2.HorizontalAlignment = HorizontalAlignment.Stretch;
            b2.Child = t2;
            Grid.SetRow(b2, 0);
            Grid.SetColumn(b2, 1);


            TextBlockExtender t4 = new TextBlockExtender();
            t4.FontSize = 9;
            // Zero amounts leave the cell empty. Others use N2: two decimals with the current
            // culture's group separator, so 1234.5 shows as 1,234.50 under an English culture.
            if (Convert.ToDecimal(r["amount"]) != 0)
            {
                t4.Text = string.Format("{0:N2}", Convert.ToDecimal(r["amount"]));
            }
            else
            {
                t4.Text = string.Empty;
            }
            t4.VerticalAlignment = VerticalAlignment.Center;
            t4.HorizontalAlignment = HorizontalAlignment.Center;
            t4.SnapsToDevicePixels = true;
            if (sign == -1)
            {
                t4.Foreground = new SolidColorBrush(Color.FromRgb(255,0,0));
            }
            else
            {
                t4.Foreground = new SolidColorBrush(Color.FromRgb(0,255,0));
            }
            Border b4 = new Border();
            // The 110-pixel width is reused for the link panel s, so the links cover exactly the
            // amount area.
            b4.Width = 110;
            b4.BorderThickness = new Thickness(1, 0, 0, 0);
            b4.VerticalAlignment = VerticalAlignment.Stretch;
            b4.HorizontalAlignment = HorizontalAlignment.Stretch;
            b4.Child = t4;
            t4.VerticalAlignment = VerticalAlignment.Center;
            t4.HorizontalAlignment = HorizontalAlignment.Right;

            // A Canvas lets the amount and the link panel overlap at almost the same spot. Their
            // order in Children, amount first and links second, is what c_MouseMove and
            // c_MouseLeave index.
            Canvas ca = new Canvas();
            ca.Children.Add(b4);
            Canvas.SetLeft(b4, 0);
            Canvas.SetTop(b4, 4);

            Border b = new Border();
            b.BorderBrush = new SolidColorBrush(Color.FromRgb(221,134,56));
            b.BorderThickness = new Thickness(1, 0, 0, 0);
            b.VerticalAlignment = VerticalAlignment.Stretch;
            b.HorizontalAlignment = HorizontalAlignment.Stretch;
            b.Child = ca;
            Grid.SetRow(b, 0);
            Grid.SetColumn(b, 2);
            Grid.SetColumnSpan(b, 2);

            //Content="编辑"
            Hyperlink hl1 = new Hyperlink();
            hl1.TextDecorations = null;
            // Each link's handler finds its row by walking Parent upward from the Hyperlink, so
            // the TextBlock wrapper, the StackPanel, the Canvas and Border b must stay in that
            // nesting for the casts to succeed.
            hl1.Click += new RoutedEventHandler(hlEdit_Click);
            TextBlock t3 = new TextBlock();
            t3.Margin = new Thickness(2.5);
            hl1.FocusVisualStyle = null;
            hl1.Foreground = new SolidColorBrush(Color.FromRgb(221, 134, 56));
            TextBlockExtender te1 = new TextBlockExtender();
            te1.FontSize = 9;
            te1.Text = "编辑";
            te1.FocusVisualStyle = null;
            te1.Foreground = new SolidColorBrush(Color.FromRgb(221, 134, 56));
            hl1.Inlines.Add(te1);
            t3.Inlines.Add(hl1);

            //Content="删除"
            Hyperlink hl2 = new Hyperlink();
            hl2.TextDecorations = null;
            hl2.FocusVisualStyle = null;
            hl2.Click += new RoutedEventHandler(hlDel_Click);
            TextBlock t5 = new TextBlock();
            t5.Margin = new Thickness(2.5);
            hl2.Foreground = new SolidColorBrush(Color.FromRgb(221, 134, 56));
            TextBlockExtender te2 = new TextBlockExtender();
            te2.FontSize = 9;
            te2.Text = "删除";
            te2.FocusVisualStyle = null;
            te2.Foreground = new SolidColorBrush(Color.FromRgb(221, 134, 56));
            hl2.Inlines.Add(te2);
            t5.Inlines.Add(hl2);

            //Content="复制"
            Hyperlink hl3 = new Hyperlink();
            hl3.FocusVisualStyle = null;
            hl3.TextDecorations = null;
            hl3.Click += new RoutedEventHandler(hlCopy_Click);
            hl3.Foreground = new SolidColorBrush(Color.FromRgb(221, 134, 56));
            TextBlockExtender te3 = new TextBlockExtender();
            te3.FontSize = 9;
            te3.Text = "复制";
            te3.FocusVisualStyle = null;
            te3.Foreground = new SolidColorBrush(Color.FromRgb(221, 134, 56));
            hl3.Inlines.Add(te3);
            TextBlock t6 = new TextBlock();
            t6.Margin = new Thickness(2.5);
            t6.Inlines.Add(hl3);

            StackPanel s = new StackPanel();
            s.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            s.Width = b4.Width;
            s.Orientation = Orientation.Horizontal;
            s.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            s.VerticalAlignment = VerticalAlignment.Stretch;
            // The links start hidden and appear only while the pointer is over the row. When
            // canEditVoucher rejects the voucher's type pair the panel stays empty, so hovering
            // just covers the amount with a white strip.
            s.Visibility = System.Windows.Visibility.Hidden;
            if (canEditVoucher(action_type, biz_type))
            {
                s.Children.Add(t3);
                s.Children.Add(t5);
                s.Children.Add(t6);
            }
            ca.Children.Add(s);
            Canvas.SetLeft(s, 1);
            Canvas.SetTop(s, 2.5);

            b.BorderBrush = new SolidColorBrush(Color.FromRgb(221, 134, 56));
            b.BorderThickness = new Thickness(1, 0, 0, 1);

            Grid g = new Grid();
            g.Height = 25;
            g.HorizontalAlignment = HorizontalAlignment.Stretch;
            g.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            g.VerticalAlignment = VerticalAlignment.Center;
            // This Center alignment overrides the earlier Stretch, so the row is only as wide as
            // its columns: 81 + 206 + 121 = 408 pixels.
            g.HorizontalAlignment = HorizontalAlignment.Center;

            RowDefinition row1 = new RowDefinition();
            g.RowDefinitions.Add(row1);
            ColumnDefinition column0 = new ColumnDefinition();
            column0.Width = new GridLength(81);
            g.ColumnDefinitions.Add(column0);
            ColumnDefinition column1 = new ColumnDefinition();
            column1.Width = new GridLength(206);
            g.ColumnDefinitions.Add(column1);
            ColumnDefinition column2 = new ColumnDefinition();
            column2.Width = new GridLength(121);
            g.ColumnDefinitions.Add(column2);
            g.Children.Add(label);
            g.Children.Add(b1);
            g.Children.Add(b2);
            g.Children.Add(b);
            g.ShowGridLines = false;
            // The hover handlers are attached to the Grid itself, so sender in c_MouseMove and
            // c_MouseLeave is this row.
            g.MouseMove += new System.Windows.Input.MouseEventHandler(c_MouseMove);
            g.MouseLeave += new System.Windows.Input.MouseEventHandler(c_MouseLeave);
            return g;
        }

        /// <summary>
        /// 判断是否能编辑凭证
        /// </summary>
        /// <param name="action_type"></param>
        /// <param name="bizType"></param>
        /// <returns></returns>
        private bool canEditVoucher(string action_type, string bizType)
        {
            // Returns true only when action_type and biz_type form one of seven matching pairs,
            // such as ACT_EXPENSE with BIZ_EXPENSE. A mixed pair, for example ACT_EXPENSE with
            // BIZ_TRANSFER, gets no edit, delete or copy links. == on strings is ordinal, so case
            // and spacing must match the constants exactly.
            bool can = false;
            if (action_type == Model.Const.ACT_EXPENSE && bizType == Model.Const.BIZ_EXPENSE)
            {
                can = true;
            }
            if (action_type == Model.Const.ACT_INCOME && bizType == Model.Const.BIZ_INCOME)
            {
                can = true;
            }
            if (bizType == Model.Const.BIZ_TRANSFER && action_type == Model.Const.ACT_TRANSFER)
            {
                can = true;
            }
            if (bizType == Model.Const.BIZ_BORROW && action_type == Model.Const.ACT_BORROW)
            {
                can = true;
            }
            if (bizType == Model.Const.BIZ_LEND && action_type == Model.Const.ACT_LEND)
            {
                can = true;
            }
            if (bizType == Model.Const.BIZ_RECEIPT && action_type == Model.Const.ACT_RECEIPT)
            {
                can = true;
            }
            if (bizType == Model.Const.BIZ_PAYMENT && action_type == Model.Const.ACT_PAYMENT)
            {
                can = true;
            }
            return can;

        }
        /// <summary>
        /// 复制凭证
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void hlCopy_Click(object sender, RoutedEventArgs e)
        {
            // Walks from the Hyperlink up through TextBlock, StackPanel, Canvas and Border to the
            // row Grid, then reads the hidden Label as the voucher id. Passing false loads the
            // voucher without setting EditVoucher, so saving the copy leaves the ids at their
            // defaults.
            Hyperlink h = (Hyperlink)sender;
            TextBlock t = (TextBlock)h.Parent;
            StackPanel s = (StackPanel)t.Parent;
            Border b = (Border)((Canvas)s.Parent).Parent;
            Grid g = (Grid)b.Parent;
            Label lb = (Label)GetGridControl(g, 0, 0);
            ClickEditVoucher(Convert.ToInt32(lb.Content.ToString()), false);

        }
        /// <summary>
        /// 删除行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void hlDel_Click(object sender, RoutedEventArgs e)
        {
            // Deletes only when the yes/no dialog returns true; ShowDialog returns bool?, so false
            // and null both cancel. The id goes to Delete as the Label's string content, and the
            // list is rebuilt. This call runs outside the SQLiteDBHelper transaction calls the
            // save methods use.
            msgYN msgyn = new msgYN("是否要删除此凭证");
            msgyn.Owner = this;
            bool? flag = msgyn.ShowDialog();
            if (flag == true)
            {
                Hyperlink h = (Hyperlink)sender;
                TextBlock t = (TextBlock)h.Parent;
                StackPanel s = (StackPanel)t.Parent;
                Border b = (Border)((Canvas)s.Parent).Parent;
                Grid g = (Grid)b.Parent;
                Label lb = (Label)GetGridControl(g, 0, 0);
                DAL.Vounch vounch = new DAL.Vounch();
                vounch.Delete(lb.Content.ToString());
                tabQuary_Loaded(null, null);
            }
        }
        /// <summary>
        /// 点击编辑凭证
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void hlEdit_Click(object sender, RoutedEventArgs e)
        {
            // Same tree walk as hlCopy_Click, with isEdit true so the loaded voucher becomes
            // EditVoucher.
            Hyperlink h = (Hyperlink)sender;
            TextBlock t = (TextBlock)h.Parent;
            StackPanel s = (StackPanel)t.Parent;
            Border b = (Border)((Canvas)s.Parent).Parent;
            Grid g = (Grid)b.Parent;
            Label lb = (Label)GetGridControl(g, 0, 0);
            ClickEditVoucher(Convert.ToInt32(lb.Content.ToString()), true);

        }
        /// <summary>
        /// 方格离开的时候
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void c_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Restores the white background and hides the link panel, found as child 1 of the
            // Canvas inside the Border at column 2, row 0.
            Grid g = (Grid)sender;
            g.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            Border b = (Border)GetGridControl(g, 2, 0);
            Canvas c = (Canvas)b.Child;
            StackPanel s = (StackPanel)c.Children[1];
            s.Visibility = System.Windows.Visibility.Hidden;
        }
        /// <summary>
        /// 鼠标移动到方格上面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void c_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {

            // Shows the link panel on each mouse move over the row; c_MouseLeave hides it again.
            Grid g = (Grid)sender;
            Border b = (Border)GetGridControl(g, 2, 0);
            Canvas c = (Canvas)b.Child;
            StackPanel s = (StackPanel)c.Children[1];
            s.Visibility = System.Windows.Visibility.Visible;
        }
        /// <summary>
        /// 获取页面上的某个控件
        /// </summary>
        /// <param name="g"></param>
        /// <param name="column_value"></param>
        /// <param name="row_value"></param>
        /// <returns></returns>
        private UIElement GetGridControl(Grid g, int column_value, int row_value)
        {
            // Scans the grid's children in insertion order and returns the first at the given row
            // and column, or null if none sits there. The parameters are column first, then row.
            // Example: (g, 2, 0) on a createRowControl row returns Border b; (g, 0, 0) returns the
            // Label, not b1, because the Label was added first.
            int total = g.Children.Count;
            for (int i = 0; i < total; i++)
            {
                UIElement current_control = g.Children[i];
                if (Grid.GetRow(current_control) == row_value &&
                     Grid.GetColumn(current_control) == column_value)
                {
                    return current_control;
                }
            }
            //If I did not find the control I was looking for
            return null;
        }

        private void SetAccount(String subject_cate, ComboBox comboAccount, ComboBox comboLXType, Label LabelLXType, string account_type)
        {
            DAL.Subject dALSubject = new DAL.Subject();
            // Selects, by its subject_id as a string, the first subject GetSubjectType returns for
            // subject_cate and account_type. A non-null result must hold at least one element,
            // since element 0 is read.
            Model.Subject[] subjects4 = dALSubject.GetSubjectType(user, book, subject_cate, "1", null, account_type);
            if (subjects4 != null)
            {
                comboAccount.SelectedValue = subjects4[0].subject_id.ToString();
                // When a type combo is passed and the subject has a nonzero co_subject_id, that
                // subject is selected in it and the combo and its label are hidden; otherwise both
                // are shown. LabelLXType must be given whenever comboLXType is.
                if (comboLXType != null && subjects4[0].co_subject_id != 0)
                {
                    comboLXType.SelectedValue = subjects4[0].co_subject_id;
                    LabelLXType.Visibility = Visibility.Hidden;
                    comboLXType.Visibility = Visibility.Hidden;
                }
                else
                {
                    if (comboLXType != null)
                    {
                        LabelLXType.Visibility = Visibility.Visible;
                        comboLXType.Visibility = Visibility.Visible;
                    }
                }
            }
            // A null result hides this window and opens the fixed web address through the shell.
            if (subjects4 == null)
            {
                this.Visibility = Visibility.Hidden;
                System.Diagnostics.Process.Start("http://www.renravio.com/");
            }
        }
        /// <summary>
        /// 导航页面切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tabControl2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = false;
            try
            {
                // SelectionChanged is a bubbling routed event, so selection changes in any combo
                // box inside the tabs also arrive here. Comparing OriginalSource with tabControl2
                // stops those from re-initialising the form.
                if (e.OriginalSource == tabControl2)
                {
                    TabControl tb = (TabControl)sender;
                    // Each tab switch rebuilds that tab from fresh DAL queries and resets its
                    // fields, so unsaved input on a tab is lost when the user leaves it.
                    // ClickEditVoucher relies on this reset happening before it fills the fields.
                    if (tb.SelectedIndex == 0)//支出
                    {
                        initZC();
                    }
                    if (tb.SelectedIndex == 1)//收入
                    {
                        //初始化界面

                        initSR();
                    }
                    if (tb.SelectedIndex == 2)//转账
                    {
                        initZZ();
                    }
                    if (tb.SelectedIndex == 3)//借入
                    {
                        initJR();
                    }
                    if (tb.SelectedIndex == 4)//借出
                    {
                        initJC();
                    }
                    if (tb.SelectedIndex == 5)//收钱
                    {
                        initSQ();
                    }
                    if (tb.SelectedIndex == 6)//还钱
                    {
                        initHQ();
                    }
                    // The first three tabs have no debt account picker, so handling ends for them.
                    if (tb.SelectedIndex < 3) return;
                    // For tabs 3 to 6, a debt account list with exactly one item is selected and
                    // hidden along with its label. On tab 5 with several items and a selection,
                    // the method stops without further changes.
                    if (tb.SelectedIndex == 3 && JRComboBoxAccountTo.Items.Count == 1)
                    {
                        JRComboBoxAccountTo.SelectedIndex = 0;
                        JRComboBoxAccountTo.Visibility = Visibility.Hidden;
                        JRLabelAccountTo.Visibility = Visibility.Hidden;
                        return;
                    }
                    if (tb.SelectedIndex == 4 && JCComboBoxAccountTo.Items.Count == 1)
                    {
                        JCComboBoxAccountTo.SelectedIndex = 0;
                        JCComboBoxAccountTo.Visibility = Visibility.Hidden;
                        JCLabelAccountTo.Visibility = Visibility.Hidden;
                        return;
                    }
                    if (tb.SelectedIndex == 5 && SQComboBoxAccountTo.Items.Count == 1)
                    {
                        SQComboBoxAccountTo.SelectedIndex = 0;
                        SQComboBoxAccountTo.Visibility = Visibility.Hidden;
                        SQLabelAccountTo.Visibility = Visibility.Hidden;
                        return;
                    }
                    if (tb.SelectedIndex == 5 && SQComboBoxAccountTo.Items.Count > 1 && SQComboBoxAccountTo.SelectedItem != null)
                    {
                        return;
                    }
                    if (tb.SelectedIndex == 6 && HQComboBoxAccountTo.Items.Count == 1)
                    {
                        HQComboBoxAccountTo.SelectedIndex = 0;
                        HQComboBoxAccountTo.Visibility = Visibility.Hidden;
                        HQLabelAccountTo.Visibility = Visibility.Hidden;
                        return;
                    }
                }
            }
            catch (Exception ee)
            {
                // Errors here go to a plain MessageBox rather than the msg dialog.
                System.Windows.MessageBox.Show(ee.Message + ee.StackTrace);
            }
        }
        /// <summary>
        /// 点击编辑凭证
        /// </summary>
        /// <param name="voucher_id"></param>
        /// <param name="isEdit"></param>
        private void ClickEditVoucher(int voucher_id, bool isEdit)
        {
            DAL.Vounch dALVounch = new DAL.Vounch();
            // Loads the voucher with this id for the current tenant and book and shows it in the
            // matching entry tab. With isEdit true it becomes EditVoucher so the next save
            // overwrites it. With false it only fills the form as a template.
            Model.Vounch v = dALVounch.Get(voucher_id, user.TenantId, book.book_id);
            bool alsoEdit = false;
            if (isEdit)
            {
                EditVoucher = v;
                alsoEdit = true;
            }
            // All entry tabs and the list tab are disabled first. In edit mode only the voucher's
            // own tab is re-enabled at the end of its branch, leaving save or cancel as the user's
            // choices.
            setControlEnable(false);
            // Cancel buttons are always shown here; save-continue is hidden only when editing, so
            // a copied voucher can still be saved repeatedly.
            buttonCancelVisible(true, alsoEdit);
            tabControl1.SelectedIndex = 0;
            if (v.action_type == Model.Const.ACT_EXPENSE)//支出
            {
                // The tab is selected before any field is set, because a tab change raises
                // tabControl2_SelectionChanged, whose init call resets the fields. If tab 0 is
                // already selected, no reset happens and the values simply overwrite the current
                // ones.
                tabControl2.SelectedIndex = 0;
                ZCtextBoxActi.Text = v.activity;
                ZCDatetimePickerTradeTime.Value = v.trade_time;
                // entrys[0] is read as the account side and entrys[1] as the category side, the
                // order ZCSave writes; the amount comes from entrys[0].
                ZCcomboBoxAccount.SelectedValue = ((Model.Entry)v.entrys[0]).subject_id;
                ZCcomboBoxSubjectType.SelectedValue = ((Model.Entry)v.entrys[1]).subject_id;
                ZCtextBoxAmount.Value = Convert.ToDecimal(((Model.Entry)v.entrys[0]).amount);
                ZCcomboBoxPayee.SelectedValue = v.payee_id;
                ArrayList tagCoutns = new ArrayList();
                // Tags are restored by name. Each nonempty name in tagNames selects every
                // Model.Tag in the combo with an equal tag_name. A name with no match is dropped,
                // and a name listed twice adds its tag twice.
                for (int i = 0; i < v.tagNames.Length; i++)
                {
                    if (v.tagNames[i].Equals(""))
                    { }
                    else
                    {
                        for (int n = 0; n < ZCcomboBoxTag.Items.Count; n++)
                        {
                            Model.Tag tag = (Model.Tag)ZCcomboBoxTag.Items[n];
                            if (v.tagNames[i].Equals(tag.tag_name))
                            {
                                tagCoutns.Add(tag);
                            }
                        }
                    }
                }
                ZCcomboBoxTag.SelectedItems = tagCoutns;
                ZCtextBoxRemark.Text = v.remark;
                // A picture is loaded only when a path was stored, and one left from an earlier
                // choice is cleared otherwise. The path must be an absolute URI, because that is
                // how saveImgSource saves it.
                if(v.pic != "")
                {
                    imgPicExpese.Source = new BitmapImage(new Uri(v.pic));
                }
                else
                {
                    imgPicExpese.Source = null;
                }
                imgPic_SourceUpdated(imgPicExpese);
                if(isEdit) ((TabItem)tabControl2.Items[0]).IsEnabled = true;
            }
            else if (v.action_type == Model.Const.ACT_INCOME)//收入
            {
                // Same field mapping as the ZC branch, with tags restored into SRCheckComboBoxTag
                // and the stored picture loaded when pic is nonempty.
                tabControl2.SelectedIndex = 1;
                SRtextBoxActi.Text = v.activity;
                SRDatetimePickerTradeTime.Value = v.trade_time;
                SRcomboBoxAccount.SelectedValue = ((Model.Entry)v.entrys[0]).subject_id;
                SRcomboBoxSubjectType.SelectedValue = ((Model.Entry)v.entrys[1]).subject_id;
                SRtextBoxAmount.Value = Convert.ToDecimal(((Model.Entry)v.entrys[0]).amount);
                SRcomboBoxPayee.SelectedValue = v.payee_id;
                ArrayList tagCoutns = new ArrayList();
                for (int i=0; i< v.tagNames.Length; i++)
                {
                    if (v.tagNames[i].Equals(""))
                    { }
                    else
                    {
                        for (int n =0; n<SRCheckComboBoxTag.Items.Count;n++ )
                        {
                            Model.Tag tag = (Model.Tag)SRCheckComboBoxTag.Items[n];
                            if (v.tagNames[i].Equals(tag.tag_name)) 
                            {
                                tagCoutns.Add(tag);
                            }                            
                        }
                    }
                }
                SRCheckComboBoxTag.SelectedItems = tagCoutns;
                SRtextBoxRemark.Text = v.remark;
                if (v.pic != "")
                {
                    imgPicIncome.Source = new BitmapImage(new Uri(v.pic));
                }
                imgPic_SourceUpdated(imgPicIncome);
                if (isEdit) ((TabItem)tabControl2.Items[1]).IsEnabled = true;
            }
            else if (v.action_type == Model.Const.ACT_TRANSFER)//转账
            {
                tabControl2.SelectedIndex = 2;
                ZZtextBoxActi.Text = v.activity;
                ZZDatetimePickerTradeTime.Value = v.trade_time;
                ZZcomboBoxAccount.SelectedValue = ((Model.Entry)v.entrys[0]).subject_id;
                // entrys[0] goes back to the source combo and entrys[1] to the target combo, the
                // order ZZSave writes them.
                ZZcomboBoxAccountTo.SelectedValue = ((Model.Entry)v.entrys[1]).subject_id;
                ZZtextBoxAmount.Value = Convert.ToDecimal(((Model.Entry)v.entrys[0]).amount);
                ZZcomboBoxPayee.SelectedValue = v.payee_id;
                ArrayList tagCoutns = new ArrayList();
                for (int i = 0; i < v.tagNames.Length; i++)
                {
                    if (v.tagNames[i].Equals(""))
                    { }
                    else
                    {
                        for (int n = 0; n < ZZCheckComboBoxTag.Items.Count; n++)
                        {
                            Model.Tag tag = (Model.Tag)ZZCheckComboBoxTag.Items[n];
                            if (v.tagNames[i].Equals(tag.tag_name))
                            {
                                tagCoutns.Add(tag);
                            }
                        }
                    }
                }
                ZZCheckComboBoxTag.SelectedItems = tagCoutns;
                ZZtextBoxRemark.Text = v.remark;
                if (isEdit) ((TabItem)tabControl2.Items[2]).IsEnabled = true;
            }
            else if (v.action_type == Model.Const.ACT_BORROW)//借入
            {
                tabControl2.SelectedIndex = 3;
                JRDatetimePickerTradeTime.Value = v.trade_time;
                // The borrow form has no name field, so only date, amount, both accounts, payee,
                // tags and remark are restored.
                JRtextBoxAmount.Value = Convert.ToDecimal(((Model.Entry)v.entrys[0]).amount);
                JRcomboBoxAccount.SelectedValue = ((Model.Entry)v.entrys[0]).subject_id;
                JRComboBoxAccountTo.SelectedValue = ((Model.Entry)v.entrys[1]).subject_id;
                JRcomboBoxPayee.SelectedValue = v.payee_id;
                ArrayList tagCoutns = new ArrayList();
                for (int i = 0; i < v.tagNames.Length; i++)
                {
                    if (v.tagNames[i].Equals(""))
                    { }
                    else
                    {
                        for (int n = 0; n < JRCheckComboBoxTag.Items.Count; n++)
                        {
                            Model.Tag tag = (Model.Tag)JRCheckComboBoxTag.Items[n];
                            if (v.tagNames[i].Equals(tag.tag_name))
                            {
                                tagCoutns.Add(tag);
                            }
                        }
                    }
                }
                JRCheckComboBoxTag.SelectedItems = tagCoutns;
                JRtextBoxRemark.Text = v.remark;
                if (isEdit) ((TabItem)tabControl2.Items[3]).IsEnabled = true;
            }
            else if (v.action_type == Model.Const.ACT_LEND)//借出
            {
                tabControl2.SelectedIndex = 4;
                JCDatetimePickerTradeTime.Value = v.trade_time;
                // Same mapping as the borrow branch: entrys[0] to the fund account, entrys[1] to
                // the receivable account.
                JCtextBoxAmount.Value = Convert.ToDecimal(((Model.Entry)v.entrys[0]).amount);
                JCcomboBoxAccount.SelectedValue = ((Model.Entry)v.entrys[0]).subject_id;
                JCComboBoxAccountTo.SelectedValue = ((Model.Entry)v.entrys[1]).subject_id;
                JCcomboBoxPayee.SelectedValue = v.payee_id;
                ArrayList tagCoutns = new ArrayList();
                for (int i = 0; i < v.tagNames.Length; i++)
                {
                    if (v.tagNames[i].Equals(""))
                    { }
                    else
                    {
                        for (int n = 0; n < JCCheckComboBoxTag.Items.Count; n++)
                        {
                            Model.Tag tag = (Model.Tag)JCCheckComboBoxTag.Items[n];
                            if (v.tagNames[i].Equals(tag.tag_name))
                            {
                                tagCoutns.Add(tag);
                            }
                        }
                    }
                }
                JCCheckComboBoxTag.SelectedItems = tagCoutns;
                JCtextBoxRemark.Text = v.remark;
                if (isEdit) ((TabItem)tabControl2.Items[4]).IsEnabled = true;
            }
            else if (v.action_type == Model.Const.ACT_RECEIPT)//收款
            {
                tabControl2.SelectedIndex = 5;
                SQDatetimePickerTradeTime.Value = v.trade_time;
                // The principal is read from entrys[1], the receivable side, because entrys[0]
                // holds principal plus extra amount. Example: entries of 1050, 1000 and 50 restore
                // 1000 as the amount and 50 as the extra amount.
                SQtextBoxAmount.Value = Convert.ToDecimal(((Model.Entry)v.entrys[1]).amount);
                // A two-entry voucher leaves SQcomboBoxLX and SQcomboBoxLXLB as initSQ set them.
                if (v.entrys.Count == 3)
                {
                    SQcomboBoxLX.Value = Convert.ToDecimal(((Model.Entry)v.entrys[2]).amount);
                    SQcomboBoxLXLB.SelectedValue = ((Model.Entry)v.entrys[2]).subject_id;
                }
                SQcomboBoxAccount.SelectedValue = ((Model.Entry)v.entrys[0]).subject_id;
                // Changing SQComboBoxAccountTo raises SQComboBoxAccountTo_SelectionChanged, which
                // can replace and lock the SQcomboBoxLXLB subject set above when the account has a
                // positive co_subject_id.
                SQComboBoxAccountTo.SelectedValue = ((Model.Entry)v.entrys[1]).subject_id;
                SQcomboBoxPayee.SelectedValue = v.payee_id;
                ArrayList tagCoutns = new ArrayList();
                for (int i = 0; i < v.tagNames.Length; i++)
                {
                    if (v.tagNames[i].Equals(""))
                    { }
                    else
                    {
                        for (int n = 0; n < SQCheckComboBoxTag.Items.Count; n++)
                        {
                            Model.Tag tag = (Model.Tag)SQCheckComboBoxTag.Items[n];
                            if (v.tagNames[i].Equals(tag.tag_name))
                            {
                                tagCoutns.Add(tag);
                            }
                        }
                    }
                }
                SQCheckComboBoxTag.SelectedItems = tagCoutns;
                SQtextBoxRemark.Text = v.remark;
                if (isEdit) ((TabItem)tabControl2.Items[5]).IsEnabled = true;
            }
            else if (v.action_type == Model.Const.ACT_PAYMENT)//付款
            {
                tabControl2.SelectedIndex = 6;
                HQDatetimePickerTradeTime.Value = v.trade_time;
                // Same layout as the SQ branch: the principal comes from entrys[1], and the extra
                // amount and its subject from entrys[2].
                HQtextBoxAmount.Value = Convert.ToDecimal(((Model.Entry)v.entrys[1]).amount);
                if (v.entrys.Count == 3)
                {
                    HQcomboBoxLX.Value = Convert.ToDecimal(((Model.Entry)v.entrys[2]).amount);
                    HQcomboBoxLXLB.SelectedValue = ((Model.Entry)v.entrys[2]).subject_id;
                }
                HQcomboBoxAccount.SelectedValue = ((Model.Entry)v.entrys[0]).subject_id;
                // As on the SQ tab, changing the payable account raises
                // HQComboBoxAccountTo_SelectionChanged, which may override and lock the restored
                // HQcomboBoxLXLB subject.
                HQComboBoxAccountTo.SelectedValue = ((Model.Entry)v.entrys[1]).subject_id;
                HQcomboBoxPayee.SelectedValue = v.payee_id;
                ArrayList tagCoutns = new ArrayList();
                for (int i = 0; i < v.tagNames.Length; i++)
                {
                    if (v.tagNames[i].Equals(""))
                    { }
                    else
                    {
                        for (int n = 0; n < HQCheckComboBoxTag.Items.Count; n++)
                        {
                            Model.Tag tag = (Model.Tag)HQCheckComboBoxTag.Items[n];
                            if (v.tagNames[i].Equals(tag.tag_name)) 
                            {
                                tagCoutns.Add(tag);
                            }
                        }
                    }
                }
                HQCheckComboBoxTag.SelectedItems = tagCoutns;
                HQtextBoxRemark.Text = v.remark;
                if (isEdit) ((TabItem)tabControl2.Items[6]).IsEnabled = true;
            }
        }
        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// 设置控件无效化
        /// </summary>
        /// <param name="enable"></param>
        private void setControlEnable(bool enable)
        {
            ((TabItem)tabControl1.Items[1]).IsEnabled = enable;
            // Turns the list tab of tabControl1 and every tab of tabControl2 on or off together.
            // ClickEditVoucher passes false; successful saves and buttonCancel_Click pass true.
            for (int i = 0; i < tabControl2.Items.Count; i++)
            {
                TabItem item = (TabItem)tabControl2.Items[i];
                item.IsEnabled = enable;
            }
        }

        private void comboBoxPayee_LostFocus(object sender, RoutedEventArgs e)
        {
            // When focus leaves a payee combo without a selected value, leftover typed text is
            // cleared. The box then never shows a name that the save would store as payee 0.
            if (((ComboBox)sender).SelectedValue == null)
            {
                ((ComboBox)sender).Text = string.Empty;
            }
        }
        /// <summary>
        /// 导航切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tabControl1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Switching to the list tab rebuilds the list from the database each time.
            if (tabControl1.SelectedIndex == 1)
            {
                this.tabQuary_Loaded(null, null);
            }
        }

        private void SRtextBoxAmount_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Casts sender, so it serves any CalculatorUpDown it is attached to. The value is
                // first rounded to two decimals by decimal.Round, whose default rounds midpoints
                // to even: 2.345 becomes 2.34, 2.355 becomes 2.36. An empty box makes Value.Value
                // throw, which the empty catch ignores.
                CalculatorUpDown u = (CalculatorUpDown)sender;
                decimal d = u.Value.Value;
                u.Text = decimal.Round(d, 2).ToString();
                // Beyond ±999999999999 the text is wiped, a message is shown and focus returns to
                // the box; the rounded text has already been written by then.
                if (d > 999999999999M || d < -999999999999M)
                {
                    u.Text = "";
                    msg("金额必须为12位整数2位小数,，请重新填写");
                    u.Focus();
                }
            }
            catch { }
        }


        private void buttonPic_Click(object sender, RoutedEventArgs e)
        {
            // Picks a picture for the ZC tab; a cancelled dialog gives an empty path, which
            // saveImgSource ignores.
            saveImgSource(imgPicExpese,selectPicture());
        }

        private void saveImgSource(Image image,string path)
        {
            // An empty path, which selectPicture returns on cancel, leaves the image as it was.
            if (path == "") return;

            // Pictures are copied into a voucherimages folder under the application base
            // directory, which is created on first use.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            //查找应用程序目录下是否有voucherimages目录
            if (!System.IO.Directory.Exists(dir + "/voucherimages"))
            {
                System.IO.Directory.CreateDirectory(dir + "/voucherimages");
            }
            //子目录vouchimages(凭证图片目录)
            //以guid字符串获得文件名
            string fileName = Guid.NewGuid().ToString("N");
            //文件路径
            string fullPath = dir + "voucherimages/" + fileName;
            // The copy gets a new GUID name in N format: 32 hex digits, no dashes, no extension.
            // The Image then points to the copy rather than the user's file, and that source is
            // what the save methods store in pic. A failed copy or load is reported, and the Image
            // keeps its previous source.
            try
            {
                //复制文件到定义好的路径，允许覆盖
                System.IO.File.Copy(path, fullPath, true);
                //设置到控件上（file协议）
                image.Source = new BitmapImage(new Uri(fullPath));
                //调整大小
                imgPic_SourceUpdated(image);
            }
            catch (Exception ex)
            {
                msg(ex.Message);
            }
            
        }

        /// <summary>
        /// 打开图片,并返回全路径
        /// </summary>
        /// <returns></returns>
        private string selectPicture()
        {
            // Returns the full path of one chosen bmp, gif, jpg or png file, or an empty string
            // when the dialog is not closed with OK. It uses the Windows Forms OpenFileDialog
            // rather than a WPF dialog.
            string path = "";
            System.Windows.Forms.OpenFileDialog od = new System.Windows.Forms.OpenFileDialog();
            //限定文件只能为图片
            od.Filter = "图片(*.bmp;*.gif;*.jpg;*.png)|*.bmp;*.gif;*.jpg;*.png";
            od.Multiselect = false;
            if (System.Windows.Forms.DialogResult.OK == od.ShowDialog())
            {
                //获得全路径
                path = od.FileName;
            }
            return path;
        }

        private void imgPic_SourceUpdated(Image image)
        {
            // Shows the Border around the image when it has a source and hides it otherwise. The
            // image's Parent must be a Border, or the cast throws.
            if (image.Source != null)
            {
                Border bd = (Border)image.Parent;
                bd.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                Border bd = (Border)image.Parent;
                bd.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void buttonIncomePic_Click(object sender, RoutedEventArgs e)
        {
            // Picks a picture for the SR tab through the same copy-and-show path as
            // buttonPic_Click.
            saveImgSource(imgPicIncome, selectPicture());
        }

        private void textBoxActi_LostFocus(object sender, RoutedEventArgs e)
        {
            //判断名称是否大于20位
            TextBox t = (TextBox)sender;
            // Enforces the 20-character name limit as soon as focus leaves: the text is cleared, a
            // message shown and focus put back. The Check methods apply the same limit again at
            // save time.
            if (t.Text.Length > 20)
            {
                t.Text = "";
                msg("名称字数不能超过20个");
                t.Focus();
            }
        }


        private void hyperLinkMoreQry_Click(object sender, RoutedEventArgs e)
        {
            // Opens the fixed web address in the default browser through the shell.
            System.Diagnostics.Process.Start("http://www.renravio.com/");
        }


        private void init()
        {
            // Resets the entry area to the ZC tab. initZC is called directly because setting
            // SelectedIndex to the index already selected raises no SelectionChanged, so the tab
            // handler would not reset the form.
            this.tabControl2.SelectedIndex = 0;
            this.initZC();
        }
        /// <summary>
        /// 取消编辑框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Leaves edit or copy mode without saving: EditVoucher is dropped, all tabs are
            // enabled, the list tab is shown and the buttons return to normal.
            EditVoucher = null;
            setControlEnable(true);
            tabControl1.SelectedIndex = 1;
            buttonCancelVisible(false, true);
            // init is queued on the Dispatcher, so it runs after this handler and the tab switch
            // it started have returned.
            this.Dispatcher.BeginInvoke(new NoArgDelegate(this.init));

            
        }
        //取消按钮
        private void buttonCancelVisible(bool bol,bool conti)
        {
            // bol shows or hides the cancel button on all seven entry tabs. A true conti gives the
            // save-continue buttons the opposite visibility; a false one leaves them as they are.
            // Example: (true, true) for editing shows cancel and hides save-continue. (true,
            // false) for copying shows cancel only. (false, true) after a save restores the normal
            // layout.
            if (bol)
            {
                ZCbuttonCancel.Visibility = Visibility.Visible;
                SRbuttonCancel.Visibility = Visibility.Visible;
                ZZbuttonCancel.Visibility = Visibility.Visible;
                JRbuttonCancel.Visibility = Visibility.Visible;
                JCbuttonCancel.Visibility = Visibility.Visible;
                SQbuttonCancel.Visibility = Visibility.Visible;
                HQbuttonCancel.Visibility = Visibility.Visible;
                if (conti)
                {
                    ZCbuttonSaveContinue.Visibility = Visibility.Hidden;
                    SRbuttonSaveContinue.Visibility = Visibility.Hidden;
                    ZZbuttonSaveContinue.Visibility = Visibility.Hidden;
                    JRbuttonSaveContinue.Visibility = Visibility.Hidden;
                    JCbuttonSaveContinue.Visibility = Visibility.Hidden;
                    SQbuttonSaveContinue.Visibility = Visibility.Hidden;
                    HQbuttonSaveContinue.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                ZCbuttonCancel.Visibility = Visibility.Hidden;
                SRbuttonCancel.Visibility = Visibility.Hidden;
                ZZbuttonCancel.Visibility = Visibility.Hidden;
                JRbuttonCancel.Visibility = Visibility.Hidden;
                JCbuttonCancel.Visibility = Visibility.Hidden;
                SQbuttonCancel.Visibility = Visibility.Hidden;
                HQbuttonCancel.Visibility = Visibility.Hidden;
                if (conti)
                {
                    ZCbuttonSaveContinue.Visibility = Visibility.Visible;
                    SRbuttonSaveContinue.Visibility = Visibility.Visible;
                    ZZbuttonSaveContinue.Visibility = Visibility.Visible;
                    JRbuttonSaveContinue.Visibility = Visibility.Visible;
                    JCbuttonSaveContinue.Visibility = Visibility.Visible;
                    SQbuttonSaveContinue.Visibility = Visibility.Visible;
                    HQbuttonSaveContinue.Visibility = Visibility.Visible;
                }

            }
        }

        private void textBoxAmount_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void ZCDatetimePickerTradeTime_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }
        public void item6_GotFocus(object sender, RoutedEventArgs e)
        {
            // If the SQ tab has no receivable account, the user is asked whether to open the page
            // where one can be added. Only a true dialog result opens it through the shell, and
            // the question repeats on each focus gain while the list stays empty.
            if (SQComboBoxAccountTo.Items.Count == 0)
            {
                msgYN msgyn = new msgYN("您还没有应收款账户，请到www.renravio.com网站上进行新增");
                msgyn.Owner = this;
                bool? flag = msgyn.ShowDialog();
                if (flag == true)
                {
                    System.Diagnostics.Process.Start("http://www.renravio.com");
                }
            }
        }
        public void item7_GotFocus(object sender, RoutedEventArgs e)
        {
            // HQ counterpart of item6_GotFocus, checking for an empty payable account list.
            if (this.HQComboBoxAccountTo.Items.Count == 0)
            {
                msgYN msgyn = new msgYN("您还没有应付款账户，请到www.renravio.com网站上进行新增");
                msgyn.Owner = this;
                bool? flag = msgyn.ShowDialog();
                if (flag == true)
                {
                    System.Diagnostics.Process.Start("http://www.renravio.com");
                }
            }
        }
        public void item5_GotFocus(object sender, RoutedEventArgs e)
        {
            // JC counterpart, checking for an empty receivable account list.
            if (this.JCComboBoxAccountTo.Items.Count == 0)
            {
                msgYN msgyn = new msgYN("您还没有应收款账户，请到www.renravio.com网站上进行新增");
                msgyn.Owner = this;
                bool? flag = msgyn.ShowDialog();
                if (flag == true)
                {
                    System.Diagnostics.Process.Start("http://www.renravio.com");
                }
            }
        }
        public void item4_GotFocus(object sender, RoutedEventArgs e)
        {
            // JR counterpart, checking for an empty payable account list.
            if (this.JRComboBoxAccountTo.Items.Count == 0)
            {
                msgYN msgyn = new msgYN("您还没有应付款账户，请到www.renravio.com网站上进行新增");
                msgyn.Owner = this;
                bool? flag = msgyn.ShowDialog();
                if (flag == true)
                {
                    System.Diagnostics.Process.Start("http://www.renravio.com");
                }
            }
        }

        private void textBoxAmount_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // When a calculator amount box is cleared while its popup is open, Value is set to
            // null and the popup is closed.
            if (e.NewValue == null)
            {
                CalculatorUpDown cu = (CalculatorUpDown)sender;
                if (cu.IsOpen)
                {
                    cu.Value = null;
                    cu.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Parameterless delegate type used to queue init on the Dispatcher in buttonCancel_Click.
        /// </summary>
        private delegate void NoArgDelegate();
    }
}
