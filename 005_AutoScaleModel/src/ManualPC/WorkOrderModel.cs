using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace AutoScale.Model.ManualPC;

/// <summary>
/// One production work order: header fields, its recipe lines in listFormulaDetails and its live
/// status in CurrentState.
/// </summary>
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

	private StateModel _CurrentState;

	public ObservableCollection<FormulaDetail> _listFormulaDetails;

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

	public int State
	{
		get
		{
			return 0;
		}
		set
		{
		}
	}

	public string Barcode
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

	public StateModel CurrentState
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	/// <summary>
	/// ObservableCollection reports added, removed and moved items, not changes inside an item. A
	/// bound view sees weight or state updates on a line only through that FormulaDetail's own
	/// PropertyChanged.
	/// </summary>
	public ObservableCollection<FormulaDetail> listFormulaDetails
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	public event PropertyChangedEventHandler PropertyChanged
	{
		add
		{
			// Snapshot, combine, then CompareExchange. The new invocation list is published only
			// if no other thread changed the field since the snapshot; a mismatch repeats the
			// loop.
			PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
			PropertyChangedEventHandler propertyChangedEventHandler2;
			do
			{
				propertyChangedEventHandler2 = propertyChangedEventHandler;
				PropertyChangedEventHandler propertyChangedEventHandler3 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
				propertyChangedEventHandler = Interlocked.CompareExchange(ref this.propertyChanged, propertyChangedEventHandler3, propertyChangedEventHandler2);
			}
			while ((object)propertyChangedEventHandler != propertyChangedEventHandler2);
		}
		remove
		{
			// Same retry loop for removal. Removing a handler that was never added leaves the list
			// as it was.
			PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
			PropertyChangedEventHandler propertyChangedEventHandler2;
			do
			{
				propertyChangedEventHandler2 = propertyChangedEventHandler;
				PropertyChangedEventHandler propertyChangedEventHandler3 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
				propertyChangedEventHandler = Interlocked.CompareExchange(ref this.propertyChanged, propertyChangedEventHandler3, propertyChangedEventHandler2);
			}
			while ((object)propertyChangedEventHandler != propertyChangedEventHandler2);
		}
	}

	private void OnPropertyChanged(string propertyName)
	{
	}

	public void FormulaDetailInLoad()
	{
	}

	public void Dispose()
	{
	}
}
