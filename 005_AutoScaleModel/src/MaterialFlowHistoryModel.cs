/*
 * Stores one attribute record for a part as name and value text: the part number, an attribute
 * group, id and name, the value, and a creation time. AttributeValue is a string, so numeric
 * attributes are held as text and any conversion happens outside this class.
 */
using System;

namespace AutoScale.Model
{
    public class MaterialFlowHistoryModel
    {
 
        private int _id;
        private string _partno;
        private string _attributegroup;
        private string _attributeid;
        private string _attributename;
        private string _attributevalue;
        /// <summary>
        /// Set from DateTime.Now when the object is built, so CreateTime marks construction time in
        /// local time unless it is overwritten.
        /// </summary>
        private DateTime _createtime = DateTime.Now;

        public int ID
        {
            set { _id = value; }
            get { return _id; }
        }
        public string PartNo
        {
            set { _partno = value; }
            get { return _partno; }
        }
        public string AttributeGroup
        {
            set { _attributegroup = value; }
            get { return _attributegroup; }
        }
        public string AttributeID
        {
            set { _attributeid = value; }
            get { return _attributeid; }
        }
        public string AttributeName
        {
            set { _attributename = value; }
            get { return _attributename; }
        }
        public string AttributeValue
        {
            set { _attributevalue = value; }
            get { return _attributevalue; }
        }
        public DateTime CreateTime
        {
            set { _createtime = value; }
            get { return _createtime; }
        }
    }
}
