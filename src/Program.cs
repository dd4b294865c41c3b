/*
 * Sends one text message from settings stored under the current user's registry, using credentials
 * passed on the command line. Main copies both arguments into the static globals before
 * constructing Sms, whose constructor does all the work: it reads the settings, sends through
 * Twilio when the supplier value is 0, shows a box and ends the process. Because the constructor
 * exits, Application.Run never starts a message loop.
 */
using System;
using Twilio;
using Twilio.Rest.Api.V2010.Account;
using Twilio.Types;
using Microsoft.Win32;
using System.Windows.Forms;
using static SmsSend.Sms;

namespace SmsSend
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // At least two arguments are required, or this throws before any setting is read.
            globals.UserId = args[0];
            globals.UserPass = args[1];
            Application.Run(new Sms());
        }
    }

    public class Sms : ApplicationContext
    {
        public static class globals
        {
            public static string UserId;
            public static string UserPass;
        }

        public int Supplier;
        public string SendName;
        public string SendNo;
        public string To;
        public string Msg;
        public string UserId;
        public string UserPass;
        public string SmsAddr;

        public Sms()
        {
            try
            {
                RegistryKey regKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
                // A missing subkey or value gives a null that throws on use, so the catch exits
                // with -1 before sending.
                regKey = regKey.OpenSubKey(@"Software\Norvarix\Kalut-Kfula\SmsMessage", true);
                Supplier = Convert.ToInt32(regKey.GetValue("SmsSupp"));
                SendName = regKey.GetValue("SendName").ToString();
                SendNo = regKey.GetValue("SendNo").ToString();
                SmsAddr = regKey.GetValue("SmsAddr").ToString();
                To = regKey.GetValue("To").ToString();
                Msg = regKey.GetValue("Msg").ToString();
                regKey.Close();
            }
            catch
            {
                Environment.Exit(-1);
            }
            // Only 0 sends; 1 or any other value skips to the box.
            switch (Supplier)
            {
                case 0:
                    TwilioClient.Init(globals.UserId, globals.UserPass);
                    var messageOptions = new CreateMessageOptions(new PhoneNumber(To));
                    messageOptions.From = new PhoneNumber(SendNo);
                    messageOptions.Body = Msg;
                    MessageResource.Create(messageOptions);
                    break;
                case 1:
                    break;
            }
            MessageBox.Show("done");
            Environment.Exit(-1);
        }
    }
}
