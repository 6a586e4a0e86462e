/*
 * Gates the main window behind an ID check. Login needs a non-empty ID of exactly eight characters
 * that appears in the ID column of the first table in the owner's XML ID file, followed by a
 * successful ReadDBInfo on the owner. On success the form sets a flag and closes; the Closing
 * handler then copies the ID to the owner and shows it. Any other close, including Cancel, closes
 * the owner window instead. Pressing Enter in the ID box runs the same login path as the button.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using BkLogger;

namespace STMiddleBoxLabel
{
    /// <summary>
    /// LoginForm.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class LoginForm : Window
    {
        private MainWindow mainWindow = null;
        /// <summary>
        /// Read only in Window_Closing to decide between showing and closing the main window.
        /// </summary>
        bool bLoginSuccess = false;

        public LoginForm(MainWindow wnd)
        {
            mainWindow = wnd;

            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtID.Focus();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void LogIn_Click(object sender, RoutedEventArgs e)
        {
            if (txtID.Text == "")
            {
                BKMessageBox.ShowDialog("Please fill required fields.");
                return;
            }

            // Only the length is checked here, so any eight characters pass this step.
            if (txtID.Text.Length != 8)
            {
                BKMessageBox.ShowDialog("ID must be entered in 8 digits.");
                return;
            }

            string IDInfoFilePath = mainWindow.IDInfoFile;

            //ID 일치 여부
            if (File.Exists(IDInfoFilePath))
            {
                DataSet ds = new DataSet();
                // The whole file is reread on each attempt, and a file with no table makes
                // Tables[0] throw.
                ds.ReadXml(IDInfoFilePath);

                DataTable dt = ds.Tables[0];

                // Single quotes are doubled because the filter is a DataTable expression string,
                // so an ID ab'cdefg becomes the literal 'ab''cdefg'.
                DataRow[] dr = dt.Select("ID = '" + txtID.Text.Replace("'", "''") + "'");
                if (dr.Count() <= 0)
                {
                    BKMessageBox.ShowDialog("Only registered IDs can log in.");
                    return;
                }
            }
            else
            {
                BKMessageBox.ShowDialog("'STracker_Id' file could not be found!");
                return;
            }

            //DB 정보
            if(!mainWindow.ReadDBInfo())
            {
                BKMessageBox.ShowDialog("DB information could not be found!");
                return;
            }

            //Program Open
            bLoginSuccess = true;
            Close();
        }


        /// <summary>
        /// Runs the same checks as LogIn_Click. It differs in showing the empty-field message
        /// through an instance window and in refocusing the ID box after a length error.
        /// </summary>
        private void LoginProc()
        {
            if (txtID.Text == "")
            {
                BKMessageBox msgBox = new BKMessageBox("Please fill required fields.");
                msgBox.Focus();
                msgBox.ShowDialog();
                return;
            }

            if (txtID.Text.Length != 8)
            {
                BKMessageBox.ShowDialog("ID must be entered in 8 digits.");
                txtID.Focus();
                return;
            }

            string strPathFile = mainWindow.IDInfoFile;

            if (File.Exists(strPathFile))
            {
                DataSet ds = new DataSet();
                ds.ReadXml(strPathFile);

                DataTable dt = ds.Tables[0];

                DataRow[] dr = dt.Select("ID = '" + txtID.Text.Replace("'", "''") + "'");
                if (dr.Count() <= 0)
                {
                    BKMessageBox.ShowDialog("Only registered IDs can log in.");
                    return;
                }
            }
            else
            {
                BKMessageBox.ShowDialog("'STracker_Id' file could not be found!");
                return;
            }

            //DB 정보
            if (!mainWindow.ReadDBInfo())
            {
                BKMessageBox.ShowDialog("DB information could not be found!");
                return;
            }


            //Program Open
            bLoginSuccess = true;
            Close();
        }

        private void txtID_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox tb = (TextBox)sender;

            if (e.Key == Key.Return)
            {
                if (tb.Text != string.Empty)
                {
                    // On success the form closes inside this call. Window_Closing reads txtID.Text
                    // before the box is cleared on the next line, so the owner still receives the
                    // ID.
                    LogIn_Click(sender, e);

                    tb.Text = string.Empty;
                }
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (bLoginSuccess)
            {
                mainWindow.ID = txtID.Text;
                mainWindow.Show();
            }
            else
            {
                // Reached on Cancel, on the title-bar close, or on any close without a successful
                // login, so leaving the login also closes the main window.
                mainWindow.Close();                
            }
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
