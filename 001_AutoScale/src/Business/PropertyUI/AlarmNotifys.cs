/*
 * Tracks the device alarms that are currently active and exposes them for binding. AlarmChange
 * adds an entry when a device's first address value becomes "1" and removes it when the value
 * changes again. The text comes from a multi-language word bank that is loaded on first need.
 * Every insert or delete rebuilds the joined ErrorMassage text and the UI copy in AlarmLists.
 * ChangeLanguage re-translates the tracked entries and forces the same rebuild.
 */
using AutoScale.Business.Common;
using Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data;

using AutoScale.Model;
using AutoScale.BLL;
using DeviceService.Device;

namespace AutoScale.Business.PropertyUI
{
    public class AlarmNotifys : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Backing field for ErrorMassage: the descriptions of all active alarms joined with
        /// commas.
        /// </summary>
        string _ErrorMassage = "";

        /// <summary>
        /// Authoritative list with at most one entry per ClientHandle, because AlarmChange adds
        /// only when no entry with that handle exists.
        /// </summary>
        private PList<AlarmModel> AlarmModels { get; set; }
        /// <summary>
        /// Copies of the tracked alarms for display; editing these items does not change
        /// AlarmModels.
        /// </summary>
        public AsyncObservableCollection<AlarmModel> AlarmLists { get; set; }

        public AlarmNotifys()
        {
            try
            {
                AlarmLists = new AsyncObservableCollection<AlarmModel>();
                AlarmModels = new PList<AlarmModel>();
                // Insert and delete both run the same rebuild, so the text and the UI list follow
                // every change made through Add or Remove.
                AlarmModels.OnInsert += new EventHandler<NListEventArgs<AlarmModel>>(AlarmModels_OnChange);
                AlarmModels.OnDelete += new EventHandler<NListEventArgs<AlarmModel>>(AlarmModels_OnChange);                
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Mtd.LogType);
            }
        }
        public event AddAlarmEventArgs EAddAlarm;
        public delegate void AddAlarmEventArgs(AlarmModel alarmModel);

        public void AlarmChange(DeviceService.Device.Device AlarmItem)
        {
            try
            {
                // Only the first key of the device's AddressValue is checked. "1" with no existing
                // entry and a non-blank LanguageCode adds an alarm. Any other value with an
                // existing entry removes it. Repeated "1" values are ignored.
                AlarmModel alm = AlarmModels.Where(c => c.ClientHandle == AlarmItem.ClientHandle).FirstOrDefault();

                if (AlarmItem.AddressValue[AlarmItem.AddressValue.Keys.FirstOrDefault()] == "1" && alm == null && !string.IsNullOrWhiteSpace(AlarmItem.LanguageCode))
                {
                    // The word bank is loaded lazily on the first alarm that needs translating.
                    if (Mtd.dtMultiLanguageWordBank == null)
                    {
                        new B_ApiService().IniWordBank(Mtd.filePathWordBank);
                    }
                    //获取此项警报的内容信息
                    var res = from DataRow m in Mtd.dtMultiLanguageWordBank.AsEnumerable()
                              where m.Field<string>("LanguageCode").Trim() == Mtd.Language.Trim() && m.Field<string>("WordCode") == AlarmItem.LanguageCode
                              select new { ControlText = m.Field<string>("LanguageText") };
                    // Uses the word-bank text for the current language and word code; with no
                    // matching row it falls back to the device title.
                    alm = new AlarmModel
                    {
                        ClientHandle = AlarmItem.ClientHandle,
                        AlarmType = AlarmItem.Type,
                        Description = res.FirstOrDefault() == null ? AlarmItem.Title : res.ToList().FirstOrDefault().ControlText,
                        LanguageCode = AlarmItem.LanguageCode
                    };
                    //添加到弹窗列表  这里只添加警报  正常情况不添加
                    AlarmModels.Add(alm);

                    // EAddAlarm gets a separate model carrying only group E1 and the language code
                    // as both code and message, not the tracked entry.
                    AlarmModel am = new AlarmModel();
                    am.AlarmGroup = "E1";
                    am.AlarmCode = AlarmItem.LanguageCode;
                    am.AlarmMsg = AlarmItem.LanguageCode;
                    EAddAlarm?.Invoke(am);

                }
                else if (AlarmItem.AddressValue[AlarmItem.AddressValue.Keys.FirstOrDefault()] != "1" && alm != null)
                {
                    //移除弹窗列表
                    AlarmModels.Remove(alm);
                }

                                
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Mtd.LogType);
            }
        }
        /// <summary>
        /// 修改语言后报警信息的改变
        /// </summary>
        public void ChangeLanguage()
        {
            try
            {
                if (AlarmModels != null)
                {
                    foreach (var AlarmItem in AlarmModels)
                    {                        
                        if (Mtd.dtMultiLanguageWordBank == null)
                        {
                            new B_ApiService().IniWordBank(Mtd.filePathWordBank);
                        }
                        //获取此项警报的内容信息
                        var result = from DataRow m in Mtd.dtMultiLanguageWordBank.AsEnumerable()
                                     where m.Field<string>("LanguageCode").Trim() == Mtd.Language.Trim() && m.Field<string>("WordCode") == AlarmItem.LanguageCode
                                  select new { ControlText = m.Field<string>("LanguageText") };
                        if (result != null) AlarmItem.Description = result.FirstOrDefault() == null ? AlarmItem.Description : result.ToList().FirstOrDefault().ControlText;
                    }
                    AlarmModels_OnChange(null, null);
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Mtd.LogType);
            }
        }
        private void AlarmModels_OnChange(object sender, NListEventArgs<AlarmModel> e)
        {
            try
            {
                // Example: two active alarms described "A" and "B" give "A,B"; with none it
                // becomes "".
                ErrorMassage = string.Join(",", AlarmModels.Select(a => a.Description));
                // The setter above already raises a notification named "ErrorMassage"; this line
                // raises a second one under the name "ErrorMessage".
                OnPropertyChanged("ErrorMessage");
                RefreshAlarmList();                             
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Mtd.LogType);
            }
        }
        private void RefreshAlarmList()
        {
            try
            {
                // Cleared and refilled on every change, so bound views see a reset followed by one
                // add per active alarm.
                AlarmLists.Clear();
                foreach (AlarmModel m in AlarmModels)
                {
                    AlarmLists.Add(new AlarmModel { Type = m.Type, ClientHandle = m.ClientHandle, AlarmType = m.AlarmType, LanguageCode = m.LanguageCode, Description = m.Description });
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Mtd.LogType);
            }
        }
                
        public string ErrorMassage
        {
            get { return _ErrorMassage; }
            set { _ErrorMassage = value; OnPropertyChanged("ErrorMassage"); }
        }
        public void Dispose()
        {
            
        }
    }
}
