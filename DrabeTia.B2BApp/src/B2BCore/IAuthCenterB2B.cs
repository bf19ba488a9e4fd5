/*
 * Declares the auth-center contract: an async call turning a login token into an auth token, plus
 * URL, item list and WeiTuo object.
 */
using Privotec.Core;
using Privotec.Core.Auth.V1;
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
		Task<AuthTokenV1> AuthAsync(AuthLoginTokenV1 authLoginTokenV1);
		WeiTuo WeiTuo { get; set; }
		String AuthCenterUrl { get; set; }
		List<AuthCenterItem> AuthCenterItemList { get; set; }
    }
}
