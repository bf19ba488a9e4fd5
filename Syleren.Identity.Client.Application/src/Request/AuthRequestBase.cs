/*
 * Connection settings that every request carries; Helpers.Validate calls Validate, which requires
 * only AuthCenterHost.
 */
using Syleren.Identity.Client.Application.Contracts.Dto;
using System;

namespace Syleren.Identity.Client.Application.Contracts.Request
{
    public class AuthRequestBase
    {
        public string AuthCenterHost { get; set; }
        public string SecurityHost { get; set; } = "http://security.cyvinor.com.cn";
        public string AuthCenterPort { get; set; }
        public string AppId { get; set; }

        /// <summary>
        /// Throws for a null or empty AuthCenterHost; the port, AppId and SecurityHost are not
        /// checked.
        /// </summary>
        internal void Validate()
        {
            if (string.IsNullOrEmpty(this.AuthCenterHost))
            {
                throw new ArgumentNullException(nameof(AuthCenterHost));
            }
        }
    }
}
