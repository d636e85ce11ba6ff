/*
 * A modal dialog that lists the subjects for a user and book, filtered by a subject category and
 * account type, and writes the chosen one back into a ComboBox owned by the caller. The
 * constructor stores its arguments before InitializeComponent and initComboBox, which loads and
 * binds the list. Submit copies the selected Subject_id into the caller's ComboBox and returns
 * true. Cancel returns false and leaves that ComboBox unchanged.
 */
namespace Cat_assistant
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    /// <summary>
    /// DialogSelectAccount.xaml 的互動邏輯
    /// </summary>
    public partial class DialogSelectAccount : Window, IComponentConnector
    {
        private string subject_cate = string.Empty;
        private string account_type = string.Empty;
        private Model.User user = null;
        private Model.Book book = null;
        ComboBox cb = null;

        public DialogSelectAccount(Model.User user, Model.Book book, string subject_cate,string accountType,ComboBox cb)
        {
            this.subject_cate = subject_cate;
            this.account_type = accountType;
            this.user = user;
            this.book = book;
            this.cb = cb;
            this.InitializeComponent();
            // This must follow InitializeComponent, because comboBoxAccount only exists after the
            // XAML has loaded.
            initComboBox();
        }

        private void initComboBox()
        {
            DAL.Subject dalSubject = new DAL.Subject();
            Model.Subject[] subjects = dalSubject.GetSubjectType(this.user, this.book, this.subject_cate, "1", null, this.account_type);
            this.comboBoxAccount.ItemsSource = subjects;
            this.comboBoxAccount.SelectedValuePath = "Subject_id";
            this.comboBoxAccount.DisplayMemberPath = "Subject_name";
            // Preselects the first subject, so pressing submit without choosing returns the first
            // entry.
            this.comboBoxAccount.SelectedIndex = 0;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void buttonSubmit_Click(object sender, RoutedEventArgs e)
        {
            // The value is a Subject_id. The caller's ComboBox selects whichever of its items
            // carries this value under its own SelectedValuePath.
            this.cb.SelectedValue = this.comboBoxAccount.SelectedValue;
            // Setting DialogResult is what ShowDialog returns to the caller, and it is only
            // allowed on a window opened with ShowDialog.
            this.DialogResult = true;
            this.Close();
        }

        private void msg(string message)
        {
            msg win = new msg(message);
            win.ShowDialog();
        }
    }
}
