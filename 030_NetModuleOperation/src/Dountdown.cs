/*
 * Runs a single countdown on a System.Timers.Timer. Start saves the given arguments and restarts
 * the timer. When the interval passes, the Elapsed handler closes and stops the timer, then raises
 * TimeElapsedComplete with those saved arguments, so the countdown does not repeat by itself. Stop
 * ends a pending countdown without raising the event.
 */
using System.Threading;
using System.Timers;

namespace NetModule.Operation
{
    /// <summary>
    /// 倒数计时器
    /// </summary>
    public class Dountdown
    {
        private System.Timers.Timer timersTimer; //提供一个让您可以在服务器应用程序中创建计划活动的计时器

        /// <summary>
        /// Arguments from the most recent Start overwrite those of any earlier countdown; a call
        /// with no arguments stores an empty array.
        /// </summary>
        private object[] ActionEventArgs = null;

        public Dountdown(int Times)
        {
            timersTimer = new System.Timers.Timer();//初始化定时器
            timersTimer.Enabled = false; //设置定时器暂不可用 
            // Interval is in milliseconds, so Times = 3000 fires about 3 s after Start; a value of
            // zero or less makes the setter throw ArgumentException.
            timersTimer.Interval = Times; //设置计数间隔
            timersTimer.Elapsed += new ElapsedEventHandler(timersTimer_Elapsed);//设置执行方法

        }

        /// <summary>
        /// 时间到期方法事件
        /// </summary>
        /// <param name="ActionEventArgs"></param>
        public delegate void DountdownEventArgs(object[] ActionEventArgs);

        /// <summary>
        /// 时间到期方法
        /// </summary>
        public event DountdownEventArgs TimeElapsedComplete;

        /// <summary>
        /// With no synchronizing object set, Elapsed runs on a thread-pool thread, so
        /// TimeElapsedComplete subscribers are called off the thread that called Start.
        /// </summary>
        private void timersTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (timersTimer != null)
            {
                timersTimer.Close();
                timersTimer.Stop();//停止计时器
            }
            if (TimeElapsedComplete != null)
            {
                TimeElapsedComplete(ActionEventArgs);
            }
        }

        /// <summary>
        /// 停止计时器
        /// </summary>
        public void Stop()
        {
            if (timersTimer != null)
            {
                timersTimer.Close();
                timersTimer.Stop();//停止计时器
            }
        }

        /// <summary>
        /// 开始计时器
        /// </summary>
        /// <param name="Params"></param>
        public void Start(params object[] Params)
        {
            ActionEventArgs = Params;
            if (timersTimer != null)
            {
                timersTimer.Close();
                timersTimer.Stop();//停止计时器
                timersTimer.Start();//开始计时器
            } 
        }
    }
}
