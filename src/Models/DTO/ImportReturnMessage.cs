/*
 * One line of an import result: its kind and its text.
 */
namespace Administration.Data.Models.DTO
{
    public class ImportReturnMessage
    {
        /// <summary>"Information" or "Error".</summary>
        public string MessageType { get; set; }
        public string Message { get; set; }
    }
}
