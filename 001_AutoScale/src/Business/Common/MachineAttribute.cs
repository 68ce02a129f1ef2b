/*
 * Holds the shared system run-button state, starting as Stop.
 */
namespace AutoScale.Business.Common
{
    using CustomControl;

    public class MachineAttribute
    {
        public MachineAttribute() { }

        public static SRunEnum SystemButtonRun = SRunEnum.Stop;

    }

}
