/*
 * Runs a slide-puzzle check in a window before an SMS code is sent. On opening, LoadImage asks the
 * server for a pre-handle reply and keeps its urlParams, signature, two image ids and start
 * position, then downloads and shows the background and the piece. Pressing, moving and releasing
 * the slider drags the piece along x, and release sends the piece position and background size to
 * GetTicket. The ticket it gets lets SendSMSVerifyCode request the code and report through
 * OnSuccess. Failures report through OnError and go through Refresh, which reloads the puzzle
 * until its third call closes the window.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;

using DrabeTia.Glue;
using DrabeTia.Util;

using Privotec.Core;
using Privotec.Core.Auth.V1;
using Privotec.Core.Protocols;
using Privotec.Sdk;

using Newtonsoft.Json.Linq;

using ReactiveUI;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class VerificationSlider : Window
    {
        private static readonly Cursor cursorArrow = new Cursor(StandardCursorType.Arrow);
        private static readonly Cursor cursorDragMove = new Cursor(StandardCursorType.Hand);
        /// <summary>
        /// Set on pointer press and cleared on release; MovedHandler only moves the piece while it
        /// is true.
        /// </summary>
        private bool isCanDrag;
        /// <summary>
        /// Distance from the piece's left edge to the press point, so the piece keeps the same grab
        /// point while it is dragged.
        /// </summary>
        private double offsetX;
        private double offsetY;
        /// <summary>
        /// Set by the first drag move; ReleasedHandler only sends a position when it is true, so a
        /// click without movement sends nothing.
        /// </summary>
        private bool isMoved = false;
        /// <summary>
        /// Filled by LoadImage from the pre-handle reply and passed to every later image and check
        /// request.
        /// </summary>
        private string urlParams = string.Empty;
        private string imgBackUID = string.Empty;
        private string imgFrontUID = string.Empty;

        private const string sliderBmpNormal = "avares://DrabeTia.B2CApp/Assets/LoginBox/Normal.png";
        private const string sliderBmpDrag = "avares://DrabeTia.B2CApp/Assets/LoginBox/Drag.png";
        public double RelativeX { get; set; }
        public double RelativeY { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// ticket comes from GetTicket, phrase from ReleasedHandler and signature from LoadImage;
        /// all three go to SendVerifyCode and OnSuccess.
        /// </summary>
        private string ticket = string.Empty;
        private string phrase = string.Empty;
        private string signature = string.Empty;
        private PrivotecIcon btnClose = null;
        private Rectangle rectTrack;
        private Image imgBack, imgFront, imgSlider;

        /// <summary>
        /// Fetched on the first SMS send and reused on later sends from the same window.
        /// </summary>
        private AuthPublicKeyV1 authPublicKey = null;
        public Action<string> OnError;
        public Action<AuthPublicKeyV1, string, string, string> OnSuccess;

        public VerificationSlider()
        {
            InitializeComponent();
            this.Opened += VerificationSliderOpened;
        }

        private async void VerificationSliderOpened(object sender, EventArgs e)
        {
            await LoadImage();
        }

        /// <summary>
        /// Detaches the close-button and slider pointer handlers before closing, so no drag or
        /// click reaches the closed window.
        /// </summary>
        private void BtnCloseClick(object sender, RoutedEventArgs e)
        {
            btnClose.Click -= BtnCloseClick;
            imgSlider.PointerMoved -= this.MovedHandler;
            imgSlider.PointerPressed -= PressedHandler;
            imgSlider.PointerReleased -= this.ReleasedHandler;

            this.Close();
        }

        void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
        /// <summary>
        /// Counts Refresh calls, not loads: the first load plus two reloads are allowed, and the
        /// third failure (count 3) closes the window.
        /// </summary>
        private int refreshCount = 0;
        private async Task Refresh()
        {
            refreshCount++;
            if (refreshCount > 2)
            {
                OnError?.Invoke("重试超过3次，重试失败");
                this.Close();
                return;
            }

            // Only an exception thrown out of LoadImage lands here, for example from the image
            // download or bitmap decoding; it is reported without another reload.
            try
            {
                // 重试
                await LoadImage();
            }
            catch (Exception)
            {
                OnError?.Invoke(EnumErrorMsg.预处理解析失败.ToString());
                return;
            }
        }

        private async Task GetTicket(string phrase)
        {
            var ticketResult = await AuthCenter.CheckVerifyCodeImg(urlParams, phrase);
            JObject json = null;
            try
            {
                json = JObject.Parse(ticketResult);
                var code = json["code"];
                var msg = json["msg"];
                //0	成功
                //1	失败
                //-1	二次校验失败
                //-600	非法refresh
                if (code.ToString() == "0")
                {
                    ticket = (json["ticket"]).ToString();
                    // The window closes after the send unless the send started a reload; the caller
                    // learns the result only through OnSuccess or OnError.
                    var refreshCountBefore = refreshCount;
                    await SendSMSVerifyCode();
                    if (refreshCount == refreshCountBefore)
                    {
                        this.Close();
                    }
                }
                else
                {
                    OnError?.Invoke(EnumErrorMsg.验证失败.ToString() + "，请重试");
                    Refresh();
                }
            }
            catch (Exception)
            {
                OnError?.Invoke(EnumErrorMsg.预处理解析失败.ToString());
                Refresh();
            }
        }

        private async Task LoadImage()
        {
            var resultPrehandle = await AuthCenter.GetVerifyCodeImgPreHandle();
            // A null or empty reply is treated as a network failure and counts as one attempt.
            if (string.IsNullOrEmpty(resultPrehandle))
            {
                OnError?.Invoke(EnumErrorMsg.网络错误.ToString());
                Refresh();
                return;
            }

            Stream imgBackStream, imgFrontStream;
            try
            {
                // A missing key along the data path throws here and is reported by the catch as a
                // parse failure.
                var json = JObject.Parse(resultPrehandle);
                var code = json["status_code"].ToString();
                var msg = json["status_msg"];
                //0	预处理成功，可以进行下一步请求
                //-1001	业务配置错误
                //-1005	业务限流
                //-1006	非法IP
                //-1007	非法设备
                switch (code)
                {
                    case "0":
                        urlParams = json["data"]["urlParams"] != null ? json["data"]["urlParams"].ToString() : null;
                        signature = json["data"]["sign"]?.ToString();
                        // imgs[0] is used as the background and imgs[1] as the movable piece.
                        imgBackUID = json["data"]["imgs"][0]?.ToString();
                        imgFrontUID = json["data"]["imgs"][1]?.ToString();
                        // The start position places both the piece and the slider; the y value
                        // stays fixed for the whole drag.
                        RelativeX = (int)(json["data"]["initx"]);
                        RelativeY = (int)json["data"]["inity"];
                        break;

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
            // These fetches sit outside the try, so an exception from them propagates to the
            // caller instead of being reported here.
            imgBackStream = await AuthCenter.GetVerifyCodeImg(imgBackUID, urlParams);
            imgFrontStream = await AuthCenter.GetVerifyCodeImg(imgFrontUID, urlParams);
            if (imgBackStream == null || imgFrontStream == null)
            {
                OnError?.Invoke(EnumErrorMsg.图片请求失败.ToString() + ", 请重试。");
                Refresh();
                return;
            }
            //显示图像
            imgBack.Source = new Bitmap(imgBackStream);
            imgFront.Source = new Bitmap(imgFrontStream);
            imgSlider.Source = StringExtension.LoadBitmapByURI(sliderBmpNormal);
            // Putting the piece and slider back at the server's start x also undoes a previous
            // drag after a reload.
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

            // The country code is fixed to 86, and PhoneNumber is read only here, so it has to be
            // set before the drag is released.
            var resultJson = await AuthCenter.SendVerifyCode("86", PhoneNumber, authPublicKey, phrase, ticket, signature);
            try
            {
                var json = JObject.Parse(resultJson);
                var errorcode = json["errorcode"]; //返回码
                var errormsg = json["errormsg"];  //调用结果描述
                // A non-zero errorcode passes the server's errormsg (or null) to OnError without a
                // reload; only a parse failure triggers Refresh.
                if (errorcode.ToString() == "0")
                {
                    OnSuccess?.Invoke(authPublicKey, phrase, ticket, signature);
                }
                else
                {
                    OnError?.Invoke(errormsg != null ? errormsg.ToString() : null);
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(EnumErrorMsg.发送验证码解析出错.ToString());
                Refresh();
            }
        }

        private void ReleasedHandler(object sender, PointerReleasedEventArgs e)
        {

            isCanDrag = false;
            if (isMoved)
            {
                isMoved = false;
                try
                {
                    isCanDrag = false;
                    double x = Canvas.GetLeft(imgFront);
                    double y = Canvas.GetTop(imgFront);
                    this.Cursor = cursorArrow;
                    // Phrase is x;y;background width;background height. For example, a piece at
                    // 120.5, 40 on a 300x150 image gives "120.5;40;300;150". The numbers are
                    // formatted with the invariant culture's ToString.
                    phrase = x.ToString(CultureInfo.InvariantCulture) + ";" + y.ToString(CultureInfo.InvariantCulture) + ";" + imgBack.Source.Size.Width.ToString(CultureInfo.InvariantCulture) + ";" + imgBack.Source.Size.Height.ToString(CultureInfo.InvariantCulture);
                    // Not awaited, so the slider image and track reset below run before the server
                    // replies.
                    GetTicket(phrase);
                    imgSlider.Source = StringExtension.LoadBitmapByURI(sliderBmpNormal);
                    rectTrack.Width = 0;

                }
                catch (Exception ex)
                {
                    Logger.Error("滑块拖动点击异常:" + ex.Message + " " + ex.StackTrace, true);
                }
            }
        }

        private void PressedHandler(object sender, PointerPressedEventArgs e)
        {
            try
            {
                isCanDrag = true;
                // Example: pressing at x 150 while the piece's left edge is at 100 gives an offset
                // of 50.
                this.offsetX = e.GetPosition(this).X - Canvas.GetLeft(imgFront);
                this.offsetY = e.GetPosition(this).Y - Canvas.GetTop(imgFront);
                this.Cursor = cursorDragMove;
                imgSlider.Source = StringExtension.LoadBitmapByURI(sliderBmpDrag);


            }
            catch (Exception ex)
            {
                Logger.Error("滑块拖动点击异常:" + ex.Message + " " + ex.StackTrace, true);
            }
        }

        private void MovedHandler(object sender, PointerEventArgs e)
        {
            if (isCanDrag)
            {
                try
                {
                    var image = sender as Image;
                    if (image != null)
                    {
                        // Capturing the pointer keeps move and release events coming to the slider
                        // even when the pointer leaves it.
                        e.Pointer.Capture(image);
                        isMoved = true;

                        // With offset 50, a pointer at 210 puts piece and slider at 160 and widens
                        // the track to 160. Positions left of 0 are clamped to 0. Only x changes,
                        // so y stays at the loaded RelativeY.
                        double x = e.GetPosition(this).X - this.offsetX;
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
    }
}
