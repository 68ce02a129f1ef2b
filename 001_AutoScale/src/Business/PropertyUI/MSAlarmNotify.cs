/*
 * Tracks cover alarms for a machine as bindable boolean properties and turns them into on-screen
 * alarm text and stored alarm records. Each alarm setter acts only when its value flips. Raising
 * an alarm adds a message, looked up in the application resources by an AM5xx key, to the
 * ImportantAlarm dictionary of MSRealTime.MachineAlarm and writes a record through AlarmMassage;
 * clearing it removes that entry. After either change the setter assigns ImportantMassage, whose
 * setter ignores the value, rebuilds the important text from the dictionary and recombines it with
 * ErrorMassage into ShowErrorMassage. A separate routine rolls back the newest MicroScale
 * scheduling entry and marks it as an empty barrel.
 */
using AutoScale.BLL.Forms;
using AutoScale.Model;
using Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using AutoScale.Business.StationUI;
using AutoScale.Business.Common.SystemClass;

namespace AutoScale.Business.PropertyUI
{
    #region 报警通知
    /// <summary>
    /// 报警通知
    /// </summary>
    public class MSAlarmNotify : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by every setter below with a literal copy of the property's name. The string must
        /// match the property name exactly or bound views will not refresh.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Passes the name through unchanged, so renaming a property also means editing the string
        /// literal its setter passes here.
        /// </summary>
        private void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Maps each active alarm's property name to its display text. The alarm setters always go
        /// through MSRealTime.MachineAlarm, so that instance's dictionary is the one that fills.
        /// ImportantMassage joins the dictionary of whichever instance it is set on. Keys are
        /// unique, so one alarm contributes at most one message.
        /// </summary>
        public Dictionary<string, string> ImportantAlarm = new Dictionary<string, string>();
        #region 前台属性

        private string _ShowErrorMassage = "";
        /// <summary>
        /// Combined display text: the important-alarm text followed directly by the ordinary error
        /// text, with no separator. The ErrorMassage and ImportantMassage setters rewrite it, so a
        /// value assigned here directly lasts only until one of them runs.
        /// </summary>
        public string ShowErrorMassage
        {
            get
            {
                return _ShowErrorMassage;
            }
            set
            {
                _ShowErrorMassage = value;
                OnPropertyChanged("ShowErrorMassage");
            }
        }

        private string _ErrorMassage = "";
        public string ErrorMassage
        {
            get
            {
                return _ErrorMassage;
            }
            set
            {
                _ErrorMassage = value;
                // Joins this instance's important text with MachineAlarm's error text. When this
                // instance is MachineAlarm, the value just stored is the one used, because the
                // field is assigned first. Example: important text "A" and error text "B" give
                // "AB".
                MSRealTime.MachineAlarm.ShowErrorMassage = _ImportantMassage + MSRealTime.MachineAlarm.ErrorMassage;
                OnPropertyChanged("ErrorMassage");
            }
        }

