/*
 * Holds a snapshot of current state as bindable properties: four boolean flags, a decimal
 * RealWeight, and the order, formula, batch and material identifiers with their limits. Every
 * setter stores the value and then notifies with its property name. Handlers are added and removed
 * through a lock-free compare-and-swap loop on the propertyChanged field, so subscriptions made
 * concurrently from several threads are not lost. WorkOrderModel owns one instance of this as
 * CurrentState.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace AutoScale.Model.ManualPC;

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

	private string _CurrentBatch;

	private string _MaterialNo;

	private string _MaterialName;

	/// <summary>
	/// SetValue and CurrentBatch are strings here, while FormulaDetail keeps them as decimal and
	/// int. Copying across therefore needs a conversion such as ToString(), and nothing checks that
	/// the text form is a number.
	/// </summary>
	private string _SetValue;

	private decimal _OverproofUp;

	private decimal _OverproofDown;

	/// <summary>
	/// OverproofUpDown is a separate string field. Setting OverproofUp or OverproofDown does not
	/// update it, so whatever fills those two must also set this one if the three are to agree.
	/// </summary>
	private string _OverproofUpDown;

	public bool ScaleState
	{
		get
		{
			return _ScaleState;
		}
		set
		{
			_ScaleState = value;
			OnPropertyChanged("ScaleState");
		}
	}

	public bool RSState
	{
		get
		{
			return _RSState;
		}
		set
		{
			_RSState = value;
			OnPropertyChanged("RSState");
		}
	}

	public bool SystemMetering
	{
		get
		{
			return _SystemMetering;
		}
		set
		{
			_SystemMetering = value;
			OnPropertyChanged("SystemMetering");
		}
	}

	public bool MaterialMetering
	{
		get
		{
			return _MaterialMetering;
		}
		set
		{
			_MaterialMetering = value;
			OnPropertyChanged("MaterialMetering");
		}
	}

	/// <summary>
	/// Each assignment raises a notification even when the weight is unchanged, so frequent writes
	/// produce one notification per write.
	/// </summary>
	public decimal RealWeight
	{
		get
		{
			return _RealWeight;
		}
		set
		{
			_RealWeight = value;
			OnPropertyChanged("RealWeight");
		}
	}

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

	public string CurrentBatch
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

	public string SetValue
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

	public string OverproofUpDown
	{
		get
		{
			return _OverproofUpDown;
		}
		set
		{
			_OverproofUpDown = value;
			OnPropertyChanged("OverproofUpDown");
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
				// The loop exits once CompareExchange returns the snapshot it was given, meaning
				// no other thread replaced the delegate between the read and the write. Otherwise
				// it retries with the delegate that the other thread stored.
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
		propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	public void Dispose()
	{
	}

	public void MaterialMeteringInLoad()
	{
	}
}
