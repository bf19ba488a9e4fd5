/*
 * Defines the reply to the transfer check, holding a string account field and a boolean flag. For
 * both fields a default value (zero-length string, false) counts as absent: it is not written, not
 * hashed and not copied by MergeFrom. Parsing goes through the Parser into InternalMergeFrom, with
 * one switch case per tag. Writing goes through WriteTo into InternalWriteTo. Unknown tags are
 * carried along in _unknownFields both ways.
 */
using pb = global::Google.Protobuf;
using st = global::System;
using sc = global::System.Collections;
using gpr = global::Google.Protobuf.Reflection;

#pragma warning disable 1591, 0612

namespace Margin {
	public sealed class CollateralTransferCheckReply : pb::IMessage<CollateralTransferCheckReply>, pb::IBufferMessage

	{
		private static readonly pb::MessageParser<CollateralTransferCheckReply> _parser = new pb::MessageParser<CollateralTransferCheckReply>(() => new CollateralTransferCheckReply());
		private pb::UnknownFieldSet _unknownFields;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public static pb::MessageParser<CollateralTransferCheckReply> Parser { get { return _parser; } }

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public static gpr::MessageDescriptor Descriptor {
			// Index 7 selects this type from the margin descriptor's messages by declaration
			// position, so reordering messages would point it at a different descriptor.
			get { return global::Margin.MarginReflection.Descriptor.MessageTypes[7]; }
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		gpr::MessageDescriptor pb::IMessage.Descriptor {
			get { return Descriptor; }
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public CollateralTransferCheckReply() {
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public CollateralTransferCheckReply(CollateralTransferCheckReply other) : this() {
			// Both fields are a string and a bool, which are immutable values, so plain assignment
			// gives an independent copy.
			defaultAccount_ = other.defaultAccount_;
			needCheckAccount_ = other.needCheckAccount_;
			_unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public CollateralTransferCheckReply Clone() {
			return new CollateralTransferCheckReply(this);
		}

		/// <summary>Field number for the "DefaultAccount" field.</summary>
		public const int DefaultAccountFieldNumber = 1;
		/// <summary>
		/// Starts as a zero-length string so the property is never null, and the setter keeps that
		/// rule.
		/// </summary>
		private string defaultAccount_ = "";
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public string DefaultAccount {
			get { return defaultAccount_; }
			set {
				// CheckNotNull throws ArgumentNullException on null. To clear the account, callers
				// must assign a zero-length string, not null.
				defaultAccount_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
			}
		}

		/// <summary>Field number for the "NeedCheckAccount" field.</summary>
		public const int NeedCheckAccountFieldNumber = 2;
		/// <summary>
		/// Defaults to false, which on the wire cannot be told apart from never having been set.
		/// </summary>
		private bool needCheckAccount_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool NeedCheckAccount {
			get { return needCheckAccount_; }
			set {
				needCheckAccount_ = value;
			}
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override bool Equals(object other) {
			return Equals(other as CollateralTransferCheckReply);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool Equals(CollateralTransferCheckReply other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			// String != compares content ordinally, so accounts that differ only in letter case
			// are unequal.
			if (DefaultAccount != other.DefaultAccount) return false;
			if (NeedCheckAccount != other.NeedCheckAccount) return false;
			return Equals(_unknownFields, other._unknownFields);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override int GetHashCode() {
			int hash = 1;
			// Skipping default values keeps the hash of an untouched reply equal to that of one
			// explicitly set to defaults, matching Equals.
			if (DefaultAccount.Length != 0) hash ^= DefaultAccount.GetHashCode();
			if (NeedCheckAccount != false) hash ^= NeedCheckAccount.GetHashCode();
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
			if (DefaultAccount.Length != 0) {
				// Tag 10 is field 1, length-delimited: (1 << 3) | 2. WriteString emits the UTF-8
				// byte length, then the bytes.
				output.WriteRawTag(10);
				output.WriteString(DefaultAccount);
			}
			if (NeedCheckAccount != false) {
				// Tag 16 is field 2 as a varint: (2 << 3) | 0 = 16. A true value is written as the
				// single byte 1.
				output.WriteRawTag(16);
				output.WriteBool(NeedCheckAccount);
			}
			if (_unknownFields != null) {
				_unknownFields.WriteTo(ref output);
			}
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public int CalculateSize() {
			int size = 0;
			if (DefaultAccount.Length != 0) {
				// Example: account "ab" costs 1 tag byte plus ComputeStringSize, which is 1 length
				// byte plus 2 UTF-8 bytes, giving 4 bytes in total.
				size += 1 + pb::CodedOutputStream.ComputeStringSize(DefaultAccount);
			}
			if (NeedCheckAccount != false) {
				// A true bool always takes one tag byte plus one value byte.
				size += 1 + 1;
			}
			if (_unknownFields != null) {
				size += _unknownFields.CalculateSize();
			}
			return size;
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void MergeFrom(CollateralTransferCheckReply other) {
			if (other == null) {
				return;
			}
			// Only non-default values overwrite. Merging a reply whose account is zero-length or
			// whose flag is false cannot reset a value already held here.
			if (other.DefaultAccount.Length != 0) {
				DefaultAccount = other.DefaultAccount;
			}
			if (other.NeedCheckAccount != false) {
				NeedCheckAccount = other.NeedCheckAccount;
			}
			_unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void MergeFrom(pb::CodedInputStream input) {
			input.ReadRawMessage(this);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
			uint tag;
			while ((tag = input.ReadTag()) != 0) {
				// The cases match the tags InternalWriteTo emits. A repeated tag 10 or 16
				// overwrites, so the last occurrence wins.
				switch (tag) {
				default:
					// Any other tag is stored as unknown and written back unchanged. This includes
					// a known field number arriving with an unexpected wire type, since the switch
					// matches the whole tag.
					_unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
					break;
				case 10: {
						DefaultAccount = input.ReadString();
						break;
					}
				case 16: {
						NeedCheckAccount = input.ReadBool();
						break;
					}
				}
			}
		}

	}

}

#pragma warning restore 1591, 0612
