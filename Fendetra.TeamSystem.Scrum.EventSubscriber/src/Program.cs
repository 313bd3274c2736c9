/*
 * Registers or removes a Team Foundation Server event subscription from the command line, and
 * keeps the subscription number in the local machine registry between runs. Main passes the
 * arguments to ParseArgs, which checks them with ValidateArgs and copies values from fixed
 * positions into fields. Main then calls Subscribe or UnSubscribe according to the mode that was
 * set. Subscribe reads a filter file, creates the subscription through SubscriptionManager and
 * writes the returned number under one HKLM key. UnSubscribe reads that number back, removes the
 * server subscription and then deletes the key, so an install run and a later uninstall run are
 * linked only through that registry value.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Fendetra.TeamSystem.Scrum.EventSubscriber
{
    public class Program
    {
        /// <summary>
        /// NotSet stays in place when validation fails, and Main then calls neither Subscribe nor
        /// UnSubscribe.
        /// </summary>
        public enum ExecutionMode { Install, Uninstall, NotSet };

        private ExecutionMode installMode = ExecutionMode.NotSet;
        private string tfsName;
        private string userCredentials;
        private string eventType;
        private string soapEndPoint;
        private string filter;
        private string filterFilePath;
        /// <summary>
        /// The path is relative to HKEY_LOCAL_MACHINE and is shared by the code that reads, writes
        /// and deletes the stored number.
        /// </summary>
        private readonly string InstallationPathRegKey = @"SOFTWARE\Fendetra\Agile Software Development with Scrum\EventSubscriptions";

        #region Properties
        public ExecutionMode InstallMode
        {
            get { return installMode; }
            set { installMode = value; }
        }
        public string TFSName
        {
            get { return tfsName; }
            set { tfsName = value; }
        }
        public string UserCredentials
        {
            get { return userCredentials; }
            set { userCredentials = value; }
        }
        public string EventType
        {
            get { return eventType; }
            set { eventType = value; }
        }
        public string SoapEndPoint
        {
            get { return soapEndPoint; }
            set { soapEndPoint = value; }
        }
        public string FilterFilePath
        {
            get { return filterFilePath; }
            set { filterFilePath = value; }
        }
        #endregion

        public static void Main(string[] args)
        {
            // This check keeps ValidateArgs from reading args[0] of an empty array, which would
            // throw.
            if (args.Length == 0)
            {
                Console.WriteLine("No parameters supplied. Exiting.");
                return;
            }

            Program p = new Program();

            if (p.ParseArgs(args))
            {
                if (p.InstallMode == ExecutionMode.Install) 
                    p.Subscribe();
                else if (p.InstallMode == ExecutionMode.Uninstall) 
                    p.UnSubscribe();
            }

        }

        /// <summary>
        /// Values are taken only from even positions (2, 4, ... 10), and the odd positions are only
        /// checked for being non-empty. For example, "/i a srv b creds c evt d url e path" gives
        /// tfsName "srv" and filterFilePath "path".
        /// </summary>
        private bool ParseArgs(string[] args)
        {
            bool result = true;

            if (ValidateArgs(args))
            {
                // Because of ToLower, "/U" and "/I" are accepted as well.
                if (args[0].ToLower() == "/u")
                {
                    installMode = ExecutionMode.Uninstall;
                    tfsName = args[2];
                }
                else if (args[0].ToLower() == "/i")
                {
                    installMode = ExecutionMode.Install;
                    tfsName = args[2];
                    userCredentials = args[4];
                    eventType = args[6];
                    soapEndPoint = args[8];
                    filterFilePath = args[10];
                }
            }
            else
                result = false;

            return result;
        }

        /// <summary>
        /// With "/u" the array must hold exactly 3 elements, and with "/i" exactly 11. Any other
        /// first argument is rejected. In either accepted mode, one null or empty element makes the
        /// result false.
        /// </summary>
        private bool ValidateArgs(string[] args)
        {
            bool result = true;

            if (args[0].ToLower() == "/u")
            {
                if (args.Length != 3) return false;

                #region Check for null values
                foreach (string s in args)
                {
                    if (string.IsNullOrEmpty(s))
                    {
                        result = false;
                        break;
                    }
                }
                #endregion
            }
            else if (args[0].ToLower() == "/i")
            {
                if (args.Length != 11) return false;

                #region Check for null values
                foreach (string s in args)
                {
                    if (string.IsNullOrEmpty(s))
                    {
                        result = false;
                        break;
                    }
                }
                #endregion

            }
            else
                return false;

            return result;
        }

        private void Subscribe()
        {
            // When the filter file is missing, the method returns without contacting the server or
            // writing to the registry, and it prints nothing.
            if (File.Exists(filterFilePath))
            {
                filter = File.ReadAllText(filterFilePath);

                SubscriptionManager sm = new SubscriptionManager();

                int subscriptionId = sm.CreateNotificationSubscription(tfsName, userCredentials, eventType, filter, soapEndPoint);
                // A result of 0 comes back when SubscriptionManager swallowed a WebException, so
                // in that case no registry value is written.
                if (subscriptionId != 0)
                    SetSubscriptionIdInRegistry(subscriptionId);
            }
        }

        private void UnSubscribe()
        {
            // Every failure is reported, and the registry entries are removed only after the
            // server call succeeds, so a failed unsubscribe leaves the stored number in place for
            // a retry.
            try
            {
                SubscriptionManager sm = new SubscriptionManager();
                int subscriptionId = GetSubscriptionIdFromRegistry();
                sm.RemoveNotificationSubscription(tfsName, subscriptionId);
                RemoveRegKey();
            }
            catch (Exception e)
            {
                Console.WriteLine("Could not unsubscribe: {0}", e.Message);
                Environment.ExitCode = 1;
            }
        }

        private int GetSubscriptionIdFromRegistry()
        {
            // This initial value is never returned, because any failure in the try block is
            // rethrown.
            int subscriptionId = -999;

            try
            {
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(InstallationPathRegKey);
                subscriptionId = int.Parse(regKey.GetValue("WorkItemChangedEvent").ToString());

                //close key and hive
                regKey.Close();
                Registry.LocalMachine.Close();
            }
            catch
            {
                // A missing key or value surfaces here as a null dereference and is rethrown
                // without its cause; the caller reports it.
                throw new InvalidOperationException();
            }

            return subscriptionId;
        }

        private void SetSubscriptionIdInRegistry(int subscriptionId)
        {
            RegistryKey hklm = Registry.LocalMachine;
            // CreateSubKey opens the key if it already exists, so a second install overwrites the
            // number stored earlier.
            RegistryKey regKey = hklm.CreateSubKey(InstallationPathRegKey);

            // The number is stored as a string, and GetSubscriptionIdFromRegistry turns it back
            // into an int with int.Parse.
            regKey.SetValue("WorkItemChangedEvent", subscriptionId.ToString(), RegistryValueKind.String);

            //close key and hive
            regKey.Close();
            hklm.Close();
        }

        private void RemoveRegKey()
        {
            RegistryKey hklm = Registry.LocalMachine;

            try
            {
                // The parent key is deleted after its child, and only while it is empty: a parent
                // that still holds other keys (such as a recorded site) stays as it is, and an
                // ArgumentException from a key that is already gone is ignored.
                hklm.DeleteSubKeyTree(InstallationPathRegKey);
                hklm.DeleteSubKey(@"SOFTWARE\Fendetra\Agile Software Development with Scrum");
            }
            catch (System.ArgumentException)
            {
            }
            catch (System.InvalidOperationException e) when (!(e is ObjectDisposedException))
            {
            }
        }

    }
}
