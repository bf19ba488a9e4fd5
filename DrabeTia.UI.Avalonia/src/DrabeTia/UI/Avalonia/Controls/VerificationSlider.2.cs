/*
 * A slider-captcha window: when it opens it fetches a challenge, draws a background image with a
 * movable front piece, and lets the user drag the piece along a track. On release it sends the
 * piece position as a phrase to get a ticket. With that ticket it requests an SMS code for
 * PhoneNumber and reports the outcome through OnSuccess or OnError. Failures in any step go
 * through Refresh, which reloads the challenge until its retry limit closes the window.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using DrabeTia.Glue;
using Privotec.Core;
using Privotec.Core.Auth.V1;
using Privotec.Core.Protocols;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Avalonia.Markup.Xaml;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class VerificationSlider : Window
    {
        /// <summary>
        /// isCanDrag is set while the pointer is pressed on the slider. isMoved records that at
        /// least one move happened, so a plain click without a drag never submits a phrase.
        /// </summary>
        private bool isCanDrag = false;
        private bool isMoved = false;
        private string urlParams = string.Empty;
        private string imgBackUID = string.Empty;
        private string imgFrontUID = string.Empty;
        private string ticket = string.Empty;
        private string phrase = string.Empty;
        private string signature = string.Empty;
        /// <summary>
        /// Counts Refresh calls over the window's lifetime. It is never reset in this code, so the
        /// limit applies across every reload.
        /// </summary>
        private int refreshCount = 0;
        /// <summary>
        /// Distance from the pointer to imgFront's top-left corner at press time. MovedHandler
        /// subtracts it so the piece keeps its grab point instead of jumping to the pointer.
        /// </summary>
        private double offsetX;
        private double offsetY;

        private static readonly Cursor cursorArrow = new Cursor(StandardCursorType.Arrow);
        private static readonly Cursor cursorDragMove = new Cursor(StandardCursorType.Hand);

        private const string sliderBmpNormal = "avares://DrabeTia.Mvvm/Assets/LoginBox/Normal.png";
        private const string sliderBmpDrag = "avares://DrabeTia.Mvvm/Assets/LoginBox/Drag.png";

        private PrivotecIcon btnClose;
        private global::Avalonia.Controls.Shapes.Rectangle rectTrack;
        private global::Avalonia.Controls.Image imgBack;
        private global::Avalonia.Controls.Image imgFront;
        private global::Avalonia.Controls.Image imgSlider;

        /// <summary>
        /// Fetched once and then reused for every SMS request made by this window.
        /// </summary>
        private AuthPublicKeyV1 authPublicKey;

        /// <summary>
        /// 抛出错误事件
        /// </summary>
        public Action<string> OnError;

        /// <summary>
        /// 抛出验证成功事件
        /// </summary>
        public Action<AuthPublicKeyV1, string, string, string> OnSuccess;

        /// <summary>
        /// Initial piece position taken from the challenge's initx and inity values.
        /// </summary>
        public double RelativeX { get; set; }

        public double RelativeY { get; set; }

        public string PhoneNumber { get; set; }

        public VerificationSlider()
        {
            InitializeComponent();
            Opened += VerificationSliderOpened;
        }

        private async void VerificationSliderOpened(object sender, EventArgs e)
        {
            await LoadImage();
        }

        private void BtnCloseClick(object sender, RoutedEventArgs e)
        {
            // Detaching the button and pointer handlers before closing stops a drag or click
            // arriving during close from starting another request.
            btnClose.Click -= BtnCloseClick;

            imgSlider.PointerMoved -= MovedHandler;
            imgSlider.PointerPressed -= PressedHandler;
            imgSlider.PointerReleased -= ReleasedHandler;

            this.Close();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);

            btnClose = this.FindControl<PrivotecIcon>("btnClose");
            rectTrack = this.FindControl<global::Avalonia.Controls.Shapes.Rectangle>("rectTrack");
            imgBack = this.FindControl<global::Avalonia.Controls.Image>("imgBack");
            imgFront = this.FindControl<global::Avalonia.Controls.Image>("imgFront");
            imgSlider = this.FindControl<global::Avalonia.Controls.Image>("imgSlider");

            btnClose.Click += BtnCloseClick;
            imgSlider.PointerMoved += MovedHandler;
            imgSlider.PointerPressed += PressedHandler;
            imgSlider.PointerReleased += ReleasedHandler;
        }

        /// <summary>
        /// Each call increments the counter before checking the limit. Calls 1 and 2 reload the
        /// challenge, and call 3 reports the retry error and closes. LoadImage calls Refresh again
        /// on its own failures, and the counter is what bounds that mutual recursion.
        /// </summary>
        private async void Refresh()
        {
            refreshCount++;

            if (refreshCount > 2)
            {
                OnError?.Invoke("重试超过3次，重试失败");
                Close();
                return;
            }

            try
            {
                await LoadImage();
            }
            catch (Exception)
            {
                OnError?.Invoke(EnumErrorMsg.预处理解析失败.ToString());
            }
        }

        /// <summary>
        /// Parses the check response and requires "code" to be "0". Only then is the ticket stored,
        /// the SMS code requested, and the window closed. The try also covers SendSMSVerifyCode, so
        /// any exception it throws ends in Refresh.
        /// </summary>
        private async void GetTicket(string phrase)
        {
            string respCheckCodeImg =
                await AuthCenter.CheckVerifyCodeImg(urlParams, phrase);

            JObject jObjCheckCodeImg;
            try
            {
                jObjCheckCodeImg = JObject.Parse(respCheckCodeImg);
                var errcodeCheckCodeImg = jObjCheckCodeImg["code"];
                var errmsgCheckCodeImg = jObjCheckCodeImg["msg"];

                if (errcodeCheckCodeImg.ToString() != "0")
                {
                    OnError?.Invoke(EnumErrorMsg.验证失败.ToString() + "，请重试");
                    Refresh();
                    return;
                }

                ticket = jObjCheckCodeImg["ticket"].ToString();
                await SendSMSVerifyCode();
                Close();
            }
            catch (Exception)
            {
                OnError?.Invoke(EnumErrorMsg.预处理解析失败.ToString());
                Refresh();
            }
        }

        // 用于加载资源
        private IBitmap LoadBitmap(string uri)
        {
            // Returns null when the asset cannot be opened, which leaves the slider image empty
            // rather than failing.
            var assets = AvaloniaLocator.Current.GetService<IAssetLoader>();

            try
            {
                var bmp = new Bitmap(assets.Open(new Uri(uri)));
                return bmp;
            }
            catch
            {
                return null;
            }
        }

        // 加载验证码图片
        private async Task LoadImage()
        {
            // An empty or null response counts as a network error and triggers a reload.
            string respPreHandle = await AuthCenter.GetVerifyCodeImgPreHandle();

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
                string strErrorCode = errcode.ToString();
                var strErrorMsg = jObj["status_msg"];
                // Only "0" is accepted. The listed codes fall through to default and get the same
                // retry handling as any unknown code.
                switch (strErrorCode)
                {
                    case "0":
                        urlParams = jObj["data"]["urlParams"]?.ToString();
                        signature = jObj["data"]["sign"]?.ToString();
                        // imgs[0] is the background and imgs[1] is the movable piece. A missing
                        // entry or a missing initx or inity throws, and the catch below handles
                        // it.
                        imgBackUID = jObj["data"]["imgs"][0]?.ToString();
                        imgFrontUID = jObj["data"]["imgs"][1]?.ToString();
                        RelativeX = (int)jObj["data"]["initx"];
                        RelativeY = (int)jObj["data"]["inity"];
                        break;
                    case "-1001":
                    case "-1005":
                    case "-1006":
                    case "-1007":
                    default:
                        OnError?.Invoke(EnumErrorMsg.验证失败.ToString() + "，请重试");
                        Refresh();
                        return;
                }
            }
            catch (Exception)
            {
                OnError?.Invoke(EnumErrorMsg.预处理解析失败.ToString());
                Refresh();
                return;
            }

            Stream imgBackStream = await AuthCenter.GetVerifyCodeImg(imgBackUID, urlParams);
            Stream imgFrontStream = await AuthCenter.GetVerifyCodeImg(imgFrontUID, urlParams);

            // Both images are required. Whichever stream did arrive is disposed before retrying.
            if (imgBackStream == null || imgFrontStream == null)
            {
                imgBackStream?.Dispose();
                imgFrontStream?.Dispose();
                OnError?.Invoke(EnumErrorMsg.图片请求失败.ToString() + ", 请重试。");
                Refresh();
                return;
            }

            // Each Bitmap is built from its stream before the streams are disposed, so the image
            // data is already read.
            imgBack.Source = new Bitmap(imgBackStream);
            imgFront.Source = new Bitmap(imgFrontStream);
            imgBackStream.Dispose();
            imgFrontStream.Dispose();
            imgSlider.Source = LoadBitmap(sliderBmpNormal);

            // The piece and the slider start at the server's initial X. Only the piece also takes
            // the initial Y.
            Canvas.SetLeft(imgFront, RelativeX);
            Canvas.SetLeft(imgSlider, RelativeX);
            Canvas.SetTop(imgFront, RelativeY);
        }

        private async Task SendSMSVerifyCode()
        {
            if (authPublicKey == null)
            {
                authPublicKey = await AuthCenter.GetAuthPublicKeyAsync();
            }

            // This response uses errorcode and errormsg keys, unlike the other responses in this
            // class. A non-zero code reports the server message but does not refresh.
            string respSendSMS =
                await AuthCenter.SendVerifyCode(PhoneNumber, authPublicKey, phrase, ticket, signature);

            try
            {
                JObject jObjSendSMS = JObject.Parse(respSendSMS);
                var errcodeSendSMS = jObjSendSMS["errorcode"];
                var errmsgSendSMS = jObjSendSMS["errormsg"];

                if (errcodeSendSMS.ToString() != "0")
                {
                    OnError?.Invoke(errmsgSendSMS?.ToString());
                }
                else
                {
                    OnSuccess?.Invoke(authPublicKey, phrase, ticket, signature);
                }
            }
            catch (Exception)
            {
                OnError?.Invoke(EnumErrorMsg.发送验证码解析出错.ToString());
                Refresh();
            }
        }

        #region 拖动事件

        private void ReleasedHandler(object sender, PointerReleasedEventArgs e)
        {
            this.isCanDrag = false;
            Cursor = cursorArrow;
            if (this.isMoved)
            {
                try
                {
                    this.isMoved = false;
                    // The piece's final left and top are the answer. With left 123.5, top 40, and
                    // a 300×150 background, the phrase is "123.5;40;300;150". Invariant culture
                    // keeps '.' as the decimal separator in every locale.
                    double left = Canvas.GetLeft(imgFront);
                    double top = Canvas.GetTop(imgFront);

                    phrase = left.ToString(CultureInfo.InvariantCulture)
                        + ";"
                        + top.ToString(CultureInfo.InvariantCulture)
                        + ";"
                        + imgBack.Source.Size.Width.ToString(CultureInfo.InvariantCulture)
                        + ";"
                        + imgBack.Source.Size.Height.ToString(CultureInfo.InvariantCulture);

                    // GetTicket is async void and is not awaited, so the slider image and track
                    // reset below run before the server replies.
                    GetTicket(phrase);

                    imgSlider.Source = LoadBitmap(sliderBmpNormal);
                    rectTrack.Width = 0;
                }
                catch (Exception ex)
                {
                    Logger.Info("滑块拖动点击异常:" + ex.Message, true);
                }
            }
        }

        private void PressedHandler(object sender, PointerPressedEventArgs e)
        {
            try
            {
                this.isCanDrag = true;
                // Positions are taken relative to the window, matching MovedHandler, so the offset
                // math uses one coordinate space.
                double x = e.GetPosition(this).X;
                double y = e.GetPosition(this).Y;

                // ImgFront的Canvas.Left即为滑动的距离
                offsetX = x - Canvas.GetLeft(imgFront);
                offsetY = y - Canvas.GetTop(imgFront);

                Cursor = cursorDragMove;

                imgSlider.Source = LoadBitmap(sliderBmpDrag);
            }
            catch (Exception ex)
            {
                Logger.Info("滑块拖动点击异常:" + ex.Message, true);
            }
        }

        private void MovedHandler(object sender, PointerEventArgs e)
        {
            if (this.isCanDrag)
            {
                try
                {
                    Image img = sender as Image;
                    if (img != null)
                    {
                        // Capturing the pointer on the slider keeps move events coming when the
                        // pointer leaves the image during a fast drag.
                        e.Pointer.Capture(img);
                        this.isMoved = true;
                        // Example: with offsetX 30 and the pointer at 250, x is 220, so the piece,
                        // the slider, and the track width all become 220. With the pointer at 20,
                        // x is -10 and is clamped to 0.
                        double x = e.GetPosition(this).X - offsetX;
                        if (x < 0)
                        {
                            Canvas.SetLeft(imgFront, 0);
                            Canvas.SetLeft(imgSlider, 0);
                            rectTrack.Width = 0;
                        }
                        else
                        {
                            Canvas.SetLeft(imgFront, x);
                            Canvas.SetLeft(imgSlider, x);
                            rectTrack.Width = x;
                        }
                    }
                }
                catch (Exception ex)
                {
                    PrivotecLog.Debug("滑块拖动异常" + ex.Message);
                }
            }
        }

        #endregion
    }
}
