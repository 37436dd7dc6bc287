/*
 * Runs a three-step sign-in through Api. The username check stores the returned account details in
 * AppSettings.Settings and saves them. The password check then sends the stored userName, and the
 * memorable-information check sends only the answer. Each method turns the Api result into its own
 * MResult and catches every exception as ERROR, with the exception in data.
 */
using System;
using System.Threading.Tasks;
using WelneVik.Library.Models;

namespace WelneVik.Library.Helpers
{
	public static class UserManager
    {


        public static string username { get; set; }

        /// <summary>
        /// Sends the username with a device id and, when the account is accepted, copies the reply
        /// into settings and saves them. A non-SUCCESS status from Api passes through with data
        /// left null.
        /// </summary>
        public static async Task<MResult> CheckUsernameAsync(string username, device_info info)
        {
            MResult result = new MResult();
            try
            {
                checkusername cu = new checkusername();
                // The device id is the device name when brand is exactly "apple" (case-sensitive),
                // otherwise the model.
                if (info.brand == "apple")
                {
                    cu.deviceID = info.name;
                }
                else
                {
                    cu.deviceID = info.model;
                }
                cu.userName = username;

                var apiResult = await Api.CheckUsernameAsync(cu);

                if (apiResult != null)
                {
                    result.status = apiResult.status;
                    if (apiResult.status == MResultStatus.SUCCESS)
                    {
                        checkusername_response cur = (checkusername_response)apiResult.data;
                        // The server signals rejection with accountId "invalid" in any casing;
                        // failReason then becomes data, with status ERROR.
                        if (cur.accountId.ToLower() == "invalid")
                        {
                            result.status = MResultStatus.ERROR;
                            result.data = cur.failReason;
                        }
                        else
                        {
                            // These saved fields, userName in particular, are what
                            // CheckPasswordAsync reads later, so this call has to succeed first.
                            AppSettings.Settings.accountId = cur.accountId;
                            AppSettings.Settings.emailAddress = cur.emailAddress;
                            AppSettings.Settings.firstName = cur.firstName;
                            AppSettings.Settings.lastName = cur.lastName;
                            AppSettings.Settings.memInfoQuestion = cur.memInfoQuestion;
                            AppSettings.Settings.ssoUser = cur.ssoUser;
                            AppSettings.Settings.userDeviceGuid = cur.userDeviceGuid;
                            AppSettings.Settings.userName = cur.userName;
                            AppSettings.Settings.Save();

                            result.status = MResultStatus.SUCCESS;
                        }
                    }
                }
                else
                {
                    result.status = MResultStatus.ERROR;
                }
            }
            catch (Exception ex)
            {
                result.data = ex;
                result.status = MResultStatus.ERROR;
            }

            return result;
        }

        /// <summary>
        /// Pairs the given password with the userName saved by CheckUsernameAsync. A
        /// credentialsValid of "Y" or "y" gives SUCCESS; any other value gives UNAUTHORISED with a
        /// fixed message.
        /// </summary>
        public static async Task<MResult> CheckPasswordAsync(string password)
        {
            MResult result = new MResult();
            try
            {
                checkpassword cp = new checkpassword();
                cp.userName = AppSettings.Settings.userName;
                cp.password = password;

                var apiResult = await Api.CheckPasswordAsync(cp);

                if (apiResult != null)
                {
                    result.status = apiResult.status;
                    if (apiResult.status == MResultStatus.SUCCESS)
                    {
                        checkpassword_response cpr = (checkpassword_response)apiResult.data;
                        if (cpr.credentialsValid.ToUpper() == "Y")
                        {
                            result.status = MResultStatus.SUCCESS;
                        }
                        else
                        {
                            result.data = "Password incorrect";
                            result.status = MResultStatus.UNAUTHORISED;
                        }
                    }
                }
                else
                {
                    result.status = MResultStatus.ERROR;
                }
            }
            catch (Exception ex)
            {
                result.data = ex;
                result.status = MResultStatus.ERROR;
            }

            return result;
        }

        /// <summary>
        /// Sends only the memorable-information answer. The outcome mapping matches
        /// CheckPasswordAsync, with its own message on a mismatch.
        /// </summary>
        public static async Task<MResult> CheckMemInfo(string answer)
        {
            MResult result = new MResult();
            try
            {
                checkmeminfo cmi = new checkmeminfo();
                cmi.memInfo = answer;

                var apiResult = await Api.CheckMemInfoAsync(cmi);

                if (apiResult != null)
                {
                    result.status = apiResult.status;
                    if (apiResult.status == MResultStatus.SUCCESS)
                    {
                        checkmeminfo_response cmir = (checkmeminfo_response)apiResult.data;
                        if (cmir.credentialsValid.ToUpper() == "Y")
                        {
                            result.status = MResultStatus.SUCCESS;
                        }
                        else
                        {
                            result.data = "Memorable Info Incorrect";
                            result.status = MResultStatus.UNAUTHORISED;
                        }
                    }
                }
                else
                {
                    result.status = MResultStatus.ERROR;
                }
            }
            catch (Exception ex)
            {
                result.data = ex;
                result.status = MResultStatus.ERROR;
            }

            return result;
        }
    }
}
