/*
 * Holds per-part flow data for a four-stage feed: first, second, third and inch. For each stage it
 * keeps a flow, a tolerance, an inertia weight, a run weight and a real-time flow. Only the first
 * three stages also have an inertia times value, so there is no InchInertiaTimes. All values
 * default to 0, and PartNo defaults to null. Nothing here relates the stored flows to the
 * real-time flows or applies the tolerances.
 */
namespace AutoScale.Model
{
    public class MaterialFlowModel
    {
        private string _partno;
        /// <summary>
        /// This one statement declares 23 decimal fields: four flows, four tolerances, four inertia
        /// weights, four run weights, four real-time flows and three inertia times. Adding a value
        /// means adding both a field here and its property below, because nothing else ties the two
        /// together.
        /// </summary>
        private decimal _firstflow, _secondflow, _thirdflow, _inchflow, _firsttolerance, _secondtolerance, _thirdtolerance, _inchtolerance, _firstinertiaweight, _secondinertiaweight, _thirdinertiaweight, _inchinertiaweight, _inchrunweight, _thirdrunweight, _secondrunweight, _firstrunweight, _realtimefirstflow, _realtimesecondflow, _realtimethirdflow, _realtimeinchflow, _firstinertiatimes, _secondinertiatimes, _thirdinertiatimes;

        public string PartNo { get => _partno; set => _partno = value; }

        public decimal FirstFlow { get => _firstflow; set => _firstflow = value; }

        public decimal SecondFlow { get => _secondflow; set => _secondflow = value; }

        public decimal ThirdFlow { get => _thirdflow; set => _thirdflow = value; }

        public decimal InchFlow { get => _inchflow; set => _inchflow = value; }

        public decimal FirstTolerance { get => _firsttolerance; set => _firsttolerance = value; }

        public decimal SecondTolerance { get => _secondtolerance; set => _secondtolerance = value; }

        public decimal ThirdTolerance { get => _thirdtolerance; set => _thirdtolerance = value; }

        public decimal InchTolerance { get => _inchtolerance; set => _inchtolerance = value; }

        public decimal FirstInertiaWeight { get => _firstinertiaweight; set => _firstinertiaweight = value; }

        public decimal SecondInertiaWeight { get => _secondinertiaweight; set => _secondinertiaweight = value; }

        public decimal ThirdInertiaWeight { get => _thirdinertiaweight; set => _thirdinertiaweight = value; }

        public decimal InchInertiaWeight { get => _inchinertiaweight; set => _inchinertiaweight = value; }

        public decimal InchRunWeight { get => _inchrunweight; set => _inchrunweight = value; }

        public decimal ThirdRunWeight { get => _thirdrunweight; set => _thirdrunweight = value; }

        public decimal SecondRunWeight { get => _secondrunweight; set => _secondrunweight = value; }

        public decimal FirstRunWeight { get => _firstrunweight; set => _firstrunweight = value; }

        /// <summary>
        /// The RealTime flows are fields of their own next to FirstFlow through InchFlow. Writing
        /// one never changes the other, so both must be set where both are needed.
        /// </summary>
        public decimal RealTimeFirstFlow { get => _realtimefirstflow; set => _realtimefirstflow = value; }

        public decimal RealTimeSecondFlow { get => _realtimesecondflow; set => _realtimesecondflow = value; }

        public decimal RealTimeThirdFlow { get => _realtimethirdflow; set => _realtimethirdflow = value; }

        public decimal RealTimeInchFlow { get => _realtimeinchflow; set => _realtimeinchflow = value; }

        public decimal FirstInertiaTimes { get => _firstinertiatimes; set => _firstinertiatimes = value; }

        public decimal SecondInertiaTimes { get => _secondinertiatimes; set => _secondinertiatimes = value; }

        public decimal ThirdInertiaTimes { get => _thirdinertiatimes; set => _thirdinertiatimes = value; }
    }
}
