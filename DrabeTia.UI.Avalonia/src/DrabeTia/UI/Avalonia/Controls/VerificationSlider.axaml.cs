/*
 * Runs a slide-puzzle check inside a window. When the window opens it hooks up the pointer
 * handlers and asks AuthCenter for a preprocess response, which supplies the URL parameters, a
 * signature, two image IDs and a starting offset. It then downloads the background and the piece,
 * and places the piece and the handle at that offset. Pressing, moving and releasing the handle
 * drags the piece, then sends a "left;top;width;height" phrase to be checked. A passed check
 * stores the ticket, sends an SMS code and closes the window. Failures go to OnError and through
 * Refresh, whose shared counter limits reloads.
 */
using System.IO;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Media.Imaging;
using Avalonia.Layout;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Privotec.Core.Protocols;
using DrabeTia.Util;
using Privotec.Core;
using Privotec.Core.Auth.V1;
using Newtonsoft.Json.Linq;
using DrabeTia.UI.ViewBase;
using System;
using System.Globalization;

namespace DrabeTia.UI.Avalonia.Controls
{
    public partial class VerificationSlider : WindowImplBase
    {
        #region Class Data Member

        /// <summary>
        /// These are static, so all instances share them. The hand is shown from press until
        /// release, and the arrow comes back on release.
        /// </summary>
        static readonly Cursor cursorArrow = new Cursor(StandardCursorType.Arrow);
        static readonly Cursor cursorDragMove = new Cursor(StandardCursorType.Hand);

        /// <summary>
        /// This is the distance from the pointer to the piece's left edge, taken on press. Each
        /// move subtracts it, so the piece keeps its grip point instead of jumping under the
        /// pointer.
        /// </summary>
        private double offsetX;
        private double offsetY;

        /// <summary>
        /// PressedHandler sets isCanDrag and ReleasedHandler clears it. MovedHandler sets isMoved and
        /// each release clears it, so a press and release with no move sends no check.
        /// </summary>
        private bool isCanDrag = false;
        private bool isMoved = false;

        /// <summary>
        /// Taken from the preprocess response. Every image request and the position check send it,
        /// which ties them to the puzzle now loaded.
        /// </summary>
        private string urlParams = string.Empty;

        private string imgBackUID = string.Empty;
        private string imgFrontUID = string.Empty;
        /// <summary>
        /// ticket comes from a passed check and phrase is built on release. SendSMSVerifyCode and
        /// OnSuccess read both from these fields.
        /// </summary>
        private string ticket = string.Empty;
        private string phrase = string.Empty;
        private string signature = string.Empty;

        // 刷新计数
        private int refreshCount = 0;

        /// <summary>
        /// Handle images: Normal while idle and after release, Drag while the pointer is pressed;
        /// served by this part, so every program that opens the slider has them.
        /// </summary>
        private const string sliderBmpNormal = "avares://DrabeTia.UI.Avalonia/Assets/LoginBox/Normal.png";
        private const string sliderBmpDrag = "avares://DrabeTia.UI.Avalonia/Assets/LoginBox/Drag.png";

        // SendVerifyCode 需要的参数
        private AuthPublicKeyV1 authPublicKey;
        /// <summary>
        /// The caller sets these. OnError receives message text. OnSuccess receives the key,
        /// phrase, ticket and signature that the SMS request used.
        /// </summary>
        public Action<string> OnError;
        public Action<AuthPublicKeyV1, string, string, string> OnSuccess;
        #endregion

        #region Class Base Method

        public VerificationSlider()
        {
            InitializeComponent();
            // Wiring and loading wait for Opened, so the network requests start only once the
            // window is shown.
            Opened += VerificationSliderOpened;
        }

        private async void VerificationSliderOpened(object sender, EventArgs e)
        {
            this.DataContext = this;
            btnClose.Click += BtnCloseClick;

            // 拖动滑块
            imgSlider.PointerMoved += MovedHandler;
            imgSlider.PointerPressed += PressedHandler;
            imgSlider.PointerReleased += ReleasedHandler;

            await LoadImage();
        }


        #endregion

        #region Click Event 

        /// <summary>
        /// 关闭按钮，单击
        /// </summary>
        void BtnCloseClick(object sender, RoutedEventArgs e)
        {
            // Detaches every handler added in VerificationSliderOpened before closing.
            btnClose.Click -= BtnCloseClick;
            imgSlider.PointerMoved -= MovedHandler;
            imgSlider.PointerPressed -= PressedHandler;
            imgSlider.PointerReleased -= ReleasedHandler;
            Close();

        }

        #endregion

        #region Load Image

