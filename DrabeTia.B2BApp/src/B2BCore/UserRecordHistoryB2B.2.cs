/*
 * Keeps the login history as records keyed by user name and YWLBTypes, with the most recently
 * added record at the end. UpdateUser moves a non-guest B2B record to the end, and lookups return
 * the last match. Load fills the history from an encoded file.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.B2BApp.B2BBase;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace DrabeTia.B2BApp.B2BCore
{
    /// <summary>
    /// B2B用户缓存记录
    /// </summary>
    internal class UserRecordHistoryB2B : UserRecordHistory
    {

        public UserRecordHistoryB2B()
        {
        }

        public override void UpdateUser(UserRecord record)
        {
            UserRecordB2B sinfow = record as UserRecordB2B;
            if (sinfow != null && record.IsGuest() == false)
            {
                // Stored names are compared with trailing whitespace trimmed, while the new name
                // is used as given. An entry with the same name but another YWLBTypes is kept.
                RemoveAll(it => (it.InputedUserName.TrimEnd().Equals(sinfow.InputedUserName) && it is UserRecordB2B ex && ex.YWLBTypes == sinfow.YWLBTypes));
                Add(record);
                return;
            }
            // Guests and non-B2B records fall back to the base behaviour.
            base.UpdateUser(record);
        }

        public override UserRecord FindUserHistoryRecord(string InputedUserName, object parameter = null)
        {
            var cancidate = this.Where(it => true);
            if (!string.IsNullOrEmpty(InputedUserName))
            {
                cancidate = cancidate.Where(record => record.InputedUserName == InputedUserName);
            }
            else
            {
                cancidate = cancidate.Where(it => it.IsGuest() == false);
            }

            if (parameter is YWLBTypes)
            {
                var ywlb = (YWLBTypes)parameter;
                cancidate = cancidate.Where(record =>
                {
                    if (record is UserRecordB2B b2bRecord)
                        return b2bRecord.YWLBTypes == ywlb;
                    return false;
                });
            }

            if (cancidate.Any())
            {
                // Returns the latest match. For example, with records a/X, b/X, a/Y in that order,
                // no name and parameter X give b/X, because guests are skipped only when no name
                // is given.
                return cancidate?.Last();
            }
            return null;
        }

        public override bool DeleteUser(string InputedUserName, object parameter = null)
        {
            // Nothing is removed unless parameter is a YWLBTypes, and the result is true either
            // way.
            if(parameter is YWLBTypes)
            {
                var ywlb = (YWLBTypes)parameter;
                this.RemoveAll(it=>
                {
                    if(it.InputedUserName.Equals(InputedUserName))
                    {
                        if (it is UserRecordB2B sinfo)
                            return sinfo.YWLBTypes == ywlb;
                        return false;
                    }
                    return false;
                });
            }
            
            return true;
        }

        public UserRecordB2B FindLastUserRecord()
        {
            var last = this.LastOrDefault(it => it is UserRecordB2B);
            return last as UserRecordB2B;
        }

        public void Load(string path)
        {
            // Any exception, such as a missing file or bad data, is swallowed, so callers get no
            // sign that loading failed.
            try
            {
                int len = 0;
                // The decoder reports the count of valid bytes through len, and only that many
                // bytes are decoded as UTF-8.
                byte[] data = System.IO.File.ReadAllText(path, Encoding.ASCII).SelfStockBase64Decode(ref len);
                var xml = XElement.Parse(Encoding.UTF8.GetString(data, 0, len));
                this.ImportConfig(xml,typeof(UserRecordB2B));
            }
            catch (Exception)
            {
            }
        }
    }
}
