/*
 * Wraps a JSON web service. Each typed call writes its request model as JSON text with
 * DataContractJsonSerializer and sends it through DoPostAsync or DoGetAsync. On SUCCESS it
 * replaces the MResult's raw reply string with the parsed response object. DoGetAsync and
 * DoPostAsync take a fresh client from GetClient for each request, map the HTTP outcome onto
 * MResultStatus and dispose the client afterwards. Callers must check status before casting data:
 * on any other status, data holds a message string, the raw body, an exception or null.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http;
using System.IO;
using System.Runtime.Serialization.Json;
using WelneVik.Library.Models;
using WelneVik.Library.Models.Transfers;


namespace WelneVik.Library.Helpers
{
    public class Api
    {
        /// <summary>
        /// Base address that every relative path such as "checkusername" is appended to directly,
        /// so it needs its trailing slash; DoLoginPostAsync does not use it.
        /// </summary>
        public static string Url = "https://webservice.audits.example/auditapi/";

        /// <summary>
        /// Creates a new client each time, with the authorization key read from AppSettings at call
        /// time plus fixed version and host headers. Callers dispose it after one request, so a
        /// changed key takes effect on the next call.
        /// </summary>
        public static HttpClient GetClient()
        {
            return new HttpClient
            {
                DefaultRequestHeaders = {
                    { "Authorization", AppSettings.AuthAuthorizationKey },
                    { "Api-version", "1.0" },
                    { "App-version", "1.0" },
                    { "Host", "webservice.audits.example" }
                }
            };
        }

        /// <summary>
        /// Username round trip: the request is turned into JSON text and posted to checkusername.
        /// On SUCCESS the reply string is parsed into a checkusername_response and stored back in
        /// data. Any other status returns DoPostAsync's result untouched. Any exception, including
        /// a reply that fails to parse, reaches the caller.
        /// </summary>
        public static async Task<MResult> CheckUsernameAsync(checkusername username)
        {
            try
            {
                DataContractJsonSerializer cu_value = new DataContractJsonSerializer(typeof(checkusername));
                var mStream = new MemoryStream();
                cu_value.WriteObject(mStream, username);
                // Rewinds after writing; without this, ReadToEnd would start at the end of the
                // stream and return an empty string.
                mStream.Position = 0;
                var sr = new StreamReader(mStream);
                string input = sr.ReadToEnd();
                mStream.Dispose();
                sr.Dispose();

                MResult cu_result = await Api.DoPostAsync("checkusername", input);
                // Only SUCCESS replies are parsed; an ERROR reply, including a 200 body that
                // contains "error", stays as raw text in data.
                if (cu_result.status == MResultStatus.SUCCESS)
                {
                    string cu_input = (string)cu_result.data;
                    // The reply text is re-encoded as UTF-16 bytes, an encoding the JSON reader
                    // detects by itself, so the text is parsed as it was received.
                    mStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(cu_input));
                    var cu_response = (checkusername_response)new DataContractJsonSerializer(typeof(checkusername_response)).ReadObject(mStream);
                    mStream.Close();
                    cu_result.data = cu_response;
                }
                return cu_result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same pattern as CheckUsernameAsync, posting to checkpassword and parsing a
        /// checkpassword_response on SUCCESS.
        /// </summary>
        public static async Task<MResult> CheckPasswordAsync(checkpassword password)
        {
            try
            {
                DataContractJsonSerializer cu_value = new DataContractJsonSerializer(typeof(checkpassword));
                var mStream = new MemoryStream();
                cu_value.WriteObject(mStream, password);
                mStream.Position = 0;
                var sr = new StreamReader(mStream);
                string input = sr.ReadToEnd();
                mStream.Dispose();
                sr.Dispose();

                MResult cu_result = await Api.DoPostAsync("checkpassword", input);
                if (cu_result.status == MResultStatus.SUCCESS)
                {
                    DataContractJsonSerializer cpr_value = new DataContractJsonSerializer(typeof(checkpassword_response));
                    mStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes((string)cu_result.data));
                    var cpr_response = (checkpassword_response)cpr_value.ReadObject(mStream);
                    mStream.Close();
                    cu_result.data = cpr_response;
                }
                return cu_result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same pattern again for checkmeminfo, giving a checkmeminfo_response on SUCCESS.
        /// </summary>
        public static async Task<MResult> CheckMemInfoAsync(checkmeminfo meminfo)
        {
            try
            {
                DataContractJsonSerializer cu_value = new DataContractJsonSerializer(typeof(checkmeminfo));
                var mStream = new MemoryStream();
                cu_value.WriteObject(mStream, meminfo);
                mStream.Position = 0;
                var sr = new StreamReader(mStream);
                string input = sr.ReadToEnd();
                mStream.Dispose();
                sr.Dispose();

                MResult cu_result = await Api.DoPostAsync("checkmeminfo", input);
                if (cu_result.status == MResultStatus.SUCCESS)
                {
                    DataContractJsonSerializer cpr_value = new DataContractJsonSerializer(typeof(checkmeminfo_response));
                    mStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes((string)cu_result.data));
                    var cpr_response = (checkmeminfo_response)cpr_value.ReadObject(mStream);
                    mStream.Close();
                    cu_result.data = cpr_response;
                }
                return cu_result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// GETs syncAppSettings and, on SUCCESS, parses the body into a settings object returned in
        /// data; nothing here applies those settings.
        /// </summary>
        public static async Task<MResult> GetSettings()
        {
            try
            {
                MResult result = await Api.DoGetAsync("syncAppSettings");

                if (result.status == MResultStatus.SUCCESS)
                {
                    var ser = new DataContractJsonSerializer(typeof(settings));
                    var stream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes((string)result.data));
                    var data = (settings)ser.ReadObject(stream);
                    stream.Close();

                    result.data = data;
                }
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// GETs gettemplatelist and parses the body as a JSON array of template; an empty array
        /// gives an empty list.
        /// </summary>
        public static async Task<MResult> GetTemplates()
        {
            try
            {
                MResult result = await Api.DoGetAsync("gettemplatelist");

                if (result.status == MResultStatus.SUCCESS)
                {
                    var ser = new DataContractJsonSerializer(typeof(List<template>));
                    var stream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes((string)result.data));
                    List<template> data = (List<template>)ser.ReadObject(stream);
                    stream.Close();

                    result.data = data;
                }
                return result;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// GETs getplannedaudits and, on SUCCESS, parses a JSON array of audit objects.
        /// </summary>
        public static async Task<MResult> GetPlannedAudits()
        {
            try
            {
                MResult result = await Api.DoGetAsync("getplannedaudits");

                if (result.status == MResultStatus.SUCCESS)
                {
                    var ser = new DataContractJsonSerializer(typeof(List<audit>));
                    var stream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes((string)result.data));
                    List<audit> data = (List<audit>)ser.ReadObject(stream);
                    stream.Close();

                    result.data = data;
                }
                return result;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<MResult> GetTemplate(int id)
        {
            try
            {
                // The id is appended as a path segment, so id 42 requests gettemplate/42.
                MResult result = await Api.DoGetAsync("gettemplate/" + id);

                if (result.status == MResultStatus.SUCCESS)
                {
                    var ser = new DataContractJsonSerializer(typeof(template));
                    var stream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes((string)result.data));
                    var data = (template)ser.ReadObject(stream);
                    stream.Close();

                    result.data = data;
                }
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Posts a whole audit to submitcompleteaudit and, on SUCCESS, parses the reply into an
        /// audit_submit_response that carries the new reference.
        /// </summary>
        public static async Task<MResult> SubmitAudit(audit Audit)
        {
            try
            {
                // serialise request
                var objectS = new DataContractJsonSerializer(typeof(audit));
                var mStream = new MemoryStream();
                objectS.WriteObject(mStream, Audit);
                mStream.Position = 0;
                var sr = new StreamReader(mStream);
                string input = sr.ReadToEnd();
                // Echoes the serialised audit JSON to the console before it is sent.
                System.Console.WriteLine(input);
                mStream.Dispose();
                sr.Dispose();

                MResult result = await Api.DoPostAsync("submitcompleteaudit", input);
                if (result.status == MResultStatus.SUCCESS)
                {
                    var ser = new DataContractJsonSerializer(typeof(audit_submit_response));
                    mStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes((string)result.data));
                    var data = (audit_submit_response)ser.ReadObject(mStream);
                    mStream.Close();

                    result.data = data;
                }
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Posts the image model to submitimage. Unlike the other calls, the reply is not parsed,
        /// so on SUCCESS data is still the raw response string.
        /// </summary>
        public static async Task<MResult> SubmitImage(SubmitImageModel model)
        {
            try
            {
                var ser = new DataContractJsonSerializer(typeof(SubmitImageModel));
                var mStream = new MemoryStream();
                ser.WriteObject(mStream, model);
                mStream.Position = 0;
                var sr = new StreamReader(mStream);
                string input = sr.ReadToEnd();
                mStream.Dispose();
                sr.Dispose();

                MResult result = await Api.DoPostAsync("submitimage", input);

                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// General JSON writer for any type t the serializer can handle, using the same write,
        /// rewind and read-back steps as the typed calls. Any failure returns null instead of
        /// throwing.
        /// </summary>
        public static string Serialise(object data, Type t)
        {
            try
            {
                var ser = new DataContractJsonSerializer(t);
                var mStream = new MemoryStream();
                ser.WriteObject(mStream, data);
                mStream.Position = 0;
                var sr = new StreamReader(mStream);
                string output = sr.ReadToEnd();
                mStream.Dispose();
                sr.Dispose();
                return output;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reverse of Serialise: parses JSON text into an object of type t. It returns null on any
        /// failure, including null or malformed input.
        /// </summary>
        public static Object DeSerialise(string data, Type t)
        {
            try
            {
                var ser = new DataContractJsonSerializer(t);
                using (var mStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(data)))
                {
                    return ser.ReadObject(mStream);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// GETs Url plus the relative path. Only HTTP 200 can give SUCCESS, and even then a body
        /// that contains the quoted word "error" anywhere, for example {"error":"expired"}, is
        /// marked ERROR, with the body kept in data. A 401 gives UNAUTHORISED with data left null;
        /// any other code gives ERROR. A thrown exception gives NOCONNECTION with the exception
        /// object in data.
        /// </summary>
        public static async Task<MResult> DoGetAsync(string url)
        {
            HttpClient client = GetClient();
            MResult result = new MResult();
            try
            {
                HttpResponseMessage response = await client.GetAsync(Url + url);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    result.data = await response.Content.ReadAsStringAsync();
                    if (result.data.ToString().Contains("\"error\""))
                    {
                        result.status = MResultStatus.ERROR;
                    }
                    else
                    {
                        result.status = MResultStatus.SUCCESS;
                    }
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    result.status = MResultStatus.UNAUTHORISED;
                }
                else
                {
                    result.status = MResultStatus.ERROR;
                }
            }
            catch (Exception ex)
            {
                result.data = ex;
                result.status = MResultStatus.NOCONNECTION;
            }

            // Every path reaches this dispose, because the catch takes all exceptions.
            client.Dispose();
            return result;
        }

        /// <summary>
        /// POST version of DoGetAsync that sends input as UTF-8 application/json. The status
        /// mapping is the same, but failures carry text: a fixed message for 401 and for other
        /// codes, and the exception's message rather than the exception when the request throws.
        /// </summary>
        public static async Task<MResult> DoPostAsync(string url, string input)
        {
            HttpClient client = GetClient();
            MResult result = new MResult();
            try
            {
                StringContent content = new StringContent(input, System.Text.Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(Url + url, content);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    result.data = await response.Content.ReadAsStringAsync();
                    if (result.data.ToString().Contains("\"error\""))
                    {
                        result.status = MResultStatus.ERROR;
                    }
                    else
                    {
                        result.status = MResultStatus.SUCCESS;
                    }
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    result.data = "User is not authorised";
                    result.status = MResultStatus.UNAUTHORISED;
                }
                else
                {
                    result.data = "Did not get a valid status code from the server";
                    result.status = MResultStatus.ERROR;
                }
            }
            catch (Exception ex)
            {
                result.data = ex.Message;
                result.status = MResultStatus.NOCONNECTION;
            }
            client.Dispose();
            return result;
        }

        /// <summary>
        /// Simpler GET with no status mapping. GetStringAsync throws on a non-success code, so
        /// every failure, whether connection or HTTP, ends as ERROR with the exception in data. The
        /// "error" check is not applied.
        /// </summary>
        public static async Task<MResult> DoLoginGetAsync(string url)
        {
            HttpClient client = GetClient();
            MResult result = new MResult();
            try
            {
                result.data = await client.GetStringAsync(Url + url);
                result.status = MResultStatus.SUCCESS;
            }
            catch (Exception ex)
            {
                result.data = ex;
                result.status = MResultStatus.ERROR;
            }

            client.Dispose();
            return result;
        }

        /// <summary>
        /// POST without the "error" check or an UNAUTHORISED case: 200 gives SUCCESS with the raw
        /// body, and any other code or an exception gives ERROR with a message.
        /// </summary>
        public static async Task<MResult> DoLoginPostAsync(string url, string input)
        {
            HttpClient client = GetClient();
            MResult result = new MResult();
            try
            {
                StringContent content = new StringContent(input, System.Text.Encoding.UTF8, "application/json");
                // Builds the address from a fixed base string rather than the Url field, so
                // changing Url does not affect this call.
                HttpResponseMessage response = await client.PostAsync("https://webservice.audits.example/auditapi/" + url, content);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    result.data = await response.Content.ReadAsStringAsync();
                    result.status = MResultStatus.SUCCESS;
                }
                else
                {
                    result.data = "Did not get a valid status code from the server";
                    result.status = MResultStatus.ERROR;
                }
            }
            catch (Exception ex)
            {
                result.data = ex.Message;
                result.status = MResultStatus.ERROR;
            }
            client.Dispose();
            return result;
        }
    }
}
