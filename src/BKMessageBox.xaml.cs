/*
 * Shows a modal message window and turns the user's choice into a bool. Each static ShowDialog
 * overload builds a new window with the message text, sets its buttons through SetButton and its
 * icon path through SetImage, then blocks in the WPF ShowDialog until a click handler sets
 * DialogResult or the window is closed. OK and Yes return true and No returns false. Closing the
 * window without a button leaves DialogResult unset, which WPF reports as false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace STMiddleBoxLabel
{
    /// <summary>
    /// BKMessageBox.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BKMessageBox : Window
    {
        /// <summary>
        /// Replaced on every ShowDialog call, so it refers to the most recently created window,
        /// even after that window has closed.
        /// </summary>
        private static BKMessageBox _messageBox = null;

        public static bool ShowDialog(string msg)
        {
            _messageBox = new BKMessageBox(msg);
            _messageBox.SetButton(MessageBoxButtonType.OK);
            _messageBox.SetImage(MessageBoxImage.None);
            // ShowDialog returns a nullable bool, but after a modal window closes it holds true or
            // false, so reading Value does not meet the null case.
            return _messageBox.ShowDialog().Value;
        }
        public static bool ShowDialog(string msg, MessageBoxButtonType btn)
        {
            _messageBox = new BKMessageBox(msg);
            _messageBox.SetButton(btn);
            _messageBox.SetImage(MessageBoxImage.None);
            return _messageBox.ShowDialog().Value;
        }

        public static bool ShowDialog(string msg, MessageBoxButtonType btn, MessageBoxImage img)
        {
            _messageBox = new BKMessageBox(msg);
            _messageBox.SetButton(btn);
            _messageBox.SetImage(img);
            return _messageBox.ShowDialog().Value;
        }

        public enum MessageBoxButtonType
        {
            OK = 0,
            YesNo
        }
        public enum MessageBoxImage
        {
            Question = 0,
            Information,
            Error,
            None
        };
        public BKMessageBox(string message)
        {
            InitializeComponent();

            txtMessage.Text = message;
        }


        /// <summary>
        /// For OK, only the OK button stays visible and becomes the default, so Enter triggers it.
        /// YesNo only makes Yes the default and leaves button visibility as the window markup sets
        /// it.
        /// </summary>
        private void SetButton(MessageBoxButtonType type)
        {
            switch (type)
            {
                case MessageBoxButtonType.OK:
                    OK.Visibility = Visibility.Visible;
                    OK.IsDefault = true;
                    Yes.Visibility = Visibility.Collapsed;
                    No.Visibility = Visibility.Collapsed;
                    OK.Focus();
                    break;
                case MessageBoxButtonType.YesNo:
                    Yes.IsDefault = true;
                    break;
            }
        }

        /// <summary>
        /// Maps each icon to a resource path. None matches no case, so the path stays empty.
        /// </summary>
        private void SetImage(MessageBoxImage icon)
        {
            string uriString = "";

            switch (icon)
            {
                case MessageBoxImage.Question:
                    uriString = "/Resources/question_px256.png";
                    break;
                case MessageBoxImage.Information:
                    uriString = "/Resources/info_px256.png";
                    break;
                case MessageBoxImage.Error:
                    uriString = "/Resources/warning_px128.png";
                    break;
            }

            Uri uriObj = new Uri(uriString, UriKind.RelativeOrAbsolute);
        }

        #region EVENT_PROC

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;

            this.Close();
        }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }


        /// <summary>
        /// Always allows the close command, so the window's close binding is never disabled.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Close(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;

            this.Close();
        }

        /// <summary>
        /// Only No reports false, while OK and Yes both report true. A caller of a YesNo dialog
        /// therefore reads true as Yes.
        /// </summary>
        private void No_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;

            this.Close();
        }


    }
}
