using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace AutoScale.Model.ManualPC;

/// <summary>
/// Live scale and metering status for the weighing in progress. WorkOrderModel exposes one as
/// CurrentState.
/// </summary>
public class StateModel : INotifyPropertyChanged, IDisposable
{
	private PropertyChangedEventHandler propertyChanged;

	private bool _ScaleState;

	private bool _RSState;

	private bool _SystemMetering;

	private bool _MaterialMetering;

	private decimal _RealWeight;

	private string _WorkOrderNo;

	private string _FormulaNo;

	private string _FormulaName;

	/// <summary>
	/// CurrentBatch and SetValue are strings here, while FormulaDetail holds them as int and
	/// decimal, so values copied from a recipe line must be turned into text.
	/// </summary>
	private string _CurrentBatch;

	private string _MaterialNo;

	private string _MaterialName;

	private string _SetValue;

	private decimal _OverproofUp;

	private decimal _OverproofDown;

	private string _OverproofUpDown;

	public bool ScaleState
	{
		get
		{
			return false;
		}
		set
		{
		}
	}

	public bool RSState
	{
		get
		{
			return false;
		}
		set
		{
		}
	}

	public bool SystemMetering
	{
		get
		{
			return false;
		}
		set
		{
		}
	}

	public bool MaterialMetering
	{
		get
		{
			return false;
		}
		set
		{
		}
	}

	public decimal RealWeight
	{
		get
		{
			return 0m;
		}
		set
		{
		}
	}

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

	public string CurrentBatch
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	public string MaterialNo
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

	public string SetValue
	{
		get
		{
			return null;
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

	public string OverproofUpDown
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
			// Delegates are immutable, so each add builds a new invocation list. It is swapped in
			// only if the field still matches the snapshot; a concurrent change forces another
			// pass.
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
			// Delegate.Remove drops the last matching registration, so a handler added twice must
			// be removed twice before it stops receiving events.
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

	public void Dispose()
	{
	}

	public void MaterialMeteringInLoad()
	{
	}
}
