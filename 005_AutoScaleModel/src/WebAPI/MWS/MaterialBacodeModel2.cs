/*
 * Key-only barcode request: just option and barcode.
 */
namespace AutoScale.Model.WebAPI.MWS
{
    public class MaterialBacodeModel2
    {
        public string option { get; set; }
        public string barcode { get; set; }
    }
}
