namespace Privotec.Core
{
    public enum TradeClass { Stock, Futures, Option }

    public enum FieldDataType { unKnown, Int32, Int64, Double, String, Text = String }

    /// <summary>A data field a quote request names, by its numeric id. Equal when the ids are.</summary>
    public class Field : IEquatable<Field>
    {
        public uint FieldID { get; }
        public string DisplayName { get; protected set; }
        public FieldDataType DataType { get; protected set; }

        public Field(uint fieldId, string displayName, FieldDataType dataType)
        {
            FieldID = fieldId;
            DisplayName = displayName ?? string.Empty;
            DataType = dataType;
        }

        public bool IsBad() => FieldID == 0;

        public override string ToString() => DisplayName;
        /// <summary>Quote fields are equal by id, whatever class carries them; picking-service fields by their text.</summary>
        public virtual bool Equals(Field other) => other is not null && other is not IwencaiField && other.FieldID == FieldID;
        public override bool Equals(object obj) => obj is Field f && Equals(f);
        public override int GetHashCode() => (int)FieldID;
        public static bool operator ==(Field a, Field b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(Field a, Field b) => !(a == b);
    }

    /// <summary>A field of the quote servers. Built from an id alone it takes the name and type
    /// that QuoteFields registered for that id.</summary>
    public class QuoteField : Field
    {
        private static readonly Dictionary<uint, QuoteField> registered = new();

        public QuoteField(uint fieldId) : base(fieldId, null, FieldDataType.Double)
        {
            if (Lookup(fieldId) is { } known)
            {
                DisplayName = known.DisplayName;
                DataType = known.DataType;
            }
        }

        public QuoteField(uint fieldId, string displayName, FieldDataType dataType = FieldDataType.Double)
            : base(fieldId, displayName, dataType) { }

        public QuoteField(uint fieldId, string displayName, FieldDataType dataType, TradeClass tradeClass)
            : base(fieldId, displayName, dataType) => TradeClass = tradeClass;

        /// <summary>Which kind of trade record the field belongs to.</summary>
        public TradeClass TradeClass { get; }

        internal static QuoteField Register(uint fieldId, string displayName, FieldDataType dataType = FieldDataType.Double)
        {
            var field = new QuoteField(fieldId, displayName, dataType);
            lock (registered)
                registered.TryAdd(fieldId, field);
            return field;
        }

        /// <summary>The field QuoteFields names for the id, or null.</summary>
        private static QuoteField Lookup(uint fieldId)
        {
            _ = QuoteFields.zero;
            lock (registered)
                return registered.TryGetValue(fieldId, out var field) ? field : null;
        }
    }

    /// <summary>A column asked of the stock-picking (问财) service, named by its text.</summary>
    public class IwencaiField : Field
    {
        private IwencaiField(string text) : base(GetId(text), text, FieldDataType.String) => ui_text = text ?? string.Empty;

        /// <summary>The column's text as the service knows it.</summary>
        public string ui_text { get; }
        /// <summary>Which of the service's columns of that text (0 for the first).</summary>
        public int index { get; set; }
        /// <summary>The date the column is asked for, empty for the latest.</summary>
        public string timestamp { get; set; } = string.Empty;

        /// <summary>Fields of the picking service get ids of their own, far above the quote fields.</summary>
        private static uint GetId(string text) => 0x40000000u | (uint)((text ?? string.Empty).Aggregate(17, (h, c) => h * 31 + c) & 0x3FFFFFFF);

        public static IwencaiField from_ui_text(string text) => new IwencaiField(text);

        public override bool Equals(Field other) => other is IwencaiField f && f.ui_text == ui_text && f.index == index && f.timestamp == timestamp;
    }
}
