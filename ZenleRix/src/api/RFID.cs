/*
 * Exposes the RFID operations: each one calls a logic method that returns a BaseModel, then copies
 * that result into a BaseResponse through IniBasResponseWithModel. Only ExecuteByLabel checks the
 * request with BasRequestCheck first; the two box-confirmation calls pass their input straight to
 * Lgc_WMS_URRFID.
 */
using BrivoVio;
using BrivoVio.Model;
using ZenleRix.request;
using ZenleRix.response;

namespace ZenleRix.api
{
    /// <summary>
    /// RFID服务
    /// </summary>
    public class RFID : BasAPI, IRFID
    {
        /// <summary>
        /// 服务端批量执行标签
        /// </summary>
        public BaseResponse ExecuteByLabel(BaseLabelRequest request)
        {
            BaseResponse response = new BaseResponse();
            if (!BasRequestCheck(request))
            {
                // When the check fails, BasAPI's error response is returned and the label logic is
                // never called.
                response.iniWithBas(GetBasResponse4Error());
                return response;
            }
            BaseModel model = LgcLabel.ExcuteByLabel(request.CompanyID, request.label, request.list);
            this.IniBasResponseWithModel(response, model);
            return response;
        }

        /// <summary>
        /// RFID收货扫描完箱确认
        /// </summary>
        public BaseResponse SaveBoxDetail2InBill(URInBoxDetail boxDetial)
        {
            BaseResponse response = new BaseResponse();
            BaseModel model = Lgc_WMS_URRFID.SaveBoxDetail2InBill(boxDetial);
            this.IniBasResponseWithModel(response, model);
            return response;
        }

        /// <summary>
        /// RFID复核装箱确认
        /// </summary>
        public BaseResponse SaveCheckBoxInfo(URCheckBoxDetail boxDetial)
        {
            BaseResponse response = new BaseResponse();
            BaseModel model = Lgc_WMS_URRFID.SaveCheckBoxInfo(boxDetial);
            this.IniBasResponseWithModel(response, model);
            return response;
        }

        /// <summary>
        /// Copies IsAsk, IsOK, Msg and MsgList unchanged. The model must not be null.
        /// </summary>
        protected void IniBasResponseWithModel(BaseResponse response, BaseModel model)
        {
            response.IsAsk = model.IsAsk;
            response.IsOK = model.IsOK;
            response.Msg = model.Msg;
            response.MsgList = model.MsgList;
        }
    }
}
