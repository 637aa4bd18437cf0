/*
 * Defines the common result envelope: success flag, error code and message, plus an ask flag, a
 * compressed payload and a message list. The constructor fixes IsOK; the setMsg helpers change
 * only the code and message.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace ZenleRix.response
{
    public class BaseResponse
    {
        //判断是否成功,true为成功
        public bool IsOK;
        public string ErrCode;
        public string Msg;

        public bool IsAsk = false;


        public string CompressData;

        public List<string> MsgList;

        public BaseResponse()
        {
            IsOK = true;
        }
        public BaseResponse(string ErrorCode, string ErrorMsg)
        {
            IsOK = false;
            ErrCode = ErrorCode;
            Msg = ErrorMsg;
        }

        /// <summary>
        /// Copies only IsOK, ErrCode and Msg; IsAsk, CompressData and MsgList keep their defaults.
        /// </summary>
        public BaseResponse(BaseResponse response)
        {
            IsOK = response.IsOK;
            ErrCode = response.ErrCode;
            Msg = response.Msg;
        }

        public void setMsg(string ErrCode, string Msg)
        {
            this.ErrCode = ErrCode;
            this.Msg = Msg;
        }

        /// <summary>
        /// Sets ErrCode to "1" only when it is blank, so an earlier code such as "5010" is kept.
        /// </summary>
        public void setMsgSuccess(string Msg)
        {
            if (string.IsNullOrWhiteSpace(ErrCode))
            {
                ErrCode = "1";
            }
            this.Msg = Msg;
        }
        /// <summary>
        /// Defaults ErrCode to "3001" only when it is blank. IsOK is left unchanged, so a response
        /// built with the parameterless constructor still reads as success.
        /// </summary>
        public void setMsg(string Msg)
        {
            if (string.IsNullOrWhiteSpace(ErrCode))
            {
                ErrCode = "3001";
            }
            this.Msg = Msg;
        }

        /// <summary>
        /// Performs the same three-field copy onto an existing instance, so fields declared by
        /// subclasses keep their values.
        /// </summary>
        internal void iniWithBas(BaseResponse basResponse)
        {

            IsOK = basResponse.IsOK;
            ErrCode = basResponse.ErrCode;
            Msg = basResponse.Msg;
        }
    }
}
