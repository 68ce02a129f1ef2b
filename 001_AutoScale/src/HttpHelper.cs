/*
 * Turns a card number into a user record by posting it as JSON to the endpoint in Mtd.UserAuthApi
 * and mapping the reply onto IcUserModel. GetUserByIcNo builds an IcRequest, sends it, and
 * deserializes a successful body into the NorsanoApi classes, whose property names must match the
 * reply's JSON keys. Each step is appended to a log list that the finally block writes out whether
 * the call returns or throws.
 */
using AutoScale.Model;
using Common;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace AutoScale
{
    public class HttpHelper
    {
        public static async Task<IcUserModel> GetUserByIcNo(string IcNo)
        {
            ArrayList ltLog = new ArrayList();
            try
            {
                ltLog.Add("传入卡号:" + IcNo);
                long lIcNo;
                // A card number that parses as a long is replaced by longToHexString(lIcNo, 8)
                // before sending. Input that does not parse, such as one containing letters, is
                // sent unchanged.
                if (long.TryParse(IcNo, out lIcNo))
                {
                    IcNo = new Mtd().longToHexString(lIcNo, 8);
                    ltLog.Add("转16进制的8位卡号:" + IcNo);
                }

                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                var data = JsonConvert.SerializeObject(new IcRequest(IcNo));
                var httpContent = new StringContent(data, Encoding.UTF8);
                httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                HttpResponseMessage response = await client.PostAsync(Mtd.UserAuthApi, httpContent);

                ltLog.Add(string.Format("接口调用结果:{0},{1} ({2})", response.IsSuccessStatusCode, (int)response.StatusCode, response.ReasonPhrase));

                IcUserModel ium = new IcUserModel();
                ium.ResponseIsSuccess = response.IsSuccessStatusCode;

                // On an HTTP failure ErrMsg holds the status code and reason, for example "404
                // (Not Found)". The user, role and machine fields stay unset.
                if (!response.IsSuccessStatusCode)ium.ErrMsg = string.Format("{0} ({1})", (int)response.StatusCode, response.ReasonPhrase);
                //如果接口调用成功，则解析返回信息
                else
                {
                    string rescontent = await response.Content.ReadAsStringAsync();
                    ltLog.Add("接口返回内容:" + rescontent);

                    NorsanoApi la = JsonConvert.DeserializeObject<NorsanoApi>(rescontent);
                    // HTTP success alone is not enough: meta.success from the body overwrites
                    // ResponseIsSuccess. A 200 reply with success false therefore still reports
                    // failure, carrying meta.msg as the message.
                    ium.ResponseIsSuccess = la.meta.success;
                    ium.ErrMsg = la.meta.msg;
                    //如果获取成功，再建立角色与机台，防止出现接口调用成功，然后又没有机台角色的情况
                    if (ium.ResponseIsSuccess)
                    {
                        ium.UserID = la.data.user.sapNum;
                        ium.UserName = la.data.user.employeeName;
                        ium.GroupNo = la.data.user.dicName;

                        ium.RoleList = new List<string>();
                        la.data.roles.ForEach(o => ium.RoleList.Add(o.code));
                        ium.MachineList = new List<string>();
                        // Role codes are copied in reply order. Only dataResource entries whose
                        // typeName equals "机台" exactly become machine codes; entries of any other
                        // type are dropped.
                        la.data.dataResource.Where(o => o.typeName == "机台").ToList().ForEach(m => ium.MachineList.Add(m.code));
                    }
                }

                ltLog.Add("回传刷卡结果:" + JsonConvert.SerializeObject(ium));
                return ium;
            }
            catch
            {
                // The rethrow keeps the original stack trace, and the finally block still runs, so
                // the caller sees the exception only after the partial log is written.
                throw;
            }
            finally
            {
                // Runs on both return and exception, so the log holds every step reached before
                // any failure.
                Common.Log.GetIns().WriteReadmeLog(ltLog, Common.Log.LogType.HTTP, "UserAuthApi");
            }

        }
    }

    /// <summary>
    /// Mirrors the service's JSON reply; the lowercase property names are what lets JsonConvert
    /// bind the keys.
    /// </summary>
    public class NorsanoApi
    {
        public NorsanoApi_meta meta { get; set; }

        public NorsanoApi_data data { get; set; }
    }

    public class NorsanoApi_data
    {
        public List<NorsanoApi_role> roles { get; set; }

        public NorsanoApi_user user { get; set; }

        public List<NorsanoApi_dataResource> dataResource { get; set; }

    }
    public class NorsanoApi_dataResource
    {
        public string code { get; set; }

        public string typeName { get; set; }
    }
    public class NorsanoApi_user
    {
        public string sapNum { get; set; }

        public string employeeName { get; set; }

        public string dicName { get; set; }
    }
    public class NorsanoApi_role
    {
        public string code { get; set; }
    }
    public class NorsanoApi_meta
    {
        public string msg { get; set; }

        public bool success { get; set; }

        public string timestamp { get; set; }
    }



    /// <summary>
    /// Request body for the lookup. systemId defaults to "45", and userName carries the card number
    /// after any conversion above.
    /// </summary>
    public class IcRequest
    {
        /// <summary>
        /// 系统id为45
        /// </summary>
        public string systemId {get; set;} = "45";

        /// <summary>
        /// 工号，即传入的卡号
        /// </summary>
        public string userName { get; set; }

        public IcRequest(string _str)
        {
            this.userName = _str;
        }
    }
}
