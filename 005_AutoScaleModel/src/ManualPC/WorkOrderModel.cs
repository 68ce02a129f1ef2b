/*
 * Holds one work order for binding: header fields, batch counters, ordering keys, the StateModel
 * exposed as CurrentState, and the FormulaDetail lines in listFormulaDetails. Every setter stores
 * its value and then notifies with the property name, using the same lock-free subscribe and
 * unsubscribe loop as StateModel. Changes inside CurrentState or inside the collection are
 * reported by those objects' own events, not by this one. Only replacing either reference notifies
 * here.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace AutoScale.Model.ManualPC;

public class WorkOrderModel : INotifyPropertyChanged, IDisposable
{
	private PropertyChangedEventHandler propertyChanged;

	private string _WorkOrderNo;

	private string _FormulaNo;

	private string _FormulaName;

	private string _ProductName;

	private string _ProductNo;

	private int _Batch;

	private int _CurrentBatch;

	private int _StartBatch;

	private int _State;

	private string _Barcode;

	private int _OrderState;

	private bool _IsJump;

	private long _Sort;

	private long _DenseRank;

	private bool _Flag;

	/// <summary>
	/// This is created along with the order, so CurrentState is never null unless a caller assigns
	/// null.
	/// </summary>
	private StateModel _CurrentState = new StateModel();

	/// <summary>
	/// This is a public field, so code may swap the collection directly without the
	/// listFormulaDetails notification. It starts empty rather than null, so callers can add lines
	/// straight away.
	/// </summary>
	public ObservableCollection<FormulaDetail> _listFormulaDetails = new ObservableCollection<FormulaDetail>();

	private string _ChannelNo;

	private string _MaterialNo;

	private decimal _WeighingValue;

	public string WorkOrderNo
	{
		get
		{
			return _WorkOrderNo;
		}
		set
		{
			_WorkOrderNo = value;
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

	/// <summary>
	/// Batch, CurrentBatch and StartBatch are independent ints. No setter checks how CurrentBatch
	/// relates to StartBatch or Batch, so any such range is up to the caller.
	/// </summary>
	public int Batch
	{
		get
		{
			return _Batch;
		}
		set
		{
			_Batch = value;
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

	public int State
	{
		get
		{
			return _State;
		}
		set
		{
			_State = value;
			OnPropertyChanged("State");
		}
	}

	public string Barcode
	{
		get
		{
			return _Barcode;
		}
		set
		{
			_Barcode = value;
			OnPropertyChanged("Barcode");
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

	/// <summary>
	/// Sort and DenseRank are longs set from outside, and nothing here orders listFormulaDetails by
	/// them.
	/// </summary>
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

	public StateModel CurrentState
	{
		get
		{
			return _CurrentState;
		}
		set
		{
			// Replacing the StateModel notifies CurrentState, so bindings switch to the new
			// instance. The old instance keeps its own subscribers.
			_CurrentState = value;
			OnPropertyChanged("CurrentState");
		}
	}

	public ObservableCollection<FormulaDetail> listFormulaDetails
	{
		get
		{
			return _listFormulaDetails;
		}
		set
		{
			// Assigning a new collection notifies listFormulaDetails. Adding or removing items in
			// the existing collection raises only that collection's CollectionChanged.
			_listFormulaDetails = value;
			OnPropertyChanged("listFormulaDetails");
		}
	}

	public string ChannelNo
	{
		get
		{
			return _ChannelNo;
		}
		set
		{
			_ChannelNo = value;
			OnPropertyChanged("ChannelNo");
		}
	}

	public string MaterialNo
	{
		get
		{
			return _MaterialNo;
		}
		set
		{
			_MaterialNo = value;
			OnPropertyChanged("MaterialNo");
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

	public event PropertyChangedEventHandler PropertyChanged
	{
		add
		{
			PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
			PropertyChangedEventHandler snapshot;
			do
			{
				snapshot = propertyChangedEventHandler;
				PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Combine(snapshot, value);
				// Delegate.Combine with a null snapshot returns the new handler alone, so the
				// first subscription simply stores it.
				propertyChangedEventHandler = Interlocked.CompareExchange(ref this.propertyChanged, updated, snapshot);
			}
			while ((object)propertyChangedEventHandler != snapshot);
		}
		remove
		{
			PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
			PropertyChangedEventHandler snapshot;
			do
			{
				snapshot = propertyChangedEventHandler;
				PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Remove(snapshot, value);
				propertyChangedEventHandler = Interlocked.CompareExchange(ref this.propertyChanged, updated, snapshot);
			}
			while ((object)propertyChangedEventHandler != snapshot);
		}
	}

	private void OnPropertyChanged(string propertyName)
	{
		// The field is read once, so a handler removed by another thread during the call cannot
		// cause a null reference here.
		propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	public void FormulaDetailInLoad()
	{
	}

	public void Dispose()
	{
	}
}
