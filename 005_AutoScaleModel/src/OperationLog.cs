/*
 * Describes one logged operation: the form it happened on, the operation type, who performed it,
 * the object and field affected, the old and new values as text, and when it happened. Every
 * property passes straight through to its field.
 */
using System;

namespace AutoScale.Model
{
    public class OperationLog
    {
        /// <summary>
        /// OperatingForm is backed by _OperatingPicture and OperatingType by _OperationType. The
        /// field names differ from the property names, so trace usage by the property name.
        /// </summary>
        private string _OperatingPicture;

        public string OperatingForm
        {
            get { return _OperatingPicture; }
            set { _OperatingPicture = value; }
        }
        private string _OperationType;
        public string OperatingType
        {
            get { return _OperationType; }
            set { _OperationType = value; }
        }
        private string _Operator;
        public string Operator
        {
            get { return _Operator; }
            set { _Operator = value; }
        }
        private string _OperatingObject;
        public string OperatingObject
        {
            get { return _OperatingObject; }
            set { _OperatingObject = value; }
        }
        private string _Field;
        public string Field
        {
            get { return _Field; }
            set { _Field = value; }
        }
        private string _OldValve;
        public string OldValve
        {
            get { return _OldValve; }
            set { _OldValve = value; }
        }
        private string _NewValue;
        public string NewValue
        {
            get { return _NewValue; }
            set { _NewValue = value; }
        }
        /// <summary>
        /// Has no initializer and reads DateTime.MinValue until set, unlike the history models,
        /// which stamp DateTime.Now on construction.
        /// </summary>
        private DateTime _OperatingTime;
        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime OperatingTime
        {
            get { return _OperatingTime; }
            set { _OperatingTime = value; }
        }
    }
}
