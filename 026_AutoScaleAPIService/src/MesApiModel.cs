/*
 * Pairs a success flag with a message text.
 */
namespace AutoScale.APIService
{
    public class MesApiModel
    {
        public bool success { get; set; }
        public string MsgContent { get; set; }
    }
}
