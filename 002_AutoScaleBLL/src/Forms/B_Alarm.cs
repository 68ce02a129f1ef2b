/*
 * Queues an alarm record for insertion on a background thread, so the caller does not wait for the
 * data layer.
 */
using System;
using AutoScale.Model;
using AutoScale.DAL.Forms;
using System.ComponentModel;

namespace AutoScale.BLL.Forms
{
    /// <summary>
    /// B层报警消息用类。
    /// </summary>
    public class B_Alarm
    {
        /// <summary>
        /// 新增报警消息。
        /// </summary>
        /// <param name="alarmModel">报警消息Entity类。</param>
        /// <returns>true：成功；false：失败。</returns>
        public bool AddAlarm(AlarmModel alarmModel)
        {
            BackgroundWorker backgroundWorker1 = new BackgroundWorker();

            // This runs on a thread-pool thread. Any exception from the insert is caught and
            // dropped here, so the caller never hears of a failed write.
            backgroundWorker1.DoWork += delegate(object send, DoWorkEventArgs args) {
                try
                {
                    (new D_Alarm()).AddAlarm(alarmModel);
                }
                catch (Exception)
                {
                }
            };

            backgroundWorker1.RunWorkerCompleted += delegate(object send, RunWorkerCompletedEventArgs args) {
            };

            // Starts the worker and returns at once. The delegate captures the alarmModel
            // reference, so changes the caller makes after this call may reach the insert.
            backgroundWorker1.RunWorkerAsync();

            // Returns true even if the insert has not run yet or fails later.
            return true;
        }
    }
}
