/*
 * Holds a bond pledge repurchase order request as a protobuf message: a nested base order, a repo
 * direction, a holding period and a repurchase rate as an int. The properties feed WriteTo, which
 * serializes through InternalWriteTo in field-number order, and CalculateSize must predict the
 * same byte count. Parser and MergeFrom(CodedInputStream) read bytes back through
 * InternalMergeFrom. Every scalar follows proto3 defaults, so zero values are neither written nor
 * able to overwrite on merge. Unrecognised tags are kept in _unknownFields and emitted again on
 * write.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Normal {

  /// <summary>
  /// 【债券质押式回购】
  /// </summary>
  public sealed class BondRepurchaseOrderRequest : pb::IMessage<BondRepurchaseOrderRequest>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser that builds an empty instance for each parse; Parser exposes it.
    /// </summary>
    private static readonly pb::MessageParser<BondRepurchaseOrderRequest> _parser = new pb::MessageParser<BondRepurchaseOrderRequest>(() => new BondRepurchaseOrderRequest());
    /// <summary>
    /// Collects tags InternalMergeFrom has no case for. It stays null until one appears, and it is
    /// cloned, compared, hashed, sized and written with the known fields.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<BondRepurchaseOrderRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Takes entry 7 of NormalReflection's message list; the index must line up with this type's
      // position there.
      get { return global::Normal.NormalReflection.Descriptor.MessageTypes[7]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BondRepurchaseOrderRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BondRepurchaseOrderRequest(BondRepurchaseOrderRequest other) : this() {
      // The base order is duplicated through its own Clone, so the copy holds a separate instance;
      // the enum and the two ints are plain value copies.
      base_ = other.base_ != null ? other.base_.Clone() : null;
      direction_ = other.direction_;
      holdingPeriod_ = other.holdingPeriod_;
      repurchasePrice_ = other.repurchasePrice_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BondRepurchaseOrderRequest Clone() {
      return new BondRepurchaseOrderRequest(this);
    }

    /// <summary>Field number for the "base" field.</summary>
    public const int BaseFieldNumber = 1;
    /// <summary>
    /// Null means no base order; writing, sizing, hashing and merging all skip it in that case.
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

    /// <summary>Field number for the "direction" field.</summary>
    public const int DirectionFieldNumber = 2;
    /// <summary>
    /// A direction whose number is 0 counts as unset and is left off the wire.
    /// </summary>
    private global::Normal.BondRepurchaseDirection direction_ = 0;
    /// <summary>
    /// 正逆回购方向
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Normal.BondRepurchaseDirection Direction {
      get { return direction_; }
      set {
        direction_ = value;
      }
    }

    /// <summary>Field number for the "holding_period" field.</summary>
    public const int HoldingPeriodFieldNumber = 3;
    /// <summary>
    /// Counted in days as entered for the order, not the term of a particular repo product. A value
    /// of 0 is treated as absent and omitted.
    /// </summary>
    private int holdingPeriod_;
    /// <summary>
    /// 持有期限(人为回购的天数，非具体某品种的实际回购天数)
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int HoldingPeriod {
      get { return holdingPeriod_; }
      set {
        holdingPeriod_ = value;
      }
    }

    /// <summary>Field number for the "repurchase_price" field.</summary>
    public const int RepurchasePriceFieldNumber = 4;
    /// <summary>
    /// The rate is carried as a plain int32 varint; a value of 0 is neither written nor merged.
    /// </summary>
    private int repurchasePrice_;
    /// <summary>
    /// 回购利率
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int RepurchasePrice {
      get { return repurchasePrice_; }
      set {
        repurchasePrice_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as BondRepurchaseOrderRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(BondRepurchaseOrderRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals lets two absent base orders match, while a present one is compared by its
      // own Equals.
      if (!object.Equals(Base, other.Base)) return false;
      if (Direction != other.Direction) return false;
      if (HoldingPeriod != other.HoldingPeriod) return false;
      if (RepurchasePrice != other.RepurchasePrice) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // XORs each non-default field's hash into a start value of 1, so an all-default message with
      // no unknown fields hashes to 1.
      int hash = 1;
      if (base_ != null) hash ^= Base.GetHashCode();
      if (Direction != 0) hash ^= Direction.GetHashCode();
      if (HoldingPeriod != 0) hash ^= HoldingPeriod.GetHashCode();
      if (RepurchasePrice != 0) hash ^= RepurchasePrice.GetHashCode();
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
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Tags combine the field number shifted left three bits with the wire type: 10 is field 1
      // length-delimited, and 16, 24 and 32 are fields 2, 3 and 4 as varints.
      if (base_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Base);
      }
      if (Direction != 0) {
        output.WriteRawTag(16);
        output.WriteEnum((int) Direction);
      }
      // A negative holding period is still written. WriteInt32 sign-extends it, so it takes ten
      // varint bytes.
      if (HoldingPeriod != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(HoldingPeriod);
      }
      if (RepurchasePrice != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(RepurchasePrice);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must match InternalWriteTo byte for byte; each field adds one tag byte, since all field
      // numbers are below 16.
      int size = 0;
      if (base_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Base);
      }
      if (Direction != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Direction);
      }
      if (HoldingPeriod != 0) {
        // ComputeInt32Size gives 1 byte for 0 to 127 and 2 for 128 to 16383. So a holding period
        // of 7 costs 1 + 1 = 2 bytes, and a rate of 250 costs 1 + 2 = 3.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(HoldingPeriod);
      }
      if (RepurchasePrice != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(RepurchasePrice);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(BondRepurchaseOrderRequest other) {
      // A null source leaves this message unchanged.
      if (other == null) {
        return;
      }
      // The base order is merged into the existing instance, or into a new one if absent, rather
      // than replaced.
      if (other.base_ != null) {
        if (base_ == null) {
          Base = new global::Base.TradeOrderRequest();
        }
        Base.MergeFrom(other.Base);
      }
      // Only non-zero source values overwrite, so merging can never set a field back to 0.
      if (other.Direction != 0) {
        Direction = other.Direction;
      }
      if (other.HoldingPeriod != 0) {
        HoldingPeriod = other.HoldingPeriod;
      }
      if (other.RepurchasePrice != 0) {
        RepurchasePrice = other.RepurchasePrice;
      }
      // Unknown fields from both messages are combined.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Hands off to InternalMergeFrom; values read are layered over whatever this instance
      // already holds.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag yields 0 at the end of the input, which stops the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Tags without a case, including a known field number with the wrong wire type, go to
            // _unknownFields instead of being lost.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // A repeated field 1 merges into the base order already read.
            if (base_ == null) {
              Base = new global::Base.TradeOrderRequest();
            }
            input.ReadMessage(Base);
            break;
          }
          case 16: {
            // Enum numbers outside the declared members survive the cast as raw values.
            Direction = (global::Normal.BondRepurchaseDirection) input.ReadEnum();
            break;
          }
          case 24: {
            // If the field appears more than once, the last value in the stream wins.
            HoldingPeriod = input.ReadInt32();
            break;
          }
          case 32: {
            RepurchasePrice = input.ReadInt32();
            break;
          }
        }
      }
    }

  }
}

#endregion Designer generated code
