/*
 * Declares the auth request kinds that handlers match on, and the settings that identify an app
 * and carry its key.
 */
namespace Syleren.Identity.Client.Application.Contracts.Dto
{
    public enum AuthRequestType
    {
        MD5=0,
        Salt=1,
        SaltTest=2,
        SaltDebug=3,
        Pwd=4,
        /// <summary>
        /// Unknown has the value 0, like MD5, so the two compare equal.
        /// </summary>
        Unknown=MD5,
        Account=5
    }
    public interface IAppInfo
    {
        string Appid { get; set; }
        string EncryptedKey { get; set; }
        string InitialValue { get; set; }
        string ProductName { get; set; }
    }
}
