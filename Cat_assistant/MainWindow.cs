/*
 * Runs the tray assistant's main window: a NotifyIcon and two WPF context menus give the logged-in
 * user access to bookkeeping windows, settings, news and sync. setActUser is the entry point after
 * login. It stores the user, loads that user's local books into allUserBooks, rebuilds the tray
 * menu and the book submenus, and starts two one-second timers for reminders and scheduled backup.
 * allUserBooks is shared state whose element 0 is the current book; switching books reorders it
 * and refreshes that book's base data in the background. Syncing, whether scheduled or manual,
 * logs in remotely, replaces local books, payees, accounts, subjects and tags inside SQLite
 * transactions, uploads vouchers, then reloads accounts and subjects.
 */
using System;
using System.Windows;
using Wpf = System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Drawing = System.Drawing;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using System.Configuration;
using System.Diagnostics;
using System.Collections;
using Model;
using Utility;
using System.Threading;
using System.Windows.Media;
using System.Windows.Markup;
using System.ComponentModel;

namespace Cat_assistant
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Calls runUpload every second once StartAutoUpload has run; the schedule check inside
        /// runUpload decides whether a backup actually starts.
        /// </summary>
        private System.Windows.Forms.Timer timerAutoUpload = null;
        /// <summary>
        /// Calls runAsk every second once StartAutoAsk has run; each StartAutoAsk call disposes the
        /// previous instance before replacing it.
        /// </summary>
        private System.Windows.Forms.Timer timerAsk = null;
        public bool online = true;
        /// <summary>
        /// Tray icon, created in the constructor but given its image, click handlers and visibility
        /// only by initNotifyIcon.
        /// </summary>
        public NotifyIcon nIcon = null;
        /// <summary>
        /// Logged-in user, or null when logged out; menu building, clicks, syncing and the backup
        /// timer all branch on it.
        /// </summary>
        public User actUser = null;
        public User[] allLocalUsers = null;
        /// <summary>
        /// Books of actUser as Book objects. Element 0 is treated everywhere as the current book,
        /// and null or empty means no book is selected.
        /// </summary>
        public ArrayList allUserBooks = null;

        /// <summary>
        /// Order matters here. actUser is set first because initNotifyIconContextMenu and
        /// bindBooksMenuItem branch on it. The tray menu is rebuilt before bindBooksMenuItem, which
        /// reads its item 2 as the book switcher, and that item is the switcher only in the
        /// logged-in layout. Calling this again restarts both timers rather than adding more.
        /// </summary>
        public void setActUser(User user)
        {
            this.actUser = user;
            ContextMenu cm = (ContextMenu)this.Resources["ContextMenuLeft"];
            MenuItem item0 = (MenuItem)cm.Items[0];
            // Item 0 of the left menu shows the user's nickname.
            item0.Header = user.Nickname;

            DAL.Book bll = new DAL.Book();
            // Loads only books stored locally; the server is not contacted here.
            allUserBooks = bll.GetLocalBooksByUser(actUser);

            initNotifyIconContextMenu();
            bindBooksMenuItem();

            StartAutoUpload();
            StartAutoAsk();
        }

        /// <summary>
        /// Any exception during setup is caught and shown with its stack trace in a message box
        /// instead of stopping startup.
        /// </summary>
        public MainWindow()
        {
            try
            {
                InitializeComponent();
                // 窗口位置初始化
                Left = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - this.Width;
                // Left, set just above, docks the window at the right edge of the primary screen's
                // working area. With a 1920-pixel working area and a 300-pixel window, Left
                // becomes 1620; Top is fixed at 30.
                Top = 30;

                // The icon is not shown yet; initNotifyIcon loads the image, wires the clicks and
                // makes it visible.
                this.nIcon = new NotifyIcon(new Container());

                if (Config.topMost)
                {
                    this.Topmost = true;
                }
                else
                {
                    this.Topmost = false;
                }

                // With hideIcon set, the window is hidden right after construction.
                if (Config.hideIcon)
                {
                    this.Hide();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message + ex.StackTrace);
            }
        }
        
        /// <summary>
        /// Both tables are cleared and refilled by bindBooksMenuItem, and they hold only the books
        /// after element 0 of allUserBooks.
        /// </summary>
        private Hashtable bindMenuItemANDBook = new Hashtable(); // <MenuItem,Book> 储存左键菜单Item和账簿的绑定关系
        private Hashtable bindMenuItemANDBookNotify = new Hashtable(); // <MenuItem,Book> 储存右键菜单Item和账簿的绑定关系

        /**
        * 设置账本
        */
        public void bindBooksMenuItem()
        {
            // Does nothing when logged out, so the book menus keep whatever they held. With a
            // user, it rebuilds both book submenus from scratch. Example: books [A, B, C] give the
            // left header "账本:A", the tray header "切换账本:A", and submenu entries B and C in both
            // menus.
            if (actUser != null)
            {
                ContextMenu cm_left = (ContextMenu)this.Resources["ContextMenuLeft"];
                MenuItem item_left = (MenuItem)cm_left.Items[2];
                // Relies on the logged-in layout built by initNotifyIconContextMenu, where index 2
                // is the disabled switcher. It is enabled here even when no other books follow.
                MenuItem item_right = (MenuItem)nIconRightMenu.Items[2];
                item_right.IsEnabled = true;
                // Clearing the submenus and both tables together keeps every listed item mapped to
                // exactly one book.
                item_left.Items.Clear();
                item_right.Items.Clear();
                bindMenuItemANDBook.Clear();
                bindMenuItemANDBookNotify.Clear();

                if (allUserBooks != null && allUserBooks.Count > 0)
                {
                    for (int i = 0; i < allUserBooks.Count; i++)
                    {
                        if (i != 0) // 第一个放在切换账本上面
                        {
                            MenuItem item = new MenuItem();
                            item.Header = ((Book)allUserBooks[i]).book_name;
                            item.Style = (Style)this.Resources["menuItem"];
                            // Both the left and the tray entries use item_Click, which resolves
                            // the book through bindMenuItemANDBook.
                            item.Click += new RoutedEventHandler(item_Click);
                            item_left.Items.Add(item);// 绑定左键点击菜单
                            // Keys are freshly created MenuItems, so Hashtable.Add never meets a
                            // duplicate key here.
                            bindMenuItemANDBook.Add(item, allUserBooks[i]);// 绑定MenuItem和Book的关系

                            MenuItem itemRight = new MenuItem();
                            itemRight.Header = ((Book)allUserBooks[i]).book_name;
                            itemRight.Click += new RoutedEventHandler(item_Click);
                            itemRight.Style = (Style)this.Resources["menuItem"];
                            item_right.Items.Add(itemRight);// 绑定右键点击菜单
                            bindMenuItemANDBookNotify.Add(itemRight, allUserBooks[i]);
                        }
                        // Element 0 never gets a submenu entry; it only supplies the headers of
                        // the two switcher items.
                        if (i == 0)
                        {
                            item_left.Header = "账本:" + ((Book)allUserBooks[i]).book_name;
                            ((System.Windows.Controls.MenuItem)nIconRightMenu.Items[2]).Header = "切换账本:" + ((Book)allUserBooks[i]).book_name;
                            ((System.Windows.Controls.MenuItem)nIconRightMenu.Items[2]).IsEnabled = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 切换账本事件
        /// </summary>
        private void item_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Open child windows are closed first, since they were built for the previous book.
            closeAll();
            MenuItem mi = (MenuItem)sender;
            // The book is looked up in bindMenuItemANDBook, the table that holds the left-menu
            // entries.
            Book book = (Book)bindMenuItemANDBook[mi];
            // Rebuilds the list with the chosen book first and the others in their old order,
            // matched by book_id. Example: [A, B, C] and a click on C give [C, A, B].
            ArrayList newbooks = new ArrayList();
            newbooks.Add(book);
            for (int i = 0; i < allUserBooks.Count; i++)
            {
                if (((Book)allUserBooks[i]).book_id != book.book_id)
                {
                    newbooks.Add(allUserBooks[i]);
                }
            }
            allUserBooks = newbooks;
            // Rebinding with the new order moves the chosen book into the headers and the
            // previously current book into the submenus.
            bindBooksMenuItem();
            this.nIcon.ShowBalloonTip(1000, "切换账本", book.book_name, ToolTipIcon.Info);
            argBookDelegate testDelegate = new argBookDelegate(this.initBookBaseData);
            // BeginInvoke runs initBookBaseData asynchronously on a pool thread, so this handler
            // returns before the remote fetch finishes.
            testDelegate.BeginInvoke(book, null, null);
        }

        public delegate void argBookDelegate(Book book);// 代理

        /// <summary>
        /// 初始化账本基础数据
        /// </summary>
        public void initBookBaseData(Book book)
        {
            // Copies actUser once so the whole sync uses the same user. Nothing happens without a
            // user or when AppAuthXmlString is null.
            User user = actUser;
            if (user != null && user.AppAuthXmlString != null)
            {
                try
                {
                    this.nIcon.ShowBalloonTip(1000, "消息", "正在账本同步基础数据", ToolTipIcon.Info);
                    // Payees, accounts, subjects and tags of this one book are each cleared and
                    // refetched inside the single transaction begun here. It is committed only
                    // after all four succeed.
                    SQLiteDBHelper.BeginTrans();
                    // 账本同步开始
                    DAL.Payee payeebll = new DAL.Payee();
                    // Clearing comes before the fetch, so a failing fetch leaves the rows removed
                    // until the rollback in the catch.
                    payeebll.ClearAll(user, book);
                    Model.Payee[] payees = payeebll.GetRemoteAllPayees(user, book);
                    for (int i = 0; i < payees.Length; i++)
                    {
                        payeebll.Save(payees[i]);
                    }

                    DAL.Account accountbll = new DAL.Account();
                    accountbll.ClearAll(user, book);
                    Model.Account[] accounts = accountbll.GetRemoteAllAccounts(user, book);
                    for (int i = 0; i < accounts.Length; i++)
                    {
                        accountbll.Save(accounts[i]);
                    }
                    DAL.Subject subjectbll = new DAL.Subject();
                    subjectbll.ClearAll(user, book);
                    Model.Subject[] subjects = subjectbll.GetRemoteAllSubjects(user, book);
                    for (int i = 0; i < subjects.Length; i++)
                    {
                        subjectbll.Save(subjects[i]);
                    }
                    DAL.Tag tagbll = new DAL.Tag();
                    tagbll.ClearAll(user, book);
                    Model.Tag[] tags = tagbll.GetRemoteAllTags(user, book);
                    for (int i = 0; i < tags.Length; i++)
                    {
                        tagbll.Save(tags[i]);
                    }

                    this.nIcon.ShowBalloonTip(1000, "消息", "同步基础数据完成", ToolTipIcon.Info);
                    SQLiteDBHelper.CommitTrans();
                    // 账本同步结束
                }
                catch (Exception ex)
                {
                    SQLiteDBHelper.RollbackTrans();
                    // The exception message is URL-unescaped before display, the same decoding
                    // used by the sync paths below.
                    System.Windows.MessageBox.Show(System.Uri.UnescapeDataString(ex.Message) + ex.StackTrace);
                }
            }
        }

        public void initNotifyIcon()
        {
            // Loads favicon.ico from the application base directory; a missing file makes the Icon
            // constructor throw.
            this.nIcon.Icon = new Drawing.Icon(AppDomain.CurrentDomain.BaseDirectory + "/favicon.ico");
            this.nIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(nIcon_MouseClick);
            this.nIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(nIcon_MouseDoubleClick);
            // Builds nIconRightMenu before the icon becomes visible, so the right-click branch for
            // logged-out users has a menu to open.
            initNotifyIconContextMenu();
            this.nIcon.Visible = true;
        }

        /// <summary>
        /// Tray menu built in code. initNotifyIconContextMenu replaces it whole, so references to
        /// its earlier items no longer point into the shown menu.
        /// </summary>
        public ContextMenu nIconRightMenu = null;

        private void initNotifyIconContextMenu()
        {
            // There are two layouts. Logged in gives five items, with the disabled book switcher
            // at index 2 and an exit item naming the user. Logged out gives four items, with
            // settings at index 2.
            if (actUser != null)
            {
                nIconRightMenu = null;
                nIconRightMenu = new ContextMenu();
                nIconRightMenu.Style = (Style)this.Resources["cm"];
                ContextMenu cm = nIconRightMenu;

                MenuItem item_openIndex = new MenuItem();
                item_openIndex.Header = "打开财客主页";
                item_openIndex.Style = (Style)this.Resources["menuItem"];
                item_openIndex.Click += new RoutedEventHandler(itemOpenIndex_Click);
                cm.Items.Add(item_openIndex);
                MenuItem item_Help = new MenuItem();
                item_Help.Header = "帮助";
                item_Help.Style = (Style)this.Resources["menuItem"];
                item_Help.Click += new RoutedEventHandler(itemHelp_Click);
                cm.Items.Add(item_Help);
                MenuItem item_changeBook = new MenuItem();//切换账本
                item_changeBook.Header = "切换账本";
                item_changeBook.Style = (Style)this.Resources["menuItem"];
                // Stays disabled until bindBooksMenuItem enables it and fills its submenu.
                item_changeBook.IsEnabled = false;
                cm.Items.Add(item_changeBook);
                MenuItem item_Set = new MenuItem();
                item_Set.Header = "设置";
                item_Set.Style = (Style)this.Resources["menuItem"];
                item_Set.Click += new RoutedEventHandler(itemSet_Click);
                cm.Items.Add(item_Set);
                MenuItem item_Exit = new MenuItem();
                item_Exit.Header = "退出:" + actUser.Nickname;
                item_Exit.Style = (Style)this.Resources["menuItem"];
                item_Exit.Click += new RoutedEventHandler(itemExit_Click);
                cm.Items.Add(item_Exit);
            }
            else
            {
                nIconRightMenu = null;
                nIconRightMenu = new ContextMenu();
                nIconRightMenu.Style = (Style)this.Resources["cm"];
                ContextMenu cm = nIconRightMenu;

                MenuItem item_openIndex = new MenuItem();
                item_openIndex.Header = "打开财客主页";
                item_openIndex.Style = (Style)this.Resources["menuItem"];
                item_openIndex.Click += new RoutedEventHandler(itemOpenIndex_Click);
                cm.Items.Add(item_openIndex);
                MenuItem item_Help = new MenuItem();
                item_Help.Header = "帮助";
                item_Help.Style = (Style)this.Resources["menuItem"];
                item_Help.Click += new RoutedEventHandler(itemHelp_Click);
                cm.Items.Add(item_Help);
                MenuItem item_Set = new MenuItem();
                item_Set.Header = "设置";
                item_Set.Style = (Style)this.Resources["menuItem"];
                item_Set.Click += new RoutedEventHandler(itemSet_Click);
                cm.Items.Add(item_Set);
                MenuItem item_Exit = new MenuItem();
                item_Exit.Header = "退出";
                item_Exit.Style = (Style)this.Resources["menuItem"];
                item_Exit.Click += new RoutedEventHandler(itemExit_Click);
                cm.Items.Add(item_Exit);
            }
        }
        
        /// <summary>
        /// 帮助
        /// </summary>
        private void itemHelp_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Reads the helpurl app setting and opens it with the shell; GetValue throws if the
            // key is missing from the configuration.
            AppSettingsReader appSetting = new AppSettingsReader();
            string url = appSetting.GetValue("helpurl", typeof(string)).ToString();
            Process.Start(url);
        }
        private void itemOpenIndex_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            AppSettingsReader appSetting = new AppSettingsReader();
            // Same pattern, using the index setting.
            string url = appSetting.GetValue("index", typeof(string)).ToString();
            Process.Start(url);
        }

        private void nIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only a logged-in user gets the left menu; a double-click while logged out does
            // nothing.
            if (actUser != null)
            {
                ContextMenu cm = (ContextMenu)this.Resources["ContextMenuLeft"];
                cm.UpdateLayout();
                // 菜单背景
                cm.Style = (Style)this.Resources["cm"];

                for (int i = 0; i < cm.Items.Count; i++)
                {
                    // Indices 1 and 7 hold Separator objects and the rest hold MenuItems, and the
                    // casts depend on that layout of ContextMenuLeft. Only item 3's child items
                    // are restyled.
                    if (i != 1 && i != 7)
                    {
                        MenuItem item = (MenuItem)cm.Items[i];
                        item.Style = (Style)this.Resources["menuItem"];
                        if (i == 3)
                        {
                            for (int j = 0; j < item.Items.Count; j++)
                            {
                                MenuItem subitem = (MenuItem)item.Items[j];
                                subitem.Style = (Style)this.Resources["menuItem"];
                            }
                        }

                    }
                    else
                    {
                        var itemsep = (Separator)cm.Items[i];
                        // Separators here get the MenuItem.SeparatorStyleKey resource, while the
                        // single-click path uses the separator resource.
                        itemsep.Style = (Style)this.Resources["MenuItem.SeparatorStyleKey"];
                    }
                }
                // Opens the menu at the cursor position.
                cm.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
                cm.IsOpen = true;
                Activate();
            }
        }

        private void nIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A left click opens the entry window on the current book, or the login window when
            // logged out. A right click opens a menu chosen by login state.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (this.actUser != null)
                {
                    closeAll();
                    if (allUserBooks != null && allUserBooks.Count > 0)
                    {
                        // Operation receives element 0 of allUserBooks, the current book, and
                        // opens on the first tab of each tab control.
                        Operation win = new Operation(this.actUser, (Book)allUserBooks[0]);
                        this.winOperation = win;
                        win.tabControl1.SelectedIndex = 0;
                        win.Show();
                        win.tabControl2.SelectedIndex = 0;
                    }
                    else
                    {
                        msg("请选择账本");
                    }
                }
                else
                {
                    // loginWin must be assigned before this point, since it is used without a null
                    // check.
                    this.loginWin.Show();
                    this.loginWin.WindowState = WindowState.Normal;
                }
            }
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                if (this.actUser != null)
                {
                    ContextMenu cm = (ContextMenu)this.Resources["ContextMenuLeft"];
                    cm.Style = (Style)this.Resources["cm"];
                    for (int i = 0; i < cm.Items.Count; i++)
                    {
                        if (i != 1 && i != 7)
                        {
                            MenuItem item = (MenuItem)cm.Items[i];
                            item.Style = (Style)this.Resources["menuItem"];
                            if (i == 3)
                            {
                                for (int j = 0; j < item.Items.Count; j++)
                                {
                                    MenuItem subitem = (MenuItem)item.Items[j];
                                    subitem.Style = (Style)this.Resources["menuItem"];
                                }
                            }

                        }
                        else
                        {
                            var itemsep = (Separator)cm.Items[i];
                            itemsep.Style = (Style)this.Resources["separator"];
                        }
                    }
                    cm.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
                    cm.UpdateLayout();
                    cm.IsOpen = true;
                    Activate();
                }
                else
                {
                    // When logged out, the code-built tray menu is shown and the login window is
                    // activated instead of this window.
                    this.nIconRightMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
                    this.nIconRightMenu.IsOpen = true;
                    this.loginWin.Activate();
                }
            }
        }

        /// <summary>
        /// 退出
        /// </summary>
        private void itemExit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Disposing the icon removes it from the tray before the application shuts down.
            nIcon.Dispose();
            // 退出而不是用最小化到托盘
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// 设置
        /// </summary>
        private void itemSet_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // closeAll has just set winSetting to null, so the first branch runs and a new Setting
            // window is built on every click.
            closeAll();
            if (this.winSetting == null)
            {
                this.winSetting = new Setting();
                this.winSetting.user = this.actUser == null ? null : this.actUser;
                // The settings window receives the current book, element 0, or null when there is
                // none.
                this.winSetting.book = this.allUserBooks == null || this.allUserBooks.Count == 0 ? null : (Book)this.allUserBooks[0];
                this.winSetting.mainWin = this;
                this.winSetting.Show();
            }
            else
            {
                this.winSetting.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Login window, shown or activated from the tray handlers and when changing user.
        /// </summary>
        public Login loginWin = null;
        public bool IsLogin = false; // 是否是登录状态
        public ConfigRemote remote = null;

        /// <summary>
        /// Opens the left menu without the restyling done by the tray handlers.
        /// </summary>
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ContextMenu cm = (ContextMenu)this.Resources["ContextMenuLeft"];
            cm.Visibility = Visibility.Visible;
            cm.IsOpen = true;
        }

        /// <summary>
        /// Same exit path as itemExit_Click.
        /// </summary>
        private void MenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            nIcon.Dispose();
            // 退出而不是用最小化到托盘
            System.Windows.Application.Current.Shutdown();
        }
        // 隐藏所有窗口
        private void hideAll()
        {
            // Hides rather than closes, so the windows keep their state; the news window is not
            // included.
            if (this.winSetting != null) this.winSetting.Visibility = Visibility.Hidden;
            if (this.winOperation != null) this.winOperation.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// 关闭所有子窗口
        /// </summary>
        private void closeAll()
        {
            // Each reference is set to null after Close, so later code sees no open window and
            // builds a fresh one.
            if (this.winSetting != null)
            {
                this.winSetting.Close();
                this.winSetting = null;
            }
            if (this.winOperation != null)
            {
                this.winOperation.Close();
                this.winOperation = null;
            }
            if (this.winNews != null)
            {
                this.winNews.Close();
                this.winNews = null;
            }
        }

        /// <summary>
        /// 换个用户登录
        /// </summary>
        private void MenuItem_Click_ChangeUser(object sender, System.Windows.RoutedEventArgs e)
        {
            string msgStr = "您确定要退出，更换其他账号登录吗？";
            msgYN msgw = new msgYN(msgStr);
            msgw.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            bool? truefalse = msgw.ShowDialog();
            // ShowDialog returns a nullable bool, and only an explicit true continues, so closing
            // the dialog counts as no.
            if (truefalse == true)
            {
                // User and books are cleared before the menus are rebuilt. The tray menu therefore
                // takes the logged-out layout, and bindBooksMenuItem returns without touching the
                // book menus.
                this.actUser = null;
                this.allUserBooks = null;
                initNotifyIconContextMenu();
                bindBooksMenuItem();
                this.IsLogin = false;
                closeAll();
                // cmbTrigger is false only while Show runs and is set back to true afterwards.
                this.loginWin.cmbTrigger = false;
                this.loginWin.Show();
                this.loginWin.cmbTrigger = true;
                // This window is hidden but its timers are not stopped; runUpload skips its ticks
                // while actUser is null.
                this.Hide();
            }
        }

        /// <summary>
        /// 设置
        /// </summary>
        private void MenuItem_Click_Setting(object sender, System.Windows.RoutedEventArgs e)
        {
            // Matches itemSet_Click for the left menu; the same closeAll call makes the new-window
            // branch the one taken.
            closeAll();
            if (this.winSetting == null)
            {
                this.winSetting = new Setting();
                this.winSetting.user = this.actUser == null ? null : this.actUser;
                this.winSetting.book = this.allUserBooks == null || this.allUserBooks.Count == 0 ? null : (Book)this.allUserBooks[0];
                this.winSetting.mainWin = this;
                this.winSetting.Show();
            }
            else
            {
                this.winSetting.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 编辑
        /// </summary>
        private void MenuItem_Click_Write(object sender, System.Windows.RoutedEventArgs e)
        {
            // Indexes allUserBooks[0] without a check, so a user with at least one loaded book is
            // required.
            closeAll();
            Operation win = new Operation(this.actUser, (Book)allUserBooks[0]);
            this.winOperation = win;
            win.tabControl1.SelectedIndex = 0;
            win.Show();
            // The clicked item's header text picks the tab: 支出 gives 0, 收入 1, 转账 2, and 借入 through
            // 还钱 give 3 to 6. Any other header falls back to 0. The four loan tabs also call the
            // matching GotFocus handler with null arguments after selection.
            switch (((MenuItem)sender).Header.ToString())
            {
                case "支出":
                    win.tabControl2.SelectedIndex = 0;
                    break;
                case "收入":
                    win.tabControl2.SelectedIndex = 1;
                    break;
                case "转账":
                    win.tabControl2.SelectedIndex = 2;
                    break;
                case "借入":
                    win.tabControl2.SelectedIndex = 3;
                    win.item4_GotFocus(null, null);
                    break;
                case "借出":
                    win.tabControl2.SelectedIndex = 4;
                    win.item5_GotFocus(null, null);
                    break;
                case "收钱":
                    win.tabControl2.SelectedIndex = 5;
                    win.item6_GotFocus(null, null);
                    break;
                case "还钱":
                    win.tabControl2.SelectedIndex = 6;
                    win.item7_GotFocus(null, null);
                    break;
                default:
                    win.tabControl2.SelectedIndex = 0;
                    break;
            }
        }

        /// <summary>
        ///查询界面
        /// </summary>
        private void MenuItem_Click_qry(object sender, System.Windows.RoutedEventArgs e)
        {
            closeAll();
            Operation win = new Operation(this.actUser, (Book)allUserBooks[0]);
            // Same setup as editing, but on the second tab of tabControl1, selected before Show.
            win.tabControl1.SelectedIndex = 1;
            this.winOperation = win;
            win.Show();
        }


        private void imageLogo_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Dragging the logo moves the window; DragMove needs the left button held, which this
            // handler's event ensures.
            this.DragMove();
        }


        private void clickNews()
        {
            // Runs on the dispatcher after the click handler returns. Local news is read first and
            // passed to GetRemoteNews, and every returned item is saved for actUser inside one
            // transaction.
            this.nIcon.ShowBalloonTip(1000, "消息", "正在更新通知", ToolTipIcon.Info);
            DAL.News newsbll = new DAL.News();
            ArrayList arrayNews = new ArrayList();
            // This read sits outside the try, so an exception here ends the method before the
            // transaction starts.
            Model.News[] localnews = newsbll.GetLocalNews(this.actUser);
            Model.News[] remoteNews = null;
            try
            {
                SQLiteDBHelper.BeginTrans();
                remoteNews = newsbll.GetRemoteNews(this.actUser, localnews);
                // A null result is committed with nothing saved and reported as no new notices.
                if (remoteNews != null)
                {
                    for (int j = 0; j < remoteNews.Length; j++)
                    {
                        newsbll.Save(remoteNews[j], actUser);
                    }
                    SQLiteDBHelper.CommitTrans();
                    this.nIcon.ShowBalloonTip(1000, "消息", "更新通知成功", ToolTipIcon.Info);
                }
                else
                {
                    SQLiteDBHelper.CommitTrans();
                    this.nIcon.ShowBalloonTip(1000, "消息", "没有新的通知", ToolTipIcon.Info);
                }
            }
            catch
            {
                // Any failure is reported with the same no-news text and then rolled back.
                this.nIcon.ShowBalloonTip(1000, "消息", "没有新的通知", ToolTipIcon.Info);
                SQLiteDBHelper.RollbackTrans();
            }
            // The news window opens whatever the sync outcome.
            News news = new News(this.actUser);
            this.winNews = news;
            news.Show();
        }
        /// <summary>
        /// 消息中心
        /// </summary>
        private void menuItemNews_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            closeAll();

            // The sender is cast to Hyperlink, so any other sender throws InvalidCastException.
            System.Windows.Documents.Hyperlink h = (System.Windows.Documents.Hyperlink)sender;
            // Queued through the hyperlink's Dispatcher, so the click finishes before the sync
            // starts and the window opens.
            h.Dispatcher.BeginInvoke(new NoArgsDelegate(clickNews), null);
        }
        public delegate void NoArgsDelegate();
        /// <summary>
        /// Child windows tracked so closeAll can close them; each is null when not open.
        /// </summary>
        public News winNews = null;
        public Operation winOperation = null;
        public Setting winSetting = null;

        private void StartAutoAsk()
        {
            // Disposes the previous timer, so repeated setActUser calls leave only one ticking.
            if (timerAsk != null) timerAsk.Dispose();
            timerAsk = new System.Windows.Forms.Timer();
            // A WinForms timer ticks on the UI thread's message loop, so runAsk runs there every
            // 1000 ms.
            timerAsk.Interval = 1000;
            timerAsk.Tick += new EventHandler(runAsk);
            timerAsk.Enabled = true;
            timerAsk.Start();
        }

        private void StartAutoUpload()
        {
            if (timerAutoUpload != null) timerAutoUpload.Dispose();
            timerAutoUpload = new System.Windows.Forms.Timer();
            // Same one-second cadence; the minute check in runUpload limits real backups to the
            // scheduled hour.
            timerAutoUpload.Interval = 1000;
            timerAutoUpload.Tick += new EventHandler(runUpload);
            timerAutoUpload.Enabled = true;
            timerAutoUpload.Start();
        }

        /// <summary>
        /// 自动记账询问
        /// </summary>
        private void runAsk(object sender, EventArgs e)
        {
            // DateTime.MinValue means no reminder has been recorded yet. The welcome balloon is
            // shown and the time is recorded through DAL.Config.
            if(Config.lastRemindTime == DateTime.MinValue)
            {
                this.nIcon.ShowBalloonTip(5000, "记账提醒", "欢迎使用财客记账", ToolTipIcon.Info);
                DAL.Config configdal = new DAL.Config();
                configdal.updateLastRemindTime();
            }
            else
            {
                if (!Model.Config.remind)
                    return;
                // A reminder is due when lastRemindTime plus remindTime days is not after now.
                // Example: with remindTime 3 and a last reminder 3 days 5 hours ago, it is due,
                // and the balloon says 3 days because Days drops the 5 hours.
                if (Model.Config.lastRemindTime.AddDays(Convert.ToDouble(Model.Config.remindTime)) <= DateTime.Now)
                {
                    this.nIcon.ShowBalloonTip(5000, "记账提醒", "您已经" + (DateTime.Now - Model.Config.lastRemindTime).Days + "天没记账了！", ToolTipIcon.Info);
                    DAL.Config configdal = new DAL.Config();
                    // Without recording the time, every following tick would find the reminder
                    // still due.
                    configdal.updateLastRemindTime();
                }
            }
            
        }
        /// <summary>
        /// 自动备份
        /// </summary>
        private void runUpload(object sender, EventArgs e)
        {
            // Returns at once when automatic backup is off or nobody is logged in.
            if (!Config.autoUpload)
                return;
            if (this.actUser == null)
                return;

            User user = this.actUser;
            // The negated test runs a backup only when all three conditions hold: lastUploadTime
            // plus autoState days is before now, the hour equals uploadTime, and the minute is 0.
            // Example: autoState 1, uploadTime 21, last backup 26 hours ago. At 21:00:xx it runs;
            // at 21:01 it does not.
            if (!(Config.lastUploadTime.AddDays(Convert.ToDouble(Config.autoState)) >= DateTime.Now || DateTime.Now.Hour != Config.uploadTime || DateTime.Now.Minute != 0))
            {
                this.nIcon.ShowBalloonTip(5000, "消息", "开始自动备份！", ToolTipIcon.Info);
                DAL.User localUser = new DAL.User();
                bool isOnline = true;
                try
                {
                    // Logging in again returns a fresh user object for the remote calls below; how
                    // it fails decides between network trouble and a server-side error.
                    user = localUser.LoginRemote(user.Name, user.Password);
                }
                catch (System.Net.WebException)
                {
                    // A WebException is treated as no network.
                    isOnline = false;
                }
                catch (Exception ex)
                {
                    // The time is recorded before the dialog, whose message loop keeps this timer
                    // ticking, so the backup does not start again behind it.
                    new DAL.Config().updateLastUploadTime();
                    // isOnline is still true in this catch, so the server message is always shown.
                    if (isOnline)
                    {
                        try
                        {
                            string remoteErrorArray = System.Uri.UnescapeDataString(ex.Message);
                            // Splitting on both markers with empty entries removed and taking
                            // element 1 extracts the text after ck_msg=. Example:
                            // "ck_code=3&ck_msg=denied" splits into "3&" and "denied". Fewer than
                            // two parts throw, and the whole unescaped message is shown instead.
                            string remoteError = remoteErrorArray.Split(new string[2] { "ck_code=", "ck_msg=" }, StringSplitOptions.RemoveEmptyEntries)[1];
                            System.Windows.MessageBox.Show(remoteError);
                        }
                        catch
                        {
                            System.Windows.MessageBox.Show(System.Uri.UnescapeDataString(ex.Message));
                        }
                    }

                    isOnline = false;

                }
                // Both kinds of failure end here, with a failure balloon, the upload time
                // recorded, and no sync.
                if (!isOnline)
                {
                    this.nIcon.ShowBalloonTip(1000, "消息", "自动备份失败，请检测网络是否正常", ToolTipIcon.Info);
                    DAL.Config configdal = new DAL.Config();
                    configdal.updateLastUploadTime();
                    return;
                }
                // First transaction: books are cleared and refetched for the user. Then, for every
                // book, its payees, accounts, subjects and tags are handled, each type cleared
                // before its remote copy is saved.
                SQLiteDBHelper.BeginTrans();
                try
                {
                    // 账本同步开始
                    DAL.Book bookbll = new DAL.Book();
                    bookbll.ClearAll(user);
                    Model.Book[] books = bookbll.GetRemoteAllBooks(user);
                    for (int i = 0; i < books.Length; i++)
                    {
                        bookbll.Save(books[i]);
                    }
                    DAL.Payee payeebll = new DAL.Payee();
                    for (int i = 0; i < books.Length; i++)
                    {
                        payeebll.ClearAll(user, books[i]);
                        Model.Payee[] payees = payeebll.GetRemoteAllPayees(user, books[i]);
                        for (int j = 0; j < payees.Length; j++)
                        {
                            payeebll.Save(payees[j]);
                        }
                    }
                    DAL.Account accountbll = new DAL.Account();
                    for (int i = 0; i < books.Length; i++)
                    {
                        accountbll.ClearAll(user, books[i]);
                        Model.Account[] accounts = accountbll.GetRemoteAllAccounts(user, books[i]);
                        for (int j = 0; j < accounts.Length; j++)
                        {
                            accountbll.Save(accounts[j]);
                        }
                    }
                    DAL.Subject subjectbll = new DAL.Subject();
                    for (int i = 0; i < books.Length; i++)
                    {
                        subjectbll.ClearAll(user, books[i]);
                        Model.Subject[] subjects = subjectbll.GetRemoteAllSubjects(user, books[i]);
                        for (int j = 0; j < subjects.Length; j++)
                        {
                            subjectbll.Save(subjects[j]);
                        }
                    }
                    DAL.Tag tagbll = new DAL.Tag();
                    for (int i = 0; i < books.Length; i++)
                    {
                        tagbll.ClearAll(user, books[i]);
                        Model.Tag[] tags = tagbll.GetRemoteAllTags(user, books[i]);
                        for (int j = 0; j < tags.Length; j++)
                        {
                            tagbll.Save(tags[j]);
                        }
                    }
                    // Committed before uploading, so the reloaded base data is kept even if an
                    // upload then fails.
                    SQLiteDBHelper.CommitTrans();
                    DAL.Vounch vouchbll = new DAL.Vounch();
                    for (int i = 0; i < books.Length; i++)
                    {
                        // Vouchers of every book are uploaded outside any transaction begun here.
                        vouchbll.Upload(user, books[i]);
                    }
                    // Second transaction: accounts and subjects are fetched again after the
                    // upload, so the local rows are those the server returns once it has the
                    // vouchers.
                    SQLiteDBHelper.BeginTrans();
                    for (int i = 0; i < books.Length; i++)
                    {
                        accountbll.ClearAll(user, books[i]);
                        Model.Account[] accounts = accountbll.GetRemoteAllAccounts(user, books[i]);
                        for (int j = 0; j < accounts.Length; j++)
                        {
                            accountbll.Save(accounts[j]);
                        }
                    }
                    for (int i = 0; i < books.Length; i++)
                    {
                        subjectbll.ClearAll(user, books[i]);
                        Model.Subject[] subjects = subjectbll.GetRemoteAllSubjects(user, books[i]);
                        for (int j = 0; j < subjects.Length; j++)
                        {
                            subjectbll.Save(subjects[j]);
                        }
                    }
                    SQLiteDBHelper.CommitTrans();
                    this.nIcon.ShowBalloonTip(5000, "消息", "自动备份完成！", ToolTipIcon.Info);
                }
                catch (Exception ex)
                {
                    try
                    {
                        // Any exception from the rollback is swallowed so the error balloon still
                        // shows.
                        SQLiteDBHelper.RollbackTrans();
                    }
                    catch
                    {

                    }
                    // The balloon carries the unescaped message plus the stack trace.
                    this.nIcon.ShowBalloonTip(1000, "消息", System.Uri.UnescapeDataString(ex.Message) + ex.StackTrace, ToolTipIcon.Error);
                }
                finally
                {
                    // The time is recorded on success and on failure alike, so a failed sync waits
                    // for the next schedule match, as a successful one does.
                    DAL.Config configdal = new DAL.Config();
                    configdal.updateLastUploadTime();
                }
            }
        }
        /// <summary>
        /// 同步
        /// </summary>
        private void Upload_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Runs Update on a new thread, so the click returns while the sync proceeds.
            Thread t = new Thread(new ThreadStart(Update));
            t.Start();
        }

        private void Update()
        {

            bool isOnline = true;
            // Starts from actUser and replaces it with the user returned by a fresh remote login.
            // There is no autoUpload test or schedule check as in runUpload.
            User user = this.actUser;
            DAL.User localUser = new DAL.User();
            try
            {

                user = localUser.LoginRemote(user.Name, user.Password);

            }
            catch (System.Net.WebException)
            {
                // A network failure is reported through the balloon below.
                isOnline = false;
            }
            catch (Exception ex)
            {
                // Other login errors show the server message, using the same ck_msg extraction as
                // runUpload, and stop the sync. Unlike runUpload, no upload time is recorded.
                if (isOnline)
                {
                    try
                    {
                        string remoteErrorArray = System.Uri.UnescapeDataString(ex.Message);
                        string remoteError = remoteErrorArray.Split(new string[2] { "ck_code=", "ck_msg=" }, StringSplitOptions.RemoveEmptyEntries)[1];
                        System.Windows.MessageBox.Show(remoteError);
                    }
                    catch
                    {
                        System.Windows.MessageBox.Show(System.Uri.UnescapeDataString(ex.Message));
                    }
                    return;
                }

            }
            if (!isOnline)
            {
                this.nIcon.ShowBalloonTip(1000, "消息", "同步失败，请检测网络是否正常", ToolTipIcon.Info);
                return;
            }

            this.nIcon.ShowBalloonTip(1000, "消息", "开始同步，请稍候...", ToolTipIcon.Info);
            // Same two-transaction sequence as runUpload: base data is replaced and committed,
            // vouchers are uploaded, then accounts and subjects are reloaded.
            SQLiteDBHelper.BeginTrans();
            try
            {
                // 账本同步开始
                DAL.Book bookbll = new DAL.Book();
                bookbll.ClearAll(user);
                Model.Book[] books = bookbll.GetRemoteAllBooks(user);
                for (int i = 0; i < books.Length; i++)
                {
                    bookbll.Save(books[i]);
                }
                DAL.Payee payeebll = new DAL.Payee();
                for (int i = 0; i < books.Length; i++)
                {
                    payeebll.ClearAll(user, books[i]);
                    Model.Payee[] payees = payeebll.GetRemoteAllPayees(user, books[i]);
                    for (int j = 0; j < payees.Length; j++)
                    {
                        payeebll.Save(payees[j]);
                    }
                }
                DAL.Account accountbll = new DAL.Account();
                for (int i = 0; i < books.Length; i++)
                {
                    accountbll.ClearAll(user, books[i]);
                    Model.Account[] accounts = accountbll.GetRemoteAllAccounts(user, books[i]);
                    for (int j = 0; j < accounts.Length; j++)
                    {
                        accountbll.Save(accounts[j]);
                    }
                }
                DAL.Subject subjectbll = new DAL.Subject();
                for (int i = 0; i < books.Length; i++)
                {
                    subjectbll.ClearAll(user, books[i]);
                    Model.Subject[] subjects = subjectbll.GetRemoteAllSubjects(user, books[i]);
                    for (int j = 0; j < subjects.Length; j++)
                    {
                        subjectbll.Save(subjects[j]);
                    }
                }
                DAL.Tag tagbll = new DAL.Tag();
                for (int i = 0; i < books.Length; i++)
                {
                    tagbll.ClearAll(user, books[i]);
                    Model.Tag[] tags = tagbll.GetRemoteAllTags(user, books[i]);
                    for (int j = 0; j < tags.Length; j++)
                    {
                        tagbll.Save(tags[j]);
                    }
                }
                SQLiteDBHelper.CommitTrans();
                DAL.Vounch vouchbll = new DAL.Vounch();
                for (int i = 0; i < books.Length; i++)
                {
                    vouchbll.Upload(user, books[i]);
                }
                SQLiteDBHelper.BeginTrans();
                for (int i = 0; i < books.Length; i++)
                {
                    accountbll.ClearAll(user, books[i]);
                    Model.Account[] accounts = accountbll.GetRemoteAllAccounts(user,books[i]);
                    for (int j = 0; j < accounts.Length; j++)
                    {
                        accountbll.Save(accounts[j]);
                    }
                }
                for (int i = 0; i < books.Length; i++)
                {
                    subjectbll.ClearAll(user,books[i]);
                    Model.Subject[] subjects = subjectbll.GetRemoteAllSubjects(user,books[i]);
                    for (int j = 0; j < subjects.Length; j++)
                    {
                        subjectbll.Save(subjects[j]);
                    }
                }
                SQLiteDBHelper.CommitTrans();
                this.nIcon.ShowBalloonTip(1000, "消息", "同步完成", ToolTipIcon.Info);
            }
            catch (Exception ex)
            {
                // A failure rolls back and reports the unescaped message in an info balloon,
                // without the stack trace.
                SQLiteDBHelper.RollbackTrans();
                this.nIcon.ShowBalloonTip(1000, "消息", "同步失败," + System.Uri.UnescapeDataString(ex.Message), ToolTipIcon.Info);
            }
        }
        /// <summary>
        /// 帮助文档
        /// </summary>
        private void MenuItem_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {
            // Opens the URL from the intro app setting.
            AppSettingsReader appSetting = new AppSettingsReader();
            string url = appSetting.GetValue("intro", typeof(string)).ToString();
            Process.Start(url);
        }

        private void msg(string msg)
        {
            // Shows the msg window modally and centered, blocking until it closes.
            Cat_assistant.msg win = new Cat_assistant.msg(msg);
            win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            win.ShowDialog();
        }

        private void Window_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Checks for a book before opening Operation, so with none the user is prompted
            // instead.
            closeAll();
            if (allUserBooks == null || allUserBooks.Count == 0)
            {
                msg("请选择账本");
                return;
            }
            Operation win = new Operation(this.actUser, (Book)allUserBooks[0]);
            this.winOperation = win;
            win.tabControl1.SelectedIndex = 0;
            win.Show();
            win.tabControl2.SelectedIndex = 0;
        }
    }
}
