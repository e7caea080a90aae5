/*
 * Decides whether the add-in may run, based on either a stored registration key or a per-user
 * trial record. The constructor loads and verifies the stored registration first, and loads the
 * trial only when no valid key was found. CheckRegistration must then be called to set canRun,
 * which CanRun and RegistrationStatus read. Each path that blocks running opens the registration
 * dialog, and a successful registration there sets canRun to true. The trial record is written
 * back when it is first created and each time the daily reminder is shown.
 */
using System;
using System.Windows;

namespace ESharper
{
    class LicenseManager
    {
        /// <summary>
        /// The trial lasts 30 days from first run, and reminders begin once 23 days have elapsed,
        /// so the warning window covers elapsed days 23 to 29.
        /// </summary>
        private static uint trialDaysPeriod = 30;
        private static uint warningTrialExpiring = 23;

        // Private.
        private string registeredName;
        /// <summary>
        /// Holds the message of any exception thrown while loading, unprotecting or verifying the
        /// stored registration; when it is non-null, CheckRegistration asks the user to re-enter
        /// the details.
        /// </summary>
        private string initRegError;
        private bool canRun;
        private bool validRegKey;

        /// <summary>
        /// Set when the trial file fails to load or its first-run date lies in the future;
        /// CheckRegistration then treats the trial as expired.
        /// </summary>
        private bool trialLoadingError;
        private TrialInfo trialInfo;

        // Increase this version on every upgrade - to extend trial for new features.
        private static Version currentVersion = new Version("1.8.0");

        /// <summary>
        /// When a valid key exists the trial is never loaded and trialInfo stays null; every reader
        /// of trialInfo returns early on validRegKey first.
        /// </summary>
        public LicenseManager()
        {
            InitReg();
            if (!validRegKey)
            {
                InitTrial();
            }
        }

        /// <summary>
        /// The checks run in a fixed order: a valid key wins, then a broken stored registration,
        /// then a broken trial, and only then the day count. For example, 25 elapsed days is at
        /// least 23 and below 30, so the add-in runs and shows a reminder if none was shown today;
        /// 30 or more days fall through to the final block and block running.
        /// </summary>
        public void CheckRegistration()
        {
            if (validRegKey)
            {
                canRun = true;
                return;
            }

            if (initRegError != null)
            {
                canRun = false;
                ShowReenterRegInfoMessage();
                StartRegistrationOnCheck();
                return;
            }

            if (trialLoadingError)
            {
                // Error while loading trial.
                canRun = false;
                ShowTrialEndMessage();
                StartRegistrationOnCheck();
                return;
            }

            uint trialDaysElapsed = GetTrialDaysElapsed();
            if (trialDaysElapsed < warningTrialExpiring)
            {
                canRun = true;
                return;
            }

            if (trialDaysElapsed >= warningTrialExpiring && trialDaysElapsed < trialDaysPeriod)
            {
                canRun = true;

                // once a day - display message about ESharper license order or ending trial.
                if ((DateTime.Today - trialInfo.lastOrderReminder).Days > 0)
                {
                    trialInfo.lastOrderReminder = DateTime.Today;  // Once a day.
                    SaveTrial();
                    ShowTrialEndingMessage();
                }
                return;
            }

            canRun = false;
            ShowTrialEndMessage();
            StartRegistrationOnCheck();
        }

        public bool CanRun()
        {
            return canRun;
        }

        public string RegistrationStatus()
        {
            if (validRegKey)
            {
                return "Registered to " + registeredName + ".";
            }

            // canRun is also false before CheckRegistration has run, so this text appears if the
            // status is asked for before the check.
            if (!canRun)
            {
                return "Unregistered - trial period has expired.";
            }

            return "Unregistered - " + GetTrialDaysLeftMessage() + ".";
        }

        public bool IsRegistered()
        {
            return validRegKey;
        }

        /// <summary>
        /// Handles a registration started by the user, centring the dialog on the given WPF window;
        /// canRun is only ever raised here, never lowered.
        /// </summary>
        public void StartRegistration(Window owner)
        {
            StartRegistrationImpl(owner);
            if (validRegKey)
            {
                canRun = true;
            }
        }

        private void StartRegistrationOnCheck()
        {
            StartRegistrationImpl(null);
            if (validRegKey)
            {
                canRun = true;
            }
        }

        private string GetTrialDaysLeftMessage()
        {
            uint daysLeft = getTrialDaysLeft();
            string s = (daysLeft != 1) ? "s" : "";
            return daysLeft + " trial day" + s + " left";
        }

