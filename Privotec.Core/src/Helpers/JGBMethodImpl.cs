/*
 * Hook through which a hosting program hands the SDK its folders. When nothing sets the callback,
 * or it answers null, callers use the product folder (PrivotecHelper.GetProductPath).
 */
namespace Privotec.Core.Conf
{
    public enum EPathType
    {
        PathTypeRootPath,
        PathTypeConf,
    }

    public static class JGBMethodImpl
    {
        public static Func<EPathType, string> GetIFinDPathCallBack { get; set; }
    }
}
