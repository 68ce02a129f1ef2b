/*
 * Holds a summary row for a scheduled work order: order and formula identifiers, a batch kept as a
 * string, and a metering state kept as an int. Each setter stores its value and then notifies with
 * the property's name through OnPropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace AutoScale.Model.ManualPC;

public class ScheduleDetail : INotifyPropertyChanged
{
	private PropertyChangedEventHandler propertyChanged;

	private string _WorkOrderNo;

	private string _FormulaNo;

	private string _FormulaName;

	private string _Batch;

	private int _MaterialMeteringState;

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

	public string Batch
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

	public int MaterialMeteringState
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
			PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
			PropertyChangedEventHandler snapshot;
			// Subscribing is lock-free: the handler is combined into a snapshot, which is
			// published only if the field still equals that snapshot. If thread A reads null,
			// thread B stores h1, then A's CompareExchange fails and returns h1, so A retries and
			// stores h1+value, and no handler is lost.
			do
			{
				snapshot = propertyChangedEventHandler;
				PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Combine(snapshot, value);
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
				// Removing a handler that is not subscribed returns the snapshot unchanged.
				// Removing the last handler yields null, which makes OnPropertyChanged a no-op.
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
}
