namespace AutoScale.Model;

/// <summary>
/// Search filters for the interface log; both creation-time bounds are held as strings.
/// </summary>
public class InterfaceLogModel
{
	private string _IFType;

	private string _IFCode;

	public string _CreateTimeFrom;

	public string _CreateTimeTo;

	public string IFType
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	public string IFCode
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	public string CreateTimeFrom
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	public string CreateTimeTo
	{
		get
		{
			return null;
		}
		set
		{
		}
	}
}
