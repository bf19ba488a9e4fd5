/*
 * Both structs share one shape: the constructor sets the kind and the text, ToString returns the
 * text with null shown as an empty string, and Equals looks only at the kind of another item of
 * the same struct.
 */
using DrabeTia.B2BApp.Controller;
using Privotec.BaseX;

namespace DrabeTia.B2BApp.B2BBase
{

    public struct AccountItem
    {
        public AccountItem(AccountType type, string text)
        {
            Type = type;
            Text = text;
        }

        /// <summary>
        /// These are public mutable fields, unlike the properties of VerifyItem; because this is a
        /// struct, changing them on a copy leaves the original unchanged.
        /// </summary>
        public AccountType Type;
        public string Text;

        public override string ToString()
        {
            return Text ?? string.Empty;
        }

        public override bool Equals(object obj)
        {
            // Null or any other type, even a VerifyItem, gives false.
            if (obj is AccountItem obj2)
            {
                return obj2.Type.Equals(Type);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public struct VerifyItem
    {
        public VerifyItem(VerifyType type, string text)
        {
            Type = type;
            Text = text;
        }

        public VerifyType Type { get; set; }

        public string Text { get; set; }

        public override string ToString()
        {
            return Text ?? string.Empty;
        }

        public override bool Equals(object obj) 
        {
            // Null or an AccountItem gives false here.
            if (obj is VerifyItem objVerifyitem)
            {
                return objVerifyitem.Type.Equals(Type);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
