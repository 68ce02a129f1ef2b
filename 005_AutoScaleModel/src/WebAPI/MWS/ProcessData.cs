/*
 * One process sample taken at a text timestamp; each reading is nullable, so an absent value stays
 * null rather than 0.
 */
namespace AutoScale.Model.WebAPI.MWS
{
    public class ProcessData
    {
        public string Time { get; set; }
        public decimal? Pressure { get; set; }
        public decimal? Speed { get; set; }
        public decimal? Temperature { get; set; }
        public decimal? Power { get; set; }
        public decimal? Current { get; set; }
    }
}
