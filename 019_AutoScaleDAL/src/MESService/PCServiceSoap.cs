namespace AutoScale.DAL.MESService {
    /// <summary>
    /// The MES web service contract that PCServiceSoapClient calls.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="MESService.PCServiceSoap")]
    public interface PCServiceSoap {
        
        /// <summary>
        /// ReplyAction "*" makes the client accept a reply with any action. Each operation returns
        /// a string.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CreateWorkOrderIssue", ReplyAction="*")]
        string CreateWorkOrderIssue(string Corp, string WorkOrderNo);
        
        /// <summary>
        /// Date goes over the wire as a string. PackingWeight is the only argument that is not a
        /// string.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CreateFQCPrint", ReplyAction="*")]
        string CreateFQCPrint(string Corp, string GroupCode, string CartonBarcode, string Date, string WorkOrderNo, decimal PackingWeight);
    }
}
