/*
 * Holds a block-trade order request as a protobuf message: a nested base order, an operation kind,
 * a security kind, a contact name and phone, optional seat and agreement numbers, and a sync flag.
 * Callers fill the properties, then WriteTo serializes through InternalWriteTo, and CalculateSize
 * must predict exactly the bytes that method writes. Parsing runs the other way, through Parser or
 * MergeFrom(CodedInputStream) into InternalMergeFrom. Fields left at their default are skipped on
 * the wire, except the seat and agreement numbers, which use null to track whether they were set.
 * Tags the reader does not handle are kept in _unknownFields and written back out.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Normal {

  /// <summary>
  /// 【大宗交易】
  /// </summary>
  public sealed class BlockTradeOrderRequest : pb::IMessage<BlockTradeOrderRequest>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser whose factory builds an empty instance for each parse; Parser exposes it to
    /// callers that turn bytes into a message.
    /// </summary>
    private static readonly pb::MessageParser<BlockTradeOrderRequest> _parser = new pb::MessageParser<BlockTradeOrderRequest>(() => new BlockTradeOrderRequest());
    /// <summary>
    /// Holds fields read from the wire whose tags InternalMergeFrom has no case for. It stays null
    /// until one appears, and is then cloned, compared, hashed, sized and written along with the
    /// known fields.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<BlockTradeOrderRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Takes entry 6 of the message list in NormalReflection's descriptor. This index must match
      // where this message sits in that list, or reflection and JSON formatting would describe the
      // wrong type.
      get { return global::Normal.NormalReflection.Descriptor.MessageTypes[6]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BlockTradeOrderRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BlockTradeOrderRequest(BlockTradeOrderRequest other) : this() {
      // Copy constructor. The nested base order is duplicated through its own Clone, so the copy
      // does not hold the same instance. Enums, bools and immutable strings are assigned directly.
      // Presence of the seat and agreement numbers carries over, because null is copied as null.
      base_ = other.base_ != null ? other.base_.Clone() : null;
      operationType_ = other.operationType_;
      stockType_ = other.stockType_;
      contactName_ = other.contactName_;
      contactNumber_ = other.contactNumber_;
      seatNumber_ = other.seatNumber_;
      agreementNumber_ = other.agreementNumber_;
      synchronization_ = other.synchronization_;
      // Unknown fields are cloned as well, so a copy re-serializes to the same bytes as its
      // source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BlockTradeOrderRequest Clone() {
      return new BlockTradeOrderRequest(this);
    }

    /// <summary>Field number for the "base" field.</summary>
    public const int BaseFieldNumber = 1;
    /// <summary>
    /// Null means the base order is absent; in that case writing, sizing, hashing and merging all
    /// skip it, and the getter returns null.
    /// </summary>
    private global::Base.TradeOrderRequest base_;
    /// <summary>
    /// 基本属性(不包含程序化标识)
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Base.TradeOrderRequest Base {
      get { return base_; }
      set {
        base_ = value;
      }
    }

    /// <summary>Field number for the "operation_type" field.</summary>
    public const int OperationTypeFieldNumber = 2;
    /// <summary>
    /// Zero is Indicative, so an inquiry is the default operation and is never written to the wire;
    /// a reader that sees no tag 16 gets Indicative back.
    /// </summary>
    private global::Normal.BlockTradeOrderRequest.Types.OperationType operationType_ = 0;
    /// <summary>
    /// 操作类型
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Normal.BlockTradeOrderRequest.Types.OperationType OperationType {
      get { return operationType_; }
      set {
        operationType_ = value;
      }
    }

    /// <summary>Field number for the "stock_type" field.</summary>
    public const int StockTypeFieldNumber = 3;
    private global::Normal.StockType stockType_ = 0;
    /// <summary>
    /// 证券种类
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Normal.StockType StockType {
      get { return stockType_; }
      set {
        stockType_ = value;
      }
    }

    /// <summary>Field number for the "contact_name" field.</summary>
    public const int ContactNameFieldNumber = 4;
    /// <summary>
    /// Plain proto3 string: empty means unset, and the setter rejects null through CheckNotNull, so
    /// this field is never null.
    /// </summary>
    private string contactName_ = "";
    /// <summary>
    /// 联系人姓名
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ContactName {
      get { return contactName_; }
      set {
        contactName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "contact_number" field.</summary>
    public const int ContactNumberFieldNumber = 5;
    private string contactNumber_ = "";
    /// <summary>
    /// 联系电话
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ContactNumber {
      get { return contactNumber_; }
      set {
        contactNumber_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "seat_number" field.</summary>
    public const int SeatNumberFieldNumber = 6;
    /// <summary>
    /// Unlike the contact fields, this starts as null to record that no seat number was given.
    /// SeatNumber still reads as an empty string then, and only HasSeatNumber tells "absent" from
    /// "set to empty".
    /// </summary>
    private string seatNumber_;
    /// <summary>
    /// 客户席位号
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string SeatNumber {
      get { return seatNumber_ ?? ""; }
      set {
        seatNumber_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "seat_number" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasSeatNumber {
      get { return seatNumber_ != null; }
    }
    /// <summary>Clears the value of the "seat_number" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearSeatNumber() {
      // Resetting to null rather than to an empty string takes the field out of the output;
      // assigning "" would still write tag 50 with a zero length.
      seatNumber_ = null;
    }

    /// <summary>Field number for the "agreement_number" field.</summary>
    public const int AgreementNumberFieldNumber = 7;
    /// <summary>
    /// Uses the same presence scheme as the seat number: null means absent, and the getter maps it
    /// to an empty string.
    /// </summary>
    private string agreementNumber_;
    /// <summary>
    /// 协议编号
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string AgreementNumber {
      get { return agreementNumber_ ?? ""; }
      set {
        agreementNumber_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "agreement_number" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasAgreementNumber {
      get { return agreementNumber_ != null; }
    }
    /// <summary>Clears the value of the "agreement_number" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearAgreementNumber() {
      agreementNumber_ = null;
    }

    /// <summary>Field number for the "synchronization" field.</summary>
    public const int SynchronizationFieldNumber = 8;
    /// <summary>
    /// The default false is not written, so on the wire false and absent look the same.
    /// </summary>
    private bool synchronization_;
    /// <summary>
    /// 收券方是否进行证券同步
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Synchronization {
      get { return synchronization_; }
      set {
        synchronization_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as BlockTradeOrderRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(BlockTradeOrderRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Base is compared with object.Equals, so two absent base orders match, and a present one is
      // checked by its own Equals.
      if (!object.Equals(Base, other.Base)) return false;
      if (OperationType != other.OperationType) return false;
      if (StockType != other.StockType) return false;
      if (ContactName != other.ContactName) return false;
      if (ContactNumber != other.ContactNumber) return false;
      if (SeatNumber != other.SeatNumber) return false;
      if (AgreementNumber != other.AgreementNumber) return false;
      if (Synchronization != other.Synchronization) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each field that differs from its default. A message
      // with every field at its default and no unknown fields therefore hashes to 1.
      int hash = 1;
      if (base_ != null) hash ^= Base.GetHashCode();
      if (OperationType != 0) hash ^= OperationType.GetHashCode();
      if (StockType != 0) hash ^= StockType.GetHashCode();
      if (ContactName.Length != 0) hash ^= ContactName.GetHashCode();
      if (ContactNumber.Length != 0) hash ^= ContactNumber.GetHashCode();
      if (HasSeatNumber) hash ^= SeatNumber.GetHashCode();
      if (HasAgreementNumber) hash ^= AgreementNumber.GetHashCode();
      if (Synchronization != false) hash ^= Synchronization.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands off to InternalWriteTo through the buffer-based path that IBufferMessage enables.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each tag byte is the field number shifted left three bits plus the wire type. For example,
      // 10 is field 1 length-delimited, 16 is field 2 varint, 34 is field 4 length-delimited and
      // 64 is field 8 varint. Fields go out in field-number order, and only when set.
      if (base_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Base);
      }
      if (OperationType != 0) {
        output.WriteRawTag(16);
        output.WriteEnum((int) OperationType);
      }
      if (StockType != 0) {
        output.WriteRawTag(24);
        output.WriteEnum((int) StockType);
      }
      if (ContactName.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(ContactName);
      }
      if (ContactNumber.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(ContactNumber);
      }
      // Presence, not length, decides here, so an explicitly set empty seat number is still
      // written as tag 50 followed by a zero length.
      if (HasSeatNumber) {
        output.WriteRawTag(50);
        output.WriteString(SeatNumber);
      }
      if (HasAgreementNumber) {
        output.WriteRawTag(58);
        output.WriteString(AgreementNumber);
      }
      if (Synchronization != false) {
        output.WriteRawTag(64);
        output.WriteBool(Synchronization);
      }
      // Unknown fields go last, so data this type does not recognise survives a parse and
      // re-serialize.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must count exactly the bytes InternalWriteTo writes, under the same conditions. Each known
      // field costs one tag byte, because every field number is below 16 and fits a single-byte
      // tag.
      int size = 0;
      if (base_ != null) {
        // ComputeMessageSize counts the nested message's length prefix as well as its body.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Base);
      }
      if (OperationType != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) OperationType);
      }
      if (StockType != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) StockType);
      }
      if (ContactName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ContactName);
      }
      if (ContactNumber.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ContactNumber);
      }
      if (HasSeatNumber) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SeatNumber);
      }
      if (HasAgreementNumber) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(AgreementNumber);
      }
      if (Synchronization != false) {
        // A set bool costs one tag byte plus one varint byte for true.
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(BlockTradeOrderRequest other) {
      // A null source is ignored rather than rejected.
      if (other == null) {
        return;
      }
      // The nested base order is merged field by field, into the existing one or into a fresh
      // instance when this message has none, instead of being replaced.
      if (other.base_ != null) {
        if (base_ == null) {
          Base = new global::Base.TradeOrderRequest();
        }
        Base.MergeFrom(other.Base);
      }
      // Scalars overwrite only when the source holds a non-default value, so merging can never
      // reset a field here to zero, empty or false. For example, merging a source whose
      // OperationType is Indicative leaves a current Pricing in place.
      if (other.OperationType != 0) {
        OperationType = other.OperationType;
      }
      if (other.StockType != 0) {
        StockType = other.StockType;
      }
      if (other.ContactName.Length != 0) {
        ContactName = other.ContactName;
      }
      if (other.ContactNumber.Length != 0) {
        ContactNumber = other.ContactNumber;
      }
      // Seat and agreement numbers are copied whenever the source has them set, even when the
      // value is empty.
      if (other.HasSeatNumber) {
        SeatNumber = other.SeatNumber;
      }
      if (other.HasAgreementNumber) {
        AgreementNumber = other.AgreementNumber;
      }
      if (other.Synchronization != false) {
        Synchronization = other.Synchronization;
      }
      // Unknown fields from both messages are combined.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Hands off to InternalMergeFrom; reading into a populated instance layers the values read
      // over the current ones.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag without a case is stored in _unknownFields rather than dropped, including a
            // known field number that arrives with an unexpected wire type.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (base_ == null) {
              // A repeated occurrence of field 1 merges into the base order already read instead
              // of replacing it.
              Base = new global::Base.TradeOrderRequest();
            }
            input.ReadMessage(Base);
            break;
          }
          case 16: {
            // The cast keeps enum numbers that match no declared member as raw values, since a C#
            // enum can hold any int.
            OperationType = (global::Normal.BlockTradeOrderRequest.Types.OperationType) input.ReadEnum();
            break;
          }
          case 24: {
            StockType = (global::Normal.StockType) input.ReadEnum();
            break;
          }
          case 34: {
            // A later occurrence of a scalar field overwrites an earlier one, so the last value in
            // the stream wins.
            ContactName = input.ReadString();
            break;
          }
          case 42: {
            ContactNumber = input.ReadString();
            break;
          }
          case 50: {
            SeatNumber = input.ReadString();
            break;
          }
          case 58: {
            AgreementNumber = input.ReadString();
            break;
          }
          case 64: {
            Synchronization = input.ReadBool();
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the BlockTradeOrderRequest message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static class Types {
      /// <summary>
      /// 操作类型
      /// </summary>
      public enum OperationType {
        /// <summary>
        /// 询价
        /// </summary>
        [pbr::OriginalName("Indicative")] Indicative = 0,
        /// <summary>
        /// 定价
        /// </summary>
        [pbr::OriginalName("Pricing")] Pricing = 1,
        /// <summary>
        /// 成交确认
        /// </summary>
        [pbr::OriginalName("ExecutionConfirmation")] ExecutionConfirmation = 2,
        /// <summary>
        /// 盘后定价
        /// </summary>
        [pbr::OriginalName("AfterHoursPricing")] AfterHoursPricing = 3,
      }

    }
    #endregion

  }
}

#endregion Designer generated code
