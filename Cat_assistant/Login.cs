/*
 * Drives sign-in for the whole application. The constructor points the SQLite helper and the
 * config path at files in the startup folder, loads the config and the web proxy, and fills the
 * user-name combo box from locally stored users. It then creates the main window and its tray
 * icon, and may log in at once when auto-login is on. A login click validates the inputs and runs
 * login on a background thread. That method tries a remote login, copies the user's books, payees,
 * accounts, subjects and tags into the local database in one transaction, and can fall back to a
 * local check. It queues every result back through the Dispatcher. The shared flags cmbTrigger and
 * num decide when editing the user name clears the saved credentials.
 */
#pragma warning disable 1591

namespace Cat_assistant {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Markup;
    
    
    /// <summary>
    /// Login window. Each internal field is a named element from the markup, assigned by Connect
    /// when the markup is loaded.
    /// </summary>
    public class Login : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        internal System.Windows.Controls.TextBlock textBlockMin;
        
        internal System.Windows.Documents.Hyperlink hyperlinkMin;
        
        internal System.Windows.Controls.TextBlock textBlockClose;
        
        internal System.Windows.Documents.Hyperlink hyperlinkClose;
        
        internal System.Windows.Controls.ComboBox comboBoxLoginUserName;
        
        internal System.Windows.Controls.PasswordBox passwordBoxLogin;
        
        internal System.Windows.Controls.CheckBox checkBoxSavePassword;
        
        internal System.Windows.Controls.CheckBox checkBoxAutoLogin;
        
        internal System.Windows.Controls.TextBlock textBlockReg;
        
        internal System.Windows.Documents.Hyperlink hyperlink1;
        
        internal System.Windows.Controls.Button buttonLogin;
        
        internal System.Windows.Controls.TextBlock textBlockFindPwd;
        
        internal System.Windows.Documents.Hyperlink hyperlink0;
        
        internal System.Windows.Controls.TextBlock textBlockSetting;
        
        internal System.Windows.Documents.Hyperlink hyperlinkSetting;

        /// <summary>
        /// Set by InitializeComponent so that a second call does not load the markup again.
        /// </summary>
        private bool _contentLoaded;
        
        /// <summary>
        /// Runs the whole startup sequence inside one try block. Any exception is shown in a
        /// message box and the window is left as far as it got.
        /// </summary>
        public Login() {
            try {
                this.InitializeComponent();
                // The connection string and the config path are set here, ahead of every DAL call
                // in this constructor.
                Utility.SQLiteDBHelper.connectionString = "Data Source=" + System.Windows.Forms.Application.StartupPath + @"\caakee.dll";
                Model.Config.path = System.Windows.Forms.Application.StartupPath + @"\Config.xml";
                DAL.Config configDAL = new DAL.Config();
                configDAL.initConfig();
                initWebProxy();
                // Kept in three forms: localUsers holds the raw array, users is the combo box
                // source, and usersHash maps each Id to its User for the local fallback in login.
                Model.User[] userList = new DAL.User().GetUsers();
                this.localUsers = userList;
                users = new ArrayList();
                usersHash = new Hashtable();
                // With no stored users, the combo box is not bound and the checkboxes and password
                // box are left as the markup defines them.
                if (userList != null && userList.Length > 0) {
                    for (int i = 0; i < userList.Length; i++) {
                        users.Add(userList[i]);
                        // Hashtable.Add throws on a duplicate Id, which ends the constructor at
                        // the catch below.
                        usersHash.Add(userList[i].Id, userList[i]);
                    }
                    this.initUserNameComboBox();
                    // Only the masked placeholder goes into the box, never a stored password.
                    // login recognises the placeholder and substitutes the stored value.
                    if (Model.Config.savePwd) {
                        passwordBoxLogin.Password = savePwdString;
                    }
                    checkBoxAutoLogin.IsChecked = Model.Config.autoLogin;
                    checkBoxSavePassword.IsChecked = Model.Config.savePwd;
                }
                // The main window is created once and given a back-reference to this window before
                // its tray icon is set up. login and loginOver use that icon and window.
                if (mainWindow == null) mainWindow = new MainWindow();
                mainWindow.loginWin = this;
                mainWindow.initNotifyIcon();
                mainWindow.nIcon.Visible = true;
                // Turned on only after the combo box and password box have been filled, so those
                // changes do not trigger the clearing in comboBoxLoginUserName_TextChanged.
                cmbTrigger = true;
                // Auto-login fires only when a name is selected and the password box is not empty.
                // That happens when savePwd put the placeholder there above.
                if (Model.Config.autoLogin && comboBoxLoginUserName.Text != String.Empty && passwordBoxLogin.Password != String.Empty) {
                    this.buttonLogin_Click(null, null);
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message + ex.StackTrace);
            }
        }
        
