using CSharpGMS.Business.Auth;
using CSharpGMS.Business.Defines;
using CSharpGMS.Business.Events;
using CSharpGMS.Business.Session;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Unicode;

namespace CSharpGMS
{
    /// <summary>
    /// 主要实现所有GMS初始化操作流程：
    /// 1-GMS初始化
    /// 2-GMS 登录
    /// 3-GMS 代理
    /// </summary>
    class GmsInitial
    {
        #region Constants
        /// <summary>
        /// 超时时间检测间隔(second)
        /// </summary>
        private const uint TIMEOUT = 4;
        #endregion

        #region Proprities
        /// <summary>
        /// logger的接口
        /// </summary>
        private ILoggerHandler Logger { get; set; }
        /// <summary>
        /// 输出日志
        /// </summary>
        /// <param name="log"></param>
        private void LoggerInfo(string log)
        {
            Logger?.OnOutput(log);
        }

        /// <summary>
        /// 获取hxsdk.dll 在当前程序相对的文件路径
        /// </summary>
        /// <param name="setting">初始化的设置</param>
        /// <returns></returns>
        private string GetHxSdkPath(GmsSetting setting)
        {
            if(string.IsNullOrEmpty(setting.GmsHxSdkPath))
            {
                return System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "hxsdk.dll");
            }
            return setting.GmsHxSdkPath;
        }

