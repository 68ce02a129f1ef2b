/*
 * Holds one operation-log record as seven string properties, each a plain get and set over its own
 * private field with no checks, so null or empty values are stored and returned unchanged.
 */
namespace AutoScale.Model
{
   public class OperationLogModel
    {
       private string operatingForm;

       public string OperatingForm
       {
           get { return operatingForm; }
           set { operatingForm = value; }
       }
       private string operatingType;

       public string OperatingType
       {
           get { return operatingType; }
           set { operatingType = value; }
       }
       private string operatorName;

       /// <summary>
       /// The Operator property reads and writes the operatorName field, so the property name and
       /// the field name differ.
       /// </summary>
       public string Operator
       {
           get { return operatorName; }
           set { operatorName = value; }
       }
       private string operatingObject;

       public string OperatingObject
       {
           get { return operatingObject; }
           set { operatingObject = value; }
       }
       private string fieldName;

       public string Field
       {
           get { return fieldName; }
           set { fieldName = value; }
       }
       private string oldValue;

       /// <summary>
       /// Callers reach the oldValue field only through the OldValve property name, spelled as it
       /// stands.
       /// </summary>
       public string OldValve
       {
           get { return oldValue; }
           set { oldValue = value; }
       }
       private string newValue;

       public string NewValue
       {
           get { return newValue; }
           set { newValue = value; }
       }
    }
}
