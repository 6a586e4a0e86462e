/*
 * Shows the Packing2 rows whose Packing2_spare2 column is null. On load it refreshes the owner's
 * DB settings and opens a SQL Server connection to DB_S-Tracker on port 1433. If the connection
 * opens, one query counts those rows for the count box and a second collects their serial numbers
 * for the detail box. Each query catches and logs its own failure, so one can fail while the other
 * still fills its box.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Data.SqlClient;
using BkLogger;

namespace STMiddleBoxLabel
{
    /// <summary>
    /// ViewUnpackedForm.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ViewUnpackedForm : Window
    {
        private MainWindow mainWindow = null;

        public ViewUnpackedForm(MainWindow wnd)
        {
            InitializeComponent();
            mainWindow = wnd;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The bool result is not checked, so whatever dbConf holds afterwards goes into the
            // connection string.
            mainWindow.ReadDBInfo();

            string SvrDetail = "";
            string strConnection = string.Format("server = {0},1433; uid = {1}; pwd = {2}; database = {3}", mainWindow.dbConf.IP, mainWindow.dbConf.UserID, mainWindow.dbConf.Pwd, "DB_S-Tracker");

            SqlConnection _Connection = new SqlConnection();
            _Connection.ConnectionString = strConnection;
            // A failed Open is logged and shown. The state check below then skips both queries, so
            // the count box stays as it was and the detail box is set empty.
            try
            {
                _Connection.Open();                
            }
            catch (Exception E)
            {
                Logger.Instance.Error("DB connecting error : " + E.Message);
                BKMessageBox.ShowDialog("Failed to open DB!");
            }

            if (_Connection.State == System.Data.ConnectionState.Open)
            {

                SqlCommand _Query = new SqlCommand();
                _Query.Connection = _Connection;
                // COUNT skips the nulls that CASE yields for other rows, so only rows with a null
                // Packing2_spare2 are counted.
                _Query.CommandText = "SELECT COUNT(CASE WHEN Packing2_spare2 IS NULL THEN 1 END) FROM Packing2";

                try
                {
                    using (SqlDataReader sqlReader = _Query.ExecuteReader())
                    {
                        if (sqlReader.Read())
                        {
                            txtUnpackagedCount.Text = sqlReader.GetInt32(0).ToString();
                        }
                    }
                }
                catch (Exception E)
                {
                    Logger.Instance.Error("DB execute error : " + E.Message);
                }


                SqlCommand cmd = new SqlCommand();
                cmd.Connection = _Connection;
                cmd.CommandText = "select * from Packing2 WHERE Packing2_spare2 IS NULL";

                try
                {
                    using (SqlDataReader sqlReader = cmd.ExecuteReader())
                    {
                        while (sqlReader.Read())
                        {
                            // Each serial is trimmed and followed by CRLF, so rows holding " A1 "
                            // and "B2" give "A1\r\nB2\r\n". A null serial adds an empty line.
                            SvrDetail += sqlReader["Packing2_QUAVILOR_SN"].ToString().Trim() + "\r\n";

                        }
                    }
                }
                catch (Exception E)
                {
                    Logger.Instance.Error("DB execute error : " + E.Message);
                }

                // The connection is closed only on this branch, after both queries, whether or not
                // they succeeded.
                _Connection.Close();
            }

            txtDetail.Text = SvrDetail;
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Close(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }
    }
}
