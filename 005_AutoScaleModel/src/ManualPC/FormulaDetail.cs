using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AutoScale.Model.ManualPC;

/// <summary>
/// One recipe material line of a work order, held in WorkOrderModel.listFormulaDetails. It carries
/// the order header fields (work order, formula, product, batch counts) alongside the material
/// values.
/// </summary>
public class FormulaDetail : INotifyPropertyChanged, IDisposable
{
	private PropertyChangedEventHandler propertyChanged;

	private string _WorkOrderNo;

	private string _FormulaNo;

	private string _FormulaName;

	private string _ProductName;

	private string _ProductNo;

	/// <summary>
	/// The batch counts are ints here, but CurrentBatch is a string on StateModel, so copying it
	/// there needs a conversion to text.
	/// </summary>
	private int _Batch;

	private int _CurrentBatch;

	private int _StartBatch;

	private string _MaterialNO;

	private string _MaterialName;

	private string _BucketNO;

	private decimal _SetValue;

	private decimal _WeighingValue;

	private decimal _OverproofUp;

	private decimal _OverproofDown;

	private decimal _Tolerance;

	private string _Manufacturer;

	private string _ProductionTime;

	private int _OrderState;

	private bool _IsJump;

	private long _Sort;

	private long _DenseRank;

	private bool _Flag;

	/// <summary>
	/// Metering state is the enum here, while ScheduleDetail holds a member of the same name as a
	/// plain int, so moving a value between them needs a cast.
	/// </summary>
	private MaterialMeteringStateEnum _MaterialMeteringState;

	public string WorkOrderNo
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	public string FormulaNo
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	public string FormulaName
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	public string ProductName
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	public string ProductNo
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	public int Batch
	{
		get
		{
			return 0;
		}
		set
		{
		}
	}

	public int CurrentBatch
	{
		get
		{
			return 0;
		}
		set
		{
		}
	}

	public int StartBatch
	{
		get
		{
			return 0;
		}
		set
		{
		}
	}

	public string MaterialNO
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	public string MaterialName
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	public string BucketNO
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	public decimal SetValue
	{
		get
		{
			return 0m;
		}
		set
		{
		}
	}

	public decimal WeighingValue
	{
		get
		{
			return 0m;
		}
		set
		{
		}
	}

	public decimal OverproofUp
	{
		get
		{
			return 0m;
		}
		set
		{
		}
	}

	public decimal OverproofDown
	{
		get
		{
			return 0m;
		}
		set
		{
		}
	}

	public decimal Tolerance
	{
		get
		{
			return 0m;
		}
		set
		{
		}
	}

	public string Manufacturer
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	public string ProductionTime
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	public int OrderState
	{
		get
		{
			return 0;
		}
		set
		{
		}
	}

	public bool IsJump
	{
		get
		{
			return false;
		}
		set
		{
		}
	}

	public long Sort
	{
		get
		{
			return 0L;
		}
		set
		{
		}
	}

	public long DenseRank
	{
		get
		{
			return 0L;
		}
		set
		{
		}
	}

	public bool Flag
	{
		get
		{
			return false;
		}
		set
		{
		}
	}

	public MaterialMeteringStateEnum MaterialMeteringState
	{
		get
		{
			return MaterialMeteringStateEnum.NotMetering;
		}
		set
		{
		}
	}

	public event PropertyChangedEventHandler PropertyChanged
	{
		add
		{
		}
		remove
		{
		}
	}

	private void OnPropertyChanged(string propertyName)
	{
	}

	public void Dispose()
	{
	}
}
