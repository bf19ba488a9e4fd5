using Privotec.Core.Auth.V1;
using Privotec.Core.Protocols;

namespace Privotec.Core
{
    public partial class DataCenter
    {
        AuthTokenV1 _userToken;

        /// <summary>
        /// 登录得到的凭证；其通行证中的服务器组就是会话连接的行情服务器
        /// </summary>
        public AuthTokenV1 UserToken
        {
            get => _userToken;
            set
            {
                _userToken = value;
                ServerGroupsV2 = value?.AuthPassport?.ServerGroupsV2 ?? new List<DataServerGroup>();
                ServerGroupsV3 = value?.AuthPassport?.ServerGroupsV3 ?? new List<DataServerGroup>();
            }
        }
    }
}
