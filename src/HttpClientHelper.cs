/*
 * Sends JSON POST requests with HttpClient and turns the reply into a typed result.
 * SendPostRequest serializes the argument and posts it. It returns the raw body when the result
 * type is string and a Json.NET deserialization otherwise, with a default value for a failed
 * status. ProcessBFPLATFunAsync signs a BfplatBaseRequest envelope with an uppercase MD5 of
 * secret, body and secret, and puts source, op and that signature in the query string. It then
 * hands the call to SendPostRequest, whose reply is read as a BfplatBaseResponse.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using BaseUtilsNew;

namespace lorlatro.AutoManager
{
    public sealed class HttpClientHelper
    {
        #region simple send
        public static async Task<TOut> SendPostRequest<TOut, TIn>(HttpClient client, string httpRequestUrl, TIn param, string contentType = "application/json")
        {
            try
            {
                string paramString = JsonConvert.SerializeObject(param);
                using (var content = new StringContent(paramString, Encoding.UTF8))
                {
                    // Replaces the text/plain header that StringContent set with contentType,
                    // which carries no charset parameter although the body is UTF-8.
                    content.Headers.ContentType= new System.Net.Http.Headers.MediaTypeHeaderValue(contentType);
                    HttpResponseMessage response = await client.PostAsync(httpRequestUrl, content).ConfigureAwait(false);
                    if (response != null && response.IsSuccessStatusCode)
                    {
                        string result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        // A string result type returns the body untouched and skips JSON parsing.
                        if (typeof(TOut) == typeof(string))
                        {
                            return (TOut)(object)result;
                        }
                        else
                        {
                            var retObj = JsonConvert.DeserializeObject<TOut>(result);
                            return retObj;
                        }
                    }
                    // A null or non-success response gives default(TOut), which is null for
                    // reference types.
                    return default(TOut);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
        #region bflat std comunition
        public static async Task<BfplatBaseResponse<TOut>> ProcessBFPLATFunAsync<TOut, TIn>(HttpClient client, string serverUrl,string op, BfplatBaseRequest<TIn> inputOjbect,string sourceKey, string sourceSecret)
        {
            string dataStr = string.Empty;
            string strPost = JsonConvert.SerializeObject(inputOjbect);
            string strQM = Security.GetMD5((sourceSecret + strPost + sourceSecret), "utf-8").ToUpper();

            // Joins the query with & when serverUrl already holds a ?, and with ? otherwise.
            serverUrl = serverUrl + (serverUrl.Contains("?")? "&" :"?")  + "source=" + sourceKey + "&dest=BFPLAT&op=" + op + "&verifycode=" + strQM;

            // SendPostRequest serializes inputOjbect again, so the signature matches only while
            // that text equals strPost; the object must not change in between.
            var tOutObject = await SendPostRequest<BfplatBaseResponse<TOut>, BfplatBaseRequest<TIn>>(client, serverUrl, inputOjbect).ConfigureAwait(false);
            return tOutObject;
        }
        #endregion
    }

    public class BfplatBaseRequest<TIn>
    {

        public BfplatBaseRequest()
        {
            // Each request is stamped with local time, to the second, when it is constructed.
            timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            format = "json";
        }
        /// <summary>
        /// 数据接口格式 Json或者xml 默认json
        /// </summary>
        public string format { get; set; }

        /// <summary>
        /// 授权访问令牌
        /// </summary>
        public string token { get; set; }

        /// <summary>
        /// API版本号。如果不填，则访问api网关的缺省API版本
        /// </summary>
        public string version { get; set; }

        /// <summary>
        /// 时间戳如:2019-05-20 15:12:12
        /// </summary>
        public string timestamp { get; set; }

        /// <summary>
        /// 请求的业务数据，Json格式
        /// </summary>
        public TIn data { get; set; }
    }
    public class BfplatBaseResponse<TOut>
    {
        public BfplatBaseResponse()
        {
            // Deserialization overwrites this local-time default whenever the reply carries
            // TimeSamp.
            TimeSamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
        /// <summary>
        /// 系统标准错误代码
        /// </summary>
        public int RetCode { get; set; }

        /// <summary>
        /// 系统标准错误信息
        /// </summary>
        public string RetMsg { get; set; }


        /// <summary>
        /// 系统子错误代码
        /// </summary>
        public int SubRetCode { get; set; }

        /// <summary>
        /// 系统子错误信息
        /// </summary>
        public string SubRetMsg { get; set; }

        /// <summary>
        /// 服务器返回时间戳
        /// </summary>
        public string TimeSamp { get; set; }

        /// <summary>
        /// 服务器签名校验信息
        /// </summary>
        public string Signature { get; set; }

        /// <summary>
        /// 由服务平台生成的唯一编号用于问题排查
        /// </summary>
        public string RequestId { get; set; }

        /// <summary>
        /// 服务器响应业务数据
        /// </summary>
        public TOut Data { get; set; }

        public bool IsError()
        {
            // Either code being nonzero counts as an error, e.g. RetCode 0 with SubRetCode 5 is a
            // failure.
            return RetCode != 0 || SubRetCode != 0;
        }
    }
}
