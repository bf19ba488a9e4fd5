namespace Privotec.Sdk
{
    public static class Helpers
    {
        /// <summary>The signed-in user's id, null before login.</summary>
        public static string GetUserID() => Privotec.Core.DataCenter.Current.UserToken?.Info?.UserID;
    }
}
