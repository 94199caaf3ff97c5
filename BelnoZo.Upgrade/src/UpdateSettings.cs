/*
 * Applies brand-specific setting changes during an upgrade, choosing values by comparing
 * Settings.BrandingID with three known IDs. Most steps write through Settings properties, while
 * the Jaldedor FAQ step writes named entries through SettingFactory. Each step has its own try
 * block, so a failure pauses briefly, is recorded in e, and lets the next step run. After all
 * steps, the last recorded exception is rethrown. For BRABERIA, the server path segment is moved
 * and several support and product addresses are replaced, with derived values read before the
 * values they come from are rewritten.
 */
using System;
using BelnoZo.Business;
using System.Threading;

namespace BelnoZo.Upgrade
{
    public class UpdateSettings
    {
        public static void update()
        {
            // Holds only the most recent failure: a later exception overwrites an earlier one, and
            // null at the end means every step succeeded.
            Exception e = null;
            
            try
            {
                // Only these exact IDs match; any other ID leaves WebHelpUrl at its stored value.
                if (Settings.BrandingID.Equals("NVTL"))
                {
                    Settings.WebHelpUrl = "http://www.brand-a.example/webhelp/";
                }
                else if (Settings.BrandingID.Equals("Jaldedor"))
                {
                    Settings.WebHelpUrl = "https://ssl.brand-b.example/webhelp/";
                }
                else if (Settings.BrandingID.Equals("BRABERIA"))
                {
                    Settings.WebHelpUrl = "http://www.vendor.example/webhelp/";
                }
            }
            catch (Exception ex1)
            {
                // Pauses 300 ms before the next step runs; every catch below repeats this pause
                // and records the exception instead of stopping.
                Thread.Sleep(300); // db lock, http://system.data.sqlite.org/index.html/tktview/05b1c386b28aff69f2fe4d763ee4354b80c34c64
                e = ex1;
            }

            // FAQ URLs
            try
            {
                if (Settings.BrandingID.Equals("NVTL"))
                {
                    Settings.InvalidCharactersFAQUrl = "http://www.brand-a.example/illegalcharacters";
                    Settings.PathTooLongFAQUrl = "http://www.brand-a.example/pathtoolong";
                }
                else if (Settings.BrandingID.Equals("Jaldedor"))
                {
                    // This brand stores its FAQ addresses as named entries, with separate nl-BE
                    // and fr-FR variants alongside the default, rather than through Settings
                    // properties.
                    SettingFactory.getInstance().updateByName("PathTooLongFAQUrl", "http://ssl.brand-b.example/pathtoolong");
                    SettingFactory.getInstance().updateByName("PathTooLongFAQUrl_nl-BE", "http://ssl.brand-b.example/pathtoolong/nl-BE");
                    SettingFactory.getInstance().updateByName("PathTooLongFAQUrl_fr-FR", "http://ssl.brand-b.example/pathtoolong/fr-FR");
                    SettingFactory.getInstance().updateByName("InvalidCharactersFAQUrl", "http://ssl.brand-b.example/invalidcharacters");
                    SettingFactory.getInstance().updateByName("InvalidCharactersFAQUrl_nl-BE", "http://ssl.brand-b.example/invalidcharacters/nl-BE");
                    SettingFactory.getInstance().updateByName("InvalidCharactersFAQUrl_fr-FR", "http://ssl.brand-b.example/invalidcharacters/fr-FR");
                }
                else
                {
                    // Any brand other than the two above, including BRABERIA and unknown IDs, gets the
                    // vendor FAQ addresses.
                    Settings.InvalidCharactersFAQUrl = "http://support.vendor.example/invalidcharacters";
                    Settings.PathTooLongFAQUrl = "http://support.vendor.example/pathtoolong";
                }
            }
            catch (Exception ex2)
            {
                Thread.Sleep(300);
                e = ex2;
            }
            
            // The server path moves from /dornevio/ to /dornevio-ctrller/ for BRABERIA only. A rerun
            // changes nothing, because "/dornevio/" does not match inside "/dornevio-ctrller/".
            if (Settings.BrandingID.Equals("BRABERIA"))
            {
                try
                {
                    // Derived from DefaultPipeUrl before that value is rewritten below. A pipe
                    // address ending in /dornevio/index.php?TaskNavigator::Task= first becomes
                    // /dornevio/conn.php, then /dornevio-ctrller/conn.php. On a rerun the pipe
                    // address already holds the new segment, so the first Replace alone yields the
                    // final form.
                    string connectionWatcherUrl = Settings.DefaultPipeUrl.Replace("index.php?TaskNavigator::Task=", "conn.php");
                    Settings.ConnectionWatcherUrl = connectionWatcherUrl.Replace("/dornevio/conn.php", "/dornevio-ctrller/conn.php");
                }
                catch (Exception ex2)
                {
                    Thread.Sleep(300);
                    e = ex2;
                }

                try
                {
                    // Both Replace calls need an exact text match; the second covers a pipe
                    // address stored in its conn.php form.
                    Settings.DefaultPipeUrl = Settings.DefaultPipeUrl.Replace("/dornevio/index.php", "/dornevio-ctrller/index.php").
                                                                Replace("/dornevio/conn.php", "/dornevio-ctrller/conn.php");
                }
                catch (Exception ex2)
                {
                    Thread.Sleep(300);
                    e = ex2;
                }

                try
                {
                    Settings.ForgotPasswordUrl = Settings.ForgotPasswordUrl.Replace("/dornevio/index.php", "/dornevio-ctrller/index.php").
                                                                Replace("/dornevio/conn.php", "/dornevio-ctrller/conn.php");
                }
                catch (Exception ex2)
                {
                    Thread.Sleep(300);
                    e = ex2;
                }

                try
                {
                    Settings.BuyWorkspaceUrl = Settings.BuyWorkspaceUrl.Replace("/dornevio/index.php", "/dornevio-ctrller/index.php").
                                                                Replace("/dornevio/conn.php", "/dornevio-ctrller/conn.php");
                }
                catch (Exception ex2)
                {
                    Thread.Sleep(300);
                    e = ex2;
                }

                try
                {
                    // Takes whatever value MyDorneVioUrl holds at this point.
                    Settings.ChangeAccountInfoUrl = Settings.MyDorneVioUrl;
                }
                catch (Exception ex2)
                {
                    Thread.Sleep(300);
                    e = ex2;
                }

                // The rewrite below removes /dornevio/ from SecureLogUrl, so a second run skips
                // this block. Unlike the steps around it, this check and the Substring call run
                // outside a try block.
                if (Settings.SecureLogUrl.Contains("/dornevio/"))
                {
                    string tmp = Settings.SecureLogUrl.Substring(0, Settings.SecureLogUrl.IndexOf("/dornevio/"));
                    try
                    {
                        Settings.SecureLogSenderUrl = tmp + "/dornevio-log/logsenders";
                        Settings.InsecureLogSenderUrl = Settings.SecureLogSenderUrl.Replace("https://", "http://");
                        Settings.SecureLogUrl = tmp + "/dornevio-log/dashboardlogs";
                        Settings.InsecureLogUrl = Settings.SecureLogUrl.Replace("https://", "http://");
                    }
                    catch (Exception ex2)
                    {
                        Thread.Sleep(300);
                        e = ex2;
                    }
                }

                try
                {
                    // From here through the email FAQ, BRABERIA gets fixed vendor addresses
                    // regardless of stored values, each in its own try so one failing setter does
                    // not stop the rest.
                    Settings.ProductURL = "http://www.vendor.example/product";
                }
                catch (Exception ex2)
                {
                    Thread.Sleep(300);
                    e = ex2;
                }
                
                try
                {
                    Settings.PrivacyStatementUrl = "http://www.vendor.example/privacy";
                }
                catch (Exception ex2)
                {
                    Thread.Sleep(300);
                    e = ex2;
                }

                try
                {
                    Settings.GettingStartedGuideUrl = "http://www.vendor.example/index.php?id=gettingstarted";
                }
                catch (Exception ex2)
                {
                    Thread.Sleep(300);
                    e = ex2;
                }

                try
                {
                    Settings.ErrorCreatingDirectoryFAQUrl = "http://support.vendor.example/synchronizer_path255";
                }
                catch (Exception ex2)
                {
                    Thread.Sleep(300);
                    e = ex2;
                }


                try
                {
                    Settings.UnableToSyncWorkspaceFAQUrl = "http://support.vendor.example/unabletosync";
                }
                catch (Exception ex2)
                {
                    Thread.Sleep(300);
                    e = ex2;
                }


                try
                {
                    Settings.DeleteWorkspaceFAQUrl = "http://support.vendor.example/delete_fileserver";
                }
                catch (Exception ex2)
                {
                    Thread.Sleep(300);
                    e = ex2;
                }


                try
                {
                    Settings.UnableToMountFAQUrl = "http://support.vendor.example/unabletomount";
                }
                catch (Exception ex2)
                {
                    Thread.Sleep(300);
                    e = ex2;
                }


                try
                {
                    Settings.ConfirmEmailAddressFAQUrl = "http://support.vendor.example/confirm_emailaddress";
                }
                catch (Exception ex2)
                {
                    Thread.Sleep(300);
                    e = ex2;
                }

                try
                {
                    // Read once into a local so the check and the append use the same value.
                    string buyWorkspaceUrl = Settings.BuyWorkspaceUrl;
                    // The suffix check stops a rerun from appending twice: once the {0} and {1}
                    // placeholders are added, the value no longer ends with the marker.
                    if (buyWorkspaceUrl.EndsWith("NewSessionTask=BuyWorkspace"))
                    {
                        Settings.BuyWorkspaceUrl = buyWorkspaceUrl + "&Hash={0}&AccountEmail={1}";
                    }
                }
                catch (Exception ex2)
                {
                    Thread.Sleep(300);
                    e = ex2;
                }                
            }

            // Referral is switched on only for BRABERIA. Other known brands are switched off, and
            // unknown brands keep their stored values.
            try
            {
                if (Settings.BrandingID.Equals("NVTL"))
                {
                    Settings.EnableReferral = false;
                    Settings.ReferralUrl = "https://secure.brand-a.example/my/referral/index/";
                }
                else if (Settings.BrandingID.Equals("Jaldedor"))
                {
                    Settings.EnableReferral = false;
                    Settings.ReferralUrl = "https://my.brand-b.example/referral/index/";
                }
                else if (Settings.BrandingID.Equals("BRABERIA"))
                {
                    Settings.EnableReferral = true;
                    Settings.ReferralUrl = "https://my.vendor.example/referral/index/";
                }
            }
            catch (Exception ex2)
            {
                Thread.Sleep(300);
                e = ex2;
            }

            try
            {
                // Only Jaldedor has workspace renaming switched off; every other brand keeps its
                // stored setting.
                if (Settings.BrandingID.Equals("Jaldedor"))
                {
                    Settings.EnableWorkspaceRename = false;
                }
            }
            catch (Exception ex2)
            {
                Thread.Sleep(300);
                e = ex2;
            }

            // Raised only after every step has run, so changes from the steps that succeeded stay
            // applied; any exception caught before the last one is not reported.
            if (e != null) throw e;
        }
    }
}