        private string _ImportantMassage = "";
        public string ImportantMassage
        {
            get
            {
                return _ImportantMassage;
            }
            set
            {
                // The assigned value is thrown away. The text is always rebuilt by joining all
                // dictionary values with no separator, so callers assign an empty string only to
                // trigger a rebuild. An empty dictionary gives an empty string. Example: values
                // "X" and "Y" give "XY", in the dictionary's enumeration order.
                _ImportantMassage = string.Join("", ImportantAlarm.Values);
                // Must come after the rebuild, so ShowErrorMassage picks up the new important text
                // instead of the previous one.
                MSRealTime.MachineAlarm.ShowErrorMassage = _ImportantMassage + MSRealTime.MachineAlarm.ErrorMassage;
                OnPropertyChanged("ImportantMassage");
            }
        }
        #region 标簸机1报警
        /// <summary>
        /// 标簸机1,1#料孔盖未关闭
        /// </summary>
        private bool _EntryCoverError_NO_1 = false;
        /// <summary>
        /// A rising edge adds the entry and writes a record. A falling edge only removes the entry
        /// and writes no record. Writing the value it already holds does nothing, not even a
        /// notification.
        /// </summary>
        public bool EntryCoverError_NO_1
        {
            set
            {
                // Change guard: repeated writes of the current value skip the dictionary work and
                // the record, so each raise writes exactly one record.
                if (!_EntryCoverError_NO_1.Equals(value))
                {
                    if (value)
                    {
                        // Dictionary.Add throws on a duplicate key. The check covers an entry that
                        // is already present while this field is still false, for example one left
                        // from a raise whose setter failed before storing the field.
                        if (!MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("EntryCoverError_NO_1"))
                        {
                            // FindResource throws if the key is missing from the application
                            // resources. The exception leaves this setter before the field is
                            // stored, so the property stays false and the next true write tries
                            // again.
                            MSRealTime.MachineAlarm.ImportantAlarm.Add("EntryCoverError_NO_1", Application.Current.FindResource("AM500").ToString());
                        }
                        // That setter ignores the empty string; the assignment triggers the
                        // rebuild of the important and display texts so the new entry appears.
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                        // Alarm type 0, resource key AM500, channel "NO.01". The record is written
                        // after the display update, and AlarmMassage logs and swallows its own
                        // failures, so a failed write cannot hold back the on-screen message or
                        // the field update.
                        AlarmMassage(0, "AM500", 0, "NO.01", 1);
                    }
                    else
                    {
                        // Dictionary.Remove returns false on a missing key without throwing, so
                        // this check only skips a call that would do nothing.
                        if (MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("EntryCoverError_NO_1"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Remove("EntryCoverError_NO_1");
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                    }
                    // Field and notification come last, after the shared dictionary and texts are
                    // updated, so a handler reacting to this change already sees the new
                    // ShowErrorMassage.
                    _EntryCoverError_NO_1 = value;
                    OnPropertyChanged("EntryCoverError_NO_1");
                }

            }
            get
            {
                return _EntryCoverError_NO_1;
            }
        }
        /// <summary>
        /// 标簸机1,2#料孔盖未关闭
        /// </summary>
        private bool _EntryCoverError_NO_2 = false;
        /// <summary>
        /// Same pattern as EntryCoverError_NO_1, with resource key AM501 and channel "NO.02".
        /// </summary>
        public bool EntryCoverError_NO_2
        {
            set
            {
                if (!_EntryCoverError_NO_2.Equals(value))
                {
                    if (value)
                    {
                        if (!MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("EntryCoverError_NO_2"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Add("EntryCoverError_NO_2", Application.Current.FindResource("AM501").ToString());
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                        AlarmMassage(0, "AM501", 0, "NO.02", 1);
                    }
                    else
                    {
                        if (MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("EntryCoverError_NO_2"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Remove("EntryCoverError_NO_2");
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                    }
                    _EntryCoverError_NO_2 = value;
                    OnPropertyChanged("EntryCoverError_NO_2");
                }

            }
            get
            {
                return _EntryCoverError_NO_2;
            }
        }
        /// <summary>
        /// 标簸机1,3#料孔盖未关闭
        /// </summary>
        private bool _EntryCoverError_NO_3 = false;
        /// <summary>
        /// Same pattern as EntryCoverError_NO_1, with resource key AM502 and channel "NO.03".
        /// </summary>
        public bool EntryCoverError_NO_3
        {
            set
            {
                if (!_EntryCoverError_NO_3.Equals(value))
                {
                    if (value)
                    {
                        if (!MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("EntryCoverError_NO_3"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Add("EntryCoverError_NO_3", Application.Current.FindResource("AM502").ToString());
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                        AlarmMassage(0, "AM502", 0, "NO.03", 1);
                    }
                    else
                    {
                        if (MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("EntryCoverError_NO_3"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Remove("EntryCoverError_NO_3");
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                    }
                    _EntryCoverError_NO_3 = value;
                    OnPropertyChanged("EntryCoverError_NO_3");
                }

            }
            get
            {
                return _EntryCoverError_NO_3;
            }
        }
        /// <summary>
        /// 标簸机1,4#料孔盖未关闭
        /// </summary>
        private bool _EntryCoverError_NO_4 = false;
        /// <summary>
        /// Same pattern as EntryCoverError_NO_1, with resource key AM503 and channel "NO.04".
        /// </summary>
        public bool EntryCoverError_NO_4
        {
            set
            {
                if (!_EntryCoverError_NO_4.Equals(value))
                {
                    if (value)
                    {
                        if (!MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("EntryCoverError_NO_4"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Add("EntryCoverError_NO_4", Application.Current.FindResource("AM503").ToString());
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                        AlarmMassage(0, "AM503", 0, "NO.04", 1);
                    }
                    else
                    {
                        if (MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("EntryCoverError_NO_4"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Remove("EntryCoverError_NO_4");
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                    }
                    _EntryCoverError_NO_4 = value;
                    OnPropertyChanged("EntryCoverError_NO_4");
                }

            }
            get
            {
                return _EntryCoverError_NO_4;
            }
        }
        /// <summary>
        /// EntryCoverError_NO_5
        /// </summary>
        private bool _EntryCoverError_NO_5;
        /// <summary>
        /// Same pattern as EntryCoverError_NO_1, with resource key AM504 and channel "NO.05". The
        /// backing field has no initializer, but a bool defaults to false, so it starts cleared
        /// like the first four.
        /// </summary>
        public bool EntryCoverError_NO_5
        {
            set
            {
                if (!_EntryCoverError_NO_5.Equals(value))
                {
                    if (value)
                    {
                        if (!MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("EntryCoverError_NO_5"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Add("EntryCoverError_NO_5", Application.Current.FindResource("AM504").ToString());
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                        AlarmMassage(0, "AM504", 0, "NO.05", 1);
                    }
                    else
                    {
                        if (MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("EntryCoverError_NO_5"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Remove("EntryCoverError_NO_5");
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                    }
                    _EntryCoverError_NO_5 = value;
                    OnPropertyChanged("EntryCoverError_NO_5");
                }

            }
            get
            {
                return _EntryCoverError_NO_5;
            }
        }
        /// <summary>
        /// EntryCoverError_NO_6
        /// </summary>
        private bool _EntryCoverError_NO_6;
        /// <summary>
        /// Same pattern as EntryCoverError_NO_1, with resource key AM505 and channel "NO.06".
        /// </summary>
        public bool EntryCoverError_NO_6
        {
            set
            {
                if (!_EntryCoverError_NO_6.Equals(value))
                {
                    if (value)
                    {
                        if (!MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("EntryCoverError_NO_6"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Add("EntryCoverError_NO_6", Application.Current.FindResource("AM505").ToString());
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                        AlarmMassage(0, "AM505", 0, "NO.06", 1);
                    }
                    else
                    {
                        if (MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("EntryCoverError_NO_6"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Remove("EntryCoverError_NO_6");
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                    }
                    _EntryCoverError_NO_6 = value;
                    OnPropertyChanged("EntryCoverError_NO_6");
                }

            }
            get
            {
                return _EntryCoverError_NO_6;
            }
        }
        /// <summary>
        /// EntryCoverError_NO_7
        /// </summary>
        private bool _EntryCoverError_NO_7;
        /// <summary>
        /// Same pattern as EntryCoverError_NO_1, with resource key AM506 and channel "NO.07".
        /// </summary>
        public bool EntryCoverError_NO_7
        {
            set
            {
                if (!_EntryCoverError_NO_7.Equals(value))
                {
                    if (value)
                    {
                        if (!MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("EntryCoverError_NO_7"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Add("EntryCoverError_NO_7", Application.Current.FindResource("AM506").ToString());
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                        AlarmMassage(0, "AM506", 0, "NO.07", 1);
                    }
                    else
                    {
                        if (MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("EntryCoverError_NO_7"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Remove("EntryCoverError_NO_7");
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                    }
                    _EntryCoverError_NO_7 = value;
                    OnPropertyChanged("EntryCoverError_NO_7");
                }

            }
            get
            {
                return _EntryCoverError_NO_7;
            }
        }
        /// <summary>
        /// EntryCoverError_NO_8
        /// </summary>
        private bool _EntryCoverError_NO_8;
        /// <summary>
        /// Same pattern as EntryCoverError_NO_1, with resource key AM507 and channel "NO.08", the
        /// last of the entry-cover group.
        /// </summary>
        public bool EntryCoverError_NO_8
        {
            set
            {
                if (!_EntryCoverError_NO_8.Equals(value))
                {
                    if (value)
                    {
                        if (!MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("EntryCoverError_NO_8"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Add("EntryCoverError_NO_8", Application.Current.FindResource("AM507").ToString());
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                        AlarmMassage(0, "AM507", 0, "NO.08", 1);
                    }
                    else
                    {
                        if (MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("EntryCoverError_NO_8"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Remove("EntryCoverError_NO_8");
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                    }
                    _EntryCoverError_NO_8 = value;
                    OnPropertyChanged("EntryCoverError_NO_8");
                }

            }
            get
            {
                return _EntryCoverError_NO_8;
            }
        }
        /// <summary>
        /// DischargeCoverError_NO_1
        /// </summary>
        private bool _DischargeCoverError_NO_1;
        /// <summary>
        /// Discharge covers follow the same setter pattern. Their resource keys continue at AM508,
        /// but their channel strings restart at "NO.01". Their dictionary keys are their own
        /// property names, so they never collide with the entry-cover entries.
        /// </summary>
        public bool DischargeCoverError_NO_1
        {
            set
            {
                if (!_DischargeCoverError_NO_1.Equals(value))
                {
                    if (value)
                    {
                        if (!MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("DischargeCoverError_NO_1"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Add("DischargeCoverError_NO_1", Application.Current.FindResource("AM508").ToString());
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                        // Same channel string as EntryCoverError_NO_1. Only the resource key,
                        // AM508 here, tells the two apart.
                        AlarmMassage(0, "AM508", 0, "NO.01", 1);
                    }
                    else
                    {
                        if (MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("DischargeCoverError_NO_1"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Remove("DischargeCoverError_NO_1");
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                    }
                    _DischargeCoverError_NO_1 = value;
                    OnPropertyChanged("DischargeCoverError_NO_1");
                }

            }
            get
            {
                return _DischargeCoverError_NO_1;
            }
        }
        /// <summary>
        /// DischargeCoverError_NO_2
        /// </summary>
        private bool _DischargeCoverError_NO_2;
        /// <summary>
        /// Same pattern as DischargeCoverError_NO_1, with resource key AM509 and channel "NO.02".
        /// </summary>
        public bool DischargeCoverError_NO_2
        {
            set
            {
                if (!_DischargeCoverError_NO_2.Equals(value))
                {
                    if (value)
                    {
                        if (!MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("DischargeCoverError_NO_2"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Add("DischargeCoverError_NO_2", Application.Current.FindResource("AM509").ToString());
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                        AlarmMassage(0, "AM509", 0, "NO.02", 1);
                    }
                    else
                    {
                        if (MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("DischargeCoverError_NO_2"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Remove("DischargeCoverError_NO_2");
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                    }
                    _DischargeCoverError_NO_2 = value;
                    OnPropertyChanged("DischargeCoverError_NO_2");
                }

            }
            get
            {
                return _DischargeCoverError_NO_2;
            }
        }
        /// <summary>
        /// DischargeCoverError_NO_3
        /// </summary>
        private bool _DischargeCoverError_NO_3;
        /// <summary>
        /// Same pattern as DischargeCoverError_NO_1, with resource key AM510 and channel "NO.03".
        /// </summary>
        public bool DischargeCoverError_NO_3
        {
            set
            {
                if (!_DischargeCoverError_NO_3.Equals(value))
                {
                    if (value)
                    {
                        if (!MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("DischargeCoverError_NO_3"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Add("DischargeCoverError_NO_3", Application.Current.FindResource("AM510").ToString());
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                        AlarmMassage(0, "AM510", 0, "NO.03", 1);
                    }
                    else
                    {
                        if (MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("DischargeCoverError_NO_3"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Remove("DischargeCoverError_NO_3");
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                    }
                    _DischargeCoverError_NO_3 = value;
                    OnPropertyChanged("DischargeCoverError_NO_3");
                }

            }
            get
            {
                return _DischargeCoverError_NO_3;
            }
        }
        /// <summary>
        /// DischargeCoverError_NO_4
        /// </summary>
        private bool _DischargeCoverError_NO_4;
        /// <summary>
        /// Same pattern as DischargeCoverError_NO_1, with resource key AM511 and channel "NO.04".
        /// </summary>
        public bool DischargeCoverError_NO_4
        {
            set
            {
                if (!_DischargeCoverError_NO_4.Equals(value))
                {
                    if (value)
                    {
                        if (!MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("DischargeCoverError_NO_4"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Add("DischargeCoverError_NO_4", Application.Current.FindResource("AM511").ToString());
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                        AlarmMassage(0, "AM511", 0, "NO.04", 1);
                    }
                    else
                    {
                        if (MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("DischargeCoverError_NO_4"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Remove("DischargeCoverError_NO_4");
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                    }
                    _DischargeCoverError_NO_4 = value;
                    OnPropertyChanged("DischargeCoverError_NO_4");
                }

            }
            get
            {
                return _DischargeCoverError_NO_4;
            }
        }
        /// <summary>
        /// DischargeCoverError_NO_5
        /// </summary>
        private bool _DischargeCoverError_NO_5;
        /// <summary>
        /// Same pattern as DischargeCoverError_NO_1, with resource key AM512 and channel "NO.05".
        /// </summary>
        public bool DischargeCoverError_NO_5
        {
            set
            {
                if (!_DischargeCoverError_NO_5.Equals(value))
                {
                    if (value)
                    {
                        if (!MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("DischargeCoverError_NO_5"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Add("DischargeCoverError_NO_5", Application.Current.FindResource("AM512").ToString());
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                        AlarmMassage(0, "AM512", 0, "NO.05", 1);
                    }
                    else
                    {
                        if (MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("DischargeCoverError_NO_5"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Remove("DischargeCoverError_NO_5");
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                    }
                    _DischargeCoverError_NO_5 = value;
                    OnPropertyChanged("DischargeCoverError_NO_5");
                }

            }
            get
            {
                return _DischargeCoverError_NO_5;
            }
        }
        /// <summary>
        /// DischargeCoverError_NO_6
        /// </summary>
        private bool _DischargeCoverError_NO_6;
        /// <summary>
        /// Same pattern as DischargeCoverError_NO_1, with resource key AM513 and channel "NO.06".
        /// </summary>
        public bool DischargeCoverError_NO_6
        {
            set
            {
                if (!_DischargeCoverError_NO_6.Equals(value))
                {
                    if (value)
                    {
                        if (!MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("DischargeCoverError_NO_6"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Add("DischargeCoverError_NO_6", Application.Current.FindResource("AM513").ToString());
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                        AlarmMassage(0, "AM513", 0, "NO.06", 1);
                    }
                    else
                    {
                        if (MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("DischargeCoverError_NO_6"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Remove("DischargeCoverError_NO_6");
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                    }
                    _DischargeCoverError_NO_6 = value;
                    OnPropertyChanged("DischargeCoverError_NO_6");
                }

            }
            get
            {
                return _DischargeCoverError_NO_6;
            }
        }
        /// <summary>
        /// DischargeCoverError_NO_7
        /// </summary>
        private bool _DischargeCoverError_NO_7;
        /// <summary>
        /// Same pattern as DischargeCoverError_NO_1, with resource key AM514 and channel "NO.07".
        /// </summary>
        public bool DischargeCoverError_NO_7
        {
            set
            {
                if (!_DischargeCoverError_NO_7.Equals(value))
                {
                    if (value)
                    {
                        if (!MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("DischargeCoverError_NO_7"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Add("DischargeCoverError_NO_7", Application.Current.FindResource("AM514").ToString());
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                        AlarmMassage(0, "AM514", 0, "NO.07", 1);
                    }
                    else
                    {
                        if (MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("DischargeCoverError_NO_7"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Remove("DischargeCoverError_NO_7");
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                    }
                    _DischargeCoverError_NO_7 = value;
                    OnPropertyChanged("DischargeCoverError_NO_7");
                }

            }
            get
            {
                return _DischargeCoverError_NO_7;
            }
        }
        /// <summary>
        /// DischargeCoverError_NO_8
        /// </summary>
        private bool _DischargeCoverError_NO_8;
        /// <summary>
        /// Same pattern as DischargeCoverError_NO_1, with resource key AM515 and channel "NO.08".
        /// This is the last alarm property, so the sixteen alarms use keys AM500 through AM515 with
        /// no gaps.
        /// </summary>
        public bool DischargeCoverError_NO_8
        {
            set
            {
                if (!_DischargeCoverError_NO_8.Equals(value))
                {
                    if (value)
                    {
                        if (!MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("DischargeCoverError_NO_8"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Add("DischargeCoverError_NO_8", Application.Current.FindResource("AM515").ToString());
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                        AlarmMassage(0, "AM515", 0, "NO.08", 1);
                    }
                    else
                    {
                        if (MSRealTime.MachineAlarm.ImportantAlarm.ContainsKey("DischargeCoverError_NO_8"))
                        {
                            MSRealTime.MachineAlarm.ImportantAlarm.Remove("DischargeCoverError_NO_8");
                        }
                        MSRealTime.MachineAlarm.ImportantMassage = "";
                    }
                    _DischargeCoverError_NO_8 = value;
                    // Notifies only this property. ShowErrorMassage and ImportantMassage raised
                    // their own notifications through the MachineAlarm instance during the rebuild
                    // above.
                    OnPropertyChanged("DischargeCoverError_NO_8");
                }

            }
            get
            {
                return _DischargeCoverError_NO_8;
            }
        }
        #endregion
        /// <summary>
        /// 报警信息
        /// </summary>
        /// <param name="AlarmType"></param>
        /// <param name="AlarmCode"></param>
        /// <param name="indexScale"></param>
        /// <param name="strChannelNo"></param>
        /// <param name="ChannelNoSort"></param>
        private void AlarmMassage(int AlarmType, String AlarmCode, Int32 indexScale, String strChannelNo, Int32 ChannelNoSort)
        {
            // Writes one alarm record through a new B_Alarm. The record's AlarmCode field gets the
            // numeric alarm type as text, which is "0" for every caller here. AlarmMsg gets the
            // resource key, such as "AM500", rather than the localized text, and the note is left
            // empty.
            try
            {
                B_Alarm _B_Alarm = new B_Alarm();
                AlarmModel AlarmModel = new AlarmModel()
                {
                    AlarmCode = AlarmType.ToString(),
                    AlarmMsg = AlarmCode,
                    AlarmNote = ""
                };
                bool blag = _B_Alarm.AddAlarm(AlarmModel);
            }
            catch (Exception ex)
            {
                // Any exception from building or adding the record is logged under the 业务UI异常 log
                // type and swallowed, so the calling setter goes on and still stores its new
                // value.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.业务UI异常);
            }
        }
        #endregion
        /// <summary>
        /// 包装机称重超差调整回料桶
        /// </summary>
        private void FristBarrelWeightCheckingOverproof()
        {
            // Works on the last entry of MicroScale.qScaleSchedulingModels, reached by position
            // Count - 1, and on the first entry of MicroScale.listWorkCommandModels.
            try
            {
                // With an empty scheduling collection nothing changes and UpdateQueue is not
                // called.
                if (MicroScale.qScaleSchedulingModels.Count > 0)
                {
                    // The newest entry's batch counter and weighing flag are reset every time,
                    // whatever state the entry is in.
                    MicroScale.qScaleSchedulingModels.ElementAt(MicroScale.qScaleSchedulingModels.Count - 1).CurrentBatch = 0;
                    MicroScale.qScaleSchedulingModels.ElementAt(MicroScale.qScaleSchedulingModels.Count - 1).isWeighing = false;
                    if (MicroScale.listWorkCommandModels.Count > 0)
                    {
                        // This test must run before isEmptyBarrel is set to true below. Once an
                        // entry is marked empty, a repeat call does not decrement again. Example:
                        // a first work command at CurrentBatch 5 drops to 4 on the first call and
                        // stays at 4 on a second call.
                        if (MicroScale.qScaleSchedulingModels.ElementAt(MicroScale.qScaleSchedulingModels.Count - 1).isEmptyBarrel == false)
                        {
                            // Rolls back the batch count of the first work command and flags it as
                            // having a failed barrel, so that work command knows a barrel did not
                            // count.
                            MicroScale.listWorkCommandModels[0].CurrentBatch--;
                            MicroScale.listWorkCommandModels[0].ISFailureBarrel = true;
                        }

                    }
                    // Set even when there are no work commands, so the entry ends up marked empty
                    // whether or not a batch was rolled back.
                    MicroScale.qScaleSchedulingModels.ElementAt(MicroScale.qScaleSchedulingModels.Count - 1).isEmptyBarrel = true;
                    // Called once, after every change above, so the queue update sees the entry
                    // already reset and marked.
                    MicroScale.UpdateQueue();
                }

            }
            catch (Exception ex)
            {
                // Exceptions, for example from MicroScale state changing during the update, are
                // logged under the same business-UI log type and swallowed, leaving whatever
                // changes were already applied in place.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.业务UI异常);
            }
        }
    }
    #endregion
}
