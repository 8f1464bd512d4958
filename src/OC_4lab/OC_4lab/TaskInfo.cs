/*
 * Holds the id of the task that wrote a record and the record's sequence number, and formats both
 * for console output.
 */
namespace OC_4lab
{
    public class TaskInfo
    {
        public int TaskId { get; set; }
        public int RecordNumber { get; set; }

        public TaskInfo(int taskId, int recNumber)
        {
            TaskId = taskId;
            RecordNumber = recNumber;
        }

        public override string ToString()
        {
            return $"Id - {TaskId}; Number - {RecordNumber}";
        }
    }
}
