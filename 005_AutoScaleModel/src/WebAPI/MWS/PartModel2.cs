/*
 * Key-only part request: just option and partNo.
 */
namespace AutoScale.Model.WebAPI.MWS
{
    public class PartModel2
    {
        public string option { get; set; }
        public string partNo { get; set; }
    }
}
