/*
 * Describes one step of a guided card sequence: its name, an Avalonia bitmap to show, tip text,
 * and an optional link whose tap runs TappedTipsAction.
 */
using Avalonia.Media.Imaging;
using System;

namespace DrabeTia.Glue
{
    public class InvitationCardPage
    {
        /// <summary>
        /// 步骤名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 要切换的图片Image
        /// </summary>
        public Bitmap Image { get; set; }
        /// <summary>
        /// tips文字信息提示
        /// </summary>
        public string Tips { get; set; }
        /// <summary>
        /// 某些步骤的tips需要添加超链接
        /// </summary>
        public string TipsUrl { get; set; }
        /// <summary>
        /// 点击tips超链接的跳转动作
        /// </summary>
        public Action TappedTipsAction { get; set; }
    }
}
