/*
 * Defines a reply holding one optional nested Hdfile message and two string lists, Assets and
 * debts. The lists are created with the instance and exposed only through getters, so callers fill
 * them in place and they are never null. The nested message is null when absent. Reading and
 * writing go through InternalMergeFrom and InternalWriteTo, where each list uses a static codec
 * that fixes its tag. MergeFrom combines two replies by merging the nested message and appending
 * list entries, and unrecognised tags survive in _unknownFields.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using st = global::System;
using sc = global::System.Collections;
using gpr = global::Google.Protobuf.Reflection;

#pragma warning disable 1591, 0612

namespace Margin {
	public sealed class QueryCollectInfoReply : pb::IMessage<QueryCollectInfoReply>, pb::IBufferMessage

	{
		private static readonly pb::MessageParser<QueryCollectInfoReply> _parser = new pb::MessageParser<QueryCollectInfoReply>(() => new QueryCollectInfoReply());
		private pb::UnknownFieldSet _unknownFields;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public static pb::MessageParser<QueryCollectInfoReply> Parser { get { return _parser; } }

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public static gpr::MessageDescriptor Descriptor {
			// Index 5 picks this type from the margin descriptor's messages by declaration
			// position.
			get { return global::Margin.MarginReflection.Descriptor.MessageTypes[5]; }
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		gpr::MessageDescriptor pb::IMessage.Descriptor {
			get { return Descriptor; }
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public QueryCollectInfoReply() {
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public QueryCollectInfoReply(QueryCollectInfoReply other) : this() {
			// The nested message is copied through its own Clone. Each list is cloned into a new
			// RepeatedField, so adding to the copy's lists leaves the original's unchanged.
			hdfile_ = other.hdfile_ != null ? other.hdfile_.Clone() : null;
			assets_ = other.assets_.Clone();
			debts_ = other.debts_.Clone();
			_unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public QueryCollectInfoReply Clone() {
			return new QueryCollectInfoReply(this);
		}

		/// <summary>Field number for the "hdfile" field.</summary>
		public const int HdfileFieldNumber = 1;
		/// <summary>
		/// Null means absent: nothing is written or hashed for it, and MergeFrom leaves the
		/// receiver's value alone.
		/// </summary>
		private global::Base.HDFile hdfile_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public global::Base.HDFile Hdfile {
			get { return hdfile_; }
			set {
				hdfile_ = value;
			}
		}

		/// <summary>Field number for the "Assets" field.</summary>
		public const int AssetsFieldNumber = 2;
		/// <summary>
		/// The codec fixes tag 18, which is field 2 length-delimited: (2 &lt;&lt; 3) | 2 = 18.
		/// Writing, sizing and parsing all share it, so the three agree.
		/// </summary>
		private static readonly pb::FieldCodec<string> _repeated_assets_codec
			= pb::FieldCodec.ForString(18);
		/// <summary>
		/// The field is readonly and created at construction, so Assets has no setter; change the
		/// contents with Clear and Add instead of assigning a new list.
		/// </summary>
		private readonly pbc::RepeatedField<string> assets_ = new pbc::RepeatedField<string>();
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public pbc::RepeatedField<string> Assets {
			get { return assets_; }
		}

		/// <summary>Field number for the "debts" field.</summary>
		public const int DebtsFieldNumber = 3;
		/// <summary>
		/// Tag 26 is field 3 length-delimited: (3 &lt;&lt; 3) | 2 = 26.
		/// </summary>
		private static readonly pb::FieldCodec<string> _repeated_debts_codec
			= pb::FieldCodec.ForString(26);
		private readonly pbc::RepeatedField<string> debts_ = new pbc::RepeatedField<string>();
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public pbc::RepeatedField<string> Debts {
			get { return debts_; }
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override bool Equals(object other) {
			return Equals(other as QueryCollectInfoReply);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool Equals(QueryCollectInfoReply other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			if (!object.Equals(Hdfile, other.Hdfile)) return false;
			// RepeatedField equality compares elements in order, so the same entries in a
			// different order are unequal.
			if(!assets_.Equals(other.assets_)) return false;
			if(!debts_.Equals(other.debts_)) return false;
			return Equals(_unknownFields, other._unknownFields);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override int GetHashCode() {
			int hash = 1;
			if (hdfile_ != null) hash ^= Hdfile.GetHashCode();
			// The lists are hashed without a presence check because they are never null.
			hash ^= assets_.GetHashCode();
			hash ^= debts_.GetHashCode();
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
			if (hdfile_ != null) {
				output.WriteRawTag(10);
				output.WriteMessage(Hdfile);
			}
			// Each entry becomes its own tag-plus-string record, in list order. Zero-length
			// entries are still written because they are list elements, not defaults.
			assets_.WriteTo(ref output, _repeated_assets_codec);
			debts_.WriteTo(ref output, _repeated_debts_codec);
			if (_unknownFields != null) {
				_unknownFields.WriteTo(ref output);
			}
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public int CalculateSize() {
			int size = 0;
			if (hdfile_ != null) {
				size += 1 + pb::CodedOutputStream.ComputeMessageSize(Hdfile);
			}
			// Example: Assets ["x", "yz"] costs (1 + 1 + 1) + (1 + 1 + 2) = 7 bytes, since each
			// entry takes a tag byte, a length byte and its UTF-8 bytes.
			size += assets_.CalculateSize(_repeated_assets_codec);
			size += debts_.CalculateSize(_repeated_debts_codec);
			if (_unknownFields != null) {
				size += _unknownFields.CalculateSize();
			}
			return size;
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void MergeFrom(QueryCollectInfoReply other) {
			if (other == null) {
				return;
			}
			if (other.hdfile_ != null) {
				// Creates an empty target first so the nested merge has something to merge into;
				// fields set only on this side are kept.
				if (hdfile_ == null) {
					Hdfile = new global::Base.HDFile();
				}
				Hdfile.MergeFrom(other.Hdfile);
			}
			// Appends rather than replaces, so merging two replies that share an asset yields it
			// twice, with no de-duplication.
			assets_.Add(other.assets_);
			debts_.Add(other.debts_);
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
			// ReadTag returns 0 once the input is exhausted.
			while ((tag = input.ReadTag()) != 0) {
				switch (tag) {
				default:
					_unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
					break;
				case 10: {
						// A second occurrence of tag 10 merges into the existing Hdfile instead of
						// discarding the first.
						if (hdfile_ == null) {
							Hdfile = new global::Base.HDFile();
						}
						input.ReadMessage(Hdfile);
						break;
					}
				case 18: {
						// Appends the entry it reads, so entries scattered through the stream
						// accumulate in arrival order, even when tags 18 and 26 interleave.
						assets_.AddEntriesFrom(ref input, _repeated_assets_codec);
						break;
					}
				case 26: {
						debts_.AddEntriesFrom(ref input, _repeated_debts_codec);
						break;
					}
				}
			}
		}

	}

}

#pragma warning restore 1591, 0612
