using Privotec.Core;
using Privotec.Core.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrabeTia.B2BApp.B2BCore
{
	enum AuthConnectType
	{
		Tcp,
		Http
	}
	interface IAuthCenterB2B
	{
		Task<UserToken> AuthAsync(string account, string password);
		WeiTuo WeiTuo { get; set; }
		String AuthCenterUrl { get; set; }
		List<AuthCenterItem> AuthCenterItemList { get; set; }
    }
}
