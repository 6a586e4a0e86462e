/*
 * Asks the operator to rescan a printed label and closes with a true dialog result only when the
 * scan equals the expected QR code. The owner window passes in the expected code, which is shown
 * on load and compared on each Enter in the rescan box. A mismatch clears the box for another try.
 * A reprint button sends the print file back through the owner's PrintPrn and resets the prompt.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace STMiddleBoxLabel
{
    /// <summary>
    /// CheckPrintedLabelForm.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CheckPrintedLabelForm : Window
    {
        private MainWindow mainWindow = null;

        string ProductQrCode;

        bool bChecked = false;

        public CheckPrintedLabelForm(MainWindow wnd, string qrCode)
        {
            mainWindow = wnd;

            ProductQrCode = qrCode;

            InitializeComponent();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtProductQRCode.Text = ProductQrCode;
            
            txtNotify.Text = "Please scan printed label.";
            txtReScanned.Focus();
        }

        private void txtReScanned_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // This is an exact, case-sensitive comparison of the whole text, so any extra or
                // differing character makes it fail.
                if (txtReScanned.Text == ProductQrCode)
                {
                    bChecked = true;

                    this.DialogResult = true;

                    this.Close();


                }
                else
                {
                    txtNotify.Text = "Barcode doesn't match!";
                    txtReScanned.Text = "";
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The path is fixed to toPrint.prn in the process's current directory; this form only
            // asks for it to be printed again.
            string toPrnFilePath = System.Environment.CurrentDirectory + "\\toPrint.prn";

            mainWindow.PrintPrn(toPrnFilePath);

            txtNotify.Text = "Please scan printed label.";
            txtReScanned.Text = "";
            txtReScanned.Focus();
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
