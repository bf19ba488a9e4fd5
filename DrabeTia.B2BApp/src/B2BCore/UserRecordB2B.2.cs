/*
 * Extends the base user record with B2B login settings and stores them as attributes of a
 * UserRecord element. ExportConfig writes base and B2B fields together. ImportConfig lets the base
 * class read its own fields first and then fills the B2B ones, so exported output can be fed back
 * into ImportConfig. WeiTuo is neither written nor read, so it does not persist with the record.
 */
using DrabeTia.B2BApp.B2BBase;
using System;
using System.Xml.Linq;

namespace DrabeTia.B2BApp.B2BCore
{
    /// <summary>
    /// 用户信息记录
    /// </summary>
    class UserRecordB2B : Privotec.Core.UserRecord
    {
        /// <summary>
        /// 账户类型
        /// </summary>
        public string AccountTypes { get; set; } = "";
        /// <summary>
        /// 营业部ID
        /// </summary>
        public string YYBID { get; set; } = "";
        /// <summary>
        /// 验证方式
        /// </summary>
        public string VerifyTypes { get; set; } = "";
        /// <summary>
        /// 账户类型
        /// </summary>
        public YWLBTypes YWLBTypes { get; set; } = YWLBTypes.Putong;
        /// <summary>
        /// 记住账户
        /// </summary>
        public bool RememberAccout { get; set; } = true;
        /// <summary>
        /// 2级账户
        /// </summary>
        public string Level2Username { get; set; } = "";
        /// <summary>
        /// 2级密码
        /// </summary>
        public string Level2Password { get; set; } = "";
        /// <summary>
        /// 自动登录品台交易
        /// </summary>
        public LoginPtjy AutoLoginPtjy { get; set; } = LoginPtjy.None;

        public UserRecordB2B()
        {
        }

        /// <summary>
        /// Passes every argument to the base record; the B2B fields keep their initial values.
        /// </summary>
        public UserRecordB2B(string userName, string password, bool isPasswordSaved, bool isOauthLogin, bool need_prompt_change_password, string exprireTimestamp) : base(userName, password, isPasswordSaved, isOauthLogin, need_prompt_change_password, exprireTimestamp)
        {
        }

        public bool EnableLevel2 { get; set; }
        public bool HiddenAccout { get; set; }
        public bool SSLEncryptionDefault { get; set; }
        public WeiTuo WeiTuo { get; set; }

        public override bool IsGuest()
        {
            // The prefix test is case-sensitive, so "guest01" counts as a guest while "Guest01" is
            // left to the base check.
            return InputedUserName.StartsWith("guest") || base.IsGuest();
        }

        public override XElement ExportConfig()
        {
            // Bools are written as "true"/"false" and enums as their names, which are forms that
            // bool.Parse and Enum.Parse accept on import.
            return new XElement("UserRecord",
                new XAttribute("InputedUserName", InputedUserName),
                new XAttribute("SavedPassword", SavedPassword),
                new XAttribute("IsPasswordSaved", IsPasswordSaved),
                new XAttribute("NeetPromptChangePassword", NeetPromptChangePassword),
                new XAttribute("ExpireTimestamp", ExpireTimestamp),
                new XAttribute("AccountTypes", AccountTypes),
                new XAttribute("YYBID", YYBID),
                new XAttribute("VerifyTypes", VerifyTypes),
                new XAttribute("YWLBTypes", YWLBTypes),
                new XAttribute("EnableLevel2", EnableLevel2),
                new XAttribute("HiddenAccout", HiddenAccout),
                new XAttribute("Level2Username", Level2Username),
                new XAttribute("Level2Password", Level2Password),
                new XAttribute("RememberAccout", RememberAccout),
                new XAttribute("SSLEncryptionDefault", SSLEncryptionDefault),
                new XAttribute("AutoLoginPtjy", AutoLoginPtjy)
                );
        }

        public override void ImportConfig(XElement xe)
        {
            try
            {
                // Base fields are read first, so a failure there leaves every B2B field untouched.
                base.ImportConfig(xe);
                // Missing attributes fall back to defaults: empty strings, false flags except
                // RememberAccout which defaults to true, and enums left unchanged.
                AccountTypes = xe.Attribute("AccountTypes")?.Value ?? "";
                YYBID = xe.Attribute("YYBID")?.Value ?? "";
                VerifyTypes = xe.Attribute("VerifyTypes")?.Value ?? "";
                var ywlb = xe.Attribute("YWLBTypes")?.Value ?? "";
                var xywlb = xe.Attribute("AutoLoginPtjy")?.Value ?? "";
                // Enum.Parse also accepts numeric text; an unknown name throws.
                if (ywlb.Length > 0)
                    YWLBTypes = (YWLBTypes)Enum.Parse(YWLBTypes.GetType(), ywlb);

                EnableLevel2 = bool.Parse(xe.Attribute("EnableLevel2")?.Value ?? Boolean.FalseString);

                HiddenAccout = bool.Parse(xe.Attribute("HiddenAccout")?.Value ?? Boolean.FalseString);

                RememberAccout = bool.Parse(xe.Attribute("RememberAccout")?.Value ?? Boolean.TrueString);

                Level2Username = xe.Attribute("Level2Username")?.Value ?? "";

                Level2Password = xe.Attribute("Level2Password")?.Value ?? "";

                SSLEncryptionDefault = bool.Parse(xe.Attribute("SSLEncryptionDefault")?.Value ?? Boolean.FalseString);

                if (xywlb.Length > 0)
                    AutoLoginPtjy = (LoginPtjy)Enum.Parse(AutoLoginPtjy.GetType(), xywlb);
            }
            catch (Exception ex)
            {
                // A bad bool or enum value stops the import at that point. Fields set before it
                // keep their new values, later ones keep their old values, and the error is only
                // logged.
                Privotec.Core.Protocols.Logger.Error("ImportConfig ERROR " + ex.ToString());
            }
        }
    }
}
