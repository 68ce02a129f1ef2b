/*
 * A one-shot countdown in milliseconds, built on a System.Timers.Timer. Start stores its arguments
 * and starts the timer. When the interval elapses, the timer is shut down and every
 * TimeElapsedComplete subscriber receives the arguments from the most recent Start.
 */
using System.Timers;

namespace MBDeviceService.Operation
{
	public class Dountdown
	{
		public delegate void DountdownEventArgs(object[] ActionEventArgs);

		private System.Timers.Timer timersTimer;
		private DountdownEventArgs DountdownElapsedHandle = null;
		public event DountdownEventArgs TimeElapsedComplete
		{
			add { DountdownElapsedHandle += value; }
			remove { DountdownElapsedHandle -= value; }
		}
		object[] ActionEventArgs = null;
		/// <summary>
		///MBDeviceService.Operation.dll/构造函数
		/// </summary>
		/// <param name="Times">毫秒值</param>
		public Dountdown(int Times)
		{
			timersTimer = new Timer();
			timersTimer.Enabled = false;
			timersTimer.Interval = Times;
			timersTimer.Elapsed += new ElapsedEventHandler(timersTimer_Elapsed);
		}
		/// <summary>
		/// This runs on a thread-pool thread. The timer is shut down before subscribers are called,
		/// so it does not fire again while they run or afterwards.
		/// </summary>
		private void timersTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (timersTimer != null)
			{
				timersTimer.Close();
				timersTimer.Stop();
			}
			if (DountdownElapsedHandle != null)
			{
				DountdownElapsedHandle(ActionEventArgs);
			}
		}
		public void Stop()
		{
			if (timersTimer != null)
			{
				timersTimer.Close();
				timersTimer.Stop();
			}
		}
		/// <summary>
		/// Params replaces the arguments of any earlier Start, so a restart before expiry delivers
		/// only the newest arguments.
		/// </summary>
		public void Start(params object[] Params)
		{
			ActionEventArgs = Params;
			if (timersTimer != null)
			{
				timersTimer.Close();
				timersTimer.Stop();
				timersTimer.Start();
			}
		}

	}
}
