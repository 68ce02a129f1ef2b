/*
 * Groups a machine id, work order number and batch into one mutable object, and WorkOrderNo starts
 * null and both integers zero until set.
 */
namespace AutoScale.Model
{
    public class TransferDataWSModel
    {
         private   int _MachineID;
    public int MachineID
    {
       get { return _MachineID; }
       set { _MachineID = value; }
    }

    private  string _WorkOrderNo;
    public string WorkOrderNo
    {
       get { return _WorkOrderNo; }
       set { _WorkOrderNo = value; }
    }

     private  int _Batch;
    public int Batch
    {
       get { return _Batch; }
       set { _Batch = value; }
    }
    }
}
