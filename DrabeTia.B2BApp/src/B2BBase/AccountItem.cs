/*
 * Holds one login account choice, pairing an account type with the text a list shows for it.
 */
using System;
namespace DrabeTia.B2BApp.B2BBase
{
    public struct AccountItem
    {
        public AccountItem(AccountType type,string text)
        {
            Type = type;
            Text = text;
        }
        public AccountType Type;
        public string Text;
        public override string ToString()
        {
            return string.IsNullOrEmpty(Text) ? string.Empty : Text;
        }
        /// <summary>
        /// Two items are equal whenever their types match, even if their texts differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is AccountItem)
            {
                var temp = (AccountItem)obj;
                return temp.Type.Equals(Type);
            }
            return false;
        }
        public override int GetHashCode() => base.GetHashCode();
    }
}
