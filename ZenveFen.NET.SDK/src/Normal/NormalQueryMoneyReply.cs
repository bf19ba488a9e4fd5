/*
 * Holds seven double-valued account figures in one protobuf message and moves them to and from the
 * binary wire format. Writing goes from WriteTo to InternalWriteTo, which emits only non-zero
 * fields in field-number order and then any preserved unknown fields. CalculateSize must predict
 * exactly that byte count. Parsing goes from MergeFrom(CodedInputStream) to InternalMergeFrom,
 * which assigns each recognised tag and keeps every other field in _unknownFields so it survives a
 * round trip. Equals and GetHashCode compare the doubles by bit pattern and include the unknown
 * fields.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Normal {

  /// <summary>
  /// 资金信息
  /// </summary>
  public sealed class NormalQueryMoneyReply : pb::IMessage<NormalQueryMoneyReply>, pb::IBufferMessage {
    /// <summary>
    /// One shared parser for the type; its factory hands it a fresh empty instance for each parse.
    /// </summary>
    private static readonly pb::MessageParser<NormalQueryMoneyReply> _parser = new pb::MessageParser<NormalQueryMoneyReply>(() => new NormalQueryMoneyReply());
    /// <summary>
    /// Stays null until parsing or merging brings in a field with an unrecognised tag. The null
    /// checks in GetHashCode, InternalWriteTo and CalculateSize treat null as "no unknown fields".
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<NormalQueryMoneyReply> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Looks the descriptor up by position 13 in the generated file descriptor's message list, so
      // it depends on the message order held by NormalReflection.
      get { return global::Normal.NormalReflection.Descriptor.MessageTypes[13]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NormalQueryMoneyReply() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NormalQueryMoneyReply(NormalQueryMoneyReply other) : this() {
      // The doubles are plain values, and the unknown-field set is cloned, so later merges into
      // either message leave the other unchanged.
      balance_ = other.balance_;
      retrievable_ = other.retrievable_;
      frozen_ = other.frozen_;
      capitalization_ = other.capitalization_;
      usable_ = other.usable_;
      total_ = other.total_;
      actual_ = other.actual_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NormalQueryMoneyReply Clone() {
      return new NormalQueryMoneyReply(this);
    }

    /// <summary>Field number for the "balance" field.</summary>
    public const int BalanceFieldNumber = 1;
    /// <summary>
    /// Proto3 scalar with default 0. A value of 0 counts as unset: it is not written, hashed or
    /// merged, and it reads back as 0 when the field is absent.
    /// </summary>
    private double balance_;
    /// <summary>
    /// 总资金
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Balance {
      get { return balance_; }
      set {
        balance_ = value;
      }
    }

    /// <summary>Field number for the "retrievable" field.</summary>
    public const int RetrievableFieldNumber = 2;
    private double retrievable_;
    /// <summary>
    /// 可用资金
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Retrievable {
      get { return retrievable_; }
      set {
        retrievable_ = value;
      }
    }

    /// <summary>Field number for the "frozen" field.</summary>
    public const int FrozenFieldNumber = 3;
    private double frozen_;
    /// <summary>
    /// 冻结资金
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Frozen {
      get { return frozen_; }
      set {
        frozen_ = value;
      }
    }

    /// <summary>Field number for the "capitalization" field.</summary>
    public const int CapitalizationFieldNumber = 4;
    private double capitalization_;
    /// <summary>
    /// 占用保证金
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Capitalization {
      get { return capitalization_; }
      set {
        capitalization_ = value;
      }
    }

    /// <summary>Field number for the "usable" field.</summary>
    public const int UsableFieldNumber = 5;
    private double usable_;
    /// <summary>
    /// 可用额度
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Usable {
      get { return usable_; }
      set {
        usable_ = value;
      }
    }

    /// <summary>Field number for the "total" field.</summary>
    public const int TotalFieldNumber = 6;
    private double total_;
    /// <summary>
    /// 额度合计
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Total {
      get { return total_; }
      set {
        total_ = value;
      }
    }

    /// <summary>Field number for the "actual" field.</summary>
    public const int ActualFieldNumber = 7;
    private double actual_;
    /// <summary>
    /// 当前额度
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Actual {
      get { return actual_; }
      set {
        actual_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // The as-cast gives null for any other type, and the typed overload then returns false.
      return Equals(other as NormalQueryMoneyReply);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(NormalQueryMoneyReply other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // The bitwise comparer compares bit patterns rather than using ==, so NaN equals NaN while
      // 0.0 and -0.0 are unequal.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Balance, other.Balance)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Retrievable, other.Retrievable)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Frozen, other.Frozen)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Capitalization, other.Capitalization)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Usable, other.Usable)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Total, other.Total)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Actual, other.Actual)) return false;
      // The static object.Equals treats two null sets as equal and a null set against a non-null
      // one as unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Skips fields equal to 0D, matching their absence from the wire. Each set field's bitwise
      // hash is XORed into the seed of 1.
      int hash = 1;
      if (Balance != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Balance);
      if (Retrievable != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Retrievable);
      if (Frozen != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Frozen);
      if (Capitalization != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Capitalization);
      if (Usable != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Usable);
      if (Total != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Total);
      if (Actual != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Actual);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Gives the message's JSON form for logging and debugging.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage routes the write through the buffer path to InternalWriteTo.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // A zero field is skipped here. Negative zero also compares equal to 0D, so it is not sent
      // either and reads back as +0.
      if (Balance != 0D) {
        // A tag is (field number << 3) | wire type. Wire type 1 means a fixed 64-bit value, so
        // field 1 gives 9, and each later field adds 8: 17, 25, up to 57 for field 7.
        output.WriteRawTag(9);
        output.WriteDouble(Balance);
      }
      if (Retrievable != 0D) {
        output.WriteRawTag(17);
        output.WriteDouble(Retrievable);
      }
      if (Frozen != 0D) {
        output.WriteRawTag(25);
        output.WriteDouble(Frozen);
      }
      if (Capitalization != 0D) {
        output.WriteRawTag(33);
        output.WriteDouble(Capitalization);
      }
      if (Usable != 0D) {
        output.WriteRawTag(41);
        output.WriteDouble(Usable);
      }
      if (Total != 0D) {
        output.WriteRawTag(49);
        output.WriteDouble(Total);
      }
      if (Actual != 0D) {
        output.WriteRawTag(57);
        output.WriteDouble(Actual);
      }
      // Unknown fields are written after the known ones, byte for byte as they were read.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Each set field costs one tag byte, because tags below 128 fit in a single varint byte,
      // plus 8 bytes for the double. For example, Balance and Frozen set with no unknown fields
      // gives 18. This must stay in step with InternalWriteTo.
      int size = 0;
      if (Balance != 0D) {
        size += 1 + 8;
      }
      if (Retrievable != 0D) {
        size += 1 + 8;
      }
      if (Frozen != 0D) {
        size += 1 + 8;
      }
      if (Capitalization != 0D) {
        size += 1 + 8;
      }
      if (Usable != 0D) {
        size += 1 + 8;
      }
      if (Total != 0D) {
        size += 1 + 8;
      }
      if (Actual != 0D) {
        size += 1 + 8;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(NormalQueryMoneyReply other) {
      // Merging null is a no-op rather than an error.
      if (other == null) {
        return;
      }
      // Only non-zero values overwrite. Merging a message whose Balance is 0 therefore keeps a
      // Balance of 100 already held here; a merge can never clear a field.
      if (other.Balance != 0D) {
        Balance = other.Balance;
      }
      if (other.Retrievable != 0D) {
        Retrievable = other.Retrievable;
      }
      if (other.Frozen != 0D) {
        Frozen = other.Frozen;
      }
      if (other.Capitalization != 0D) {
        Capitalization = other.Capitalization;
      }
      if (other.Usable != 0D) {
        Usable = other.Usable;
      }
      if (other.Total != 0D) {
        Total = other.Total;
      }
      if (other.Actual != 0D) {
        Actual = other.Actual;
      }
      // Unknown fields from other are combined into this message's set, which is created if it was
      // null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage drives InternalMergeFrom. Values already held stay unless the input carries
      // their tag.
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
            // Any tag not listed below lands here. This includes a known field number sent with
            // another wire type: field 1 as a varint has tag 8, so it goes to unknown fields
            // instead of Balance.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 9: {
            // If the same tag appears twice in the input, the later value wins.
            Balance = input.ReadDouble();
            break;
          }
          case 17: {
            Retrievable = input.ReadDouble();
            break;
          }
          case 25: {
            Frozen = input.ReadDouble();
            break;
          }
          case 33: {
            Capitalization = input.ReadDouble();
            break;
          }
          case 41: {
            Usable = input.ReadDouble();
            break;
          }
          case 49: {
            Total = input.ReadDouble();
            break;
          }
          case 57: {
            Actual = input.ReadDouble();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
