/*
 * Turns exceptions that escape an operation into HTTP 500 replies with a JSON body, and logs them.
 * WCF calls ProvideFault to build the reply and then HandleError. The time field set by
 * ProvideFault is what HandleError logs, tying the log entry to the stamp the client sees.
 */
using System;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.Net;
using System.Globalization;
using ZenleRix.api;

namespace ZenleRix.apibase
{
    public class ErrorHandler : IErrorHandler
    {
        private string time = "";
        #region IErrorHandler Members
        public void ProvideFault(Exception error, MessageVersion version, ref Message msg)
        {
            DateTime startdate = DateTime.Now;
            // The stamp is 17 digits, year down to milliseconds, in invariant format.
            time = startdate.ToString("yyyyMMddHHmmssfff", DateTimeFormatInfo.InvariantInfo);
            string errorTemp = "服务错误:" + time+":"+ error.Message;
            // The whole text is serialized as one JSON string, so the client receives a quoted
            // string, not an object.
            msg = Message.CreateMessage(version, "",  errorTemp, new DataContractJsonSerializer(typeof(string)));

            WebBodyFormatMessageProperty format = new WebBodyFormatMessageProperty(WebContentFormat.Json);
            msg.Properties.Add("WebBodyFormatMessageProperty", format);
            HttpResponseMessageProperty http = new HttpResponseMessageProperty();
            http.StatusCode = System.Net.HttpStatusCode.InternalServerError;
            http.StatusDescription = "InternalServerError";
            http.Headers[HttpResponseHeader.ContentType] = "application/json";
            http.Headers[HttpResponseHeader.ContentEncoding] = "utf-8";
            http.Headers["jsonerror"] = "true";
            msg.Properties.Add(HttpResponseMessageProperty.Name, http);
            
        }
        #endregion
        public bool HandleError(Exception error)
        {
            string errorMsg = error.Message + " ===== " + error.StackTrace;
            NLog.Logger logger = NLog.LogManager.GetLogger("error");
            logger.ErrorException(time, error);
            FenbeRel.LgcComm.SaveErrorLog(LgcSDI.ConnString, errorMsg);
            // Logs to NLog and to the error log at LgcSDI.ConnString, then returns false so WCF
            // treats the error as unhandled.
            return false;
        }
        public static void Print2Log(string errorMsg)
        {
            NLog.Logger logger = NLog.LogManager.GetLogger("error");
            logger.Info(errorMsg);
        }
    }
}
