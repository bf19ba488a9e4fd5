/*
 * One handler of the web trade page's quote requests. BlazerService finds every IWorker in this
 * assembly, keys it by WorkerType and hands it the request_data of each QuotationRequest of that
 * type; the worker answers with the QuotationResponse that goes back to the page.
 */
using System.Threading.Tasks;
using Google.Protobuf;

namespace ZenveFen.NET.SDK
{
    internal interface IWorker
    {
        Quotation.RequestType WorkerType { get; }

        Task<Quotation.QuotationResponse> DoWork(ByteString byteString);
    }
}
