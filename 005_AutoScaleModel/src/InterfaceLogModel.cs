/*
 * Holds one interface log record as plain get/set properties, with no validation and no change
 * notification. The strings start null and MachineID starts at 0 until they are assigned.
 */
namespace AutoScale.Model;

public class InterfaceLogModel
{
	private string _IFType;

	private string _IFCode;

	/// <summary>
	/// Unlike the other backing fields, the two time-range fields are public. Code can write them
	/// directly and read the same value back through CreateTimeFrom and CreateTimeTo.
	/// </summary>
	public string _CreateTimeFrom;

	public string _CreateTimeTo;

	private string _IFParams;

	private string _IFState;

	private string _Notes;

	private string _Corp;

	private int _MachineID;

	public string IFType
	{
		get
		{
			return _IFType;
		}
		set
		{
			_IFType = value;
		}
	}

	public string IFCode
	{
		get
		{
			return _IFCode;
		}
		set
		{
			_IFCode = value;
		}
	}

	public string CreateTimeFrom
	{
		get
		{
			return _CreateTimeFrom;
		}
		set
		{
			_CreateTimeFrom = value;
		}
	}

	public string CreateTimeTo
	{
		get
		{
			return _CreateTimeTo;
		}
		set
		{
			_CreateTimeTo = value;
		}
	}

	public string IFParams
	{
		get
		{
			return _IFParams;
		}
		set
		{
			_IFParams = value;
		}
	}

	public string IFState
	{
		get
		{
			return _IFState;
		}
		set
		{
			_IFState = value;
		}
	}

	public string Notes
	{
		get
		{
			return _Notes;
		}
		set
		{
			_Notes = value;
		}
	}

	public string Corp
	{
		get
		{
			return _Corp;
		}
		set
		{
			_Corp = value;
		}
	}

	public int MachineID
	{
		get
		{
			return _MachineID;
		}
		set
		{
			_MachineID = value;
		}
	}
}
