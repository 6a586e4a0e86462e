/*
 * Sets up the index range and the starting middle-box serial. On confirm it checks that the
 * minimum is a positive integer and the maximum an integer not below it. It then saves both as XML
 * to the owner window's config file and writes the minimum as the serial in mddlboxsn.dat under
 * Config. Setting DialogResult to true ends the modal dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Xml.Linq;

namespace STMiddleBoxLabel
{
    /// <summary>
    /// InitForm.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class InitForm : Window
    {
        private MainWindow mainWindow = null;

        public InitForm(MainWindow wnd)
        {
            mainWindow = wnd;

            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Empty or non-numeric text is rejected like a value out of range.
            int indexMin = 0;
            int indexMax = 0;
            if (int.TryParse(txtIndexMin.Text, out indexMin) == false || indexMin <= 0)
            {
                BKMessageBox.ShowDialog("The minimum value must be greater than 0!");
                return;
            }

            if (int.TryParse(txtIndexMax.Text, out indexMax) == false || indexMax < indexMin)
            {
                BKMessageBox.ShowDialog("The maximum value must not be less than the minimum!");
                return;
            }

            // The typed text is saved rather than the parsed numbers. Because TryParse accepts
            // surrounding spaces, input such as " 5" is stored with its space.
            XDocument cfgDoc = new XDocument();
            XElement cfgRoot = new XElement("Root",
                                new XElement("IndexMin", txtIndexMin.Text),
                                new XElement("IndexMax", txtIndexMax.Text));
            cfgDoc.Add(cfgRoot);
            cfgDoc.Save(mainWindow.ConfigFile);

            // The Config folder must already exist, or StreamWriter throws. By that point the XML
            // config has already been saved.
            string pathFile = System.Environment.CurrentDirectory + "\\Config\\mddlboxsn.dat";
            using (StreamWriter outfile = new StreamWriter(pathFile, false))
            {
                // For minimum 1 and maximum 500, the file holds the single line MiddleBoxSN=1 and
                // overwrites any earlier content.
                string strOut = string.Format("MiddleBoxSN={0}", txtIndexMin.Text);
                outfile.WriteLine(strOut);
            }

            this.DialogResult = true;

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
