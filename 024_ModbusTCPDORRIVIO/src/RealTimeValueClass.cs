/*
 * Holds static binding lists of coil, input, holding-register and input-register values and of
 * clients. Every caller shares them, and BindingList raises change events for bound views.
 */
using System.ComponentModel;

namespace ModbusTCP.DORRIVIO
{
    public class RealTimeValueClass
    {
        public static BindingList<IOModel> blCoilStatus = new BindingList<IOModel>();
        public static BindingList<IOModel> blInputStatus = new BindingList<IOModel>();
        public static BindingList<IOModel> blHoldingReg = new BindingList<IOModel>();
        public static BindingList<IOModel> blInputReg = new BindingList<IOModel>();
        public static BindingList<ClientModel> blClients = new BindingList<ClientModel>();
    }
}