        /// <summary>
        /// Picks the remote config entry whose is_default is 1 and stores a matching proxy in
        /// Utility.Util.wp. The http type gets an explicit proxy with credentials, ie uses the
        /// system proxy, and none or sockts5 leave wp unchanged. Any exception is shown in a
        /// message box.
        /// </summary>
        private void initWebProxy() {
            try {
                DAL.ConfigRemote configRemoteDAL = new DAL.ConfigRemote();
                Model.ConfigRemote[] configRemotes = configRemoteDAL.Get();
                Model.ConfigRemote configRemote = null;
                // The loop does not stop at the first match, so when several entries have
                // is_default 1 the last one wins.
                for (int i = 0; i < configRemotes.Length; i++) {
                    if (configRemotes[i].is_default == 1) {
                        configRemote = configRemotes[i];
                    }
                }
                if (configRemote.type_ == Model.webType.none) {
                    return;
                } else if (configRemote.type_ == Model.webType.http) {
                    // The stored port is converted with Convert.ToInt32, so a non-numeric port
                    // throws and lands in the catch.
                    System.Net.WebProxy proxy = new System.Net.WebProxy(configRemote.address, Convert.ToInt32(configRemote.port));
                    proxy.Credentials = new System.Net.NetworkCredential(configRemote.userName, configRemote.passWord);
                    Utility.Util.wp = proxy;
                    return;
                } else if (configRemote.type_ == Model.webType.sockts5) {
                    return;
                } else if (configRemote.type_ == Model.webType.ie) {
                    Utility.Util.wp = System.Net.WebRequest.GetSystemWebProxy();
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }
        
        /// <summary>
        /// Binds the combo box to users, showing each Name and using Id as the selected value, and
        /// selects the first entry when there is one.
        /// </summary>
        private void initUserNameComboBox() {
            comboBoxLoginUserName.ItemsSource = users;
            comboBoxLoginUserName.DisplayMemberPath = "Name";
            comboBoxLoginUserName.SelectedValuePath = "Id";
            if (comboBoxLoginUserName.Items.Count > 0) {
                comboBoxLoginUserName.SelectedIndex = 0;
            }
        }
        
        /// <summary>
        /// Handles the button, the Enter key and auto-login from the constructor, which is why
        /// sender and e may be null. An empty name or password re-enables the window and returns
        /// without a login attempt.
        /// </summary>
        private void buttonLogin_Click(object sender, System.Windows.RoutedEventArgs e) {
            // The whole window is disabled while a login runs. inputPwd or loginOver re-enables
            // it.
            this.IsEnabled = false;
            buttonLogin.Content = "loading";
            string name = comboBoxLoginUserName.Text;
            if (name == "") {
                this.msg("请输入用户名");
                this.IsEnabled = true;
                // inputPwd is queued instead of called directly, so it runs after the message
                // dialog above closes. It also clears the password box.
                this.Dispatcher.BeginInvoke(new NoArgDelegate(this.inputPwd), null);
                return;
            }
            string pwd = passwordBoxLogin.Password;
            if (pwd == "") {
                this.msg("请输入密码");
                this.IsEnabled = true;
                this.Dispatcher.BeginInvoke(new NoArgDelegate(this.inputPwd), null);
                return;
            }
            // BeginInvoke on the delegate runs login on a thread-pool thread, so the remote calls
            // below do not block the window.
            TwoArgDelegate t = new TwoArgDelegate(this.login);
            t.BeginInvoke(name, pwd, null, null);
        }
        
        /// <summary>
        /// Runs off the UI thread. It resolves which password to send, tries the remote login and
        /// data sync, and falls back to local users on failure. It finishes by queueing loginOver,
        /// or inputPwd plus a message, through the Dispatcher.
        /// </summary>
        private void login(string username, string password) {
            // Cleared while the login runs so that text changes made during it do not wipe the
            // credentials. Most exits set it back to true.
            cmbTrigger = false;
            Boolean isConn = true;
            try {
                Boolean loginLocalUser = true;
                // Users are read again here, since the set may have changed since the constructor
                // ran.
                this.localUsers = new DAL.User().GetUsers();
                // When the box still holds the placeholder, the stored password of the local user
                // with the same name is used unchanged and hashing is skipped.
                if (Model.Config.savePwd && password == savePwdString && this.localUsers != null && this.localUsers.Length > 0) {
                    for (Int32 i = 0; i < this.localUsers.Length; i++) {
                        if (this.localUsers[i].Name.Equals(username)) {
                            password = this.localUsers[i].Password;
                            loginLocalUser = false;
                            break;
                        }
                    }
                }
                // Text the user typed is sent as its MD5. When the placeholder is still there but
                // no local user name matched, it is neither replaced nor hashed.
                if (password != savePwdString && loginLocalUser) {
                    password = Utility.Util.MD5(password);
                }
                DAL.User userDAL = new DAL.User();
                Model.User ModelUser = null;
                Model.Book ModelBook = null;
                try {
                    mainWindow.nIcon.ShowBalloonTip(1000, "消息", "登录，正在登录", System.Windows.Forms.ToolTipIcon.Info);
                    ModelUser = userDAL.LoginRemote(username, password);
                    mainWindow.nIcon.ShowBalloonTip(1000, "消息", "登录，登录成功", System.Windows.Forms.ToolTipIcon.Info);
                    // LoginRemote may return null without throwing. In that case no sync happens
                    // and control goes to the local fallback below.
                    if (ModelUser != null) {
                        try {
                            // All clears and saves from the remote data share one SQLite
                            // transaction. Any exception rolls them all back in the catch below,
                            // including the book clear.
                            Utility.SQLiteDBHelper.BeginTrans();
                            mainWindow.nIcon.ShowBalloonTip(1000, "消息", "远程登录成功，正在同步基础数据", System.Windows.Forms.ToolTipIcon.Info);
                            DAL.Book bookDAL = new DAL.Book();
                            // Local books for this user are deleted before the remote list is
                            // fetched. If the fetch fails, only the rollback restores them.
                            bookDAL.ClearAll(ModelUser);
                            Model.Book[] bookList = null;
                            try {
                                bookList = bookDAL.GetRemoteAllBooks(ModelUser);
                            } catch (Exception ex) {
                                ModelUser = null;
                                throw new Exception("同步账本失败" + ex.Message);
                            }
                            if (bookList == null || bookList.Length < 1) {
                                ModelUser = null;
                                throw new Exception("此用户没有账本，请先新建账本");
                            }
                            // The default book is the last one with is_def 1, otherwise the first
                            // book. For example, books A(is_def 0) and B(is_def 1) give B. Every
                            // book is saved either way.
                            for (int i = 0; i < bookList.Length; i++) {
                                if (bookList[i].is_def == 1) {
                                    ModelBook = bookList[i];
                                }
                                bookDAL.Save(bookList[i]);
                            }
                            if (ModelBook == null && bookList.Length > 0) {
                                ModelBook = bookList[0];
                            }
                            // Payees, accounts, subjects and tags follow the same pattern for the
                            // chosen book only: clear the local rows for user and book, fetch the
                            // remote list, then save each item.
                            DAL.Payee payeeDAL = new DAL.Payee();
                            if (bookList.Length > 0 && ModelBook != null) {
                                payeeDAL.ClearAll(ModelUser, ModelBook);
                                Model.Payee[] payeeList = payeeDAL.GetRemoteAllPayees(ModelUser, ModelBook);
                                for (int i = 0; i < payeeList.Length; i++) {
                                    payeeDAL.Save(payeeList[i]);
                                }
                            }
                            DAL.Account accountDAL = new DAL.Account();
                            if (bookList.Length > 0 && ModelBook != null) {
                                accountDAL.ClearAll(ModelUser, ModelBook);
                                Model.Account[] accountList = accountDAL.GetRemoteAllAccounts(ModelUser, ModelBook);
                                for (int i = 0; i < accountList.Length; i++) {
                                    accountDAL.Save(accountList[i]);
                                }
                            }
                            DAL.Subject subjectDAL = new DAL.Subject();
                            if (bookList.Length > 0 && ModelBook != null) {
                                subjectDAL.ClearAll(ModelUser, ModelBook);
                                Model.Subject[] subjectList = subjectDAL.GetRemoteAllSubjects(ModelUser, ModelBook);
                                for (int i = 0; i < subjectList.Length; i++) {
                                    subjectDAL.Save(subjectList[i]);
                                }
                            }
                            DAL.Tag tagDAL = new DAL.Tag();
                            if (bookList.Length > 0 && ModelBook != null) {
                                tagDAL.ClearAll(ModelUser, ModelBook);
                                Model.Tag[] tagList = tagDAL.GetRemoteAllTags(ModelUser, ModelBook);
                                for (int i = 0; i < tagList.Length; i++) {
                                    tagDAL.Save(tagList[i]);
                                }
                            }
                            mainWindow.nIcon.ShowBalloonTip(1000, "消息", "同步基础数据完成", System.Windows.Forms.ToolTipIcon.Info);
                            // The user row is saved last, so it is committed in the same
                            // transaction as the synced data.
                            userDAL.Save(ModelUser);
                            Utility.SQLiteDBHelper.CommitTrans();
                        } catch (Exception ex) {
                            Utility.SQLiteDBHelper.RollbackTrans();
                            MessageBox.Show(Uri.UnescapeDataString(ex.Message) + ex.StackTrace);
                        }
                    }
                } catch (System.Net.WebException) {
                    mainWindow.nIcon.ShowBalloonTip(1000, "消息", "请检查网络是否正常", System.Windows.Forms.ToolTipIcon.Info);
                    isConn = false;
                } catch (Exception ex) {
                    Dispatcher.BeginInvoke(new NoArgDelegate(this.inputPwd), null);
                    cmbTrigger = true;
                    if (isConn) {
                        try {
                            string errorMsg = Uri.UnescapeDataString(ex.Message);
                            // The server error text is split on its code and message markers, and
                            // the second piece is shown. For example, "ck_code=101ck_msg=+Bad"
                            // splits into "101" and "+Bad", and the leading plus is removed to
                            // give "Bad".
                            string[] stringSeparators = new string[] { "ck_code=", "ck_msg=" };
                            string[] strings = errorMsg.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                            string msg = strings[1];
                            if (msg != String.Empty && msg[0] == '+') {
                                msg = msg.Substring(1);
                            }
                            Dispatcher.BeginInvoke(new TwoArgDelegate(this.showmsg), new string[] { msg, "" });
                        } catch {
                            MessageBox.Show(Uri.UnescapeDataString(ex.Message));
                        }
                        return;
                    }
                }
                // Local fallback. It runs only for a name found among the users loaded in this
                // method, and checks the same password value that was sent to the remote login.
                if (ModelUser == null) {
                    if (userDAL.IsLocalUser(username, localUsers)) {
                        ModelUser = userDAL.Login(username, password);
                        if (ModelUser == null) {
                            Dispatcher.BeginInvoke(new OneArgDelegate(this.msg), new string[] { "用户密码错误" });
                            this.Dispatcher.BeginInvoke(new NoArgDelegate(this.inputPwd), null);
                            return;
                        }
                        // The instance cached by the constructor replaces the one returned, when
                        // its Id is known.
                        if (usersHash.ContainsKey(ModelUser.Id)) ModelUser = (Model.User)usersHash[ModelUser.Id];
                    } else {
                        cmbTrigger = true;
                        Dispatcher.BeginInvoke(new OneArgDelegate(this.msg), new string[] { "登录失败" });
                        this.Dispatcher.BeginInvoke(new NoArgDelegate(this.inputPwd), null);
                        return;
                    }
                }
                // loginOver touches controls, so it is queued onto the UI thread instead of being
                // called from this worker thread.
                Dispatcher.BeginInvoke(new LoginOver(this.loginOver), new object[] { ModelUser });
            } catch (Exception ex) {
                MessageBox.Show(ex.Message + ex.StackTrace);
                this.Dispatcher.BeginInvoke(new NoArgDelegate(this.inputPwd), null);
            }
        }
        
        /// <summary>
        /// Resets the window after a failed or aborted login. It re-enables input, restores the
        /// button caption, clears the password and focuses the password box.
        /// </summary>
        public void inputPwd() {
            this.IsEnabled = true;
            buttonLogin.Content = "登录";
            passwordBoxLogin.Password = "";
            passwordBoxLogin.Focus();
        }
        /// <summary>
        /// Has the two-string shape of TwoArgDelegate so it can be queued with the Dispatcher. The
        /// second argument is ignored.
        /// </summary>
        public void showmsg(string msg, string a) {
            this.msg(msg);
        }
        /// <summary>
        /// Runs on the UI thread after a successful login. It hides this window, hands the user to
        /// the main window and saves both checkbox states to the config. The finally block
        /// re-enables the window even when saving fails. A null user does nothing.
        /// </summary>
        private void loginOver(Model.User ModelUser) {
            if (ModelUser != null) {
                this.Hide();
                mainWindow.IsLogin = true;
                mainWindow.setActUser(ModelUser);
                mainWindow.nIcon.Text = ModelUser.Nickname;
                mainWindow.Show();
                // The main window is shown first and then hidden when hideIcon is set, so it has
                // been shown once either way.
                if (Model.Config.hideIcon) {
                    mainWindow.Visibility = Visibility.Hidden;
                } else {
                    mainWindow.Visibility = Visibility.Visible;
                }
                Model.Config.savePwd = checkBoxSavePassword.IsChecked.Value;
                Model.Config.autoLogin = checkBoxAutoLogin.IsChecked.Value;
                DAL.Config configDAL = new DAL.Config();
                try {
                    configDAL.saveConfig(false);
                } catch (Exception ex) {
                    MessageBox.Show(ex.StackTrace + ex.Message + (ex.InnerException == null ? "" : ex.InnerException.Message));
                } finally {
                    cmbTrigger = true;
                    this.IsEnabled = true;
                    buttonLogin.Content = "登录";
                }
            }
        }
        
        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            DragMove();
        }
        
        /// <summary>
        /// Minimises the window, like hyperlinkMin_Click.
        /// </summary>
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.WindowState = WindowState.Minimized;
        }
        
