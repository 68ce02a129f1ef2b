using AutoScale.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace AutoScale.MESApi
{
    /// <summary>
    /// The card lookup of the user service, as 001's HttpHelper with the service address passed in:
    /// POST {"systemId":"45","userName":card} (an all-digit card as 8 upper-case hex digits).
    /// </summary>
    public class HttpHelper
    {
        /// <summary>
        /// Nothing here catches an exception: a network error, a body that is not JSON, or a
        /// missing field reaches the caller. The log is still written by the finally block.
        /// </summary>
        public static async Task<IcUserModel> GetUserByIcNo(string api, string IcNo)
        {
            ArrayList ltLog = new ArrayList();
            try
            {
                ltLog.Add("传入卡号:" + IcNo);
                long lIcNo;
                // A card that does not parse as a long is sent exactly as given, for example one
                // containing letters or one too large for a long.
                if (long.TryParse(IcNo, out lIcNo))
                {
                    IcNo = new global::Common.Mtd().longToHexString(lIcNo, 8);
                    ltLog.Add("转16进制的8位卡号:" + IcNo);
                }
                var httpContent = new StringContent(JsonConvert.SerializeObject(new { systemId = "45", userName = IcNo }), Encoding.UTF8, "application/json");
                // A new HttpClient is created for each lookup and disposed once the response has
                // been handled.
                using (HttpClient client = new HttpClient())
                {
                    HttpResponseMessage response = await client.PostAsync(api, httpContent);
                    ltLog.Add(string.Format("接口调用结果:{0},{1} ({2})", response.IsSuccessStatusCode, (int)response.StatusCode, response.ReasonPhrase));

                    IcUserModel ium = new IcUserModel();
                    ium.ResponseIsSuccess = response.IsSuccessStatusCode;
                    // When the status is not a success, the body is never read and the message is
                    // the code and reason, for example "404 (Not Found)".
                    if (!response.IsSuccessStatusCode)
                        ium.ErrMsg = string.Format("{0} ({1})", (int)response.StatusCode, response.ReasonPhrase);
                    else
                    {
                        string rescontent = await response.Content.ReadAsStringAsync();
                        ltLog.Add("接口返回内容:" + rescontent);
                        JObject la = JObject.Parse(rescontent);
                        // This replaces the HTTP success flag with the service's own flag. A
                        // missing meta or meta.success throws.
                        ium.ResponseIsSuccess = (bool)la["meta"]["success"];
                        ium.ErrMsg = (string)la["meta"]["msg"];
                        // User, roles and machines only when the lookup succeeded; only resources typed 机台 are machines.
                        if (ium.ResponseIsSuccess)
                        {
                            JToken data = la["data"];
                            ium.UserID = (string)data["user"]["sapNum"];
                            ium.UserName = (string)data["user"]["employeeName"];
                            ium.GroupNo = (string)data["user"]["dicName"];
                            ium.RoleList = data["roles"].Select(o => (string)o["code"]).ToList();
                            // Only resources whose typeName is exactly 机台 are kept. Every other
                            // resource type is dropped.
                            ium.MachineList = data["dataResource"].Where(o => (string)o["typeName"] == "机台").Select(o => (string)o["code"]).ToList();
                        }
                    }
                    ltLog.Add("回传刷卡结果:" + JsonConvert.SerializeObject(ium));
                    return ium;
                }
            }
            finally
            {
                global::Common.Log.GetIns().WriteReadmeLog(ltLog, global::Common.Log.LogType.HTTP, "UserAuthApi");
            }
        }
    }
}
