#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Quotation {

  #region Messages
  /// <summary>
  /// Holder for reflection information generated from quotation.proto
  /// </summary>
  public static partial class QuotationReflection {

    #region Descriptor
    /// <summary>File descriptor for quotation.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading this property is a first access to a static member, so C# runs the static
      // constructor before returning. Callers therefore always see the fully built descriptor and
      // never an unassigned field. If the constructor threw, every later read throws a
      // TypeInitializationException instead of returning null, because the runtime does not retry
      // a failed type initializer.
      get { return descriptor; }
    }
    /// <summary>
    /// This is the only shared state in the class. It is written exactly once, at the end of the
    /// static constructor, and never reassigned afterward. Any descriptor lookup for the Quotation
    /// message and enum types goes through this single instance, so message types that report their
    /// descriptor all refer back to this same object.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once per application domain, on first use of the class, and blocks
    /// other threads until it finishes. The steps must stay in order: the bytes are decoded first,
    /// and then the dependency's Descriptor is read. That read runs the Base reflection class's own
    /// static initializer, so Base types are built before they are cross-linked here. Only after
    /// that is the result stored in the field.
    /// </summary>
    static QuotationReflection() {
      // The pieces are concatenated into one string before a single FromBase64String call, and
      // that call yields the serialized descriptor bytes. A stray character in any piece throws a
      // FormatException inside the static constructor and makes the whole class unusable. A
      // well-formed but altered piece changes the schema bytes and can make the later parse fail
      // or register different fields. Because of this, the pieces are data to keep exactly as they
      // are, not text to reformat.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cg9xdW90YXRpb24ucHJvdG8SCVF1b3RhdGlvbhoKYmFzZS5wcm90byK5AQoR",
            "UXVvdGF0aW9uTm90aWZpZXMSEgoKc3RvY2tfY29kZRgBIAEoCRISCgpzdG9j",
            "a19uYW1lGAIgASgJEhUKDWN1cnJlbnRfcHJpY2UYBCABKAESKgoIYnV5X2xp",
            "c3QYBSADKAsyGC5RdW90YXRpb24uUXVvdGF0aW9uRGF0YRIrCglzZWxsX2xp",
            "c3QYBiADKAsyGC5RdW90YXRpb24uUXVvdGF0aW9uRGF0YRIMCgR0aW1lGAMg",
            "ASgJIooBChBTZWN1cml0eUZ1bGxMaXN0EjYKBGxpc3QYASADKAsyKC5RdW90",
            "YXRpb24uU2VjdXJpdHlGdWxsTGlzdC5TZWN1cml0eUZ1bGwaPgoMU2VjdXJp",
            "dHlGdWxsEiAKCHNlY3VyaXR5GAEgASgLMg4uQmFzZS5TZWN1cml0eRIMCgRu",
            "YW1lGAIgASgJIlYKEFF1b3RhdGlvblJlcXVlc3QSLAoMcmVxdWVzdF90eXBl",
            "GAEgASgOMhYuUXVvdGF0aW9uLlJlcXVlc3RUeXBlEhQKDHJlcXVlc3RfZGF0",
            "YRgCIAEoDCJYChFRdW90YXRpb25SZXNwb25zZRIaCg1lcnJvcl9tZXNzYWdl",
            "GAEgASgJSACIAQESFQoNcmVzcG9uc2VfZGF0YRgCIAEoDEIQCg5fZXJyb3Jf",
            "bWVzc2FnZSJFCg9SZWFsdGltZVJlcXVlc3QSIgoKc2VjdXJpdGllcxgBIAMo",
            "CzIOLkJhc2UuU2VjdXJpdHkSDgoGZmllbGRzGAIgAygNIjkKEFJlYWx0aW1l",
            "UmVzcG9uc2USJQoEbGlzdBgBIAMoCzIXLlF1b3RhdGlvbi5TZWN1cml0eURh",
            "dGEiOQoJRmllbGREYXRhEgoKAmlkGAEgASgNEg0KBXZhbHVlGAIgASgBEhEK",
            "CXN0cl92YWx1ZRgDIAEoCSIiChRTdWJzY3JpcHRpb25SZXNwb25zZRIKCgJp",
            "ZBgBIAEoBCIgChJVblN1YnNjcmliZVJlcXVlc3QSCgoCaWQYASABKAQiPQoN",
            "UXVvdGF0aW9uRGF0YRINCgVpbmRleBgBIAEoBRINCgVwcmljZRgCIAEoARIO",
            "CgZhbW91bnQYAyABKAUimwUKEUJhc2ljSW5mb1Jlc3BvbnNlEhIKCnN0b2Nr",
            "X2NvZGUYASABKAkSEgoKc3RvY2tfbmFtZRgCIAEoCRIUCgxzdG9ja19tYXJr",
            "ZXQYAyABKAkSFwoPeWVzdGVyZGF5X2Nsb3NlGAQgASgBEhIKCnRvZGF5X29w",
            "ZW4YBSABKAESDgoGbGF0ZXN0GAYgASgBEkQKDXVwX2Rvd25fcHJpY2UYByAB",
            "KAsyKC5RdW90YXRpb24uQmFzaWNJbmZvUmVzcG9uc2UuVXBEb3duUHJpY2VI",
            "AIgBARJIChF0cmFkZV9saW1pdF9wcmljZRgOIAEoCzIoLlF1b3RhdGlvbi5C",
            "YXNpY0luZm9SZXNwb25zZS5VcERvd25QcmljZUgBiAEBEj0KCWJvbmRfaW5m",
            "bxgIIAEoCzIlLlF1b3RhdGlvbi5CYXNpY0luZm9SZXNwb25zZS5Cb25kSW5m",
            "b0gCiAEBEgwKBGdhaW4YCSABKAESFwoPZ2Fpbl9wZXJjZW50YWdlGAogASgB",
            "EioKCGJ1eV9saXN0GAsgAygLMhguUXVvdGF0aW9uLlF1b3RhdGlvbkRhdGES",
            "KwoJc2VsbF9saXN0GAwgAygLMhguUXVvdGF0aW9uLlF1b3RhdGlvbkRhdGES",
            "DAoEdGltZRgNIAEoCRISCgpsYXRlc3Rfc3RyGA8gASgJGjMKC1VwRG93blBy",
            "aWNlEhAKCGxpbWl0X3VwGAcgASgBEhIKCmxpbWl0X2Rvd24YCCABKAEaLwoI",
            "Qm9uZEluZm8SEQoJRnVsbFByaWNlGAEgASgBEhAKCEludGVyZXN0GAIgASgB",
            "QhAKDl91cF9kb3duX3ByaWNlQhQKEl90cmFkZV9saW1pdF9wcmljZUIMCgpf",
            "Ym9uZF9pbmZvIiAKDkxhdGVzdFJlc3BvbnNlEg4KBmxhdGVzdBgBIAEoASIz",
            "ChJLZXlib2FyZEVsZlJlcXVlc3QSDAoEY29kZRgBIAEoCRIPCgdtYXJrZXRz",
            "GAIgAygJIjoKC1NvcnRpbmdBcmdzEh8KBW9yZGVyGAEgASgOMhAuUXVvdGF0",
            "aW9uLk9yZGVyEgoKAmlkGAIgASgNIi0KCFBhZ2VBcmdzEhMKC3N0YXJ0X2lu",
            "ZGV4GAEgASgNEgwKBHNpemUYAiABKAUiVgoMU2VjdXJpdHlEYXRhEiAKCHNl",
            "Y3VyaXR5GAEgASgLMg4uQmFzZS5TZWN1cml0eRIkCgZmaWVsZHMYAiADKAsy",
            "FC5RdW90YXRpb24uRmllbGREYXRhIl4KF0ZpbHRlclNlY3VyaXRpZXNSZXF1",
            "ZXN0EiIKCnNlY3VyaXRpZXMYASADKAsyDi5CYXNlLlNlY3VyaXR5Eg4KBmJs",
            "b2NrcxgCIAMoBRIPCgdtYXJrZXRzGAMgAygJIj4KGEZpbHRlclNlY3VyaXRp",
            "ZXNSZXNwb25zZRIiCgpzZWN1cml0aWVzGAEgAygLMg4uQmFzZS5TZWN1cml0",
            "eSInChZGdXp6eVNlY3VyaXRpZXNSZXF1ZXN0Eg0KBWNvZGVzGAEgAygJIj0K",
            "F0Z1enp5U2VjdXJpdGllc1Jlc3BvbnNlEiIKCnNlY3VyaXRpZXMYASADKAsy",
            "Di5CYXNlLlNlY3VyaXR5ImAKE1NlY3VyaXR5VHlwZVJlcXVlc3QSHQoFc3Rv",
            "Y2sYASABKAsyDi5CYXNlLlNlY3VyaXR5EioKBmJsb2NrcxgCIAMoDjIaLlF1",
            "b3RhdGlvbi5TdG9ja0Jsb2NrVHlwZXMiZwoUU2VjdXJpdHlUeXBlUmVzcG9u",
            "c2USIAoIc2VjdXJpdHkYASABKAsyDi5CYXNlLlNlY3VyaXR5Ei0KCWhhdmVf",
            "dHlwZRgCIAMoDjIaLlF1b3RhdGlvbi5TdG9ja0Jsb2NrVHlwZXMiQAoSTWFy",
            "a2V0SW5mb1Jlc3BvbnNlEhMKC3ZvbHVtZV91bml0GAEgASgFEhUKDXByaWNl",
            "X2RlY2ltYWwYAiABKAUiQgoQQmFzaWNJbmZvUmVxdWVzdBIgCghzZWN1cml0",
            "eRgBIAEoCzIOLkJhc2UuU2VjdXJpdHkSDAoEZ2VhchgCIAEoBSJKChNNYXJr",
            "ZXRTdGF0dXNSZXF1ZXN0Eh0KBXN0b2NrGAEgAygLMg4uQmFzZS5TZWN1cml0",
            "eRIUCgxub3RpZmljYXRpb24YAiABKAgiQAoMUmVhbHRpbWVEYXRhEgwKBHRp",
            "bWUYASABKAkSIgoEbGlzdBgCIAMoCzIULlF1b3RhdGlvbi5GaWVsZERhdGEi",
            "WAoNUXVvdGF0aW9uTGlzdBIgCghzZWN1cml0eRgBIAEoCzIOLkJhc2UuU2Vj",
            "dXJpdHkSJQoEbGlzdBgCIAMoCzIXLlF1b3RhdGlvbi5SZWFsdGltZURhdGEi",
            "RAoQVHJlbmREYXRhUmVxdWVzdBIgCghzZWN1cml0eRgBIAEoCzIOLkJhc2Uu",
            "U2VjdXJpdHkSDgoGZmllbGRzGAIgAygNIjsKEVRyZW5kRGF0YVJlc3BvbnNl",
            "EiYKBGxpc3QYAiADKAsyGC5RdW90YXRpb24uUXVvdGF0aW9uTGlzdCKUAQoV",
            "VHJlbmRUaW1lTGluZVJlc3BvbnNlEhQKDGF1Y3Rpb25fdGltZRgBIAEoCRIQ",
            "CghkYXlsaWdodBgCIAEoBRIXCg9tYXJrZXRfdGltZXpvbmUYAyABKAUSEgoK",
            "bmV3X21pbnV0ZRgEIAEoBRISCgp0aW1lX2luZGV4GAUgASgJEhIKCnRyYWRl",
            "X2RhdGUYBiABKAkiqwEKEEtsaW5lRGF0YVJlcXVlc3QSIAoIc2VjdXJpdHkY",
            "ASABKAsyDi5CYXNlLlNlY3VyaXR5Ei4KDXJldmVyc2FsX3R5cGUYAiABKA4y",
            "Fy5RdW90YXRpb24uUmV2ZXJzYWxUeXBlEg4KBnBlcmlvZBgDIAEoBRIOCgZm",
            "aWVsZHMYBCADKA0SEAoIZW5kX3RpbWUYBSABKAkSEwoLa2xpbmVfY291bnQY",
            "BiABKAUiOwoRS2xpbmVEYXRhUmVzcG9uc2USJgoEbGlzdBgBIAMoCzIYLlF1",
            "b3RhdGlvbi5RdW90YXRpb25MaXN0IjwKD0NvbnRyYWN0UmVxdWVzdBIpCghw",
            "cm90b2NvbBgBIAEoDjIXLlF1b3RhdGlvbi5Qcm90b2NvbFR5cGUiVAoQQ29u",
            "dHJhY3RSZXNwb25zZRIpCghwcm90b2NvbBgBIAEoDjIXLlF1b3RhdGlvbi5Q",
            "cm90b2NvbFR5cGUSFQoNcmVzcG9uc2VfZGF0YRgCIAEoDCImCghHcnBjSW5m",
            "bxIMCgRob3N0GAEgASgJEgwKBHBvcnQYAiABKA0qvgEKC1JlcXVlc3RUeXBl",
            "EgsKB0ludmFsaWQQABIMCghSZWFsVGltZRABEgsKB0hpc3RvcnkQAhIPCgtL",
            "ZXlib2FyZEVMRhADEhMKD0Z1enp5U2VjdXJpdGllcxAEEhQKEEZpbHRlclNl",
            "Y3VyaXRpZXMQBRIOCgpNYXJrZXRJbmZvEAYSDQoJVHJlbmREYXRhEAcSDQoJ",
            "S2xpbmVEYXRhEAgSEQoNVHJlbmRUaW1lTGluZRAJEgoKBkNlZkFwaRAKKqAC",
            "Cg9TdG9ja0Jsb2NrVHlwZXMSCwoHTm90aGluZxAAEgwKCFNTRV9TVEFSEAES",
            "CwoHQ2hpTmV4dBACEhAKDE11dHVhbF9TSF9ISxADEhAKDE11dHVhbF9TWl9I",
            "SxAEEhAKDE11dHVhbF9IS19TSBAFEhAKDE11dHVhbF9IS19TWhAGEhAKDE11",
            "dHVhbF9IS19NTBAHEhQKEE11dHVhbF9IS19NTF9FVEYQCBIVChFSZXZlcnNl",
            "UmVwdXJjaGFzZRAJEhAKDE5hdGlvbmFsQm9uZBAKEhAKDExvY2FsR292Qm9u",
            "ZBALEhIKDkRpc2NvdW50ZWRCb25kEAwSEQoNQ29ycG9yYXRlQm9uZBANEhMK",
            "D0NvbnZlcnRpYmxlQm9uZBAOKhoKBU9yZGVyEgcKA0FzYxAAEggKBERlc2MQ",
            "ASohCgxQcm90b2NvbFR5cGUSBwoDQmFkEAASCAoER1JQQxABKkEKDFJldmVy",
            "c2FsVHlwZRIOCgpOb1JldmVyc2FsEAASDwoLUHJlUmV2ZXJzYWwQARIQCgxQ",
            "b3N0UmV2ZXJzYWwQAjLHCQoJUXVvdGF0aW9uEkUKCFJlYWx0aW1lEhouUXVv",
            "dGF0aW9uLlJlYWx0aW1lUmVxdWVzdBobLlF1b3RhdGlvbi5SZWFsdGltZVJl",
            "c3BvbnNlIgASSAoJVHJlbmREYXRhEhsuUXVvdGF0aW9uLlRyZW5kRGF0YVJl",
            "cXVlc3QaHC5RdW90YXRpb24uVHJlbmREYXRhUmVzcG9uc2UiABJDCg1UcmVu",
            "ZFRpbWVMaW5lEg4uQmFzZS5TZWN1cml0eRogLlF1b3RhdGlvbi5UcmVuZFRp",
            "bWVMaW5lUmVzcG9uc2UiABJICglLbGluZURhdGESGy5RdW90YXRpb24uS2xp",
            "bmVEYXRhUmVxdWVzdBocLlF1b3RhdGlvbi5LbGluZURhdGFSZXNwb25zZSIA",
            "EksKC0tleWJvYXJkRWxmEh0uUXVvdGF0aW9uLktleWJvYXJkRWxmUmVxdWVz",
            "dBobLlF1b3RhdGlvbi5TZWN1cml0eUZ1bGxMaXN0IgASSAoJQmFzaWNJbmZv",
            "EhsuUXVvdGF0aW9uLkJhc2ljSW5mb1JlcXVlc3QaHC5RdW90YXRpb24uQmFz",
            "aWNJbmZvUmVzcG9uc2UiABJRCgxTZWN1cml0eVR5cGUSHi5RdW90YXRpb24u",
            "U2VjdXJpdHlUeXBlUmVxdWVzdBofLlF1b3RhdGlvbi5TZWN1cml0eVR5cGVS",
            "ZXNwb25zZSIAEjUKBkxhdGVzdBIOLkJhc2UuU2VjdXJpdHkaGS5RdW90YXRp",
            "b24uTGF0ZXN0UmVzcG9uc2UiABJSCgxNYXJrZXRTdGF0dXMSHi5RdW90YXRp",
            "b24uTWFya2V0U3RhdHVzUmVxdWVzdBogLkJhc2UuRXhjaGFuZ2VTdGF0dXNO",
            "b3RpZmljYXRpb24iABJdChBGaWx0ZXJTZWN1cml0aWVzEiIuUXVvdGF0aW9u",
            "LkZpbHRlclNlY3VyaXRpZXNSZXF1ZXN0GiMuUXVvdGF0aW9uLkZpbHRlclNl",
            "Y3VyaXRpZXNSZXNwb25zZSIAEloKD0Z1enp5U2VjdXJpdGllcxIhLlF1b3Rh",
            "dGlvbi5GdXp6eVNlY3VyaXRpZXNSZXF1ZXN0GiIuUXVvdGF0aW9uLkZ1enp5",
            "U2VjdXJpdGllc1Jlc3BvbnNlIgASSgoJU3Vic2NyaWJlEhouUXVvdGF0aW9u",
            "LlJlYWx0aW1lUmVxdWVzdBofLlF1b3RhdGlvbi5TdWJzY3JpcHRpb25SZXNw",
            "b25zZSIAElAKDlN1YnNjcmliZUJhc2ljEhsuUXVvdGF0aW9uLkJhc2ljSW5m",
            "b1JlcXVlc3QaHy5RdW90YXRpb24uU3Vic2NyaXB0aW9uUmVzcG9uc2UiABJQ",
            "Cg5TdWJzY3JpYmVUcmVuZBIbLlF1b3RhdGlvbi5UcmVuZERhdGFSZXF1ZXN0",
            "Gh8uUXVvdGF0aW9uLlN1YnNjcmlwdGlvblJlc3BvbnNlIgASOwoLVW5zdWJz",
            "Y3JpYmUSHS5RdW90YXRpb24uVW5TdWJzY3JpYmVSZXF1ZXN0GgsuQmFzZS5F",
            "bXB0eSIAEj0KCk1hcmtldEluZm8SDi5CYXNlLlNlY3VyaXR5Gh0uUXVvdGF0",
            "aW9uLk1hcmtldEluZm9SZXNwb25zZSIAYgZwcm90bzM="));
      // FromGeneratedCode parses the bytes, resolves references against the dependency array, and
      // pairs the table entries by position. The five enum types match the declared enums, and
      // each message entry matches a declared message. Property-name arrays map to fields in the
      // same way, so QuotationNotifies' six names, from StockCode to Time, line up with its six
      // fields. Reordering any entry or name therefore binds the wrong type or accessor. The
      // fourth argument lists oneof names, for example ErrorMessage on QuotationResponse and
      // UpDownPrice, TradeLimitPrice and BondInfo on BasicInfoResponse. The last argument
      // registers nested messages: SecurityFull under SecurityFullList, and UpDownPrice and
      // BondInfo under BasicInfoResponse.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Base.BaseReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Quotation.RequestType), typeof(global::Quotation.StockBlockTypes), typeof(global::Quotation.Order), typeof(global::Quotation.ProtocolType), typeof(global::Quotation.ReversalType), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.QuotationNotifies), global::Quotation.QuotationNotifies.Parser, new[]{ "StockCode", "StockName", "CurrentPrice", "BuyList", "SellList", "Time" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.SecurityFullList), global::Quotation.SecurityFullList.Parser, new[]{ "List" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.SecurityFullList.Types.SecurityFull), global::Quotation.SecurityFullList.Types.SecurityFull.Parser, new[]{ "Security", "Name" }, null, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.QuotationRequest), global::Quotation.QuotationRequest.Parser, new[]{ "RequestType", "RequestData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.QuotationResponse), global::Quotation.QuotationResponse.Parser, new[]{ "ErrorMessage", "ResponseData" }, new[]{ "ErrorMessage" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.RealtimeRequest), global::Quotation.RealtimeRequest.Parser, new[]{ "Securities", "Fields" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.RealtimeResponse), global::Quotation.RealtimeResponse.Parser, new[]{ "List" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.FieldData), global::Quotation.FieldData.Parser, new[]{ "Id", "Value", "StrValue" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.SubscriptionResponse), global::Quotation.SubscriptionResponse.Parser, new[]{ "Id" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.UnSubscribeRequest), global::Quotation.UnSubscribeRequest.Parser, new[]{ "Id" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.QuotationData), global::Quotation.QuotationData.Parser, new[]{ "Index", "Price", "Amount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.BasicInfoResponse), global::Quotation.BasicInfoResponse.Parser, new[]{ "StockCode", "StockName", "StockMarket", "YesterdayClose", "TodayOpen", "Latest", "UpDownPrice", "TradeLimitPrice", "BondInfo", "Gain", "GainPercentage", "BuyList", "SellList", "Time", "LatestStr" }, new[]{ "UpDownPrice", "TradeLimitPrice", "BondInfo" }, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.BasicInfoResponse.Types.UpDownPrice), global::Quotation.BasicInfoResponse.Types.UpDownPrice.Parser, new[]{ "LimitUp", "LimitDown" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.BasicInfoResponse.Types.BondInfo), global::Quotation.BasicInfoResponse.Types.BondInfo.Parser, new[]{ "FullPrice", "Interest" }, null, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.LatestResponse), global::Quotation.LatestResponse.Parser, new[]{ "Latest" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.KeyboardElfRequest), global::Quotation.KeyboardElfRequest.Parser, new[]{ "Code", "Markets" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.SortingArgs), global::Quotation.SortingArgs.Parser, new[]{ "Order", "Id" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.PageArgs), global::Quotation.PageArgs.Parser, new[]{ "StartIndex", "Size" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.SecurityData), global::Quotation.SecurityData.Parser, new[]{ "Security", "Fields" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.FilterSecuritiesRequest), global::Quotation.FilterSecuritiesRequest.Parser, new[]{ "Securities", "Blocks", "Markets" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.FilterSecuritiesResponse), global::Quotation.FilterSecuritiesResponse.Parser, new[]{ "Securities" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.FuzzySecuritiesRequest), global::Quotation.FuzzySecuritiesRequest.Parser, new[]{ "Codes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.FuzzySecuritiesResponse), global::Quotation.FuzzySecuritiesResponse.Parser, new[]{ "Securities" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.SecurityTypeRequest), global::Quotation.SecurityTypeRequest.Parser, new[]{ "Stock", "Blocks" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.SecurityTypeResponse), global::Quotation.SecurityTypeResponse.Parser, new[]{ "Security", "HaveType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.MarketInfoResponse), global::Quotation.MarketInfoResponse.Parser, new[]{ "VolumeUnit", "PriceDecimal" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.BasicInfoRequest), global::Quotation.BasicInfoRequest.Parser, new[]{ "Security", "Gear" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.MarketStatusRequest), global::Quotation.MarketStatusRequest.Parser, new[]{ "Stock", "Notification" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.RealtimeData), global::Quotation.RealtimeData.Parser, new[]{ "Time", "List" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.QuotationList), global::Quotation.QuotationList.Parser, new[]{ "Security", "List" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.TrendDataRequest), global::Quotation.TrendDataRequest.Parser, new[]{ "Security", "Fields" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.TrendDataResponse), global::Quotation.TrendDataResponse.Parser, new[]{ "List" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.TrendTimeLineResponse), global::Quotation.TrendTimeLineResponse.Parser, new[]{ "AuctionTime", "Daylight", "MarketTimezone", "NewMinute", "TimeIndex", "TradeDate" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.KlineDataRequest), global::Quotation.KlineDataRequest.Parser, new[]{ "Security", "ReversalType", "Period", "Fields", "EndTime", "KlineCount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.KlineDataResponse), global::Quotation.KlineDataResponse.Parser, new[]{ "List" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.ContractRequest), global::Quotation.ContractRequest.Parser, new[]{ "Protocol" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.ContractResponse), global::Quotation.ContractResponse.Parser, new[]{ "Protocol", "ResponseData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quotation.GrpcInfo), global::Quotation.GrpcInfo.Parser, new[]{ "Host", "Port" }, null, null, null, null)
          }));
    }
    #endregion
  }
  #endregion Messages

}

#endregion Designer generated code
