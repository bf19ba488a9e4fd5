/*
 * Decodes the request_data of the page's quote requests into the values the workers use. A
 * malformed request makes the parse return false, with empty values in the out parameters.
 */
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;

namespace ZenveFen.NET.SDK
{
    internal static class ParseByteString
    {
        public static bool ParseFilterSecuritiesRequest(ByteString byteString, out IEnumerable<Base.Security> securities, out IEnumerable<int> blocks, out IEnumerable<string> markets)
        {
            securities = Enumerable.Empty<Base.Security>();
            blocks = Enumerable.Empty<int>();
            markets = Enumerable.Empty<string>();
            if (!TryParse(Quotation.FilterSecuritiesRequest.Parser, byteString, out var request))
            {
                return false;
            }
            securities = request.Securities;
            blocks = request.Blocks;
            markets = request.Markets;
            return true;
        }

        public static bool ParseFuzzySecuritiesRequest(ByteString byteString, out IEnumerable<string> codes)
        {
            codes = Enumerable.Empty<string>();
            if (!TryParse(Quotation.FuzzySecuritiesRequest.Parser, byteString, out var request))
            {
                return false;
            }
            codes = request.Codes;
            return true;
        }

        public static bool ParseKeyboardElfRequest(ByteString byteString, out string code, out IEnumerable<string> markets)
        {
            code = string.Empty;
            markets = Enumerable.Empty<string>();
            if (!TryParse(Quotation.KeyboardElfRequest.Parser, byteString, out var request))
            {
                return false;
            }
            code = request.Code;
            markets = request.Markets;
            return true;
        }

        public static bool ParseRealtimeRequest(ByteString byteString, out IEnumerable<Privotec.Core.Security> securities, out IEnumerable<Privotec.Core.QuoteField> fields)
        {
            securities = Enumerable.Empty<Privotec.Core.Security>();
            fields = Enumerable.Empty<Privotec.Core.QuoteField>();
            if (!TryParse(Quotation.RealtimeRequest.Parser, byteString, out var request))
            {
                return false;
            }
            securities = request.Securities.Select(ToSecurity).ToList();
            fields = request.Fields.Select(id => new Privotec.Core.QuoteField(id)).ToList();
            return true;
        }

        public static bool ParseTrendDataRequest(ByteString byteString, out Privotec.Core.Security security, out IEnumerable<Privotec.Core.QuoteField> fields)
        {
            security = Privotec.Core.Security.BadSecurity;
            fields = Enumerable.Empty<Privotec.Core.QuoteField>();
            if (!TryParse(Quotation.TrendDataRequest.Parser, byteString, out var request))
            {
                return false;
            }
            security = ToSecurity(request.Security);
            fields = request.Fields.Select(id => new Privotec.Core.QuoteField(id)).ToList();
            return true;
        }

        private static Privotec.Core.Security ToSecurity(Base.Security security)
        {
            return security == null ? Privotec.Core.Security.BadSecurity : new Privotec.Core.Security(security.Market, security.Code);
        }

        private static bool TryParse<T>(MessageParser<T> parser, ByteString byteString, out T message) where T : IMessage<T>
        {
            try
            {
                message = parser.ParseFrom(byteString ?? ByteString.Empty);
                return true;
            }
            catch (InvalidProtocolBufferException)
            {
                message = default;
                return false;
            }
        }
    }
}
