/*
 * Holds one material line of a formula for binding: order and formula identifiers, batch counters,
 * decimal weights and limits, ordering keys and a metering state. Every setter stores the value
 * first and then calls OnPropertyChanged with the property's name. OnPropertyChanged passes that
 * name to whatever delegate the propertyChanged field holds, and does nothing while it is null.
 * WorkOrderModel keeps a collection of these in listFormulaDetails.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AutoScale.Model.ManualPC;

public class FormulaDetail : INotifyPropertyChanged, IDisposable
{
	/// <summary>
	/// OnPropertyChanged invokes this delegate. It starts null, and while it is null every setter
	/// still stores its value but sends no notification.
	/// </summary>
	private PropertyChangedEventHandler propertyChanged;

	private string _WorkOrderNo;

	private string _FormulaNo;

	private string _FormulaName;

	private string _ProductName;

	private string _ProductNo;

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
	/// This is typed as MaterialMeteringStateEnum here, but ScheduleDetail keeps a value of the
	/// same name as a plain int, so moving it between the two needs an explicit cast.
	/// </summary>
	private MaterialMeteringStateEnum _MaterialMeteringState;

	public string WorkOrderNo
	{
		get
		{
			return _WorkOrderNo;
		}
		set
		{
			_WorkOrderNo = value;
			// The string must spell the property name exactly, because listeners use it to tell
			// which property changed. Renaming a property without updating its string leaves the
			// old name in the notification.
			OnPropertyChanged("WorkOrderNo");
		}
	}

	public string FormulaNo
	{
		get
		{
			return _FormulaNo;
		}
		set
		{
			_FormulaNo = value;
			OnPropertyChanged("FormulaNo");
		}
	}

	public string FormulaName
	{
		get
		{
			return _FormulaName;
		}
		set
		{
			_FormulaName = value;
			OnPropertyChanged("FormulaName");
		}
	}

	public string ProductName
	{
		get
		{
			return _ProductName;
		}
		set
		{
			_ProductName = value;
			OnPropertyChanged("ProductName");
		}
	}

	public string ProductNo
	{
		get
		{
			return _ProductNo;
		}
		set
		{
			_ProductNo = value;
			OnPropertyChanged("ProductNo");
		}
	}

	public int Batch
	{
		get
		{
			return _Batch;
		}
		set
		{
			_Batch = value;
			// Setters do not compare the new value with the old one, so assigning an unchanged
			// value still calls OnPropertyChanged.
			OnPropertyChanged("Batch");
		}
	}

	public int CurrentBatch
	{
		get
		{
			return _CurrentBatch;
		}
		set
		{
			_CurrentBatch = value;
			OnPropertyChanged("CurrentBatch");
		}
	}

	public int StartBatch
	{
		get
		{
			return _StartBatch;
		}
		set
		{
			_StartBatch = value;
			OnPropertyChanged("StartBatch");
		}
	}

	public string MaterialNO
	{
		get
		{
			return _MaterialNO;
		}
		set
		{
			_MaterialNO = value;
			OnPropertyChanged("MaterialNO");
		}
	}

	public string MaterialName
	{
		get
		{
			return _MaterialName;
		}
		set
		{
			_MaterialName = value;
			OnPropertyChanged("MaterialName");
		}
	}

	public string BucketNO
	{
		get
		{
			return _BucketNO;
		}
		set
		{
			_BucketNO = value;
			OnPropertyChanged("BucketNO");
		}
	}

	/// <summary>
	/// SetValue, WeighingValue, OverproofUp, OverproofDown and Tolerance are stored independently
	/// as decimals. No setter checks one against another, so any relation between them must be kept
	/// by the code that assigns them.
	/// </summary>
	public decimal SetValue
	{
		get
		{
			return _SetValue;
		}
		set
		{
			_SetValue = value;
			OnPropertyChanged("SetValue");
		}
	}

	public decimal WeighingValue
	{
		get
		{
			return _WeighingValue;
		}
		set
		{
			_WeighingValue = value;
			OnPropertyChanged("WeighingValue");
		}
	}

	public decimal OverproofUp
	{
		get
		{
			return _OverproofUp;
		}
		set
		{
			_OverproofUp = value;
			OnPropertyChanged("OverproofUp");
		}
	}

	public decimal OverproofDown
	{
		get
		{
			return _OverproofDown;
		}
		set
		{
			_OverproofDown = value;
			OnPropertyChanged("OverproofDown");
		}
	}

	public decimal Tolerance
	{
		get
		{
			return _Tolerance;
		}
		set
		{
			_Tolerance = value;
			OnPropertyChanged("Tolerance");
		}
	}

	public string Manufacturer
	{
		get
		{
			return _Manufacturer;
		}
		set
		{
			_Manufacturer = value;
			OnPropertyChanged("Manufacturer");
		}
	}

	public string ProductionTime
	{
		get
		{
			return _ProductionTime;
		}
		set
		{
			_ProductionTime = value;
			OnPropertyChanged("ProductionTime");
		}
	}

	public int OrderState
	{
		get
		{
			return _OrderState;
		}
		set
		{
			_OrderState = value;
			OnPropertyChanged("OrderState");
		}
	}

	public bool IsJump
	{
		get
		{
			return _IsJump;
		}
		set
		{
			_IsJump = value;
			OnPropertyChanged("IsJump");
		}
	}

	public long Sort
	{
		get
		{
			return _Sort;
		}
		set
		{
			_Sort = value;
			OnPropertyChanged("Sort");
		}
	}

	public long DenseRank
	{
		get
		{
			return _DenseRank;
		}
		set
		{
			_DenseRank = value;
			OnPropertyChanged("DenseRank");
		}
	}

	public bool Flag
	{
		get
		{
			return _Flag;
		}
		set
		{
			_Flag = value;
			OnPropertyChanged("Flag");
		}
	}

	public MaterialMeteringStateEnum MaterialMeteringState
	{
		get
		{
			return _MaterialMeteringState;
		}
		set
		{
			_MaterialMeteringState = value;
			OnPropertyChanged("MaterialMeteringState");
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
		// The null-conditional call reads the field once. It does nothing when no delegate is
		// stored, and it does not throw if the field changes between the check and the call.
		propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	public void Dispose()
	{
	}
}
