/*
 * Extends the saved account record with business-specific login settings and stores them as XML
 * attributes. ExportConfig writes the base values and eleven extra settings on one UserRecord
 * element. ImportConfig lets the base class read its part first, then reads the extra settings
 * back in a fixed order. The WeiTuo property is used by neither method, so it is not persisted.
 * IsGuest widens the base guest test to any name starting with "guest".
 */
using DrabeTia.B2BApp.B2BBase;
using Privotec.Core;
using Privotec.Core.Protocols;
using System;
using System.Xml.Linq;

namespace DrabeTia.B2BApp.B2BCore
{
    /// <summary>
    /// B2B的单个共存账户登录记录
    /// </summary>
    class UserRecordB2B : UserRecord
    {
        public string YYBID { get; set; } = "";                                                   // 营业部ID
        public YWLBTypes YWLBTypes { get; set; } = YWLBTypes.Putong;                                   // 业务类别
        public bool RememberAccout { get; set; } = true;                                          // 默认记住密码  在于NewSelf的兼容  每次通讯都会把登录的消息记录下来方便下次直接登录
        public bool HiddenAccout { get; set; } = false;
        public string Level2Username { get; set; } = "";                                          // 二级密码账号
        public string Level2Password { get; set; } = "";                                            // 二级密码
        /// <summary>
        /// Null means no choice has been stored; it is written as an empty attribute and read back
        /// as null.
        /// </summary>
        public bool? SSLEncryptionDefault { get; set; } = null;                                     // 各个业务类型的登陆窗口组合件的默认加密方式
        public LoginPtjy AutoLoginPtjy { get; set; } = LoginPtjy.None;                           // 在工具栏上显示连接失败后自动登录的通道类型
        public AccountType AccountTypes { get; set; }                                              // 账户类型
        public VerifyType VerifyTypes { get; set; }                                                // 通讯类型
        public bool EnableLevel2 { get; set; } = false;                                               // 二级密码开关

        public WeiTuo WeiTuo { get; set; }

        public UserRecordB2B() { }
        public UserRecordB2B(string userName, string password, bool isPasswordSaved, bool isOauthLogin,
            bool need_prompt_change_password, string exprireTimestamp) :
            base(userName, password, isPasswordSaved, isOauthLogin, need_prompt_change_password, exprireTimestamp)
        {

        }
        /// <summary>
        /// 让各个业务的游客登录的账号都叫 guest开头
        /// </summary>
        /// <returns></returns>
        public override bool IsGuest() => InputedUserName.StartsWith("guest") || base.IsGuest();

        public override XElement ExportConfig()
        {
            // Enum values are written by name through ToString, which is the form that the
            // Enum.TryParse and Enum.Parse calls in ImportConfig read back.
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
                new XAttribute("SSLEncryptionDefault", SSLEncryptionDefault.HasValue ? SSLEncryptionDefault.Value.ToString() : string.Empty),
                new XAttribute("AutoLoginPtjy", AutoLoginPtjy)
                );
        }

        public override void ImportConfig(XElement xe)
        {
            // Any exception, for example EnableLevel2="yes" making bool.Parse throw, is only
            // logged. Every setting after the failing step keeps its current value, so the order
            // of the reads matters.
            try
            {
                base.ImportConfig(xe);
                // TryParse leaves AccountTypes unchanged when the attribute is missing or cannot
                // be parsed.
                if (Enum.TryParse(xe.Attribute("AccountTypes")?.Value ?? "", out AccountType acct))
                {
                    AccountTypes = acct;
                }
                // A missing YYBID becomes an empty string rather than null, and the missing
                // level-2 fields below are treated the same way.
                YYBID = xe.Attribute("YYBID")?.Value ?? "";
                if (Enum.TryParse(xe.Attribute("VerifyTypes")?.Value ?? "", out VerifyType Vtype))
                {
                    VerifyTypes = Vtype;
                }

                var YW_Str = xe.Attribute("YWLBTypes")?.Value ?? "";
                var loginPS = xe.Attribute("AutoLoginPtjy")?.Value ?? "";

                if (YW_Str.Length > 0)
                {
                    // Unlike the TryParse calls above, Enum.Parse throws on an unknown name and
                    // ends the import here; an empty or missing attribute keeps the current value.
                    YWLBTypes = (YWLBTypes)Enum.Parse(YWLBTypes.GetType(), YW_Str);
                }
                // Missing bool attributes fall back to the same defaults as the property
                // initializers: false for EnableLevel2 and HiddenAccout, true for RememberAccout.
                EnableLevel2 = bool.Parse(xe.Attribute("EnableLevel2")?.Value ?? bool.FalseString);
                HiddenAccout = bool.Parse(xe.Attribute("HiddenAccout")?.Value ?? bool.FalseString);
                RememberAccout = bool.Parse(xe.Attribute("RememberAccout")?.Value ?? bool.TrueString);
                Level2Username = xe.Attribute("Level2Username")?.Value ?? "";
                Level2Password = xe.Attribute("Level2Password")?.Value ?? "";
                var SSLEncryptionDefaultString = xe.Attribute("SSLEncryptionDefault");
                // An empty attribute, which is what export writes for a null value, leaves
                // SSLEncryptionDefault null.
                if (SSLEncryptionDefaultString != null && !string.IsNullOrEmpty(SSLEncryptionDefaultString.Value))
                {
                    SSLEncryptionDefault = bool.Parse(SSLEncryptionDefaultString.Value ?? bool.FalseString);
                }

                if (loginPS.Length > 0)
                {
                    // AutoLoginPtjy is read last, so any earlier failure leaves it at its current
                    // value.
                    AutoLoginPtjy = (LoginPtjy)Enum.Parse(AutoLoginPtjy.GetType(), loginPS);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("ImportConfig ERROR " + ex.ToString(), true);
            }

        }
    }
}
