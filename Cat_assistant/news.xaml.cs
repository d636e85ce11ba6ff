/*
 * A window that lists the current user's local news items. Choosing an item opens it in a modal
 * SingleNews window. If the item was unread ("0" in scanned), it is marked read through the DAL
 * and the list is reloaded. The read-all button marks every item read and then disables itself.
 * The window has no system frame, so its border handles dragging and two hyperlinks handle close
 * and minimize.
 */
namespace Cat_assistant
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;

    /// <summary>
    /// news.xaml 的互動邏輯
    /// </summary>
    public partial class News : Window, IComponentConnector
    {
        private Model.User user;//当前用户
        /// <summary>
        /// This is created by initNews and reused by the handlers, so initNews must run before
        /// them, as the constructor does.
        /// </summary>
        private DAL.News DALNewss;

        public News(Model.User user)
        {
            this.InitializeComponent();
            this.user = user;
            this.initNews();
        }

        public void initNews()
        {
            this.DALNewss = new DAL.News();
            Model.News[] news = this.DALNewss.GetLocalNews(this.user);
            this.listView.ItemsSource = news;
        }

        private void hyperlinkClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void hyperlinkMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be down, which this MouseLeftButtonDown event
            // guarantees.
            this.DragMove();
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView listview = (ListView)sender;
            Model.News news = (Model.News)listview.SelectedItem;
            // Reloading the list replaces ItemsSource and clears the selection, which raises this
            // event again with no selected item. This check skips that case.
            if (news != null)
            {
                SingleNews singleNewsWindow = new SingleNews(news);
                singleNewsWindow.ShowDialog();
                // The check runs only after the detail window closes, so the item is marked read
                // once it has been viewed.
                if (news.scanned == "0")
                {
                    this.DALNewss.Scan(news, this.user);
                    initNews();
                }
            }
        }

        private void btnReadAll_Click(object sender, RoutedEventArgs e)
        {
            this.DALNewss.ScanAll(this.user);
            // The button stays disabled for the rest of this window's life, even if new unread
            // items appear after a reload.
            this.btnReadAll.IsEnabled = false;
            initNews();
        }
    }
}
