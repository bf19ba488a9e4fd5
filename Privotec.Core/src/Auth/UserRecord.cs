/*
 * The accounts a terminal remembers. UserRecordHistory keeps one record per account, the most
 * recently used last; the last one is the active user. Its file is the history as XML, UTF-8,
 * in the self-stock Base64 alphabet (written as ASCII text).
 */
using System.Text;
using System.Xml.Linq;
using Privotec.Core.Protocols;

namespace Privotec.Core
{
    /// <summary>
    /// 一个账户的登录记录
    /// </summary>
    public class UserRecord
    {
        public string InputedUserName { get; set; } = string.Empty;
        public string SavedPassword { get; set; } = string.Empty;
        public bool IsPasswordSaved { get; set; }
        public bool IsOAuthLogin { get; set; }
        public bool NeetPromptChangePassword { get; set; }
        public string ExpireTimestamp { get; set; } = string.Empty;
        /// <summary>认证中心注册的游客账户</summary>
        public bool IsGuestUser { get; set; }

        public UserRecord() { }

        public UserRecord(string userName, string password, bool isPasswordSaved, bool isOauthLogin, bool needPromptChangePassword, string expireTimestamp)
        {
            InputedUserName = userName ?? string.Empty;
            SavedPassword = password ?? string.Empty;
            IsPasswordSaved = isPasswordSaved;
            IsOAuthLogin = isOauthLogin;
            NeetPromptChangePassword = needPromptChangePassword;
            ExpireTimestamp = expireTimestamp ?? string.Empty;
        }

        public virtual bool IsGuest() => IsGuestUser;

        /// <summary>没有账户或密码的记录不能登录</summary>
        public bool IsBad() => string.IsNullOrEmpty(InputedUserName) || string.IsNullOrEmpty(SavedPassword);

        public virtual XElement ExportConfig()
        {
            return new XElement("UserRecord",
                new XAttribute("InputedUserName", InputedUserName ?? ""),
                new XAttribute("SavedPassword", SavedPassword ?? ""),
                new XAttribute("IsPasswordSaved", IsPasswordSaved),
                new XAttribute("IsOAuthLogin", IsOAuthLogin),
                new XAttribute("NeetPromptChangePassword", NeetPromptChangePassword),
                new XAttribute("ExpireTimestamp", ExpireTimestamp ?? ""),
                new XAttribute("IsGuestUser", IsGuestUser));
        }

        public virtual void ImportConfig(XElement xe)
        {
            InputedUserName = xe.Attribute("InputedUserName")?.Value ?? string.Empty;
            SavedPassword = xe.Attribute("SavedPassword")?.Value ?? string.Empty;
            IsPasswordSaved = bool.TryParse(xe.Attribute("IsPasswordSaved")?.Value, out var saved) && saved;
            IsOAuthLogin = bool.TryParse(xe.Attribute("IsOAuthLogin")?.Value, out var oauth) && oauth;
            NeetPromptChangePassword = bool.TryParse(xe.Attribute("NeetPromptChangePassword")?.Value, out var prompt) && prompt;
            ExpireTimestamp = xe.Attribute("ExpireTimestamp")?.Value ?? string.Empty;
            IsGuestUser = bool.TryParse(xe.Attribute("IsGuestUser")?.Value, out var guest) && guest;
        }
    }

    /// <summary>
    /// 登录账户的历史记录（最近使用的在最后）
    /// </summary>
    public class UserRecordHistory : List<UserRecord>
    {
        /// <summary>同名记录换成这一条，并放到最后</summary>
        public virtual void UpdateUser(UserRecord record)
        {
            RemoveAll(it => it.InputedUserName == record.InputedUserName);
            Add(record);
        }

        public void SetActiveUser(UserRecord record) => UpdateUser(record);

        public UserRecord GetActiveUser() => this.LastOrDefault();

        /// <summary>该账户最近的记录；不给账户时为最近的非游客记录</summary>
        public virtual UserRecord FindUserhistoryRecord(string InputedUserName, object parameter = null)
        {
            return string.IsNullOrEmpty(InputedUserName) ? this.LastOrDefault(it => !it.IsGuest()) : this.LastOrDefault(it => it.InputedUserName == InputedUserName);
        }

        public virtual bool DeleteUser(string InputedUserName, object parameter = null)
        {
            return RemoveAll(it => it.InputedUserName == InputedUserName) > 0;
        }

        /// <summary>
        /// 已有的游客账户，没有时向认证中心注册一个（失败时为一条空记录，IsBad）
        /// </summary>
        public async Task<UserRecord> GetGuestUser()
        {
            var guest = this.LastOrDefault(it => it.IsGuest() && !it.IsBad());
            if (guest != null)
            {
                return guest;
            }
            var registered = await AuthCenter.RegisterGuestAsync();
            if (registered == null)
            {
                return new UserRecord { IsGuestUser = true };
            }
            guest = new UserRecord(registered.Value.Account, registered.Value.Password, true, false, false, string.Empty) { IsGuestUser = true };
            UpdateUser(guest);
            return guest;
        }

        public XElement ExportConfig()
        {
            return new XElement("UserRecordHistory", this.Select(it => it.ExportConfig()));
        }

        public void ImportConfig(XElement xe) => ImportConfig(xe, typeof(UserRecord));

        /// <summary>记录按 recordType（UserRecord 或其子类）读入</summary>
        public void ImportConfig(XElement xe, Type recordType)
        {
            Clear();
            foreach (var element in xe.Elements("UserRecord"))
            {
                var record = (UserRecord)Activator.CreateInstance(recordType);
                record.ImportConfig(element);
                Add(record);
            }
        }

        public bool Save(string path)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                var data = Encoding.UTF8.GetBytes(ExportConfig().ToString());
                File.WriteAllText(path, PrivotecHelper.SelfStockBase64Encode(data), Encoding.ASCII);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("UserRecordHistory.Save: " + ex.Message);
                return false;
            }
        }

        public void Load(string path)
        {
            try
            {
                int length = 0;
                var data = PrivotecHelper.SelfStockBase64Decode(File.ReadAllText(path, Encoding.ASCII), ref length);
                ImportConfig(XElement.Parse(Encoding.UTF8.GetString(data, 0, length)));
            }
            catch (Exception ex)
            {
                Logger.Error("UserRecordHistory.Load: " + ex.Message);
            }
        }
    }
}

namespace Privotec.Sdk
{
    /// <summary>
    /// 程序共用的登录历史和它的文件
    /// </summary>
    public static class UserDataService
    {
        public static Privotec.Core.UserRecordHistory UserRecordHistory { get; set; } = new Privotec.Core.UserRecordHistory();

        public static string UserHistoryPath { get; set; } = Path.Combine(Privotec.Core.Protocols.PrivotecHelper.GetProductPath(), "privotec", "data", "UserHistory.dat");
    }
}
