/*
 * Defines two protobuf messages for certificate requests, plus the registry that describes them.
 * CryptoReflection builds one file descriptor when the class is first used, and each message's
 * Descriptor property reads its own entry from it by position. CertificateQueryRequest carries
 * only a list of Base.ServerEndpoint values. CertificateManageRequest adds a ManageType option, an
 * account type, account and password strings, a certificate password that tracks whether it was
 * set, and Txmm. Both messages write through WriteTo to InternalWriteTo and parse through Parser
 * or MergeFrom to InternalMergeFrom; default values are left off the wire and field numbers the
 * code does not know are kept in _unknownFields.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace Crypto {

  /// <summary>
  /// Static holder for the file descriptor that both message types use for reflection, JSON
  /// formatting and their Descriptor properties.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static class CryptoReflection {
    #region Descriptor
    /// <summary>
    /// Assigned exactly once, by the static constructor, and read afterwards through Descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// The runtime runs this once, before the first access to the class. It needs
    /// Base.BaseReflection.Descriptor as a dependency because the endpoint and account type fields
    /// refer to types declared there.
    /// </summary>
    static CryptoReflection() {
      // The serialized descriptor is stored as base64 text split into concatenated pieces; it is
      // decoded to bytes here and parsed below.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgxjcnlwdG8ucHJvdG8SBkNyeXB0bxoKYmFzZS5wcm90byJBChdDZXJ0aWZp",
            "Y2F0ZVF1ZXJ5UmVxdWVzdBImCghlbmRwb2ludBgBIAMoCzIULkJhc2UuU2Vy",
            "dmVyRW5kcG9pbnQi5gIKGENlcnRpZmljYXRlTWFuYWdlUmVxdWVzdBImCghl",
            "bmRwb2ludBgBIAMoCzIULkJhc2UuU2VydmVyRW5kcG9pbnQSOwoGb3B0aW9u",
            "GAIgASgOMisuQ3J5cHRvLkNlcnRpZmljYXRlTWFuYWdlUmVxdWVzdC5NYW5h",
            "Z2VUeXBlEicKDGFjY291bnRfdHlwZRgDIAEoDjIRLkJhc2UuQWNjb3VudFR5",
            "cGUSDwoHYWNjb3VudBgEIAEoCRIQCghwYXNzd29yZBgFIAEoCRIhChRjZXJ0",
            "aWZpY2F0ZV9wYXNzd29yZBgGIAEoCUgAiAEBEgwKBHR4bW0YByABKAkiTwoK",
            "TWFuYWdlVHlwZRILCgdJTlZBTElEEAASCQoFQXBwbHkQARIKCgZEZWxldGUQ",
            "AhIKCgZVcGRhdGUQAxIRCg1SZXNldFBhc3N3b3JkEARCFwoVX2NlcnRpZmlj",
            "YXRlX3Bhc3N3b3JkIowCChVDZXJ0aWZpY2F0ZXNJbmZvUmVwbHkSQwoMY2Vy",
            "dGlmaWNhdGVzGAEgAygLMi0uQ3J5cHRvLkNlcnRpZmljYXRlc0luZm9SZXBs",
            "eS5DZXJ0aWZpY2F0ZUluZm8arQEKD0NlcnRpZmljYXRlSW5mbxIPCgdhY2Nv",
            "dW50GAEgASgJEg4KBm51bWJlchgCIAEoCRIUCgxyZXF1ZXN0X3RpbWUYAyAB",
            "KAkSEwoLZXhwaXJ5X3RpbWUYBCABKAkSEwoLZGV2aWNlX25hbWUYBSABKAkS",
            "EAoIdXNlX3RpbWUYBiABKAkSJwoMYWNjb3VudF90eXBlGAcgASgOMhEuQmFz",
            "ZS5BY2NvdW50VHlwZTK3AQoGQ3J5cHRvElUKEVF1ZXJ5Q2VydGlmaWNhdGVz",
            "Eh8uQ3J5cHRvLkNlcnRpZmljYXRlUXVlcnlSZXF1ZXN0Gh0uQ3J5cHRvLkNl",
            "cnRpZmljYXRlc0luZm9SZXBseSIAElYKEUNlcnRpZmljYXRlTWFuYWdlEiAu",
            "Q3J5cHRvLkNlcnRpZmljYXRlTWFuYWdlUmVxdWVzdBodLkNyeXB0by5DZXJ0",
            "aWZpY2F0ZXNJbmZvUmVwbHkiAGIGcHJvdG8z"));
      // Links the decoded descriptor to its dependency and to the CLR types. The order of the type
      // entries must match the order of messages in the descriptor, because the Descriptor
      // properties look messages up as MessageTypes[0] and MessageTypes[1]. Each name list must
      // match the message's properties, and the extra "CertificatePassword" list records the
      // presence group for that optional field.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Base.BaseReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Crypto.CertificateQueryRequest), global::Crypto.CertificateQueryRequest.Parser, new[]{ "Endpoint" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Crypto.CertificateManageRequest), global::Crypto.CertificateManageRequest.Parser, new[]{ "Endpoint", "Option", "AccountType", "Account", "Password", "CertificatePassword", "Txmm" }, new[]{ "CertificatePassword" }, new[]{ typeof(global::Crypto.CertificateManageRequest.Types.ManageType) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Crypto.CertificatesInfoReply), global::Crypto.CertificatesInfoReply.Parser, new[]{ "Certificates" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Crypto.CertificatesInfoReply.Types.CertificateInfo), global::Crypto.CertificatesInfoReply.Types.CertificateInfo.Parser, new[]{ "Account", "Number", "RequestTime", "ExpiryTime", "DeviceName", "UseTime", "AccountType" }, null, null, null, null)})
          }));
    }
    #endregion

  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public sealed partial class CertificateQueryRequest : pb::IMessage<CertificateQueryRequest>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser whose factory makes a fresh empty message for each parse, so parsing never
    /// changes an existing instance.
    /// </summary>
    private static readonly pb::MessageParser<CertificateQueryRequest> _parser = new pb::MessageParser<CertificateQueryRequest>(() => new CertificateQueryRequest());
    /// <summary>
    /// Stays null until a tag with no matching case is read. While it is null, writing, sizing and
    /// hashing skip it.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<CertificateQueryRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 is correct only while this message stays first in the descriptor's message list.
      get { return global::Crypto.CryptoReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// Starts with an empty endpoint list and no unknown fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public CertificateQueryRequest() {
      // Partial hook; if no other part of the class implements OnConstruction, the language
      // removes this call.
      OnConstruction();
    }

    partial void OnConstruction();

    /// <summary>
    /// Copy constructor used by Clone; the new message ends up with its own endpoint list.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public CertificateQueryRequest(CertificateQueryRequest other) : this() {
      // Replaces the empty list made by the field initializer. Assigning the readonly field here
      // is allowed because this is a constructor.
      endpoint_ = other.endpoint_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public CertificateQueryRequest Clone() {
      // Produces an independent copy, so later changes to the clone's endpoint list do not reach
      // this message.
      return new CertificateQueryRequest(this);
    }

    /// <summary>Field number for the "endpoint" field.</summary>
    public const int EndpointFieldNumber = 1;
    /// <summary>
    /// Wire tag 10 is field 1 shifted left by three bits, OR length-delimited wire type 2: (1
    /// &lt;&lt; 3) | 2 = 10. Each endpoint is encoded as its own nested message after that tag.
    /// </summary>
    private static readonly pb::FieldCodec<global::Base.ServerEndpoint> _repeated_endpoint_codec
        = pb::FieldCodec.ForMessage(10, global::Base.ServerEndpoint.Parser);
    /// <summary>
    /// Read-only reference with no setter: callers add to, remove from or clear this list, but
    /// cannot swap it for another list.
    /// </summary>
    private readonly pbc::RepeatedField<global::Base.ServerEndpoint> endpoint_ = new pbc::RepeatedField<global::Base.ServerEndpoint>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<global::Base.ServerEndpoint> Endpoint {
      // Returns the live list, so changes made through it go straight into the message that will
      // be written.
      get { return endpoint_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      // A null or an object of another type becomes null through the as cast, so the typed
      // overload returns false.
      return Equals(other as CertificateQueryRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(CertificateQueryRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Endpoint lists are equal only with the same count and pairwise-equal endpoints in the same
      // order.
      if(!endpoint_.Equals(other.endpoint_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and combines with XOR; the unknown fields count only when at least one was
      // read.
      int hash = 1;
      hash ^= endpoint_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      // Renders the message as JSON text for logs and debugging; this text is not the binary wire
      // format.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage sends the work to InternalWriteTo below, which does the actual encoding.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Writes one tag 10 plus one length-prefixed endpoint for each entry; an empty list writes
      // nothing at all.
      endpoint_.WriteTo(ref output, _repeated_endpoint_codec);
      if (_unknownFields != null) {
        // Unknown fields are written back after the known ones, so data the code does not
        // recognise survives a parse and write cycle.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Must count exactly what InternalWriteTo emits, because writers use this number to set
      // length prefixes for nested messages.
      int size = 0;
      size += endpoint_.CalculateSize(_repeated_endpoint_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(CertificateQueryRequest other) {
      // Merging a null message changes nothing.
      if (other == null) {
        return;
      }
      // Appends the other message's endpoints after the existing ones and never replaces them.
      // Merging a message into itself doubles the list, and duplicate endpoints are kept.
      endpoint_.Add(other.endpoint_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage sends the work to InternalMergeFrom below, which reads fields into this
      // instance.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the enclosing message, which ends the
      // loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          // Any tag other than 10 is stored whole in _unknownFields rather than thrown away.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // Each tag 10 adds one endpoint. Parsing into a message that already holds endpoints
          // appends to them, which matches the list merge behaviour above.
          case 10: {
            endpoint_.AddEntriesFrom(ref input, _repeated_endpoint_codec);
            break;
          }
        }
      }
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public sealed partial class CertificateManageRequest : pb::IMessage<CertificateManageRequest>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Same parser pattern as the query request: a new empty CertificateManageRequest for every
    /// parse.
    /// </summary>
    private static readonly pb::MessageParser<CertificateManageRequest> _parser = new pb::MessageParser<CertificateManageRequest>(() => new CertificateManageRequest());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<CertificateManageRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Second message in the descriptor, so index 1; the index must move with any reordering of
      // messages.
      get { return global::Crypto.CryptoReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public CertificateManageRequest() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public CertificateManageRequest(CertificateManageRequest other) : this() {
      // Gives the copy its own endpoint list; the enums and strings below are plain assignments,
      // which is safe to share because C# strings cannot change.
      endpoint_ = other.endpoint_.Clone();
      option_ = other.option_;
      accountType_ = other.accountType_;
      account_ = other.account_;
      password_ = other.password_;
      // Copies the backing field rather than the property, so an unset certificate password stays
      // null (unset) in the copy and does not become "".
      certificatePassword_ = other.certificatePassword_;
      txmm_ = other.txmm_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public CertificateManageRequest Clone() {
      // Same deep-copy behaviour as the query request's Clone, plus the scalar and string fields.
      return new CertificateManageRequest(this);
    }

    /// <summary>Field number for the "endpoint" field.</summary>
    public const int EndpointFieldNumber = 1;
    /// <summary>
    /// Same tag 10 encoding as in the query request: field 1, length-delimited, one nested
    /// ServerEndpoint per entry.
    /// </summary>
    private static readonly pb::FieldCodec<global::Base.ServerEndpoint> _repeated_endpoint_codec
        = pb::FieldCodec.ForMessage(10, global::Base.ServerEndpoint.Parser);
    private readonly pbc::RepeatedField<global::Base.ServerEndpoint> endpoint_ = new pbc::RepeatedField<global::Base.ServerEndpoint>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<global::Base.ServerEndpoint> Endpoint {
      get { return endpoint_; }
    }

    /// <summary>Field number for the "option" field.</summary>
    public const int OptionFieldNumber = 2;
    /// <summary>
    /// Starts as Invalid (0), the proto3 default. Because of that, a request whose Option is never
    /// set carries no option on the wire.
    /// </summary>
    private global::Crypto.CertificateManageRequest.Types.ManageType option_ = global::Crypto.CertificateManageRequest.Types.ManageType.Invalid;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Crypto.CertificateManageRequest.Types.ManageType Option {
      get { return option_; }
      set {
        // No range check: any int cast to ManageType is stored and later written as that number.
        option_ = value;
      }
    }

    /// <summary>Field number for the "account_type" field.</summary>
    public const int AccountTypeFieldNumber = 3;
    /// <summary>
    /// Starts as Base.AccountType.Invalid; like Option, this value is left out when the message is
    /// written.
    /// </summary>
    private global::Base.AccountType accountType_ = global::Base.AccountType.Invalid;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Base.AccountType AccountType {
      get { return accountType_; }
      set {
        accountType_ = value;
      }
    }

    /// <summary>Field number for the "account" field.</summary>
    public const int AccountFieldNumber = 4;
    /// <summary>
    /// Empty string means "not set" for this plain proto3 string; an empty account is never
    /// written.
    /// </summary>
    private string account_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string Account {
      get { return account_; }
      set {
        // ProtoPreconditions.CheckNotNull throws ArgumentNullException for null, so the field is
        // never null and Length checks elsewhere cannot fail.
        account_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "password" field.</summary>
    public const int PasswordFieldNumber = 5;
    /// <summary>
    /// Same rules as account_: empty by default, never null, and left off the wire while empty.
    /// </summary>
    private string password_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string Password {
      get { return password_; }
      set {
        password_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "certificate_password" field.</summary>
    public const int CertificatePasswordFieldNumber = 6;
    /// <summary>
    /// No initializer on purpose: null is the unset state, which lets HasCertificatePassword tell
    /// "never set" apart from "set to empty".
    /// </summary>
    private string certificatePassword_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string CertificatePassword {
      // Reads never return null: an unset field reads as "". Use HasCertificatePassword to tell
      // whether a value was supplied.
      get { return certificatePassword_ ?? ""; }
      set {
        // Any non-null value, including "", marks the field as present, and it will then be
        // written.
        certificatePassword_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "certificate_password" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool HasCertificatePassword {
      // True after any assignment or any parsed tag 50, even when the value is empty.
      get { return certificatePassword_ != null; }
    }
    /// <summary>Clears the value of the "certificate_password" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void ClearCertificatePassword() {
      // Returns the field to null, so it is no longer written, hashed or merged until it is set
      // again.
      certificatePassword_ = null;
    }

    /// <summary>Field number for the "txmm" field.</summary>
    public const int TxmmFieldNumber = 7;
    /// <summary>
    /// Plain proto3 string like account_: empty means absent and is not written.
    /// </summary>
    private string txmm_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string Txmm {
      get { return txmm_; }
      set {
        // Same non-null rule as the other string setters.
        txmm_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CertificateManageRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(CertificateManageRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!endpoint_.Equals(other.endpoint_)) return false;
      // Enums compare by their numeric value, so values the code does not know also compare
      // exactly.
      if (Option != other.Option) return false;
      if (AccountType != other.AccountType) return false;
      if (Account != other.Account) return false;
      if (Password != other.Password) return false;
      // Compares through the getters, so both sides are read as strings and a null backing field
      // reads as "".
      if (CertificatePassword != other.CertificatePassword) return false;
      if (Txmm != other.Txmm) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= endpoint_.GetHashCode();
      // Default values are left out of the hash, which matches their being left out of the
      // encoding.
      if (Option != global::Crypto.CertificateManageRequest.Types.ManageType.Invalid) hash ^= Option.GetHashCode();
      if (AccountType != global::Base.AccountType.Invalid) hash ^= AccountType.GetHashCode();
      if (Account.Length != 0) hash ^= Account.GetHashCode();
      if (Password.Length != 0) hash ^= Password.GetHashCode();
      // Uses the presence flag rather than Length, so an explicit empty certificate password still
      // affects the hash.
      if (HasCertificatePassword) hash ^= CertificatePassword.GetHashCode();
      if (Txmm.Length != 0) hash ^= Txmm.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      endpoint_.WriteTo(ref output, _repeated_endpoint_codec);
      // Tag 16 is field 2 with varint wire type 0: (2 << 3) | 0 = 16. For example Option = Delete
      // writes the two bytes 16 and 2.
      if (Option != global::Crypto.CertificateManageRequest.Types.ManageType.Invalid) {
        output.WriteRawTag(16);
        output.WriteEnum((int) Option);
      }
      // Tag 24 is (3 << 3) | 0, a varint enum; an Invalid account type writes nothing.
      if (AccountType != global::Base.AccountType.Invalid) {
        output.WriteRawTag(24);
        output.WriteEnum((int) AccountType);
      }
      // Tag 34 is (4 << 3) | 2, a length-delimited string. For example Account "abc" writes 34, 3,
      // and then the three bytes of the string.
      if (Account.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Account);
      }
      // Tag 42 is (5 << 3) | 2; an empty password is left off the wire.
      if (Password.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(Password);
      }
      // Tag 50 is (6 << 3) | 2. This test uses presence, not length, so an explicitly empty
      // certificate password is still written as the two bytes 50 and 0.
      if (HasCertificatePassword) {
        output.WriteRawTag(50);
        output.WriteString(CertificatePassword);
      }
      // Tag 58 is (7 << 3) | 2; an empty Txmm is left out.
      if (Txmm.Length != 0) {
        output.WriteRawTag(58);
        output.WriteString(Txmm);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Each leading 1 counts the tag byte: all tags here are below 128, so each fits in one
      // varint byte.
      int size = 0;
      size += endpoint_.CalculateSize(_repeated_endpoint_codec);
      if (Option != global::Crypto.CertificateManageRequest.Types.ManageType.Invalid) {
        // For example Option = Update (3) costs 1 tag byte plus 1 varint byte, which is 2.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Option);
      }
      if (AccountType != global::Base.AccountType.Invalid) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) AccountType);
      }
      if (Account.Length != 0) {
        // ComputeStringSize counts the length prefix plus the UTF-8 bytes. For "abc" that is 1 + 3
        // = 4, so the field adds 5 bytes in total.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Account);
      }
      if (Password.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Password);
      }
      if (HasCertificatePassword) {
        // For an explicitly empty certificate password this adds 1 + 1 = 2, which matches the two
        // bytes InternalWriteTo emits.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(CertificatePassword);
      }
      if (Txmm.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Txmm);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(CertificateManageRequest other) {
      // Merging a null message changes nothing.
      if (other == null) {
        return;
      }
      // Endpoints are appended, while the single-value fields below are replaced only when the
      // other message holds a value other than the default.
      endpoint_.Add(other.endpoint_);
      // Because Invalid is skipped, a merge can never reset Option back to Invalid. To reset it,
      // assign the property directly.
      if (other.Option != global::Crypto.CertificateManageRequest.Types.ManageType.Invalid) {
        Option = other.Option;
      }
      if (other.AccountType != global::Base.AccountType.Invalid) {
        AccountType = other.AccountType;
      }
      // An empty Account in the other message leaves this account unchanged rather than clearing
      // it.
      if (other.Account.Length != 0) {
        Account = other.Account;
      }
      if (other.Password.Length != 0) {
        Password = other.Password;
      }
      // Presence-based: an explicitly empty certificate password in the other message does replace
      // this one and marks it present.
      if (other.HasCertificatePassword) {
        CertificatePassword = other.CertificatePassword;
      }
      if (other.Txmm.Length != 0) {
        Txmm = other.Txmm;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // Reads tags until ReadTag returns 0. A field that appears more than once keeps its last
      // value, except endpoints, which add up.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          // Tags with no case, including a known field number sent with an unexpected wire type,
          // are stored as unknown fields.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            endpoint_.AddEntriesFrom(ref input, _repeated_endpoint_codec);
            break;
          }
          case 16: {
            // The cast keeps numbers that ManageType does not name. A value such as 9 is stored
            // and written back as 9.
            option_ = (global::Crypto.CertificateManageRequest.Types.ManageType) input.ReadEnum();
            break;
          }
          case 24: {
            accountType_ = (global::Base.AccountType) input.ReadEnum();
            break;
          }
          case 34: {
            // Goes through the setter; ReadString gives a string rather than null, so the not-null
            // check passes.
            Account = input.ReadString();
            break;
          }
          case 42: {
            Password = input.ReadString();
            break;
          }
          case 50: {
            // Reading tag 50 sets presence even when the encoded string is empty, which mirrors
            // the write side.
            CertificatePassword = input.ReadString();
            break;
          }
          case 58: {
            Txmm = input.ReadString();
            break;
          }
        }
      }
    }
    #region Nested types
    /// <summary>Container for nested types declared in the CertificateManageRequest message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static class Types {
      /// <summary>
      /// Invalid = 0 is the default and is never sent. The other values select the operation: Apply
      /// = 1, Delete = 2, Update = 3, ResetPassword = 4.
      /// </summary>
      public enum ManageType {
        [pbr::OriginalName("INVALID")] Invalid = 0,
        [pbr::OriginalName("Apply")] Apply = 1,
        [pbr::OriginalName("Delete")] Delete = 2,
        [pbr::OriginalName("Update")] Update = 3,
        [pbr::OriginalName("ResetPassword")] ResetPassword = 4,
      }

    }
    #endregion
  }

  #endregion

}

#endregion Designer generated code
