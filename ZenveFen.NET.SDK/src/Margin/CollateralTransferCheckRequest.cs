/*
 * Defines the request for asking whether a collateral transfer may go ahead, and its one field is
 * a nested credential message. Data comes in through the Parser, which builds an empty request and
 * fills it through InternalMergeFrom, or through the property setter. It goes out through WriteTo,
 * which hands over to InternalWriteTo. Tags the parser has no case for are kept in _unknownFields
 * and written back after the known field, so a request passes through without losing data.
 */
using pb = global::Google.Protobuf;
using st = global::System;
using sc = global::System.Collections;
using gpr = global::Google.Protobuf.Reflection;

#pragma warning disable 1591, 0612

namespace Margin {
	public sealed class CollateralTransferCheckRequest : pb::IMessage<CollateralTransferCheckRequest>, pb::IBufferMessage

	{
		/// <summary>
		/// Each parse starts from a new empty request, so parsed messages start from no shared
		/// contents.
		/// </summary>
		private static readonly pb::MessageParser<CollateralTransferCheckRequest> _parser = new pb::MessageParser<CollateralTransferCheckRequest>(() => new CollateralTransferCheckRequest());
		/// <summary>
		/// Holds wire fields this type has no case for. It stays null until one arrives, and every
		/// writer, sizer, hasher and comparer checks for null first.
		/// </summary>
		private pb::UnknownFieldSet _unknownFields;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public static pb::MessageParser<CollateralTransferCheckRequest> Parser { get { return _parser; } }

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public static gpr::MessageDescriptor Descriptor {
			// Index 6 picks this type from the margin file descriptor's message list by
			// declaration position, so it must change if messages are inserted or reordered ahead
			// of it.
			get { return global::Margin.MarginReflection.Descriptor.MessageTypes[6]; }
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		gpr::MessageDescriptor pb::IMessage.Descriptor {
			get { return Descriptor; }
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public CollateralTransferCheckRequest() {
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public CollateralTransferCheckRequest(CollateralTransferCheckRequest other) : this() {
			// Copies the credential through its own Clone instead of sharing the reference. A null
			// credential stays null, meaning the field is absent.
			credential_ = other.credential_ != null ? other.credential_.Clone() : null;
			_unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public CollateralTransferCheckRequest Clone() {
			return new CollateralTransferCheckRequest(this);
		}

		/// <summary>Field number for the "credential" field.</summary>
		public const int CredentialFieldNumber = 1;
		/// <summary>
		/// Null means "not set": writing, sizing and hashing all skip the field, and the setter
		/// accepts null to clear it.
		/// </summary>
		private global::Base.UserCredential credential_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public global::Base.UserCredential Credential {
			get { return credential_; }
			set {
				credential_ = value;
			}
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override bool Equals(object other) {
			return Equals(other as CollateralTransferCheckRequest);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool Equals(CollateralTransferCheckRequest other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			// object.Equals treats two null credentials as equal and otherwise defers to the
			// credential's own Equals.
			if (!object.Equals(Credential, other.Credential)) return false;
			// Unknown fields take part in equality, so two requests with the same credential but
			// different unrecognised data compare unequal.
			return Equals(_unknownFields, other._unknownFields);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override int GetHashCode() {
			// Starts at 1 and XORs in only the parts that are present, mirroring Equals so that
			// equal requests hash alike.
			int hash = 1;
			if (credential_ != null) hash ^= Credential.GetHashCode();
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
			if (credential_ != null) {
				// Tag 10 is field 1 with wire type 2, length-delimited: (1 << 3) | 2 = 10.
				// WriteMessage then emits the credential's length followed by its bytes.
				output.WriteRawTag(10);
				output.WriteMessage(Credential);
			}
			if (_unknownFields != null) {
				_unknownFields.WriteTo(ref output);
			}
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public int CalculateSize() {
			int size = 0;
			if (credential_ != null) {
				// One byte for tag 10, plus the library's size for the length prefix and nested
				// body. This must agree byte for byte with what InternalWriteTo writes.
				size += 1 + pb::CodedOutputStream.ComputeMessageSize(Credential);
			}
			if (_unknownFields != null) {
				size += _unknownFields.CalculateSize();
			}
			return size;
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void MergeFrom(CollateralTransferCheckRequest other) {
			if (other == null) {
				return;
			}
			// Merging recurses into the credential rather than replacing it, so fields set only on
			// this side survive. A null credential in other leaves ours untouched.
			if (other.credential_ != null) {
				if (credential_ == null) {
					Credential = new global::Base.UserCredential();
				}
				Credential.MergeFrom(other.Credential);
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
			// ReadTag returns 0 at the end of the input, which ends the loop.
			while ((tag = input.ReadTag()) != 0) {
				switch (tag) {
				default:
					_unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
					break;
				case 10: {
						// If tag 10 appears more than once, later occurrences merge into the same
						// credential object instead of replacing it.
						if (credential_ == null) {
							Credential = new global::Base.UserCredential();
						}
						input.ReadMessage(Credential);
						break;
					}
				}
			}
		}

	}

}

#pragma warning restore 1591, 0612
