/*
 * Carries one upload task record: an id, a task code and type, five string parameters, a finished
 * flag with its finish time, and notes. It also holds two finish-time bounds used for searching
 * rather than as task data. Every property only reads and writes its own private field, with no
 * checks or conversion.
 */
namespace AutoScale.Model
{
   public class UploadTasksModel
    {
       private int _id;
       private string _TaskCode;
       private string _Parameter1;
       private string _Parameter2;
       private string _Parameter3;
       private string _Parameter4;
       private string _Parameter5;
       /// <summary>
       /// A new instance starts false, so the task counts as still to run until this is set true.
       /// </summary>
       private bool _IsFinished;
       /// <summary>
       /// Times are kept as strings, so nothing here parses or checks their format.
       /// </summary>
       private string _FinishTime;
       private string _FinishTimeFrom; //查询的起始时间
       private string _FinishTimeTo; //查询终止时间
       private string _Notes;
       private string _TaskType;

       public int id
       {
           get { return _id; }
           set { _id = value; }
       }

       public string TaskCode
       {
           get { return _TaskCode; }
           set { _TaskCode = value; }
       }

       /// <summary>
       /// Parameter1 to Parameter5 are plain strings whose meaning this class does not fix; null is
       /// allowed.
       /// </summary>
       public string Parameter1
       {
           get { return _Parameter1; }
           set { _Parameter1 = value; }
       }

       public string Parameter2
       {
           get { return _Parameter2; }
           set { _Parameter2 = value; }
       }

       public string Parameter3
       {
           get { return _Parameter3; }
           set { _Parameter3 = value; }
       }

       public string Parameter4
       {
           get { return _Parameter4; }
           set { _Parameter4 = value; }
       }

       public string Parameter5
       {
           get { return _Parameter5; }
           set { _Parameter5 = value; }
       }


       /// <summary>
       /// 任务是否已经执行
       ///  </summary>
       ///<remarks>
       /// 指示任务是否已经完成(不用查看是否完成时间，是通过这个值来判断是否已经执行过的)
       /// 值为True时， 不再执行。值为false时，执行任务。
       /// </remarks>
       public bool IsFinished
       {
           get { return _IsFinished; }
           set { _IsFinished = value; }
       }

       public string FinishTime
       {
           get { return _FinishTime; }
           set { _FinishTime = value; }
       }

       /// <summary>
       /// 查找起始时间
       /// </summary>
       public string FinishTimeFrom
       {
           get { return _FinishTimeFrom; }
           set { _FinishTimeFrom = value; }
       }

       /// <summary>
       /// 查询终止时间
       /// </summary>
       public string FinishTimeTo
       {
           get { return _FinishTimeTo; }
           set { _FinishTimeTo = value; }
       }


       /// <summary>
       /// 多用于手动上传
       /// </summary>
       public string Notes
       {
           get { return _Notes; }
           set { _Notes = value; }
       }


       /// <summary>
       /// TaskType is a free string with no set list of values in this class.
       /// </summary>
       public string TaskType
       {
           get { return _TaskType; }
           set { _TaskType = value; }
       }
    }
}
