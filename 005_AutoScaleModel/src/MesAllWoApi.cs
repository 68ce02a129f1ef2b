/*
 * Shape of an MES reply listing all work orders: a success flag, message text and the order list.
 */
using System;
using System.Collections.Generic;

namespace AutoScale.Model
{
    /// <summary>
    /// 查询全部派工单API
    /// </summary>
    public class MesAllWoApi
    {

        public Boolean success { get; set; }
        public string MsgContent { get; set; }
        public List<AutoScale.Model.ApiWorkOrder> data { get; set; }

    }


}