        /// <summary>
        /// 刷新验证码
        /// </summary>
        private async Task Refresh()
        {
            // The counter is never reset, so it spans every reload of this window. Calls one and
            // two raise it to 1 and 2 and reload; call three raises it to 3, which is over 2, so
            // it reports and closes.
            refreshCount += 1;
            if (refreshCount > 2)
            {
                OnError?.Invoke("重试超过3次，重试失败");
                this.Close();
                return;
            }
            try
            {
                // LoadImage reports its own failures and calls Refresh itself. This catch only
                // sees exceptions that escape it.
                await LoadImage();
            }
            catch (Exception)
            {
                OnError?.Invoke(EnumErrorMsg.预处理解析失败.ToString());
            }


        }

        /// <summary>
        /// 第三方校验接口
        /// </summary>
        /// <param name="phrase">left;top;width;height</param>
        private async Task GetTicket(string phrase)
        {
            string respCheckCodeImg = await AuthCenter.CheckVerifyCodeImg(urlParams, phrase);
            try
            {
                JObject jObjCheckCodeImg = JObject.Parse(respCheckCodeImg);
                JToken errcodeCheckCodeImg = jObjCheckCodeImg["code"];
                JToken errmsgCheckCodeImg = jObjCheckCodeImg["msg"];
                // If the "code" field is missing, this line throws, and the catch below reports a
                // parse failure instead.
                if (errcodeCheckCodeImg.ToString() != "0")
                {
                    OnError?.Invoke(EnumErrorMsg.验证失败.ToString() + "，请重试");
                    Refresh();
                }
                else
                {
                    // Must be stored before the send, because SendSMSVerifyCode reads the ticket
                    // from the field.
                    ticket = jObjCheckCodeImg["ticket"].ToString();
                    // 验证成功后发送验证码， 在回调中打开输入验证码页面
                    var refreshCountBefore = refreshCount;
                    await SendSMSVerifyCode();
                    // Closes whatever the SMS result was, unless the send started a reload; the
                    // caller learns the result only through the callbacks.
                    if (refreshCount == refreshCountBefore)
                    {
                        this.Close();
                    }
                }
            }
            catch (Exception)
            {
                OnError?.Invoke(EnumErrorMsg.预处理解析失败.ToString());
                Refresh();
            }
        }

        public double RelativeX { get; set; }
        public double RelativeY { get; set; }
        /// <summary>
        /// The caller must set this before a drag completes, because the SMS request sends it.
        /// </summary>
        public string PhoneNumber { get; set; }
        /// <summary>
        /// 获取图片数据
        /// </summary>
        private async Task LoadImage()
        {
            string respPreHandle = await AuthCenter.GetVerifyCodeImgPreHandle();
            // A null or empty body counts as a network error.
            if (string.IsNullOrEmpty(respPreHandle))
            {
                OnError?.Invoke(EnumErrorMsg.网络错误.ToString());
                Refresh();
                return;
            }
            try
            {
                JObject jObj = JObject.Parse(respPreHandle);
                var errcode = jObj["status_code"];
                // 错误码  https://docs.dun.163.com/api/slide-verify/server-api/preprocess?#_3-1-3-%E9%A2%84%E5%A4%84%E7%90%86-api-%E7%9A%84-http-%E5%93%8D%E5%BA%94-body
                string strErrorCode = errcode.ToString();
                var strErrorMsg = jObj["status_msg"];
                switch (strErrorCode)
                {
                    case "0":
                        // Index 0 of imgs is used as the background and index 1 as the piece. A
                        // missing key throws and lands in the catch.
                        this.urlParams = jObj["data"]["urlParams"]?.ToString();
                        this.signature = jObj["data"]["sign"]?.ToString();
                        this.imgBackUID = jObj["data"]["imgs"][0]?.ToString();
                        this.imgFrontUID = jObj["data"]["imgs"][1]?.ToString();
                        // The explicit JToken-to-int cast throws if initx or inity is absent or
                        // not numeric.
                        RelativeX = (int)jObj["data"]["initx"];
                        RelativeY = (int)jObj["data"]["inity"];
                        break;
                    default:
                        OnError?.Invoke(EnumErrorMsg.验证失败.ToString() + "，请重试");
                        Refresh();
                        break;
                }
            }
            catch (Exception)
            {
                OnError?.Invoke(EnumErrorMsg.预处理解析失败.ToString());
                Refresh();
                return;
            }

            // Fetches the two images one after the other with the same urlParams. If either is
            // null, the window reloads instead of showing half a puzzle.
            using Stream imgBackStream = await AuthCenter.GetVerifyCodeImg(imgBackUID, urlParams);
            using Stream imgFrontStream = await AuthCenter.GetVerifyCodeImg(imgFrontUID, urlParams);
            if (imgBackStream == null || imgFrontStream == null)
            {
                OnError?.Invoke(EnumErrorMsg.图片请求失败.ToString() + ", 请重试。");
                Refresh();
                return;
            }

            imgBack.Source = new Bitmap(imgBackStream);
            imgFront.Source = new Bitmap(imgFrontStream);

            imgSlider.Source = StringExtension.LoadBitmapByURI(sliderBmpNormal);


            // The piece and the handle share one left value so they move as a unit. Only the piece
            // gets a top, taken from inity.
            Canvas.SetLeft(imgFront, RelativeX);
            Canvas.SetLeft(imgSlider, RelativeX);
            Canvas.SetTop(imgFront, RelativeY);
        }