        /// <summary>
        /// 初始化 GMS 认证信息
        /// </summary>
        /// <param name="authInterface"></param>
        /// <returns></returns>
        private bool InitAuth(IAuthHandler authInterface)
        {
            if(authInterface!= null)
            {
                if(authInterface.AuthInfo!=null)
                {
                    if(IsInitialized)
                    {
                        var authInfo = authInterface.AuthInfo;
                        var options = new JsonSerializerOptions() {
                            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.Create(UnicodeRanges.All)
                        };
                        var authInfoString = JsonSerializer.Serialize(authInfo,options);
                        if(!string.IsNullOrEmpty(authInfoString))
                        {
                            //请注意：JSON字符串不能出现 \n , \t 特殊字符，它会导致反序列化失败
                            using PinnedBytes authInfoPass = new(authInfoString, EncodingMode.Gbk2312);
                            try
                            {
                                GmsPInvoke.SetAuthInfo(authInfoPass.GetSourcePtr(0), (uint)authInfoPass.GetBytesCount());
                            }
                            catch (System.Exception ex)
                            {
                                Logger?.OnOutput("InitAuth:" + ex.Message);
                            }
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 初始化代理
        /// </summary>
        /// <param name="handler"></param>
        private void InitialProxy(IProxyHandler handler)
        {
            if(handler != null && handler.ProxyInfo !=null)
            {
                if(GmsSharp.Instance.IsInitialized())
                {
                    try
                    {
                        using var hostPass = new PinnedBytes(handler.ProxyInfo.Host, EncodingMode.Gbk2312, true);
                        using var accountPass = new PinnedBytes(handler.ProxyInfo.Account, EncodingMode.Gbk2312, true);
                        using var passwordPass = new PinnedBytes(handler.ProxyInfo.Password, EncodingMode.Gbk2312, true);
                        GmsPInvoke.SetProxy((int)handler.ProxyInfo.ConnectProxyType, hostPass.GetSourcePtr(0), handler.ProxyInfo.Port, accountPass.GetSourcePtr(0), passwordPass.GetSourcePtr(0));
                    }
                    catch (System.Exception ex)
                    {
                        Logger?.OnOutput("GMS Proxy Error:" + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// 输出日志的代理-用于传给对应的C++ dll
        /// </summary>
        private GmsHandlers.LogFunctionDelegate? LoggerDelegate { get; set; }

        /// <summary>
        /// 输出日志的Native 指针
        /// </summary>
        private IntPtr LoggerDelegateIntptr { get; set; }
        #endregion

        internal bool InitSDK(GmsSetting setting)
        {
            if (IsInitialized)
            {
                //已经初始化了
                Logger?.OnOutput("InitSDK: the gms had been Initialized!");
                return false;
            }
            //获取日志级别
            var logLevel = setting.LoggerHandler != null ? (int)setting.LoggerHandler.Level : (int)GmsLoggerLevel.Info;
            Logger = setting.LoggerHandler;
            LoggerDelegate = LoggerInfo;
            LoggerDelegateIntptr = Marshal.GetFunctionPointerForDelegate(LoggerDelegate);
            using var hxSdkPass = new PinnedBytes(GetHxSdkPath(setting), EncodingMode.Gbk2312, true);
            {
                try
                {
                    IsInitialized = GmsPInvoke.InitSdk(logLevel, LoggerDelegateIntptr, TIMEOUT, hxSdkPass.GetSourcePtr(0));
                    if (!IsInitialized)
                    {
                        Logger?.OnOutput("InitSdk Error!");
                    }
                }
                catch (System.Exception ex)
                {
                    Logger?.OnOutput("InitSDK:" + ex.Message);
                }
            }
            #region 代理初始化
            InitialProxy(setting.ProxyHandler);
            #endregion
            //GMS-Api Token
            return InitAuth(setting.AuthHandler);
        }

        internal bool IsInitialized { get; set; }
    }

    /// <summary>
    /// 包含GMS所有初始化信息一级回调接口
    /// </summary>
    public class GmsSetting
    {
        /// <summary>
        /// 要求传入 hxsdk.dll在当前相对路径的完整路径
        ///  【可选】不传入的情况下 动态链接库的路径默认是为当前程序的路径下的hxsdk.dll
        /// </summary>
        public string GmsHxSdkPath { get; set; } = null!;
        /// <summary>
        ///  【必须】GMS Api的身份认证信息-类似LCH
        /// </summary>
        public IAuthHandler AuthHandler { get; set; } = null!;
        /// <summary>
        ///  【可选】日志记录
        ///   传入此对象的话，GMS c++ 的所有日志将返回到此接口
        /// </summary>
        public ILoggerHandler LoggerHandler { get; set; } = null!;
        /// <summary>
        ///  【可选】用户网络代理
        /// </summary>
        public IProxyHandler ProxyHandler { get; set; } = null!;
    }
    /// <summary>
    /// GMS管理的对外接口，独立使用的时候可以作为单例
    /// </summary>
    public class GmsSharp
    {
        /// <summary>
        /// 相关设置
        /// </summary>
        private GmsSetting Settings { get; set; } = null!;
        /// <summary>
        /// 所有setting完成初始化
        /// </summary>
        private readonly GmsInitial _InitialControler = new();

        /// <summary>
        /// 单例
        /// </summary>
        private static readonly Lazy<GmsSharp> single = new Lazy<GmsSharp>(() => new GmsSharp());
        /// <summary>
        /// 不能单独外部实例化-单例模式
        /// </summary>
        protected GmsSharp()
        {

        }
        /// <summary>
        /// 检测传入的 相关setting是否满足GMS创建的要求 这里面的参数不需要严格检测
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        private bool CheckParams(GmsSetting settings)
        {
            if (string.IsNullOrEmpty(settings.GmsHxSdkPath) || !System.IO.File.Exists(settings.GmsHxSdkPath))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 单例 --原则上讲客户端程序有多少个Api链接就使用多个GmsSharp实例
        /// </summary>
        public static GmsSharp Instance { get => single.Value; }
        /// <summary>
        /// 初始化GMS
        /// </summary>
        /// <returns></returns>
        public bool Initialize(GmsSetting settings)
        {
            if (!CheckParams(settings))
            {
                settings?.LoggerHandler?.OnOutput("hxsdk.dll wrong path!please check it!");
                return false;
            }
            Settings = settings;
            return _InitialControler.InitSDK(settings);
        }
        /// <summary>
        /// 输入相关的日志
        /// </summary>
        /// <param name="info"></param>
        public void LoggerInfo(string info)
        {
            Settings?.LoggerHandler?.OnOutput(info);
        }
        /// <summary>
        /// 是否初始化
        /// </summary>
        /// <returns></returns>
        public bool IsInitialized()
        {
            return _InitialControler.IsInitialized;
        }

    }

    /// <summary>
    /// 将传入的String转换为Byte的指针
    /// </summary>
    internal class PinnedBytes : IDisposable
    {
        private bool _disposed;

        #region Proprites
        private string _sourceString { get; set; }
        private byte[] _bytes { get; set; }
        /// <summary>
        /// GC内存指针
        /// </summary>
        private GCHandle _handler { get; set; }
        #endregion
        public PinnedBytes(string sourceString, Encoding codeding, bool isWithTerminator = false)
        {
            _sourceString = sourceString;
            if (!string.IsNullOrEmpty(sourceString))
            {
                if (isWithTerminator)
                {
                    var byteCount = codeding.GetByteCount(sourceString);
                    _bytes = new byte[byteCount + 1];
                    codeding.GetBytes(sourceString, 0, sourceString.Length, _bytes, 0);
                }
                else
                {
                    _bytes = codeding.GetBytes(_sourceString);
                }
                _handler = GCHandle.Alloc(_bytes, GCHandleType.Pinned);
            }
        }

        public IntPtr GetSourcePtr(int index)
        {
            if (string.IsNullOrEmpty(_sourceString))
            {
                return new IntPtr(0);
            }
            return Marshal.UnsafeAddrOfPinnedArrayElement(_bytes, index);
        }
        public int GetBytesCount()
        {
            if (_bytes != null)
            {
                return _bytes.Length;
            }
            return 0;
        }
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            else
            {
                if (_handler.IsAllocated)
                {
                    _handler.Free();
                }
                _disposed = true;
            }
        }
    }
    /// <summary>
    /// 将传送的参数转换为非托管的指针
    /// C#--UTF8
    /// C++ STD::String
    /// </summary>
    internal partial struct NativeUtf8String : IDisposable
    {
        /// <summary>
        /// 非托管指针(native pointer)
        /// </summary>
        private IntPtr _handle;

        /// <summary>
        /// 是否释放
        /// </summary>
        private bool _disposed;
        public NativeUtf8String(string originalString)
        {
            _disposed = false;
            try
            {
                _handle = Marshal.StringToCoTaskMemUTF8(originalString);
            }
            catch (OutOfMemoryException)
            {
                _handle = IntPtr.Zero;
            }
        }
        public IntPtr Handle => _handle;
    }
}
