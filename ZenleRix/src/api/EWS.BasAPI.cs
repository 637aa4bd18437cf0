using System.ServiceModel;
using ZenleRix;
using ZenleRix.apibase;
using System.ServiceModel.Web;
using System.ServiceModel.Channels;
using System.IO.Compression;
using System.Runtime.Serialization.Json;
using ZenleRix.response;
using ZalbeRen;
using BrivoVio;
using ZenleRix.api;
using FenbeRel;

namespace ZenleRix.api
{
    public partial class EWS : BasAPI, IEWSService
    {
    }
}
