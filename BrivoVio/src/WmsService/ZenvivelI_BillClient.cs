using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;

namespace BrivoVio.WmsService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ZenvivelI_BillClient : System.ServiceModel.ClientBase<BrivoVio.WmsService.ZenvivelI_Bill>, BrivoVio.WmsService.ZenvivelI_Bill {
        
        public ZenvivelI_BillClient() {
        }
        
        public ZenvivelI_BillClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ZenvivelI_BillClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ZenvivelI_BillClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ZenvivelI_BillClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public byte[] SelectNextData(int tableIndex) {
            return base.Channel.SelectNextData(tableIndex);
        }
        
        public System.Data.DataSet ExecEspecialOperate1(string connString, string sysLang, string prgmLibrary, string modulecode, string optionType, System.Data.DataSet dsParameter) {
            return base.Channel.ExecEspecialOperate1(connString, sysLang, prgmLibrary, modulecode, optionType, dsParameter);
        }
        
        public System.Data.DataSet ExecEspecialOperate2(string connString, string sysLang, string prgmLibrary, string modulecode, string optionType, string[] arParameter) {
            return base.Channel.ExecEspecialOperate2(connString, sysLang, prgmLibrary, modulecode, optionType, arParameter);
        }
        
        public System.Data.DataSet ExecEspecialOperate5(string connString, string sysLang, string prgmLibrary, string modulecode, string optionType, string[] arParameter, System.Data.DataSet dsParameter) {
            return base.Channel.ExecEspecialOperate5(connString, sysLang, prgmLibrary, modulecode, optionType, arParameter, dsParameter);
        }
        
        public byte[] ExecEspecialOperate3(string connString, string sysLang, string prgmLibrary, string modulecode, string optionType, System.Data.DataSet dsParameter) {
            return base.Channel.ExecEspecialOperate3(connString, sysLang, prgmLibrary, modulecode, optionType, dsParameter);
        }
        
        public byte[] ExecEspecialOperate4(string connString, string sysLang, string prgmLibrary, string modulecode, string optionType, string[] arParameter) {
            return base.Channel.ExecEspecialOperate4(connString, sysLang, prgmLibrary, modulecode, optionType, arParameter);
        }
        
        public byte[] ExecEspecialOperate6(string connString, string sysLang, string prgmLibrary, string modulecode, string optionType, string[] arParameter, System.Data.DataSet dsParameter) {
            return base.Channel.ExecEspecialOperate6(connString, sysLang, prgmLibrary, modulecode, optionType, arParameter, dsParameter);
        }
    }
}