        /// <summary>
        /// Closes the window when an image in it fails to load.
        /// </summary>
        private void Image_ImageFailed(object sender, System.Windows.ExceptionRoutedEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Reads the regurl key from the application settings and opens it with the shell. A
        /// missing key makes AppSettingsReader.GetValue throw.
        /// </summary>
        private void hyperlink1_Click(object sender, System.Windows.RoutedEventArgs e) {
            System.Configuration.AppSettingsReader cf = new System.Configuration.AppSettingsReader();
            string url = cf.GetValue("regurl", typeof(string)).ToString();
            System.Diagnostics.Process.Start(url);
        }

        /// <summary>
        /// Same as hyperlink1_Click but uses the findpwd key.
        /// </summary>
        private void hyperlink0_Click(object sender, System.Windows.RoutedEventArgs e) {
            System.Configuration.AppSettingsReader cf = new System.Configuration.AppSettingsReader();
            string url = cf.GetValue("findpwd", typeof(string)).ToString();
            System.Diagnostics.Process.Start(url);
        }

        /// <summary>
        /// Hides rather than closes, so this window and its state stay alive for the main window's
        /// loginWin reference.
        /// </summary>
        private void hyperlinkClose_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.Visibility = Visibility.Hidden;
        }

        private void hyperlinkMin_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Creates the settings window on first use and stores it on the main window, so later
        /// clicks show the same instance.
        /// </summary>
        private void hyperlinkSetting_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (mainWindow != null) {
                if (mainWindow.winSetting == null) {
                    mainWindow.winSetting = new Setting();
                }
                mainWindow.winSetting.Show();
            }
        }

        /// <summary>
        /// Turning auto-login on also turns on saving the password, because auto-login in the
        /// constructor needs the saved placeholder.
        /// </summary>
        private void checkBoxAutoLogin_Checked(object sender, System.Windows.RoutedEventArgs e) {
            if (checkBoxAutoLogin.IsChecked.Value) {
                checkBoxSavePassword.IsChecked = true;
            }
        }

        /// <summary>
        /// Turning off saving the password also turns off auto-login, keeping the two checkboxes
        /// consistent with the rule above.
        /// </summary>
        private void checkBoxSavePassword_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (!checkBoxSavePassword.IsChecked.Value) {
                checkBoxAutoLogin.IsChecked = false;
            }
        }

        /// <summary>
        /// Ignores the first text change. After that, and only while cmbTrigger is true, a change
        /// of user name clears the password box and both checkboxes, so a saved placeholder is not
        /// sent under a different name.
        /// </summary>
        private void comboBoxLoginUserName_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            if (num == 0) {
                num++;
            } else {
                if (cmbTrigger) {
                    this.passwordBoxLogin.Password = "";
                    this.checkBoxSavePassword.IsChecked = false;
                    this.checkBoxAutoLogin.IsChecked = false;
                }
            }

        }
        /// <summary>
        /// Gate for the combo-box text handler. It is false until the end of the constructor and
        /// while login runs, so programmatic text changes in those phases keep the credentials.
        /// </summary>
        public bool cmbTrigger = false;

        /// <summary>
        /// Created by the constructor if not already set. The login flow uses it for the tray icon
        /// and hands the signed-in user to it.
        /// </summary>
        public MainWindow mainWindow = null;

        private ArrayList users = null;

        private Hashtable usersHash = null;

        /// <summary>
        /// Users read from the local database, refreshed by login and used for its placeholder
        /// lookup and local fallback.
        /// </summary>
        private Model.User[] localUsers = null;

        public Model.ConfigRemote remote = null;

        /// <summary>
        /// Counts text changes so the first one is skipped by comboBoxLoginUserName_TextChanged.
        /// </summary>
        public int num = 0;
        private void Window_Activated(object sender, EventArgs e) {
            this.comboBoxLoginUserName.Focus();
        }

        /// <summary>
        /// Enter runs the same handler as the login button, with its empty-field checks.
        /// </summary>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            if (e.Key == System.Windows.Input.Key.Return) {
                this.buttonLogin_Click(sender, e);
            }
        }

        /// <summary>
        /// Shows a modal message box owned by this window, so it centers on it and blocks input
        /// here until closed.
        /// </summary>
        private void msg(string msg) {
            msg win = new msg(msg);
            win.Owner = this;
            win.ShowDialog();
        }

        /// <summary>
        /// Delegate shapes for running login on a worker thread and for queueing methods onto the
        /// Dispatcher with matching argument counts.
        /// </summary>
        private delegate void OneArgDelegate(string arg1);
        private delegate void TwoArgDelegate(string arg1, string arg2);
        private delegate void LoginOver(Model.User arg);
        private delegate void NoArgDelegate();
        /// <summary>
        /// Masked placeholder put into the password box when a password is saved. login compares
        /// against it to decide whether to use the stored password.
        /// </summary>
        private const string savePwdString = "**********";

        
        /// <summary>
        /// Loads the window's markup resource once. The markup loader then calls Connect for each
        /// named element and event hook.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Cat_assistant;component/login.xaml", System.UriKind.Relative);

