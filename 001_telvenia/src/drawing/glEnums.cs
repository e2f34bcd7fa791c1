/*
 * Declares the option enums of the drawing code and one mutable animation state that moves opacity
 * and rotation by fixed steps each time NextFrame is called.
 */
using System;

namespace telvenia.drawing
{
    /// <summary>
    /// 渐变方向
    /// </summary>
    public enum glOrientation
    {
        Horizontal = 0,
        Vertical,
    }

    /// <summary>
    /// 图像布局：None 原始大小，Center 中间，Fill 填充，Scale 适应，Tile 平铺
    /// </summary>
    public enum glLayout
    {
        None = 0,
        Center,
        Fill,
        Scale,
        Tile,
    }

    /// <summary>
    /// 对齐方式（标志位）；组合值为其水平与垂直部分之和
    /// </summary>
    [Flags]
    public enum glAlignment
    {
        Left = 1,
        Center = 2,
        Right = 4,
        Top = 8,
        Middle = 16,
        Bottom = 32,
        /// <summary>
        /// Combined values are bitwise ORs of one horizontal and one vertical flag; for example
        /// CenterMiddle is 2 | 16 = 18, so each part can be tested with a mask.
        /// </summary>
        LeftTop = Left | Top,
        LeftMiddle = Left | Middle,
        LeftBottom = Left | Bottom,
        CenterTop = Center | Top,
        CenterMiddle = Center | Middle,
        CenterBottom = Center | Bottom,
        RightTop = Right | Top,
        RightMiddle = Right | Middle,
        RightBottom = Right | Bottom,
    }

    /// <summary>
    /// 绘图质量
    /// </summary>
    public enum glQuality
    {
        Default = 0,
        Antialias,
    }

    /// <summary>
    /// 保存图像的文件格式
    /// </summary>
    public enum glFileFormat
    {
        BMP = 0,
        JPEG,
        PNG,
    }

    /// <summary>
    /// 动画的选项：循环、透明度和旋转角度，每帧按步长变化
    /// </summary>
    public class gdiAnimationOption
    {
        public bool IsLoop { get; set; }

        /// <summary>
        /// 透明度 0~255
        /// </summary>
        public float Opacity { get; set; }

        /// <summary>
        /// 每帧透明度的变化量
        /// </summary>
        public float OpacityStep { get; set; }

        public float RotationDegrees { get; set; }

        /// <summary>
        /// 每帧旋转角度的变化量
        /// </summary>
        public float RotationStep { get; set; }

        public gdiAnimationOption()
        {
            Opacity = 255f;
        }

        /// <summary>
        /// 前进一帧
        /// </summary>
        public void NextFrame(System.Drawing.Rectangle _bounds)
        {
            // Opacity is clamped to 0..255 after each step; at 250 with a step of 10 it stays at
            // 255 instead of going past the range.
            Opacity = Math.Max(0f, Math.Min(255f, Opacity + OpacityStep));
            // The C# remainder keeps the sign, so 350 plus 20 gives 10, while a negative step can
            // make the angle negative, down to just above -360.
            RotationDegrees = (RotationDegrees + RotationStep) % 360f;
        }
    }
}
