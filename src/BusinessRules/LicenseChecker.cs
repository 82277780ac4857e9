/*
 * Wraps the LicenseSpring license-manager singleton. Initialize loads the stored license at
 * startup. CheckLicense decides whether the app may keep running: it fetches and activates a trial
 * key when no license exists, otherwise it shows a dialog for running, expired or inactive
 * licenses. The dialog's buttons lead to BuyLicense, which shows the store page and then calls
 * CheckLicense again with fromBuy set, or to RegisterLicense, which activates a typed key and then
 * deactivates the previous one. The remaining getters read CurrentLicense directly, so they expect
 * a license to be loaded already.
 */
using System;
using System.Text;
using LicenseSpring;
using System.Windows.Forms;
using TeltaTec.Views;
using System.IO;

namespace TeltaTec.BusinessRules
{
    public static class LicenseChecker
    {
        /// <summary>
        /// Built once when the class is first used. The license file path here must match the path
        /// that DeactivateLicense deletes.
        /// </summary>
        private static LicenseSpringConfiguration _configuration = new LicenseSpringConfiguration("YOUR_API_KEY",
                                                            "YOUR_SHARED_KEY",
                                                            "YOUR_PRODUCT_CODE",
                                                            null, null,
                                                            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Telvodex Technologies\\Budget Prime\\license.key");

        private static string _storeUrl = "https://store.example/budget-prime";

        /// <summary>
        /// A throw from Initialize is tolerated when a license was still loaded. It returns false
        /// only when initialization throws and CurrentLicense is null.
        /// </summary>
        public static bool Initialize()
        {
            ILicenseManager licenseManager = LicenseManager.GetInstance();
            try
            {
                licenseManager.Initialize(_configuration);
            }
            catch
            {
                if (licenseManager.CurrentLicense == null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A true result means the app may run. With fromBuy set, a trial license skips the expiry
        /// dialog and is judged only by IsActive, so returning from the store page never reopens
        /// the trial prompt.
        /// </summary>
        public static bool CheckLicense(Form1 parentForm, bool fromBuy)
        {
            ILicenseManager licenseManager = LicenseManager.GetInstance();
            string trialKey = string.Empty;

            ILicense currentLicense = licenseManager.CurrentLicense;
            if (currentLicense == null)
            {
                //get a trial license
                try { trialKey = licenseManager.GetTrialKey(null); }
                catch (Exception ex)
                {
                    // Any failure to get a trial key is shown as the exception text and refuses
                    // the run.
                    CTMessageForm msg = new CTMessageForm(ex.Message, false);
                    msg.ShowDialog();
                    return false;
                }
                try
                {
                    //activate the trial license
                    currentLicense = licenseManager.ActivateLicense(trialKey);

                    // Activation that returns no license is treated as a failure, just as a throw
                    // is.
                    if (currentLicense == null)
                    {
                       CTMessageForm msg2 = new CTMessageForm(StringManager.GetString("msgStillNoTrialLicense"), false);
                        msg2.ShowDialog();

                        return false;
                    }
                }
                catch (Exception ex)
                {
                    CTMessageForm msg3 = new CTMessageForm(ex.Message, false);
                    msg3.ShowDialog();

                    return false;
                }
            }

            // A trial is judged by its maintenance period, which serves as its expiry. Other
            // licenses are judged only by IsActive.
            bool isTrial = (currentLicense.Type == LicenseType.Trial);
            bool isActive = currentLicense.IsActive;
            if (isTrial && !fromBuy)
            {
                //check to see if trial has expired
                DateTime maintPeriod = currentLicense.MaintenancePeriod; //the trial expiration
                // The comparison includes the time of day, so a trial expiring later today still
                // counts as running.
                bool stillTrial = (maintPeriod.CompareTo(DateTime.Now) > 0);
                if (isActive && stillTrial)
                {
                    // Days left are counted on dates only. If expiry is 08:00 three days ahead and
                    // it is now 20:00, ts.Days is 3, and that replaces %1 in the message.
                    TimeSpan ts = maintPeriod.Date - DateTime.Today;
                    string message = StringManager.GetString("msgTrialVersion").Replace("%1", ts.Days.ToString());
                    LicenseCheckForm lcForm = new LicenseCheckForm();
                    lcForm.Text1 = message;
                    lcForm.Text2 = StringManager.GetString("msgIfYouHaveAKey");
                    lcForm.Button1Text = StringManager.GetString("txtBtnBuy");
                    lcForm.Button2Text = StringManager.GetString("txtBtnContinue");
                    lcForm.Button3Text = StringManager.GetString("txtBtnEnterKey");
                    // Yes maps to Buy, No to the second button and OK to Enter Key. Any other
                    // result, such as closing the window, falls through to the final return false.
                    DialogResult dr = lcForm.ShowDialog(parentForm);
                    if (dr == DialogResult.Yes)
                    {
                        return BuyLicense(parentForm);
                    }
                    else if (dr == DialogResult.No)
                    {
                        return true;
                    }
                    else if (dr == DialogResult.OK)
                    {
                        // The trial is still running, so the run continues whatever
                        // RegisterLicense returns.
                        RegisterLicense(lcForm.LicenseKey);
                        return true;
                    }
                }
                else
                {
                    // Reached by an expired trial or an inactive trial. Here the second button
                    // exits instead of continuing.
                    LicenseCheckForm lcForm = new LicenseCheckForm();
                    lcForm.Text1 = StringManager.GetString("msgExpiredTrial");
                    lcForm.Text2 = StringManager.GetString("msgIfYouHaveAKey");
                    lcForm.Button1Text = StringManager.GetString("txtBtnBuy");
                    lcForm.Button2Text = StringManager.GetString("txtBtnExit");
                    lcForm.Button3Text = StringManager.GetString("txtBtnEnterKey");
                    DialogResult dr = lcForm.ShowDialog(parentForm);
                    if (dr == DialogResult.Yes)
                    {
                        return BuyLicense(parentForm);
                    }
                    else if (dr == DialogResult.No)
                    {
                        return false;
                    }
                    else if (dr == DialogResult.OK)
                    {
                        bool result = RegisterLicense(lcForm.LicenseKey);
                        return result;
                    }
                }
            }
            else if (!isActive)
            {
                // Reached by an inactive non-trial license, or by an inactive trial when fromBuy
                // is set.
                LicenseCheckForm lcForm = new LicenseCheckForm();
                lcForm.Text1 = StringManager.GetString("msgInvalidLicense");
                lcForm.Text2 = StringManager.GetString("msgIfYouHaveAKey");
                lcForm.Button1Text = StringManager.GetString("txtBtnBuy");
                lcForm.Button2Text = StringManager.GetString("txtBtnExit");
                lcForm.Button3Text = StringManager.GetString("txtBtnEnterKey");
                DialogResult dr = lcForm.ShowDialog(parentForm);
                if (dr == DialogResult.Yes)
                {
                    return BuyLicense(parentForm);
                }
                else if (dr == DialogResult.No)
                {
                    return false;
                }
                else if (dr == DialogResult.OK)
                {
                    bool result = RegisterLicense(lcForm.LicenseKey);
                    return result;
                }
            }
            else
            {
                // Reached by an active non-trial license, or by an active trial after the store
                // page.
                return true;
            }

            // Reached only when a dialog returns something other than Yes, No or OK.
            return false;
        }

        /// <summary>
        /// ShowDialog blocks until the order form closes, then the license is checked again. If the
        /// license is still inactive, that check can show the dialog and reach BuyLicense again,
        /// nesting one level deeper each round.
        /// </summary>
        public static bool BuyLicense(Form1 parentForm)
        {
            //open the URL to our page
            OrderForm1 orderForm = new OrderForm1();
            orderForm.Url = _storeUrl;
            orderForm.ShowDialog(parentForm);

            return ( CheckLicense(parentForm, true) );
        }

        /// <summary>
        /// The new key is activated first, and the old one is deactivated only after that succeeds.
        /// A null activation returns false with no message. Any exception, including one from
        /// deactivating the old key after the new one is active, is shown and returns false.
        /// </summary>
        public static bool RegisterLicense(string licenseKey)
        {
            ILicenseManager licenseManager = LicenseManager.GetInstance();
            ILicense oldLicense = licenseManager.CurrentLicense;
            ILicense newLicense = null;
            try
            {
                //activate the new license
                newLicense = licenseManager.ActivateLicense(licenseKey);

                if (newLicense == null)
                {
                    return false;
                }

                //deactivate the old license
                licenseManager.DeactivateLicense(oldLicense.Key);

                CTMessageForm msg = new CTMessageForm(StringManager.GetString("msgPermLicenseActivated"), false);
                msg.ShowDialog();

                return true;
            }
            catch (Exception ex)
            {
                CTMessageForm msg = new CTMessageForm(ex.Message, false);
                msg.ShowDialog();
            }

            return false;
        }

        /// <summary>
        /// Permanent licenses get a localized word. Every other type returns its enum name
        /// unchanged.
        /// </summary>
        public static string GetLicenseType()
        {
            ILicenseManager licenseManager = LicenseManager.GetInstance();
            if (licenseManager.CurrentLicense.Type == LicenseType.Permanent)
            {
                return StringManager.GetString("txtPermanent");
            }

            return licenseManager.CurrentLicense.Type.ToString();
        }

        public static string GetLicenseKey()
        {
            ILicenseManager licenseManager = LicenseManager.GetInstance();
            return licenseManager.CurrentLicense.Key;
        }

        /// <summary>
        /// The date is formatted with the current culture's short date pattern. Permanent licenses
        /// get an empty string, which pairs with HideExpirationDate.
        /// </summary>
        public static string GetExpirationDate()
        {
            ILicenseManager licenseManager = LicenseManager.GetInstance();
            string exp = licenseManager.CurrentLicense.MaintenancePeriod.Date.ToShortDateString();

            if (licenseManager.CurrentLicense.Type == LicenseType.Permanent)
            {
                exp = String.Empty;
            }

            return exp;
        }

        public static bool IsTrialLicense()
        {
            ILicenseManager licenseManager = LicenseManager.GetInstance();
            return (licenseManager.CurrentLicense.Type == LicenseType.Trial);
        }

        /// <summary>
        /// Only an explicit No cancels; any other dialog result goes ahead with deactivation.
        /// File.Delete does nothing if the file is already gone. Any exception from either step is
        /// shown, and the method returns false.
        /// </summary>
        public static bool DeactivateLicense()
        {
            CTMessageForm msg = new CTMessageForm(StringManager.GetString("msgConfirmDeactivate"), true);
            DialogResult result = msg.ShowDialog();
            if (result == DialogResult.No)
            {
                return false;
            }

            ILicenseManager licenseManager = LicenseManager.GetInstance();
            string licenseKey = licenseManager.CurrentLicense.Key;

            try
            {
                licenseManager.DeactivateLicense(licenseKey);
                
                //delete the license.key file created by the licensing library
                File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Telvodex Technologies\\Budget Prime\\license.key");
            }
            catch (Exception ex)
            {
                CTMessageForm msg2 = new CTMessageForm(ex.Message, false);
                msg2.ShowDialog();

                return false;
            }

            msg = new CTMessageForm(StringManager.GetString("msgDeactivated"), false);
            msg.ShowDialog();

            return true;
        }

        /// <summary>
        /// True exactly when GetExpirationDate returns an empty string.
        /// </summary>
        public static bool HideExpirationDate()
        {
            ILicenseManager licenseManager = LicenseManager.GetInstance();

            return (licenseManager.CurrentLicense.Type == LicenseType.Permanent);
        }
    }
}
