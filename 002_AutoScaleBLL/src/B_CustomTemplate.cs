/*
 * Declares an empty class whose two constructors do nothing and ignore their argument.
 */
using MBDeviceService;
using Common;
using AutoScale.Model;

namespace AutoScale.BLL
{
	public class B_CustomTemplate
	{
		public B_CustomTemplate()
		{
		}

        public B_CustomTemplate(object obj)
		{
		}
	}
}
