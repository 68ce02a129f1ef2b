namespace AutoScale.DAL.MESService {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class PCServiceSoapClient : System.ServiceModel.ClientBase<PCServiceSoap>, PCServiceSoap {
        
        public PCServiceSoapClient() {
        }
        
        public PCServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public PCServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PCServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PCServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string CreateWorkOrderIssue(string Corp, string WorkOrderNo) {
            return base.Channel.CreateWorkOrderIssue(Corp, WorkOrderNo);
        }
        
        public string CreateFQCPrint(string Corp, string GroupCode, string CartonBarcode, string Date, string WorkOrderNo, decimal PackingWeight) {
            return base.Channel.CreateFQCPrint(Corp, GroupCode, CartonBarcode, Date, WorkOrderNo, PackingWeight);
        }
    }
}