        /// <summary>
        /// 第二步：发送验证码
        /// </summary>
        /// <returns></returns>
        private async Task SendSMSVerifyCode()
        {
            // The key is fetched once and reused for any later send from this window.
            if (authPublicKey == null)
            {
                authPublicKey = await AuthCenter.GetAuthPublicKeyAsync();
            }
            // The country code is fixed at "86".
            string respSendSMS = await AuthCenter.SendVerifyCode("86", PhoneNumber, authPublicKey,
                               phrase,
                               this.ticket,
                               this.signature);
            try
            {
                JObject jObjSendSMS = JObject.Parse(respSendSMS);
                JToken errcodeSendSMS = jObjSendSMS["errorcode"];
                JToken errmsgSendSMS = jObjSendSMS["errormsg"];
                // A non-zero errorcode passes the server's errormsg straight to OnError. This path
                // does not reload.
                if (errcodeSendSMS.ToString() != "0")
                {
                    OnError?.Invoke(errmsgSendSMS?.ToString());
                }
                else
                {
                    OnSuccess?.Invoke(authPublicKey, phrase, ticket, this.signature);
                }
            }
            catch (Exception)
            {
                OnError?.Invoke(EnumErrorMsg.发送验证码解析出错.ToString());
                Refresh();
            }
        }

        #endregion

        #region Control Event

        void ReleasedHandler(object sender, PointerReleasedEventArgs e)
        {
            isCanDrag = false;
            this.Cursor = cursorArrow;
            if (!isMoved)
            {
                return;
            }
            isMoved = false;
            try
            {
                double left = Canvas.GetLeft(imgFront);
                double top = Canvas.GetTop(imgFront);

                // Example: the piece at left 120.5 and top 40 on a 320×160 background gives
                // "120.5;40;320;160".
                phrase = left.ToString(CultureInfo.InvariantCulture) + ";" + top.ToString(CultureInfo.InvariantCulture) + ";" + imgBack.Source.Size.Width.ToString(CultureInfo.InvariantCulture) + ";" + imgBack.Source.Size.Height.ToString(CultureInfo.InvariantCulture);

                // Not awaited, so the handle and track reset below happen at once while the check
                // is still pending.
                GetTicket(phrase);

                imgSlider.Source = StringExtension.LoadBitmapByURI(sliderBmpNormal);

                this.rectTrack.Width = 0;
            }
            catch (Exception ex)
            {
                Logger.Error("滑块拖动点击异常:" + ex.Message + " " + ex.StackTrace, true);
            }
        }

        void PressedHandler(object sender, PointerPressedEventArgs e)
        {
            try
            {
                isCanDrag = true;
                // Example: a press at X 150 while the piece's left is 30 gives offsetX 120.
                offsetX = e.GetPosition(this).X - Canvas.GetLeft(imgFront);
                offsetY = e.GetPosition(this).Y - Canvas.GetTop(imgFront);
                this.Cursor = cursorDragMove;
                imgSlider.Source = StringExtension.LoadBitmapByURI(sliderBmpDrag);
            }
            catch (Exception ex)
            {
                Logger.Error("滑块拖动点击异常:" + ex.Message + " " + ex.StackTrace, true);
            }
        }

        void MovedHandler(object sender, PointerEventArgs e)
        {
            if (!isCanDrag)
            {
                return;
            }
            try
            {
                var image = sender as Image;
                if (image == null)
                {
                    return;
                }

                // Capturing the pointer keeps move events coming to the handle even when the
                // pointer leaves its bounds.
                e.Pointer.Capture(image);

                isMoved = true;
                // Continuing the example, the pointer at X 200 gives x = 80. The piece, handle and
                // track width all become 80.
                var x = e.GetPosition(this).X - offsetX;
                

                // A pointer at X 100 gives x = -20, so everything is clamped to 0 rather than
                // moving left of the track.
                if (x < 0)
                {
                    Canvas.SetLeft(imgFront, 0);
                    Canvas.SetLeft(imgSlider, 0);

                    this.rectTrack.Width = 0;

                    return;
                }

                Canvas.SetLeft(imgFront, x);
                Canvas.SetLeft(imgSlider, x);

                this.rectTrack.Width = x;

            }
            catch (Exception ex)
            {
                Logger.Error("滑块拖动异常" + ex.Message, true);
            }
        }

        #endregion


    }
}
