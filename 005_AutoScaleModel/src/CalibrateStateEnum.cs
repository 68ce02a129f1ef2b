/*
 * Defines four calibration states with explicit integer values zero through three.
 */
namespace AutoScale.Model
{
    public enum CalibrateStateEnum
    {
        NoCalibrate = 0,
        UnCalibrate = 1,
        Calibrateing = 2,
        CalibrateComplete = 3,
    }
}
