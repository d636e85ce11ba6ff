/*
 * Settings window for general options, reminder and auto-upload schedules, and network connection
 * rows. The general, reminder and upload values live in static Model.Config fields, and the
 * network rows come from DAL.ConfigRemote. The constructor fills the interval combo boxes before
 * loading each section, so that stored ids can be matched by SelectedValue. Most save handlers
 * call readConfig to copy every control into Model.Config, then have a Config object persist one
 * section. The network handlers instead edit the selected ConfigRemote row and write it inside an
 * SQLite transaction. Cancel and close only hide the window, so the same instance and its fields
 * are reused.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Collections;
using System.Windows.Threading;
using DAL; 
namespace Cat_assistant
{
    public partial class Setting : System.Windows.Window
    {
        /// <summary>
        /// When hideIcon is off, a save makes mainWin visible again only if both user and book are
        /// non-null.
        /// </summary>
        public Model.User user = null;
        public Model.Book book = null;       
        /// <summary>
        /// When set, its Topmost and visibility follow each general save; when null, saving only
        /// writes the config.
        /// </summary>
        public Window mainWin = null;
        /// <summary>
        /// Rows bound to comboBoxDL; initServerConfig replaces them after each network save.
        /// </summary>
        public Model.ConfigRemote[] remotes = null;
        /// <summary>
        /// Recreated by initServerConfig; the network save handlers write the selected row through
        /// its Set method.
        /// </summary>
        public DAL.ConfigRemote configRemotes = null;
        public Setting()
        {
            try
            {
                InitializeComponent();
                #region 动态创建提醒的间隔时间
                // Each item pairs a day count (id) with its label (text), so SelectedValue reads
                // and writes the number of days.
                ArrayList remindItemList = new ArrayList();
                remindItemList.Add(new item(1, "每天一次"));
                remindItemList.Add(new item(3, "三天一次"));
                remindItemList.Add(new item(5, "五天一次"));
                remindItemList.Add(new item(6, "六天一次"));
                remindItemList.Add(new item(7, "七天一次"));
                this.comboBoxAutoMsgDate.ItemsSource = remindItemList;
                this.comboBoxAutoMsgDate.DisplayMemberPath = "text";
                this.comboBoxAutoMsgDate.SelectedValuePath = "id";
                #endregion
                #region 动态创建上传的间隔时间
                // Upload intervals in days; the ids 15 and 30 stand for half-month and monthly
                // uploads.
                ArrayList autoUploadDateList = new ArrayList();
                autoUploadDateList.Add(new item(1, "每天一次"));
                autoUploadDateList.Add(new item(3, "三天一次"));
                autoUploadDateList.Add(new item(7, "七天一次"));
                autoUploadDateList.Add(new item(15, "半月一次"));
                autoUploadDateList.Add(new item(30, "每月一次"));
                this.comboBoxAutoUploadDate.ItemsSource = autoUploadDateList;
                this.comboBoxAutoUploadDate.DisplayMemberPath = "text";
                this.comboBoxAutoUploadDate.SelectedValuePath = "id";
                #endregion
                #region 动态创建上传的时间
                ArrayList autoUploadTimeList = new ArrayList();
                // Hours 0 to 23: for example, id 9 is shown as "9:00", and the id is what
                // readConfig stores as uploadTime.
                for (int i = 0; i < 24; i++)
                {
                    autoUploadTimeList.Add(new item(i, i.ToString()+":00"));
                }
                this.comboBoxAutoUploadTime.ItemsSource = autoUploadTimeList;
                this.comboBoxAutoUploadTime.DisplayMemberPath = "text";
                this.comboBoxAutoUploadTime.SelectedValuePath = "id";
                #endregion
                // Must follow the list setup above; initConfig runs Config.initConfig first, and
                // the later sections read Model.Config afterwards.
                initConfig();
                initUploadConfig();
                initRemindConfig();
                initServerConfig();
            }
            catch (Exception ex)
            {
                // Any failure here, including while loading settings, is shown with its stack
                // trace and leaves the window partly set up.
                MessageBox.Show(ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Values "0" and "3" clear and lock the proxy fields; any other row fills them from its
        /// stored address, port, user name and password and unlocks them.
        /// </summary>
        private void comboBoxDL_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem can be null while initServerConfig swaps the list, and the fields are
            // then left as they were.
            if (comboBoxDL.SelectedItem != null)
            {
                // SelectedValuePath is "id", so this compares the selected row's id.
                if (comboBoxDL.SelectedValue.ToString() == "0" || comboBoxDL.SelectedValue.ToString() == "3")
                {
                    textBoxAddress.Text = "";
                    textBoxAddress.IsEnabled = false;
                    textBoxPort.Text = "";
                    textBoxPort.IsEnabled = false;
                    textBoxUserName.Text = "";
                    textBoxUserName.IsEnabled = false;
                    passwordBoxProxy.Password = "";
                    passwordBoxProxy.IsEnabled = false;
                }
                else
                {
                    Model.ConfigRemote item = (Model.ConfigRemote)comboBoxDL.SelectedItem;
                    textBoxAddress.Text = item.address;
                    textBoxAddress.IsEnabled = true;
                    textBoxPort.Text = item.port;
                    textBoxPort.IsEnabled = true;
                    textBoxUserName.Text = item.userName;
                    textBoxUserName.IsEnabled = true;
                    passwordBoxProxy.Password = item.passWord;
                    passwordBoxProxy.IsEnabled = true;
                }
            }
        }
        #region 初始化Config配置
        /// <summary>
        /// 读取配置文件。初始化界面
        /// </summary>
        private void initConfig()
        {
            // The Config object only runs initConfig here; the checkboxes then read the static
            // Model.Config fields.
            Config config = new Config();
            config.initConfig();
            this.checkBoxAutoLogin.IsChecked = Model.Config.autoLogin;
            this.checkBoxHideLogo.IsChecked = Model.Config.hideIcon;
            this.checkBoxStartUp.IsChecked = Model.Config.autoStartUp;
            this.checkBoxTopMost.IsChecked = Model.Config.topMost;
        }
        /// <summary>
        /// Copies the controls of every tab into Model.Config, so saving one section also changes
        /// the in-memory values of the others.
        /// </summary>
        private void readConfig()
        {
            Model.Config.autoLogin = this.checkBoxAutoLogin.IsChecked.Value;
            // Turning auto login on forces savePwd on; turning it off leaves savePwd as it was.
            if (this.checkBoxAutoLogin.IsChecked.Value)
            {
                Model.Config.savePwd = true;
            }
            Model.Config.hideIcon = this.checkBoxHideLogo.IsChecked.Value;
            Model.Config.autoStartUp = this.checkBoxStartUp.IsChecked.Value;
            Model.Config.topMost = this.checkBoxTopMost.IsChecked.Value;
            //remind
            Model.Config.remind = radioButtonRemindYes.IsChecked.Value;
            // Convert.ToInt32 turns a null SelectedValue into 0, so an interval that matched no
            // item is saved as 0.
            Model.Config.remindTime = Convert.ToInt32(comboBoxAutoMsgDate.SelectedValue);
            //uploadConfig
            Model.Config.autoUpload = radioButtonUploadYes.IsChecked.Value;
            // autoState holds the upload interval in days, one of 1, 3, 7, 15 or 30 when an item
            // is selected.
            Model.Config.autoState = Convert.ToInt32(comboBoxAutoUploadDate.SelectedValue);
            Model.Config.uploadTime = Convert.ToInt32(comboBoxAutoUploadTime.SelectedValue);
        }
        #endregion
        /// <summary>
        /// Setting IsChecked raises the Checked handlers, which enable or disable the interval box.
        /// The stored interval is selected even when reminders are off.
        /// </summary>
        private void initRemindConfig()
        {
            if (Model.Config.remind)
            {
                radioButtonRemindYes.IsChecked = true;
                radioButtonRemindNo.IsChecked = false;
                // A remindTime that is not one of 1, 3, 5, 6 or 7 selects nothing, and the next
                // readConfig then stores 0.
                comboBoxAutoMsgDate.SelectedValue = Model.Config.remindTime;
            }
            else
            {
                radioButtonRemindYes.IsChecked = false;
                radioButtonRemindNo.IsChecked = true;
                comboBoxAutoMsgDate.SelectedValue = Model.Config.remindTime;
            }
        }
        /// <summary>
        /// Sets IsEnabled directly as well as through the Checked handlers. It then selects the
        /// stored interval and hour whether or not upload is on.
        /// </summary>
        private void initUploadConfig()
        {
            if (Model.Config.autoUpload)
            {
                radioButtonUploadYes.IsChecked = true;
                radioButtonUploadNo.IsChecked = false;                
                comboBoxAutoUploadDate.IsEnabled = true;
                comboBoxAutoUploadTime.IsEnabled = true;
            }
            else
            {
                radioButtonUploadYes.IsChecked = false;
                radioButtonUploadNo.IsChecked = true;
                comboBoxAutoUploadDate.IsEnabled = false;
                comboBoxAutoUploadTime.IsEnabled = false;
            }
            // Values outside the item ids leave the box empty, and readConfig later saves that as
            // 0.
            comboBoxAutoUploadDate.SelectedValue = Model.Config.autoState;
            comboBoxAutoUploadTime.SelectedValue = Model.Config.uploadTime;
        }
        #region 鼠标拖动

        /// <summary>
        /// 设置只有鼠标左键能够拖动整个窗体。
        /// </summary>
        /// 
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left button is held, which this event ensures.
            this.DragMove();
        }
        #endregion
        #region  按钮或子菜单事件处理
        /// <summary>
        /// 保存配置
        /// </summary>  
        private void buttonTab1Save_Click(object sender, RoutedEventArgs e)
        {
            // readConfig must run before saveConfig so that the values written are the ones
            // currently on screen.
            readConfig();//读取配置
            Config config = new Config();
            config.saveConfig(); //保存配置
            // Applies the result to the main window at once: Topmost follows topMost, hideIcon
            // hides it, and un-hiding needs both user and book.
            if (this.mainWin != null)
            {
                this.mainWin.Topmost = Model.Config.topMost;
                if (Model.Config.hideIcon)
                {
                    this.mainWin.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    if (this.user != null && this.book != null)
                    {
                        this.mainWin.Visibility = System.Windows.Visibility.Visible;
                        this.mainWin.Show();
                    }
                }
            }
        }

        /// <summary>
        /// Does the same save and main-window update as buttonTab1Save_Click, then hides this
        /// window.
        /// </summary>
        private void buttonTab1SaveQuit_Click(object sender, RoutedEventArgs e)
        {
            readConfig();
            Config config = new Config();
            config.saveConfig();
            if (this.mainWin != null)
            {
                this.mainWin.Topmost = Model.Config.topMost;
                if (Model.Config.hideIcon)
                {
                    this.mainWin.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    if (this.user != null && this.book != null)
                    {
                        this.mainWin.Visibility = System.Windows.Visibility.Visible;
                        this.mainWin.Show();
                    }
                }
            }
            this.Hide();
        }
        /// <summary>
        /// Hides without saving; edited controls keep their values, so they show again next time
        /// unless reloaded.
        /// </summary>
        private void buttonTab1Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        #endregion

        /// <summary>
        /// Hides rather than closes, so the same instance can be shown again later.
        /// </summary>
        private void hyperlinkClose_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        private void hyperlinkMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void radioButtonRemindNo_Checked(object sender, RoutedEventArgs e)
        {
            // The interval box is only disabled; readConfig still saves its selection while
            // reminders are off.
            comboBoxAutoMsgDate.IsEnabled = false;
        }

        private void radioButtonRemindYes_Checked(object sender, RoutedEventArgs e)
        {
            comboBoxAutoMsgDate.IsEnabled = true;
        }       
        /// <summary>
        /// Persists only the remind section through saveRemindConfig, then hides the window.
        /// </summary>
        private void buttonSubmit_Click(object sender, RoutedEventArgs e)
        {
            this.readConfig();
            Config config = new Config();
            config.saveRemindConfig();
            this.Hide();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// Like buttonSubmit_Click, but the window stays open.
        /// </summary>
        private void buttonUse_Click(object sender, RoutedEventArgs e)
        {
            this.readConfig();
            Config config = new Config();
            config.saveRemindConfig();
        }

        private void radioButtonUploadYes_Checked(object sender, RoutedEventArgs e)
        {
            comboBoxAutoUploadTime.IsEnabled = true;
            comboBoxAutoUploadDate.IsEnabled = true;
        }

        private void radioButtonUploadNo_Checked(object sender, RoutedEventArgs e)
        {
            // The disabled boxes keep their selection, and readConfig still saves it.
            comboBoxAutoUploadTime.IsEnabled = false;
            comboBoxAutoUploadDate.IsEnabled = false;
        }

        private void buttonTab3Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// Persists only the upload section and keeps the window open; buttonTab3SaveQuit_Click
        /// also hides it.
        /// </summary>
        private void buttonTab3Save_Click(object sender, RoutedEventArgs e)
        {
            this.readConfig();
            Config config = new Config();
            config.saveUploadConfig();
        }

        private void buttonTab3SaveQuit_Click(object sender, RoutedEventArgs e)
        {
            this.readConfig();
            Config config = new Config();
            config.saveUploadConfig();
            this.Hide();
        }

        private void buttonTab2Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// Address and port are required only for the http and sockts5 types. A row with is_default 0 is
        /// a switch away from the current default, so the user is told a restart is needed.
        /// </summary>
        private void buttonTab2SaveQuit_Click(object sender, RoutedEventArgs e)
        {
            Boolean restart = false;
            // The item is the Model.ConfigRemote object itself, so the edits below change the row
            // held in remotes.
            Model.ConfigRemote row = (Model.ConfigRemote)comboBoxDL.SelectedItem;
            if (row == null)
            {
                return;
            }
            if (row.type_ == Model.webType.http || row.type_ == Model.webType.sockts5)
            {
                if (textBoxAddress.Text == "")
                {
                    this.msg("请填写IP");
                    return;
                }
                if (textBoxPort.Text == "")
                {
                    this.msg("请填写端口");
                    return;
                }
            }
            if (row.is_default == 0)
            {
                restart = true;
            }
            // Other connection types are written back with the values they were loaded with.
            if (row.type_ == Model.webType.http || row.type_ == Model.webType.sockts5)
            {
                row.address = textBoxAddress.Text;
                row.port = textBoxPort.Text;
                row.userName = textBoxUserName.Text;
                row.passWord = passwordBoxProxy.Password;
            }
            try
            {
                // Set runs inside an explicit transaction. On any exception the transaction is
                // rolled back and the error shown, and the window hides either way.
                Utility.SQLiteDBHelper.BeginTrans();
                configRemotes.Set(row);
                Utility.SQLiteDBHelper.CommitTrans();
                // Reloads rows from storage and reselects the row with is_default 1.
                this.initServerConfig();
                if (restart)
                {
                    this.msg("网络设置成功，重启程序后才能生效");
                }
            }
            catch (Exception ex)
            {
                Utility.SQLiteDBHelper.RollbackTrans();
                System.Windows.MessageBox.Show(ex.Message + ex.StackTrace);
            }
            this.Hide();
        }

        /// <summary>
        /// Same validation, save and restart notice as buttonTab2SaveQuit_Click, but the window
        /// stays open.
        /// </summary>
        private void buttonTab2Save_Click(object sender, RoutedEventArgs e)
        {
            Boolean restart = false;
            Model.ConfigRemote row = (Model.ConfigRemote)comboBoxDL.SelectedItem;
            if (row == null)
            {
                return;
            }
            // An empty address or port for these types shows a prompt and saves nothing; text made
            // of spaces passes the check.
            if (row.type_ == Model.webType.http || row.type_ == Model.webType.sockts5)
            {
                if (textBoxAddress.Text == "")
                {
                    this.msg("请填写IP");
                    return;
                }
                if (textBoxPort.Text == "")
                {
                    this.msg("请填写端口");
                    return;
                }
            }
            if (row.is_default == 0)
            {
                restart = true;
            }
            if (row.type_ == Model.webType.http || row.type_ == Model.webType.sockts5)
            {
                row.address = textBoxAddress.Text;
                row.port = textBoxPort.Text;
                row.userName = textBoxUserName.Text;
                row.passWord = passwordBoxProxy.Password;
            }
            try
            {
                Utility.SQLiteDBHelper.BeginTrans();
                configRemotes.Set(row);
                Utility.SQLiteDBHelper.CommitTrans();
                this.initServerConfig();
                if (restart)
                {
                    this.msg("网络设置成功，重启程序后才能生效");
                }
            }
            catch (Exception ex)
            {
                Utility.SQLiteDBHelper.RollbackTrans();
                System.Windows.MessageBox.Show(ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// The message window is modal and owned by this one, so it stays above it and blocks input
        /// here until closed.
        /// </summary>
        private void msg(string msg)
        {
            msg win = new msg(msg);
            win.Owner = this;
            win.ShowDialog();
        }

        /// <summary>
        /// Rebuilds the connection list and selects the first row with is_default 1. If no row has
        /// it, nothing is selected and the proxy fields keep their old text.
        /// </summary>
        private void initServerConfig()
        {
            configRemotes = new DAL.ConfigRemote();
            remotes = configRemotes.Get();
            // Clearing ItemsSource first drops the old items and selection before the new array is
            // bound.
            comboBoxDL.ItemsSource = null;
            comboBoxDL.ItemsSource = remotes;
            comboBoxDL.DisplayMemberPath = "text";
            comboBoxDL.SelectedValuePath = "id";
            // Removing before adding stops repeated calls from stacking extra subscriptions, which
            // would run the handler several times per change.
            comboBoxDL.SelectionChanged -= new SelectionChangedEventHandler(comboBoxDL_SelectionChanged);
            comboBoxDL.SelectionChanged += new SelectionChangedEventHandler(comboBoxDL_SelectionChanged);
            // Selecting the default row raises SelectionChanged, which fills the proxy fields.
            for (int i = 0; i < remotes.Length; i++)
            {
                if (remotes[i].is_default == 1)
                {
                    comboBoxDL.SelectedItem = remotes[i];
                    break;
                }
            }
        }
    }
}