        private uint getTrialDaysLeft()
        {
            // Reached only while canRun is true without a key, which means fewer than 30 days have
            // elapsed, so the result is between 1 and 30; for example, 25 elapsed days gives 5.
            return trialDaysPeriod - GetTrialDaysElapsed();
        }

        private uint GetTrialDaysElapsed()
        {
            // Counts whole days since first run. A first-run date after today gives a negative
            // count, which the uint cast turns into a very large number that counts as past the
            // trial.
            return (uint)(DateTime.Today - trialInfo.firstRun).Days;
        }

        /// <summary>
        /// A missing registration file leaves validRegKey false and initRegError null, so the trial
        /// is used. Any failure while loading, decrypting or verifying is kept as a message instead
        /// of being thrown.
        /// </summary>
        private void InitReg()
        {
            try
            {
                ProtectedRegistrationInformation regInfo = Storage.LoadRegistration();
                if (regInfo != null)
                {
                    RegistrationInformation regInfoUnp = LicenseRegistration.Unprotect(regInfo);
                    // Verify returns nothing, so SetRegistration is reached whenever Verify
                    // returns without throwing.
                    LicenseRegistration.Verify(regInfoUnp.key);
                    SetRegistration(regInfoUnp);
                }
            }
            catch (Exception e)
            {
                initRegError = e.Message;
            }
        }

        /// <summary>
        /// A missing trial record, or one saved under a different currentVersion, starts a fresh
        /// trial dated today, so raising currentVersion restarts the trial period. A malformed file
        /// is caught below as a load error.
        /// </summary>
        private void InitTrial()
        {
            try
            {
                trialInfo = TrialInfoSerializable.Convert(Storage.LoadTrial());
                if (trialInfo == null || trialInfo.version != currentVersion)
                {
                    trialInfo = new TrialInfo();
                    trialInfo.version = currentVersion;
                    trialInfo.firstRun = DateTime.Today;
                    SaveTrial();
                }
                else
                {
                    // check if time has been changed?
                    if ((DateTime.Today - trialInfo.firstRun).Days < 0)
                    {
                        trialLoadingError = true;
                    }
                }
            }
            catch (Exception)
            {
                // tampering with trial file.
                trialLoadingError = true;
            }
        }

        /// Does not throw exceptions, just ignores them
        /// which seems reasonable for trial serialization.
        private void SaveTrial()
        {
            try
            {
                Storage.SaveTrial(new TrialInfoSerializable(trialInfo));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The registration is applied in memory before it is saved, so if saving fails with
        /// ApplicationException (the type Storage wraps its XML errors in) the add-in stays
        /// registered for this session, but the key is not stored. With no owner, the dialog is
        /// attached to the Excel window instead.
        /// </summary>
        private void StartRegistrationImpl(Window owner)
        {
            var dlg = new RegistrationDialog();
            if (owner != null)
            {
                dlg.Owner = owner;
                dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                ExcelHelpers.SetOwnerToExcel(dlg);
            }

            // ShowDialog returns a nullable bool; GetValueOrDefault turns null into false, so only
            // an explicit true result registers.
            if (dlg.ShowDialog().GetValueOrDefault())
            {
                MessageBox.Show("Thank you for registering ESharper!", "Registration", MessageBoxButton.OK, MessageBoxImage.Information);

                SetRegistration(dlg.GetRegistrationInformation());
                try
                {
                    Storage.SaveRegistration(LicenseRegistration.Protect(dlg.GetRegistrationInformation()));
                }
                catch (ApplicationException e)
                {
                    MessageBox.Show(e.Message, "[ESharper] Save registration", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Sets validRegKey without checking the key itself; InitReg calls Verify before this,
        /// while the dialog path passes the dialog's information directly.
        /// </summary>
        private void SetRegistration(RegistrationInformation info)
        {
            registeredName = info.name;
            validRegKey = true;
        }

        private void ShowReenterRegInfoMessage()
        {
            MessageBox.Show(initRegError + Environment.NewLine + Environment.NewLine
                 + "Please re-enter your registration information.", "[ESharper] Loading registration", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void ShowTrialEndMessage()
        {
            MessageBox.Show("Please order a license to continue using ESharper.",
                "[ESharper] Trial period has expired", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private void ShowTrialEndingMessage()
        {
            MessageBox.Show("Please consider ordering an ESharper license - only " + GetTrialDaysLeftMessage() + ".",
                "[ESharper] Trial period", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
