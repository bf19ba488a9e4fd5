/*
 * Keeps the login history as an ordered collection with the most recently used record last, and
 * lets a B2B account hold one record per business type. UpdateUser replaces the matching entry and
 * appends the new one. FindUserhistoryRecord and FindLastUserRecord read from the end, and
 * DeleteUser removes entries by name and type. Load fills the collection from an encoded file
 * through the inherited ImportConfig.
 */
using DrabeTia.B2BApp.B2BBase;
using Privotec.Core;
using Privotec.Core.Protocols;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace DrabeTia.B2BApp.B2BCore
{
    /// <summary>
    /// B2B的登录账号历史记录
    /// </summary>
    class UserRecordHistoryB2B : UserRecordHistory
    {
        /// <summary>
        /// override父类的历史账号更新,需要更新B2B账号的账户类型等参数
        /// </summary>
        /// <param name="record"></param>
        public override void UpdateUser(UserRecord record)
        {
            var record_b2b = record as UserRecordB2B;
            if (record_b2b != null && record.IsGuest() == false)
            {
                // A record matches when its stored name, with trailing spaces trimmed, equals the
                // new name and its business type is the same; so "1001" under two business types
                // stays as two entries.
                this.RemoveAll(it => (it.InputedUserName.TrimEnd().Equals(record_b2b.InputedUserName) && (it as UserRecordB2B)?.YWLBTypes == record_b2b.YWLBTypes));
                this.Add(record);    // 更新访问的用户总是放在最后面
            }
            else
            {
                base.UpdateUser(record);
            }
        }

        /// <summary>
        /// 查找最近访问的共存账户
        /// </summary>
        /// <param name="InputedUserName"></param>
        /// <param name="parameter">最近访问的账户类型</param>
        /// <returns></returns>
        public override UserRecord FindUserhistoryRecord(string InputedUserName, object parameter = null)
        {
            // The filters are chained lazily: by name or by non-guest first, then by business type
            // if one is given. Last then returns the most recently appended match, or null when
            // none remains.
            IEnumerable<UserRecord> records = this.Where(it => true);
            if (!string.IsNullOrEmpty(InputedUserName))
            {
                records = records.Where(record => (record.InputedUserName == InputedUserName));
            }
            else // 没有指定账户名称, 找到最后登录非游客账户
            {
                records = records.Where(it => it.IsGuest() == false);
            }

            // Any parameter that is not a YWLBTypes value, null included, skips the type filter.
            if (parameter is YWLBTypes)
            {
                var ywlb = (YWLBTypes)parameter;
                records = records.Where(record => (record is UserRecordB2B recordB2B) && recordB2B.YWLBTypes == ywlb);
            }

            if (records.Any())
            {
                return records.Last();
            }

            return null;
        }

        /// <summary>
        /// B2B的历史记录特有的删除方法
        /// </summary>
        /// <param name="InputedUserName"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool DeleteUser(string InputedUserName, object parameter = null)
        {
            if (parameter is YWLBTypes ywlb)
            {
                // Returns true even when nothing matched; only the path without a type returns the
                // base result.
                this.RemoveAll(it => (it.InputedUserName.Equals(InputedUserName) && (it as UserRecordB2B)?.YWLBTypes == ywlb));
            }
            else
            {
                return base.DeleteUser(InputedUserName, parameter);
            }

            return true;
        }

        // B2B的登录账号历史记录,查询用户账户类型
        public UserRecordB2B FindLastUserRecord()
        {
            return this.LastOrDefault(it => it is UserRecordB2B) as UserRecordB2B;
        }

        /// <summary>
        /// Load login user record
        /// </summary>
        /// <param name="path">file path</param>
        public void Load(string path)
        {
            // Any failure, such as a missing file or bad content, is swallowed, so callers get no
            // signal that loading failed.
            try
            {
                int err = 0;
                // The ref argument comes back as the decoded byte count, which limits the UTF-8
                // conversion below.
                var ret = PrivotecHelper.SelfStockBase64Decode(File.ReadAllText(path, Encoding.ASCII), ref err);
                var ele = XElement.Parse(Encoding.UTF8.GetString(ret, 0, err));
                this.ImportConfig(ele, typeof(UserRecordB2B));
            }
            catch (Exception) { }
        }
    }
}