#line 1 "..\..\..\Login.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);

#line default
#line hidden
        }
        
        /// <summary>
        /// Called by the markup loader with the id of each connected element. It casts the target,
        /// stores it in the matching field and attaches the handler named in the markup.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Generated code.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily", Justification="Generated code.")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            // Id 1 is the window itself, which gets the drag, activation and Enter-key handlers.
            case 1:

#line 34 "..\..\..\Login.xaml"
                ((Cat_assistant.Login)(target)).MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.Window_MouseLeftButtonDown);

#line default
#line hidden

#line 34 "..\..\..\Login.xaml"
                ((Cat_assistant.Login)(target)).Activated += new System.EventHandler(this.Window_Activated);

#line default
#line hidden

#line 34 "..\..\..\Login.xaml"
                ((Cat_assistant.Login)(target)).KeyDown += new System.Windows.Input.KeyEventHandler(this.Window_KeyDown);

#line default
#line hidden
                return;
            case 2:
                this.textBlockMin = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 3:
                this.hyperlinkMin = ((System.Windows.Documents.Hyperlink)(target));
                
                #line 42 "..\..\..\Login.xaml"
                this.hyperlinkMin.Click += new System.Windows.RoutedEventHandler(this.hyperlinkMin_Click);
                
                #line default
                #line hidden
                return;
            case 4:
                this.textBlockClose = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 5:
                this.hyperlinkClose = ((System.Windows.Documents.Hyperlink)(target));
                
                #line 49 "..\..\..\Login.xaml"
                this.hyperlinkClose.Click += new System.Windows.RoutedEventHandler(this.hyperlinkClose_Click);
                
                #line default
                #line hidden
                return;
            case 6:
                this.comboBoxLoginUserName = ((System.Windows.Controls.ComboBox)(target));
                
                #line 54 "..\..\..\Login.xaml"
                // AddHandler is used because ComboBox has no TextChanged event of its own. The
                // routed TextBoxBase event from its editable text box is caught here.
                this.comboBoxLoginUserName.AddHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new System.Windows.Controls.TextChangedEventHandler(this.comboBoxLoginUserName_TextChanged));
                
                #line default
                #line hidden
                return;
            case 7:
                this.passwordBoxLogin = ((System.Windows.Controls.PasswordBox)(target));
                return;
            case 8:
                this.checkBoxSavePassword = ((System.Windows.Controls.CheckBox)(target));
                
                #line 60 "..\..\..\Login.xaml"
                this.checkBoxSavePassword.Click += new System.Windows.RoutedEventHandler(this.checkBoxSavePassword_Click);
                
                #line default
                #line hidden
                return;
            case 9:
                this.checkBoxAutoLogin = ((System.Windows.Controls.CheckBox)(target));
                
                #line 64 "..\..\..\Login.xaml"
                this.checkBoxAutoLogin.Checked += new System.Windows.RoutedEventHandler(this.checkBoxAutoLogin_Checked);
                
                #line default
                #line hidden
                return;
            case 10:
                this.textBlockReg = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 11:
                this.hyperlink1 = ((System.Windows.Documents.Hyperlink)(target));
                
                #line 69 "..\..\..\Login.xaml"
                this.hyperlink1.Click += new System.Windows.RoutedEventHandler(this.hyperlink1_Click);
                
                #line default
                #line hidden
                return;
            case 12:
                this.buttonLogin = ((System.Windows.Controls.Button)(target));
                
                #line 75 "..\..\..\Login.xaml"
                this.buttonLogin.Click += new System.Windows.RoutedEventHandler(this.buttonLogin_Click);
                
                #line default
                #line hidden
                return;
            case 13:
                this.textBlockFindPwd = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 14:
                this.hyperlink0 = ((System.Windows.Documents.Hyperlink)(target));
                
                #line 82 "..\..\..\Login.xaml"
                this.hyperlink0.Click += new System.Windows.RoutedEventHandler(this.hyperlink0_Click);
                
                #line default
                #line hidden
                return;
            case 15:
                this.textBlockSetting = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 16:
                this.hyperlinkSetting = ((System.Windows.Documents.Hyperlink)(target));
                
                #line 87 "..\..\..\Login.xaml"
                this.hyperlinkSetting.Click += new System.Windows.RoutedEventHandler(this.hyperlinkSetting_Click);
                
                #line default
                #line hidden
                return;
            }
            // Every case above returns, so this line runs only for an id outside 1 to 16.
            this._contentLoaded = true;
        }

        /// <summary>
        /// Binds the named instance method of this window to the given delegate type, so a handler
        /// can be looked up by name.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
    }
}

#pragma warning restore 1591
