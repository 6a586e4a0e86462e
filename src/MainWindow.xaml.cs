/*
 * Runs a packing station window that gathers scanned unit-box labels into a set, prints a
 * middle-box label for the set and records it in SQL Server. Each scan is looked up in Packing2
 * for its SKU and for an existing middle-box link. The first scan of a set builds the lot code and
 * picks the next free packing count from Packing3, and later scans must match that first SKU. When
 * ten labels are collected, or on manual print, a .prn template is filled and copied to LPT1. The
 * operator then confirms the printed QR in a dialog, and one transaction inserts a Packing3 row
 * and tags each unit box in Packing2. The fields carry the set state between calls: bIs1st marks
 * the start of a set, PackingCount holds the middle-box serial and UnitboxScanList holds the
 * scanned serials.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace STMiddleBoxLabel
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Per-user records read by GetUserLevel; each row needs an Id and a Level column.
        /// </summary>
        public readonly string IDInfoFile = Environment.CurrentDirectory + "\\Config\\STracker_Id.xml";
        /// <summary>
        /// Read by ReadOption for the IndexMin and IndexMax range of middle-box serials.
        /// </summary>
        public readonly string ConfigFile = Environment.CurrentDirectory + "\\Config\\Config.xml";
        
        /// <summary>
        /// Filled by ReadDBInfo; every query builds its connection string from these three values,
        /// on port 1433 with a fixed database name.
        /// </summary>
        public DBConf dbConf = new DBConf();
        
        /// <summary>
        /// Operator id that GetUserLevel compares with the Id column and that InsertLabelToDB
        /// writes as the operator of each Packing3 row.
        /// </summary>
        public string ID = "";

        /// <summary>
        /// When false, Enter in the scan box only clears the text. It is set false by a
        /// configuration error at load and when the serial range runs out.
        /// </summary>
        bool bActivate = true;
        /// <summary>
        /// True at the start of each set; the next accepted scan then fixes the SKU, rebuilds the
        /// lot and reads the packing count again.
        /// </summary>
        bool bIs1st = true;
        
        /// <summary>
        /// SKU of the set's first scan; later scans must match it, and it heads both label
        /// barcodes, the QR text and the Packing3 row.
        /// </summary>
        string SKU_1st = "";
        /// <summary>
        /// Set from Packing2_Model by each successful GetPacking2Data call and placed in the
        /// label's [MODEL_NAME] field.
        /// </summary>
        string Model = "";

        /// <summary>
        /// Inclusive range for PackingCount; a zero in either bound stops the window at load.
        /// </summary>
        int MiddleboxSNMin = 0;
        int MiddleboxSNMax = 0;

        //==============================Quavilor LOT
        string QuavilorLot = "";
        /// <summary>
        /// QuavilorLot followed by PackingCount as four digits; written to Packing3 and to the
        /// Packing2_spare2 column of each unit box in the set.
        /// </summary>
        string QuavilorLOTNo = "";
        string QuavilorSN = "";
        bool bLOTEnd = false;
        bool bLocked = false;
        //==============================
        List<String> UnitboxScanList;
        /// <summary>
        /// Comma-separated text built by MakeQRCode, printed as the label QR and handed to
        /// CheckPrintedLabelForm for comparison.
        /// </summary>
        string QRCode;

        /// <summary>
        /// Middle-box serial of the set being packed. It rises by one after each confirmed save,
        /// and CheckDuplicateQuavilorLotNo moves it past counts already taken.
        /// </summary>
        int PackingCount = 0;

        /// <summary>
        /// Maps four-digit year text to a one-letter code; GetYearCode fills it and MakeQuavilorLOT
        /// reads it.
        /// </summary>
        Dictionary<string, string> YearOfMade;
        /// <summary>
        /// Indexed by month number 1 to 12, so index 0 is never used; month 10 gives "A" and month
        /// 12 gives "C".
        /// </summary>
        readonly string[] MonthOfMade = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "A", "B", "C" };

        public MainWindow()
        {
            InitializeComponent();
            
            // A marker file starts first-run setup in InitForm. The marker is deleted only when
            // that dialog returns true; otherwise the window closes before the login dialog is
            // shown.
            if (File.Exists(Environment.CurrentDirectory + "\\installed.set"))
            {
                InitForm prw = new InitForm(this);
                var result = prw.ShowDialog();
                if (result == true)
                {
                    File.Delete(Environment.CurrentDirectory + "\\installed.set");
                }
                else
                {
                    Close();
                    return;
                }
            }

            BkLogger.Logger.Instance.Info("-------- 프로그램을 시작합니다 --------");

            // The login dialog runs modally before the window loads, and its result is not checked
            // here.
            LoginForm lf = new LoginForm(this);
            lf.ShowDialog();

        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Created first, since ResetControls and UnitLabelInput both use the list.
            UnitboxScanList = new List<String>();

            //[option 읽기]
            if (ReadOption() == false)
            {
                // Returning here means GetYearCode never runs. SetActivate(false) keeps
                // UnitLabelInput, which needs YearOfMade, from being reached.
                SetActivate(false);
                BKMessageBox.ShowDialog("Failed to read option!");
                txtNotify.Text = "Failed to read option!\r\nPlease check configuration!";
                return;
            }

            // ReadOption returns true when the file has no Root node but leaves both values at 0,
            // so this check also catches that case.
            if (MiddleboxSNMin == 0 || MiddleboxSNMax == 0)
            {
                SetActivate(false);
                BKMessageBox.ShowDialog("The minimum or maximum value must be greater than 0! \r\nPlease check min/max values in configuration!");
                txtNotify.Text = "The minimum or maximum value must be greater than 0! \r\nPlease check min/max values in configuration!";
                return;
            }

            //관리자 옵션 활성/비활성
            if (GetUserLevel())
                Option.IsEnabled = true;

            // Must run before the first scan, because MakeQuavilorLOT indexes YearOfMade.
            GetYearCode();
            // Only a start value; the first scan of each set computes PackingCount again from the
            // database.
            PackingCount = MiddleboxSNMin;

            //[프린터 설정]
            string cmd = string.Format("net use LPT1 \\\\{0}\\ZD /yes", Environment.MachineName);
            // Maps LPT1 to the share named ZD on this machine so PrintPrn can copy label files to
            // LPT1; /yes answers any prompt from net use.
            RunCmd(cmd);
        }
        #region UI Control
        /// <summary>
        /// Only disabling touches the UI, by turning off manual printing; enabling just sets the
        /// flag.
        /// </summary>
        private void SetActivate(bool bAct)
        {
            if (bAct)
                bActivate = true;
            else
            {
                bActivate = false;
                PrintManually.IsEnabled = false;
            }
        }
       
        private bool GetUserLevel()
        {
            // Loads the user file into a DataSet and walks its first table. The first row whose Id
            // equals ID decides, and the result is true only when that row's Level is "su". An
            // unknown ID gives false.
            bool bResult = false;
            DataSet xmlDSet = new DataSet();
            xmlDSet.ReadXml(IDInfoFile);
            DataTable dt = xmlDSet.Tables[0];

            for (int iRow = 0; iRow < dt.Rows.Count; iRow++)
            {
                if (dt.Rows[iRow]["Id"].ToString() == ID)
                {
                    if (dt.Rows[iRow]["Level"].ToString() == "su")
                        bResult = true;
                    break;
                }
            }
            return bResult;
        }


        private void txtLabelScan_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox tBox = (TextBox)sender;

            // Acts only on Enter with non-empty text. It passes the text on while scanning is
            // active and clears the box either way.
            if (e.Key == Key.Return && tBox.Text != String.Empty)
            {
                if (bActivate == true)
                    UnitLabelInput(txtLabelScan.Text);
                else
                    txtLabelScan.Text = "";

                tBox.Text = String.Empty;
            }
        }
        #endregion
        /// <summary>
        /// Unit Box Label input
        /// </summary>
        /// <param name="labelinput"></param>
        private void UnitLabelInput(string labelinput)
        {
            //입력된 값은 14자리어야 합니다.
            //이미 출력한 라벨(Unit box)인지 DB에 산패기록이 있는지 조사해야함.

            if (labelinput.Length != 14)
            {
                // A scan of any length but 14 stops here, before any database work.
                BKMessageBox.ShowDialog("The scanned label must be 14 digits!");
                return;
            }
            //반드시 대문자
            if (labelinput.Any(char.IsLower))
            {
                // One lowercase letter anywhere is enough to reject the scan.
                BkLogger.Logger.Instance.Warn("Only uppercase letters are valid!");
                BKMessageBox.ShowDialog("Only uppercase letters are valid!");
                txtLabelScan.Text = "";
                return;
            }
            //Quavilor SN으로 DB 검색
            string SKU = "";
            string errorMsg = "";
            string MBox_SL = "";
            // Looks the serial up in Packing2. False means no connection, no matching row or a
            // query error, and errorMsg tells which. On success SKU and MBox_SL are filled and
            // Model is updated.
            if (GetPacking2Data(txtLabelScan.Text, ref SKU, ref MBox_SL,  ref errorMsg) == false)
            {
                txtNotify.Text = errorMsg;
                return;
            }

            if (SKU == "")
            {
                txtNotify.Text = "SKU is empty!";
                return;
            }

            // A non-empty Packing2_spare2 means InsertLabelToDB has already tied this unit box to
            // a middle box.
            if (MBox_SL != "")
            {
                BKMessageBox.ShowDialog("This unit box is already packed!");
                return;
            }

            QuavilorSN = txtLabelScan.Text;

            //처음 스캔하는 단위박스 라벨
            if (bIs1st == true)
            {
                txtNotify.Text = "";
                // The lot is built only on the first scan, so the whole set keeps the lot of the
                // day that scan was made.
                SKU_1st = SKU;
                txtSKU.Text = SKU_1st;
                //Quavilor LOT 만들기
                MakeQuavilorLOT(ref QuavilorLot);
                //Packing3에서 Quavilor Lot와 같은 것 중 Middle Box Serial Number 최대값 찾기
                int tmpRetVal = GetCountPacking3_QuavilorLot(QuavilorLot);
                // -1 signals a database failure, and 0 means no earlier Packing3 row for this lot
                // or a stored maximum of 0. Any n > 0 is the highest count used, so 12 makes this
                // set count 13, shown as 0013.
                if (tmpRetVal == 0)
                {
                    PackingCount = MiddleboxSNMin;
                    txtPackingCount.Text = PackingCount.ToString("D4");
                }
                else if(tmpRetVal>0)
                {
                    PackingCount = tmpRetVal + 1;
                    txtPackingCount.Text = PackingCount.ToString("D4");
                    BkLogger.Logger.Instance.Info(QuavilorLot + " packing count = " + PackingCount);
                }
                else
                {
                    txtNotify.Text = "Failed to read Quavilor_LOT_Count from DB.\r\nPlease check DB status.";
                    return;
                }
                //Quavilor LOT+Middle Box Serial Number로 DB 찾아보기
                if (CheckDuplicateQuavilorLotNo() == false)
                {
                    // A rejected first scan clears the grid and leaves bIs1st true, so the next
                    // scan sets up the lot again.
                    ResetControls();
                    return;
                }
                // Cleared only after the lot and a free count are settled.
                bIs1st = false;
            }
            //첫 번째 스캔한 SKU와 다름 경고
            if (bIs1st == false && SKU != SKU_1st)
            {
                // Checked on every scan. The first scan of a set always passes, since SKU_1st was
                // just taken from it.
                BkLogger.Logger.Instance.Warn("The scanned label doesn't match SKU!");
                BKMessageBox.ShowDialog("The scanned label doesn't match SKU!");
                return;
            }
            //시리얼넘버의 한계 초과 알림
            if (PackingCount > MiddleboxSNMax)
            {
                // PackingCount can pass MiddleboxSNMax after a confirmed save at the top of the
                // range. Scanning is then switched off through bActivate.
                BkLogger.Logger.Instance.Info("The middle box serial number has reached its maximum.");
                BKMessageBox.ShowDialog("The middle box serial number has reached its maximum.");
                txtNotify.Text = "The middle box serial number has reached its maximum.";
                bActivate = false;
                ResetControls();
                txtPackingCount.Text = PackingCount.ToString();
                return;
            }

            // Compares whole strings, so the same serial cannot fill two slots.
            if (UnitboxScanList.Find(x => x == labelinput) != null)
            {
                BkLogger.Logger.Instance.Info("This unit box label is already scanned!");
                BKMessageBox.ShowDialog("This unit box label is already scanned!");
                return;
            }

            UnitboxScanList.Add(labelinput);

            // Any accepted scan allows a short set to be printed by hand.
            PrintManually.IsEnabled = true;

            // For example, lot AMXA05 and count 7 give AMXA050007.
            QuavilorLOTNo = string.Format("{0}{1}", QuavilorLot, PackingCount.ToString("D4"));
            txtQuavilorLOTNo.Text = QuavilorLOTNo;
            //left check mark
            SetButtonChecked(UnitboxScanList.Count - 1, true);

            // Printing starts on its own only when the count is exactly 10; PrintManually prints a
            // set of any other size.
            if (UnitboxScanList.Count == 10)
            {
                MakenSaveMiddleBoxLabel();
            }

            txtLabelScan.Text = ""; //Next Scanning
        }

        private int GetCountPacking3_QuavilorLot(string quavilorLotInput)
        {
            // Returns the largest Packing3_Packing_Count stored for the QuavilorLot field, 0 when
            // there is none, or -1 when the connection or query fails. The column is read as text
            // and parsed, which matches the D4 text that InsertLabelToDB writes. With that
            // four-digit padding the text maximum equals the numeric maximum for counts up to
            // 9999.
            int ret = 0;

            string conn = string.Format("server = {0},1433; uid = {1}; pwd = {2}; database = {3}", dbConf.IP, dbConf.UserID, dbConf.Pwd, "DB_S-Tracker");

            SqlConnection dbConn = new SqlConnection();
            dbConn.ConnectionString = conn;

            try
            {
                dbConn.Open();
            }
            catch (Exception)
            {
                BkLogger.Logger.Instance.Error("DB connecting error : " + dbConf.IP);
                ret = -1;
            }

            // Skipped when Open threw, so the -1 already set is returned.
            if (dbConn.State == ConnectionState.Open)
            {
                SqlCommand sqlCmd = new SqlCommand();
                sqlCmd.Connection = dbConn;
                sqlCmd.CommandText = "select max(Packing3_Packing_Count) from Packing3 where Packing3_QUAVILOR_LOT = @lot";
                sqlCmd.Parameters.AddWithValue("@lot", QuavilorLot);

                try
                {
                    using (SqlDataReader sdr = sqlCmd.ExecuteReader())
                    {
                        // MAX over no rows gives NULL, which leaves ret at 0.
                        if (sdr.Read() && !sdr.IsDBNull(0) && sdr.GetString(0) != null)
                        {
                            ret = Int32.Parse(sdr.GetString(0));
                        }
                    }
                }
                catch (Exception exe)
                {
                    BkLogger.Logger.Instance.Error("DB execute error : " + exe.Message);
                    ret = -1;
                }
                finally
                {
                    dbConn.Close();
                }
            }

            return ret;
        }
        private bool CheckDuplicateQuavilorLotNo()
        {
            // Checks that QuavilorLot plus PackingCount is not yet in Packing3, trying at most two
            // counts. Starting from 5: a free 5 returns true, and a taken 5 with a free 6 returns
            // true with PackingCount now 6. An error on one try is retried, and stepping past
            // MiddleboxSNMax sets bLOTEnd and returns false at once.
            int tryCounter = 0;
            int rVal = 0;
            for (int i = 0; i < 2; i++)
            {
                rVal = CheckExistQuavilorLotNo(PackingCount);
                if (rVal == 0)
                {
                    break;
                }
                else if (rVal == 1)
                {
                    PackingCount++;
                    if (PackingCount > MiddleboxSNMax)
                    {
                        BkLogger.Logger.Instance.Info("The middle box serial number has reached its maximum.");
                        BKMessageBox.ShowDialog("The middle box serial number has reached its maximum.");
                        bLOTEnd = true;
                        return false;
                    }
                    else
                    {
                        BkLogger.Logger.Instance.Info("Quavilor_LOT_Count가 중복되어 Middle box serial number 를 증가시킵니다.");
                        tryCounter++;
                    }
                }
            }
            // Only the last check's result counts here, so an error on the second try fails even
            // after a first collision.
            if (rVal == -1)
            {
                txtNotify.Text = "Failed to check the middle box packing count in DB.\r\nPlease check DB status.";
                return false;
            }
            // tryCounter counts collisions: only when the next count is taken too does this end
            // with false and the operator is told to use another number.
            if (tryCounter >= 2)
            {
                txtNotify.Text = "The middle box packing count exists in DB, \r\nplease use a different number.";
                return false;
            }

            return true;
        }
        private void MakenSaveMiddleBoxLabel()
        {
            //Middle box label
            //전송되는 라벨 파일은 항상 같은 파일명을 사용하도록 고정
            string toPrnFilePath = Environment.CurrentDirectory + "\\toPrint.prn";

            //라벨파일 생성 - QR code 포함
            if (MakeMiddleBoxPrn(toPrnFilePath) == false)
            {
                return;
            }
            bLocked = true;
            //프린트 now
            PrintPrn(toPrnFilePath);

            //출력 후 CheckPrintedLabelForm 띄워서 QR Code 맞는지 확인하기
            if (ConfirmPrintedLabel() == true)
            {
                PackingCount++;
                txtPackingCount.Text = PackingCount.ToString("D4");
                // The next scan starts a new set, with the lot and count read again.
                bIs1st = true;
            }
        }

        private bool ConfirmPrintedLabel()
        {
            // The dialog is given the expected QR text. Only a true dialog result leads to the
            // database save, and only a successful save clears the set and returns true.
            bool bResult = false;
            CheckPrintedLabelForm cplf = new CheckPrintedLabelForm(this, QRCode);
            
            var result = cplf.ShowDialog();

            if(result==true)
            {
                txtLabelScan.Text = "";
                txtLabelScan.Focus();
                txtNotify.Text = "";
                if(InsertLabelToDB())
                {
                    txtNotify.Text = "Save to DB complete. \r\nPlease scan the next label.";
                    ResetControls();
                    bResult = true;
                }
                else
                {
                    txtNotify.Text = "Failed to save to DB!";
                }
            }
            else
            {
                txtNotify.Text = "Not saved!";
            }

            return bResult;
        }
        private void ResetControls()
        {
            // Clears the slots and the set's text but leaves bIs1st, SKU_1st, txtSKU and
            // PackingCount alone; callers set those.
            txtLabelScan.Text = "";
            txtQuavilorLOTNo.Text = "";
            txtPackingCount.Text = "";
            UnitboxScanList.Clear();
            for (int i = 0; i < 10; i++)
            {
                SetButtonChecked(i, false);
            }
            PrintManually.IsEnabled = false;
        }

        private bool InsertLabelToDB()
        {
            // Writes one Packing3 row for the middle box and then stamps QuavilorLOTNo into
            // Packing2_spare2 of each scanned unit box, all in one transaction. GetPacking2Data
            // later reads that value to refuse a second packing of the same unit box. The result
            // is true only after Commit.
            bool result = false;
            //DB 접속정보
            string conn = string.Format("server = {0},1433; uid = {1}; pwd = {2}; database = {3}", dbConf.IP, dbConf.UserID, dbConf.Pwd, "DB_S-Tracker");

            SqlConnection dbConn = new SqlConnection(conn);
            SqlTransaction sqlTran = null;

            try
            {
                dbConn.Open();
                sqlTran = dbConn.BeginTransaction();
            }
            catch (Exception)
            {
                BkLogger.Logger.Instance.Error("DB connecting error : " + dbConf.IP);
            }

            //Middle box packing tabel
            SqlCommand sqlCmd = new SqlCommand();
            sqlCmd.Connection = dbConn;
            sqlCmd.Transaction = sqlTran;

            sqlCmd.CommandText = @"insert into Packing3(
                                                                    Packing3_Maker,
                                                                    Packing3_Operator,
                                                                    Packing3_Production_Date,
                                                                    Packing3_Middle_Quantity,
                                                                    Packing3_SKU,
                                                                    Packing3_QUAVILOR_LOT,
                                                                    Packing3_Packing_Count,
                                                                    Packing3_QUAVILOR_LOT_Count,
                                                                    Packing3_QRcode,
                                                                    Packing3_Scan,
                                                                    Packing3_Result) 
                                                                    values (
                                                                    @maker, @operator, @date, @quantity, @sku, @lot, @count, @lotCount, @qr, @scan, @result)";
            sqlCmd.Parameters.AddWithValue("@maker", "NORBEREX");
            sqlCmd.Parameters.AddWithValue("@operator", ID);
            // With the en-US culture, tt puts AM or PM between the date and a 12-hour time, so
            // 2:05:09 in the afternoon is written as PM 02:05:09.
            sqlCmd.Parameters.AddWithValue("@date", DateTime.Now.ToString("yyyy-MM-dd tt hh:mm:ss", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")));
            // Number of labels actually scanned, which can be below 10 for a manual print.
            sqlCmd.Parameters.AddWithValue("@quantity", UnitboxScanList.Count.ToString());
            sqlCmd.Parameters.AddWithValue("@sku", SKU_1st);
            sqlCmd.Parameters.AddWithValue("@lot", QuavilorLot);
            // The count column holds four-digit text; GetCountPacking3_QuavilorLot reads it back
            // with GetString and Int32.Parse.
            sqlCmd.Parameters.AddWithValue("@count", PackingCount.ToString("D4"));
            // The same lot number that CheckExistQuavilorLotNo searches in
            // Packing3_QUAVILOR_LOT_Count.
            sqlCmd.Parameters.AddWithValue("@lotCount", QuavilorLOTNo);
            sqlCmd.Parameters.AddWithValue("@qr", QRCode);
            sqlCmd.Parameters.AddWithValue("@scan", "PASS");
            sqlCmd.Parameters.AddWithValue("@result", "PASS");
            BkLogger.Logger.Instance.Debug(sqlCmd.CommandText);
            try
            {
                sqlCmd.ExecuteNonQuery();
            }
            catch (Exception exe)
            {
                BkLogger.Logger.Instance.Error("DB execute error : " + exe.Message);
                dbConn.Close();
                return false;
            }
            //Packing2 테이블에 Quavilor SN으로 이 라벨의 Quavilor LOT no 을 기록
            try
            {
                // Each update is matched by Packing2_QUAVILOR_SN. A serial with no row updates
                // nothing and raises no error, so Commit still happens.
                foreach (string unitBoxSL in UnitboxScanList)
                {
                    SqlCommand sqlCmd2 = new SqlCommand();
                    sqlCmd2.Connection = dbConn;
                    sqlCmd2.Transaction = sqlTran;
                    sqlCmd2.CommandText = "update Packing2 set Packing2_spare2=@lotNo where Packing2_QUAVILOR_SN =@sn";
                    sqlCmd2.Parameters.AddWithValue("@lotNo", QuavilorLOTNo);
                    sqlCmd2.Parameters.AddWithValue("@sn", unitBoxSL);
                    BkLogger.Logger.Instance.Debug(sqlCmd2.CommandText);
                    sqlCmd2.ExecuteNonQuery();
                }

                // Commit comes only after every unit box update has run.
                sqlTran.Commit();
                result = true;
            }
            catch (Exception exe)
            {
                BkLogger.Logger.Instance.Error("DB execute error : " + exe.Message);
            }
            finally
            {
                // Close rolls back the Packing3 insert when an update failed before Commit.
                dbConn.Close();
            }

            return result;
        }
        public void PrintPrn(string targetFile)
        {
            // Sends the file through cmd's copy to the LPT1 mapping set up in Window_Loaded; the
            // quotes let the path hold spaces.
            RunCmd(@"copy """ + targetFile + @""" LPT1");
        }
        private void SetButtonChecked(int n, bool bChecked)
        {
            // Slot n from 0 to 9 maps to Img1 to Img10 and Button1 to Button10. Any other n builds
            // the image and changes nothing. A checked slot shows check.png and an unchecked one
            // none.png, each with its own background color.
            BitmapImage imgb = new BitmapImage();
            string rgba = "";
            imgb.BeginInit();
            if (bChecked)
            {
                imgb.UriSource = new Uri("check.png", UriKind.Relative);
                rgba = "#FFFFFFE1";//FFFFFFE1
            }
            else
            {
                imgb.UriSource = new Uri("none.png", UriKind.Relative);
                rgba = "#FFDDDDDD";//FFDDDDDD
            }
            imgb.EndInit();
            switch (n)
            {
                case 0:
                    Img1.Source = imgb;
                    Button1.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(rgba);
                    break;
                case 1:
                    Img2.Source = imgb;
                    Button2.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(rgba);
                    break;
                case 2:
                    Img3.Source = imgb;
                    Button3.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(rgba);
                    break;
                case 3:
                    Img4.Source = imgb;
                    Button4.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(rgba);
                    break;
                case 4:
                    Img5.Source = imgb;
                    Button5.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(rgba);
                    break;
                case 5:
                    Img6.Source = imgb;
                    Button6.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(rgba);
                    break;
                case 6:
                    Img7.Source = imgb;
                    Button7.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(rgba);
                    break;
                case 7:
                    Img8.Source = imgb;
                    Button8.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(rgba);
                    break;
                case 8:
                    Img9.Source = imgb;
                    Button9.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(rgba);
                    break;
                case 9:
                    Img10.Source = imgb;
                    Button10.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(rgba);
                    break;
            }
        }
        private void MakeQRCode()
        {
            string tmp = "";
            // Joins the set's serials with commas and puts SKU, lot number and a three-digit count
            // in front. SKU S1, lot number AMXA050007 and serials A and B give
            // S1,AMXA050007,002,A,B.
            foreach (string un in UnitboxScanList)
            {
                tmp = tmp + un + ",";
            }
            // Drops the trailing comma; an empty list leaves an empty tail after the count.
            tmp = tmp.TrimEnd(',');

            //SKU, Quavilor Lot, # of cartons, Serial number of carton xx,Serial number of carton yy …
            QRCode = string.Format("{0},{1},{2},{3}", SKU_1st, QuavilorLOTNo, UnitboxScanList.Count.ToString("D3"), tmp);
        }

        private bool MakeMiddleBoxPrn(string toPrnFile)
        {
            // Fills the bracketed placeholders of the Middle Box Label.prn template and writes the
            // result to toPrnFile. It returns false only when the nation code lookup fails.
            // Placeholders missing from the template are simply not replaced.
            bool bResult = false;

            string configPrn = Environment.CurrentDirectory + "\\Config\\Middle Box Label.prn";

            // SKU S1, lot number AMXA050007 and 10 boxes give S1AMXA050007 010AM.
            string BOX_PRODUCT_CODE = string.Format("{0}{1} {2}AM",
                                                SKU_1st,
                                                QuavilorLOTNo,
                                                UnitboxScanList.Count.ToString("D3"));
            // The same SKU with the three-digit count, so the example above gives S1010.
            string BOX_PRODUCT_ID = string.Format("{0}{1}",
                                                SKU_1st,
                                                UnitboxScanList.Count.ToString("D3"));

            // Built before the template is filled, so [QR_CODE] and the later check dialog use the
            // same text.
            MakeQRCode();

            string NCODE = "";
            string nCodeType = "";
            if (ReadNationCode(SKU_1st, ref NCODE, ref nCodeType)==false)
            {
                txtNotify.Text = "Failed to get Nation Code!";
                return bResult;
            }


            using (StreamReader sr = new StreamReader(configPrn))
            {
                string configStr = sr.ReadToEnd();

                configStr = configStr.Replace("[BARCODE_1]", BOX_PRODUCT_CODE);
                configStr = configStr.Replace("[MODEL_NAME]", Model);

                configStr = configStr.Replace("[SKU]", SKU_1st);

                configStr = configStr.Replace("[QUAVILOR_LOT_COUNT]", QuavilorLOTNo);
                configStr = configStr.Replace("[QUANTITY]", UnitboxScanList.Count.ToString());

                configStr = configStr.Replace("[BARCODE_2]", BOX_PRODUCT_ID);
                configStr = configStr.Replace("[N_CODE_TYPE]", nCodeType);
                configStr = configStr.Replace("[NATION_CODE]", NCODE);

                configStr = configStr.Replace("[QR_CODE]", QRCode);

                // false overwrites the file, so it always holds only the latest label, which
                // Reprint_Click sends again.
                using (StreamWriter sw = new StreamWriter(toPrnFile, false))
                {
                    sw.Write(configStr);
                    sw.Close();
                    bResult = true;
                }
                BkLogger.Logger.Instance.Info(string.Format("[BARCODE_1] : {0}",BOX_PRODUCT_CODE));
                BkLogger.Logger.Instance.Info(string.Format("[MODEL_NAME] : {0}", Model));
                BkLogger.Logger.Instance.Info(string.Format("[SKU] : {0}", SKU_1st));

                BkLogger.Logger.Instance.Info(string.Format("[QUAVILOR_LOT_COUNT] : {0}", QuavilorLOTNo));
                BkLogger.Logger.Instance.Info(string.Format("[QUANTITY] : {0}", UnitboxScanList.Count.ToString()));

                BkLogger.Logger.Instance.Info(string.Format("[BARCODE_2] : {0}",BOX_PRODUCT_ID));
                BkLogger.Logger.Instance.Info(string.Format("[N_CODE_TYPE] : {0}",nCodeType));
                BkLogger.Logger.Instance.Info(string.Format("[NATION_CODE] : {0}", NCODE));

                BkLogger.Logger.Instance.Info(string.Format("[QR_CODE] : {0}", QRCode));
            }

            return bResult;
        }

        private void MakeQuavilorLOT(ref string sLOT)
        {
            //Quavilor LOT ==> AM + year code + month code + dd
            string tmpYear = YearOfMade[DateTime.Now.ToString("yyyy")];
            string tmpMon = MonthOfMade[Int32.Parse(DateTime.Now.ToString("MM"))];

            sLOT = string.Format("AM{0}{1}{2}", tmpYear, tmpMon, DateTime.Now.ToString("dd"));
        }

        private int CheckExistQuavilorLotNo(int count)
        {
            // Returns 1 when some Packing3 row already holds QuavilorLot plus count as four
            // digits, 0 when none does, and -1 when the connection or query fails.
            int result = 0;
            string conn = string.Format("server = {0},1433; uid = {1}; pwd = {2}; database = {3}", dbConf.IP, dbConf.UserID, dbConf.Pwd, "DB_S-Tracker");

            SqlConnection dbConn = new SqlConnection();
            dbConn.ConnectionString = conn;

            SqlCommand sqlCmd = new SqlCommand();
            sqlCmd.Connection = dbConn;
            sqlCmd.CommandText = "select * from Packing3 WHERE Packing3_QUAVILOR_LOT_Count = @lotCount";
            sqlCmd.Parameters.AddWithValue("@lotCount", QuavilorLot + count.ToString("D4"));
            try
            {
                dbConn.Open();
            }
            catch (Exception)
            {
                BkLogger.Logger.Instance.Error("DB connecting error : " + dbConf.IP);
                result = -1;
            }

            // Skipped when Open threw, so the -1 already set is returned.
            if (dbConn.State == ConnectionState.Open)
            {
                try
                {
                    using (SqlDataReader sdr = sqlCmd.ExecuteReader())
                    {
                        if (sdr.Read())
                        {
                            BkLogger.Logger.Instance.Info("동일한 Quavilor_LOT_Count 존재! : " + sqlCmd.CommandText);
                            result = 1;//Quavilor_LOT_Count 존재
                        }
                        else
                        {
                            result = 0;
                        }
                    }
                }
                catch (Exception exe)
                {
                    BkLogger.Logger.Instance.Error("DB execute error : " + exe.Message);
                    result = -1;
                }
                finally
                {
                    dbConn.Close();
                }
            }

            return result;
        }

        private bool GetPacking2Data(string quavilorSN, ref string SKU, ref string MiddleBoxSL, ref string errorMsg)
        {
            // Reads the first Packing2 row for the serial and returns true only when a row is
            // found. It then sets SKU, Model and MiddleBoxSL, where a NULL spare2 reads as DBNull
            // whose text is empty. errorMsg stays empty on success and is set on each failure
            // path.
            bool bResult = false;

            //DB 접속정보
            string conn = string.Format("server = {0},1433; uid = {1}; pwd = {2}; database = {3}", dbConf.IP, dbConf.UserID, dbConf.Pwd, "DB_S-Tracker");

            SqlConnection dbConn = new SqlConnection();
            dbConn.ConnectionString = conn;

            try
            {
                dbConn.Open();
            }
            catch (Exception)
            {
                errorMsg = "Failed to open DB!";
                BkLogger.Logger.Instance.Error("DB connecting error : " + dbConf.IP);
            }

            if (dbConn.State == ConnectionState.Open)
            {
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = dbConn;
                cmd.CommandText = "select * from Packing2 WHERE Packing2_QUAVILOR_SN = @param1 ";

                cmd.Parameters.AddWithValue("@param1", quavilorSN);

                try
                {
                    using (SqlDataReader rdr = cmd.ExecuteReader())
                    {
                        if (rdr.Read())
                        {
                            SKU = rdr["Packing2_SKU"].ToString().Trim();
                            bResult = true;
                            Model = rdr["Packing2_Model"].ToString().Trim();
                            if (rdr["Packing2_spare2"] != null)
                            {
                                MiddleBoxSL = rdr["Packing2_spare2"].ToString().Trim();
                            }
                        }
                        else
                        {
                            errorMsg = "No value matches Quavilor SN! ";
                        }
                    }
                }
                catch (Exception)
                {
                    errorMsg = "This unit box is not registerd!";
                    BkLogger.Logger.Instance.Error("DB execute error : " + cmd.CommandText);
                }
                finally
                {
                    dbConn.Close();
                }
            }

            return bResult;
        }

        private bool ReadNationCode(string sku, ref string NCODE, ref string nCodeType)
        {
            // Looks up /Root/<sku> in nation_code.xml. It fails when the file, the SKU node, the
            // CODE child, a non-empty CODE or the TYPE child is missing.
            string file = Environment.CurrentDirectory + "\\Config\\nation_code.xml";
            //NATION_CODE, N_CODE_TYPE
            if (File.Exists(file))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(file);

                XmlNode skuNode = xmlDoc.SelectSingleNode("/Root/" + sku);

                if (skuNode != null)
                {
                    if (skuNode["CODE"] != null)
                    {
                        NCODE = skuNode["CODE"].InnerText;
                        if (NCODE == "")
                        {
                            BkLogger.Logger.Instance.Error("CODE 값이 없습니다!");
                            return false;
                        }
                    }
                    else
                    {
                        BkLogger.Logger.Instance.Error("CODE 읽기 실패!");
                        return false;
                    }

                    if (skuNode["TYPE"] != null)
                    {
                        string getType = skuNode["TYPE"].InnerText;
                        // EAN becomes BEN and UPC becomes BUN. Any other TYPE leaves nCodeType as
                        // passed in, and the method still returns true.
                        switch (getType)
                        {
                            case "EAN":
                                nCodeType = "BEN";
                                break;
                            case "UPC":
                                nCodeType = "BUN";
                                break;
                        }
                    }
                    else
                    {
                        BkLogger.Logger.Instance.Error("TYPE 읽기 실패!");
                        return false;
                    }
                }
                else
                {
                    BkLogger.Logger.Instance.Error(sku + " 항목이 없습니다!");
                    return false;
                }
            }
            else
            {
                BkLogger.Logger.Instance.Error(file + " 파일이 없습니다!");
                return false;
            }

            return true;
        }

        private void GetYearCode()
        {
            //YEAR OF MADE
            YearOfMade = new Dictionary<string, string>();
            string filename = Environment.CurrentDirectory + "\\Config\\YoM.def";
            if (File.Exists(filename))
            {
                string str = "";
                using (StreamReader sr = new StreamReader(filename))
                {
                    while ((str = sr.ReadLine()) != null)
                    {
                        string[] tmpSplit = str.Split(',');
                        YearOfMade.Add(tmpSplit[0], tmpSplit[1]);
                    }
                }
            }
            else // 2021 ~ 2030
            {
                YearOfMade.Add("2021", "R");
                YearOfMade.Add("2022", "T");
                YearOfMade.Add("2023", "W");
                YearOfMade.Add("2024", "X");
                YearOfMade.Add("2025", "Y");
                YearOfMade.Add("2026", "L");
                YearOfMade.Add("2027", "P");
                YearOfMade.Add("2028", "Q");
                YearOfMade.Add("2029", "S");
                YearOfMade.Add("2030", "Z");
            }
        }
        private int ReadSerialNumber(string file)
        {
            // Reads only the first line and expects MiddleBoxSN=<number>, so MiddleBoxSN=25 gives
            // 25. It returns -1 when the file is missing or the key differs. An empty file gives a
            // null first line, and Split then throws.
            int sn = -1;

            if (File.Exists(file))
            {
                using (StreamReader sr = new StreamReader(file))
                {
                    string str = sr.ReadLine();
                    string[] srArr = str.Split('=');

                    if (srArr[0] == "MiddleBoxSN")
                    {
                        sn = int.Parse(srArr[1]);
                        BkLogger.Logger.Instance.Info("middle box serial number : " + str);
                    }
                    else
                    {
                        BkLogger.Logger.Instance.Error("Failed to read middle box serial number!");
                    }
                }
            }

            return sn;
        }

        public void SaveSerialNumber(string file, int sn)
        {
            // Overwrites the file with the single line that ReadSerialNumber expects.
            using (StreamWriter sw = new StreamWriter(file, false))
            {
                string str = string.Format("MiddleBoxSN={0}", sn.ToString());
                sw.WriteLine(str);
            }
        }
        
        //option
        private bool ReadOption()
        {
            // Starts true and turns false when the file or either element is missing. A missing
            // Root node leaves it true with both values still 0, which the zero check in
            // Window_Loaded then catches. Text that is not a number makes int.Parse throw.
            bool bResult = true;
            if (File.Exists(ConfigFile))
            {
                XmlDocument configDoc = new XmlDocument();
                configDoc.Load(ConfigFile);
                XmlNode rootNode = configDoc.SelectSingleNode("/Root");

                if (rootNode != null)
                {
                    if (rootNode["IndexMin"] == null)
                    {
                        bResult = false;
                        BkLogger.Logger.Instance.Warn("IndexMin 읽기 실패!");
                    }
                    else
                    {
                        MiddleboxSNMin = int.Parse(rootNode["IndexMin"].InnerText);
                    }
                    if (rootNode["IndexMax"] == null)
                    {
                        bResult = false;
                        BkLogger.Logger.Instance.Warn("IndexMax 읽기 실패!");
                    }
                    else
                    {
                        MiddleboxSNMax = int.Parse(rootNode["IndexMax"].InnerText);
                    }
                }
            }
            else
            {
                bResult = false;
            }

            return bResult;
        }
        public bool ReadDBInfo()
        {
            //DB Parameters
            string file = Environment.CurrentDirectory + "\\Config\\db.xml";
            // Fills dbConf from the Addr, User and Pwd children of /DBInfo in db.xml. It returns
            // false and leaves dbConf untouched when the file, the root node or any of the three
            // elements is missing.
            if (File.Exists(file))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(file);

                XmlNode dbInfo = xmlDoc.SelectSingleNode("/DBInfo");

                if (dbInfo != null)
                {
                    if (dbInfo["Addr"] == null || dbInfo["User"] == null || dbInfo["Pwd"] == null)
                    {
                        return false;
                    }
                    else
                    {
                        dbConf.IP = dbInfo["Addr"].InnerText;
                        dbConf.UserID = dbInfo["User"].InnerText;
                        dbConf.Pwd = dbInfo["Pwd"].InnerText;
                        return true;
                    }
                }
            }

            return false;
        }
        private void RunCmd(string cmd)
        {
            // Runs one command through a hidden cmd.exe by writing it to standard input; closing
            // input lets cmd exit after that command. Output is read to the end before WaitForExit
            // so a full output pipe cannot block the child process. The call blocks the UI thread
            // until cmd finishes.
            ProcessStartInfo procStartInfo = new ProcessStartInfo();
            Process proc = new Process();

            procStartInfo.FileName = @"cmd.exe";
            procStartInfo.CreateNoWindow = true;
            procStartInfo.UseShellExecute = false;
            procStartInfo.RedirectStandardInput = true;
            procStartInfo.RedirectStandardOutput = true;
            procStartInfo.RedirectStandardError = true;

            proc.StartInfo = procStartInfo;
            proc.Start();
            proc.StandardInput.WriteLine(cmd);
            proc.StandardInput.Close();

            string output = proc.StandardOutput.ReadToEnd();
            proc.WaitForExit();
            proc.Close();

            BkLogger.Logger.Instance.Info(cmd);
            BkLogger.Logger.Instance.Info(output);
        }

        /***Title Bar Commands***/
        #region Title Bar Buttons
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Swaps the Restore and Maximize title buttons to match the new state.
            if (this.WindowState == WindowState.Maximized)
            {
                this.MainWindowBorder.BorderThickness = new Thickness(8);
                this.RestoreButton.Visibility = Visibility.Visible;
                this.MaximizeButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.MainWindowBorder.BorderThickness = new Thickness(0);
                this.RestoreButton.Visibility = Visibility.Collapsed;
                this.MaximizeButton.Visibility = Visibility.Visible;
            }
        }
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Every title bar command is always allowed.
            e.CanExecute = true;
        }
        private void CommandBinding_Minimize(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }
        private void CommandBinding_Maximize(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(this);
        }
        private void CommandBinding_Restore(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }
        private void CommandBinding_Close(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }
        #endregion
        private void Option_Click(object sender, RoutedEventArgs e)
        {
            // Opens the setup dialog again; the Option control is enabled in Window_Loaded only
            // for users at level "su".
            InitForm of = new InitForm(this);
            of.ShowDialog();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Reprint_Click(object sender, RoutedEventArgs e)
        {
            //직전에 출력한 라벨 다시 출력하기
            string toPrnFilePath = Environment.CurrentDirectory + "\\toPrint.prn";
            // Sends the last written toPrint.prn again without touching the set, the count or the
            // database.
            PrintPrn(toPrnFilePath);
        }

        /// <summary>
        /// Prints and saves the current set at whatever size it has; the button is enabled by the
        /// first accepted scan.
        /// </summary>
        private void PrintManually_Click(object sender, RoutedEventArgs e)
        {
            //강제 출력
            MakenSaveMiddleBoxLabel();
        }

        private void ViewUnpacked_Click(object sender, RoutedEventArgs e)
        {
            ViewUnpackedForm vuf = new ViewUnpackedForm(this);
            vuf.ShowDialog();
        }
    }
}
