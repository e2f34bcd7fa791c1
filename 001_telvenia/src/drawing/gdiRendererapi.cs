/*
 * Static GDI+ drawing helpers. Most DrawImage overloads pack destination, source and layout into a
 * glImageContent and pass it to baseDrawImage. That method converts both rectangles to integers
 * and fits them with baseCalc according to the layout. It then draws with Graphics.DrawImage,
 * rotating about the destination centre when the angle is positive and resetting the transform
 * afterwards. The aligned overload works out its own offsets and clipping and copies pixels
 * through Win32Api.BitBltImage. The rest cast images to Bitmap for gdiEffect conversions, fill an
 * offset shadow of a path, and write wrapped text.
 */
using System;
using telvenia.win32;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace telvenia.drawing
{
    ///<summary>
    ///基于Gdi+ 的绘制服务接口
    ///</summary>
    public static class gdiRendererApi
    {
        ///<summary>
        ///使用指定的参数绘制Image对象
        ///</summary>
        ///<param name="_g">图形所关联的_g</param>
        ///<param name="_image">要绘制的_image对象</param>
        ///<param name="_dstRect">要参与绘制的区域</param>
        ///<param name="_align">显示对齐方式</param>
        ///<param name="_clip">是否剪裁到指定的区域大小</param>
        public static void DrawImage(Graphics _g, Image _image, Rectangle _dstRect, glAlignment _align, bool _clip)
        {
            // Nothing is drawn for a null graphics or image, or for a destination with no positive
            // width or height.
            if (_g == null || _image == null)
            {
            }
            else
            {
                if (_dstRect.Width <= 0 || _dstRect.Height <= 0)
                {
                    return;
                }
                // Offsets are worked out relative to the area's own origin (0,0), and the area's X
                // and Y are added only at the end.
                Rectangle srcRect = new Rectangle(0, 0, _image.Width, _image.Height);
                Rectangle dstRect = new Rectangle(0, 0, _dstRect.Width, _dstRect.Height);

                // hAlign
                if ((_align & glAlignment.Center) != 0)
                {
                    // Center is tested before Right, so it wins when both flags are set. In an
                    // area 100 wide, an image 60 wide gets X 20, and an image 140 wide gets X -20,
                    // overhanging both sides.
                    dstRect.X = (_dstRect.Width - _image.Width) / 2;
                }
                else if ((_align & glAlignment.Right) != 0)
                {
                    dstRect.X = _dstRect.Width - _image.Width;
                }

                // vAlign
                if ((_align & glAlignment.Middle) != 0)
                {
                    dstRect.Y = (_dstRect.Height - _image.Height) / 2;
                }
                else if ((_align & glAlignment.Bottom) != 0)
                {
                    dstRect.Y = _dstRect.Height - _image.Height;
                }

                // Clipping keeps the copy inside the area. Centring an image 140 wide in an area
                // 100 wide gives X -20, so the source starts at 20 with width 120 and the
                // destination starts at 0. The width step below then cuts the source to 100, so
                // columns 20 to 119 are copied.
                if (_clip)
                {
                    if (dstRect.X < 0)
                    {
                        srcRect.X = System.Math.Abs(dstRect.X);
                        dstRect.X = 0;
                        srcRect.Width -= srcRect.X;
                    }
                    else if (dstRect.X > 0)
                    {
                        // A positive offset shrinks the room left: an image 60 wide at X 20 in an
                        // area 100 wide leaves 80, which the step below cuts to the image's 60.
                        dstRect.Width -= dstRect.X;
                    }

                    if (dstRect.Y < 0)
                    {
                        srcRect.Y = System.Math.Abs(dstRect.Y);
                        dstRect.Y = 0;
                        srcRect.Height -= srcRect.Y;
                    }
                    else if (dstRect.Y > 0)
                    {
                        dstRect.Height -= dstRect.Y;
                    }

                    if (dstRect.Width > srcRect.Width)
                    {
                        dstRect.Width = srcRect.Width;
                    }
                    else if (dstRect.Width < srcRect.Width)
                    {
                        srcRect.Width = dstRect.Width;
                    }

                    if (dstRect.Height > srcRect.Height)
                    {
                        dstRect.Height = srcRect.Height;
                    }
                    else if (dstRect.Height < srcRect.Height)
                    {
                        srcRect.Height = dstRect.Height;
                    }
                }
                else
                {
                    // Without clipping the destination takes the full image size, so the image can
                    // spill past the area.
                    dstRect.Width = _image.Width;
                    dstRect.Height = _image.Height;
                }
                dstRect.X += _dstRect.X;
                dstRect.Y += _dstRect.Y;
                // In both branches the two rectangles have equal sizes, so pixels are copied one
                // to one.
                Win32Api.BitBltImage(_g, dstRect, _image, srcRect, Win32Api.BitBltRop.SRCCOPY);
            }
        }

        ///<summary>
        ///绘制Image 对象
        ///</summary>
        ///<param name="_g">要绘制的目标_g</param>
        ///<param name="_image">要绘制的图像</param>
        ///<param name="_x">绘制的坐标，从图像的原始尺寸中绘制</param>
        ///<param name="_y">绘制的坐标，从图像的原始尺寸中绘制</param>
        public static void DrawImage(Graphics _g, Image _image, int _x, int _y)
        {
            // This path goes through the Rectangle baseDrawImage and StretchBltImage, so layout
            // and rotation play no part; the image is drawn at its own size.
            if (_g == null || _image == null) { }
            else baseDrawImage(_g, _image
                    , new Rectangle(_x, _y, _image.Width, _image.Height)
                    , new Rectangle(0, 0, _image.Width, _image.Height));
        }

        ///<summary>
        ///绘制Image 对象
        ///</summary>
        ///<param name="_g">要绘制的目标_g</param>
        ///<param name="_image">要绘制的图像</param>
        ///<param name="_x">要绘制的区域的坐标，从图像的原始尺寸中绘制</param>
        ///<param name="_y">要绘制的区域的坐标，从图像的原始尺寸中绘制</param>
        ///<param name="_width">要绘制的区域的大小，从图像的原始尺寸中绘制</param>
        ///<param name="_height">要绘制的区域的大小，从图像的原始尺寸中绘制</param>
        public static void DrawImage(Graphics _g, Image _image, int _x, int _y, int _width, int _height)
        {
            if (_g == null || _image == null) { }
            else 
            {
                // The source is the whole image; Layout and Rotate keep whatever a new
                // glImageContent holds.
                glImageContent option = new glImageContent();
                option.Destination = new RectangleF(_x, _y, _width, _height);
                option.Source = new RectangleF(0, 0, _image.Width, _image.Height);
                baseDrawImage(_g, _image, option);
            } 
        }

        ///<summary>
        ///绘制Image 对象
        ///</summary>
        ///<param name="_g">图形所关联的_g</param>
        ///<param name="_image">要绘制的_image对象</param>
        ///<param name="_x">要绘制的区域的坐标</param>
        ///<param name="_y">要绘制的区域的坐标</param>
        ///<param name="_width">要绘制的区域的大小</param>
        ///<param name="_height">要绘制的区域的大小</param>
        public static void DrawImage(Graphics _g, Image _image, float _x, float _y, float _width, float _height)
        {
            if (_g == null || _image == null) { }
            else
            {
                // The coordinates stay floats here, but baseDrawImage truncates them to ints, so
                // 10.7 is drawn at 10.
                glImageContent option = new glImageContent();
                option.Destination = new RectangleF(_x, _y, _width, _height);
                option.Source = new RectangleF(0, 0, _image.Width, _image.Height);
                baseDrawImage(_g, _image, option);
            } 
        }

        ///<summary>
        ///绘制Image 对象
        ///</summary>
        ///<param name="_g">要绘制的目标_g</param>
        ///<param name="_image">要绘制的图像</param>
        ///<param name="_dstRect">要参与绘制的目标区域</param>
        ///<param name="_srcRect">要参与绘制的来源区域</param>
        public static void DrawImage(Graphics _g, Image _image, Rectangle _dstRect, Rectangle _srcRect)
        {
            if (_g == null || _image == null) { }
            else
            {
                glImageContent option = new glImageContent();
                option.Destination = new RectangleF(_dstRect.X, _dstRect.Y, _dstRect.Width, _dstRect.Height);
                option.Source = new RectangleF(_srcRect.X, _srcRect.Y, _srcRect.Width, _srcRect.Height);
                baseDrawImage(_g, _image, option);
            }
        }

        ///<summary>
        ///绘制Image 对象
        ///</summary>
        ///<param name="_g">要绘制的目标_g</param>
        ///<param name="_image">要绘制的图像</param>
        ///<param name="_dstRect">要参与绘制的目标区域</param>
        ///<param name="_srcRect">要参与绘制的来源区域</param>
        public static void DrawImage(Graphics _g, Image _image, RectangleF _dstRect, RectangleF _srcRect)
        {
            if (_g == null || _image == null) { }
            else 
            {
                glImageContent option = new glImageContent();
                option.Destination = _dstRect;
                option.Source = _srcRect;
                baseDrawImage(_g, _image, option);
            }  
        }

        ///<summary>
        ///绘制Image 对象
        ///</summary>
        ///<param name="_g">要绘制的目标_g</param>
        ///<param name="_image">要绘制的图像</param>
        ///<param name="_dstRect">要参与绘制的目标区域</param>
        ///<param name="_srcRect">要参与绘制的来源区域</param>
        ///<param name="_layout">布局选项</param>
        public static void DrawImage(Graphics _g, Image _image, Rectangle _dstRect, Rectangle _srcRect, glLayout _layout)
        {
            if (_g == null || _image == null) { }
            else 
            {
                // The source may be part of the image; a zero width or height makes baseDrawImage
                // use the whole image.
                glImageContent option = new glImageContent();
                option.Destination = new RectangleF(_dstRect.X, _dstRect.Y, _dstRect.Width, _dstRect.Height);
                option.Source = new RectangleF(_srcRect.X, _srcRect.Y, _srcRect.Width, _srcRect.Height);
                option.Layout = _layout;
                baseDrawImage(_g, _image, option);
            } 
        }

        ///<summary>
        ///绘制Image 对象
        ///</summary>
        ///<param name="_g">要绘制的目标_g</param>
        ///<param name="_image">要绘制的图像</param>
        ///<param name="_dstRect">要参与绘制的目标区域</param>
        ///<param name="_layout">布局选项</param>
        public static void DrawImage(Graphics _g, Image _image, RectangleF _dstRect, glLayout _layout)
        {
            if (_g == null || _image == null) { }
            else
            {
                // The source is the whole image, so only the layout decides how it fits the
                // destination.
                glImageContent option = new glImageContent();
                option.Destination = new RectangleF(_dstRect.X, _dstRect.Y, _dstRect.Width, _dstRect.Height);
                option.Source = new RectangleF(0, 0, _image.Width, _image.Height);
                option.Layout = _layout;
                baseDrawImage(_g, _image, option);
            }
        }

        ///<summary>
        ///绘制Image 对象
        ///</summary>
        ///<param name="_g">要绘制的目标_g</param>
        ///<param name="_image">要绘制的图像</param>
        ///<param name="_dstRect">要参与绘制的目标区域</param>
        ///<param name="_layout">布局选项</param>
        public static void DrawImage(Graphics _g, Image _image, Rectangle _dstRect, glLayout _layout)
        {
            if (_g == null || _image == null) { }
            else
            {
                glImageContent option = new glImageContent();
                option.Destination = new RectangleF(_dstRect.X, _dstRect.Y, _dstRect.Width, _dstRect.Height);
                option.Source = new RectangleF(0, 0, _image.Width, _image.Height);
                option.Layout = _layout;
                baseDrawImage(_g, _image, option);
            }
        }

        ///<summary>
        ///绘制Image 对象
        ///</summary>
        ///<param name="_g">要绘制的目标_g</param>
        ///<param name="_image">要绘制的图像</param>
        ///<param name="_dstRect">要参与绘制的目标区域</param>
        ///<param name="_srcRect">要参与绘制的来源区域</param>
        ///<param name="_layout">布局选项</param>
        public static void DrawImage(Graphics _g, Image _image, RectangleF _dstRect, RectangleF _srcRect, glLayout _layout)
        {
            if (_g == null || _image == null) { }
            else
            {
                glImageContent option = new glImageContent();
                option.Destination = _dstRect;
                option.Source = _srcRect;
                option.Layout = _layout;
                baseDrawImage(_g, _image, option);
            } 
        }

        internal static void baseDrawImage(Graphics _g, Image _image, glImageContent _option)
        {
            if (!(_g != null && _image != null) || _option == null) { }
            else 
            {
                Rectangle srcRect;
                // A zero width or height in Source means the whole image: Source (5,5,0,20) on a
                // 64x48 image becomes (0,0,64,48).
                if (_option.Source.Width == 0 || _option.Source.Height == 0)
                {
                    srcRect = new Rectangle(0, 0, _image.Width, _image.Height);
                }
                else
                {
                    // The casts truncate toward zero, so a source X of 3.9 becomes 3.
                    srcRect = new Rectangle((int)_option.Source.X, (int)_option.Source.Y, (int)_option.Source.Width, (int)_option.Source.Height);
                }

                Rectangle dstRect = new Rectangle((int)_option.Destination.X, (int)_option.Destination.Y, (int)_option.Destination.Width, (int)_option.Destination.Height);

                // 根据目标图像的宽度设置
                if (_option.DestinationUsePerent)
                {
                    // With this flag, Destination's width and height act as factors of the source
                    // size while X and Y stay absolute: 0.5 with a source 200 wide gives 100.
                    dstRect.Width = (int)(_option.Destination.Width * srcRect.Width);
                    dstRect.Height = (int)(_option.Destination.Height * srcRect.Height);
                }
                
                // Layouts other than None, Center and Scale leave both rectangles as they are, so
                // the source is stretched to the destination.
                gdiRendererApi.baseCalc(_option.Layout, ref dstRect, ref srcRect);
     
                // Only positive angles take the rotation path; zero and negative values skip it.
                // The rotation is about the centre of the destination and is reset after drawing.
                if (_option.Rotate > 0)
                {

                    // The centre uses integer division: a destination 51 wide at X 0 turns about X
                    // 25.
                    PointF center = new PointF(0, 0);
                    center.X = dstRect.X + dstRect.Width / 2;
                    center.Y = dstRect.Y + dstRect.Height / 2;
                    gdiRendererApi.baseTransForm(_g, center, _option.Rotate);
                }
                _g.DrawImage(_image, dstRect, srcRect, GraphicsUnit.Pixel);
                // The reset clears every transform on _g, not only the rotation, so a transform
                // the caller set beforehand is lost too.
                if (_option.Rotate > 0) gdiRendererApi.baseTransForm(_g);

            }
        }

        /// <summary>
        /// Selects the fitting rule for the layout; it changes both rectangles in place.
        /// </summary>
        internal static void baseCalc(glLayout _layout, ref Rectangle _dstRect, ref Rectangle _srcRect)
        {
            if (_layout == glLayout.None )
            {
                baseCalcNone(ref _dstRect, ref _srcRect);
            }
            else if (_layout == glLayout.Center)
            {
                baseCalcCenter(ref _dstRect, ref _srcRect);
            }
            else if(_layout == glLayout.Scale)
            {
                baseCalcScale(ref _dstRect, ref _srcRect);
            }
        }
        
        internal static void baseCalc(glLayout _layout, ref RectangleF _dstRect, ref RectangleF _srcRect)
        {
            if (_layout == glLayout.None)
            {
                baseCalcNone(ref _dstRect, ref _srcRect);
            }
            else if (_layout == glLayout.Center)
            {
                baseCalcCenter(ref _dstRect, ref _srcRect);
            }
            else if (_layout == glLayout.Scale)
            {
                baseCalcScale(ref _dstRect, ref _srcRect);
            }
        }

        /// <summary>
        /// Trims the two rectangles to their common size and keeps both origins, so the image is
        /// cropped from its top left without scaling: source 300x80 with destination 200x100 gives
        /// 200x80 for both.
        /// </summary>
        internal static void baseCalcNone(ref Rectangle _dstRect, ref Rectangle _srcRect)
        {
            Rectangle src = _srcRect;
            Rectangle dst = _dstRect;

            if (src.Width > dst.Width)
            {
                src.Width = dst.Width;
            }
            else if (dst.Width > src.Width)
            {
                dst.Width = src.Width;
            }

            if (src.Height > dst.Height)
            {
                src.Height = dst.Height;
            }
            else if (dst.Height > src.Height)
            {
                dst.Height = src.Height;
            }
            _dstRect = dst;
            _srcRect = src;
        }

        /// <summary>
        /// Only the source is trimmed here; the destination keeps its size, so a source 50 wide
        /// drawn into 200 is stretched fourfold.
        /// </summary>
        internal static void baseCalcNone(ref RectangleF _dstRect, ref RectangleF _srcRect)
        {
            RectangleF src = _srcRect;
            RectangleF dst = _dstRect;

            if (src.Width > dst.Width)
            {
                src.Width = dst.Width;
            }

            if (src.Height > dst.Height)
            {
                src.Height = dst.Height;
            }

            _dstRect = dst;
            _srcRect = src;
        }

        internal static void baseCalcCenter(ref Rectangle _dstRect, ref Rectangle _srcRect)
        {
            Rectangle src;
            Rectangle dst = _dstRect;
            src = _srcRect;

            // Half the size difference, truncated toward zero. A destination 100 wide with a
            // source 140 wide gives -20, which shifts the source start to 20 and crops it to 100.
            // A source 60 wide gives 20, which moves the destination right by 20 and narrows it to
            // 60. A difference of one, such as 100 and 101, gives 0 and leaves both as they are.
            int offsetX = (_dstRect.Width - src.Width) / 2;
            int offsetY = (_dstRect.Height - src.Height) / 2;

            if (offsetX < 0)
            {
                src.X -= offsetX;
                src.Width = dst.Width;
            }
            else if (offsetX > 0)
            {
                dst.X += offsetX;
                dst.Width = src.Width;
            }

            if (offsetY < 0)
            {
                src.Y -= offsetY;
                src.Height = dst.Height;
            }
            else if (offsetY > 0)
            {
                dst.Y += offsetY;
                dst.Height = src.Height;
            }

            _srcRect = src;
            _dstRect = dst;
        }

        /// <summary>
        /// Same rule in floats, so odd differences split exactly, such as 0.5 pixels each side.
        /// </summary>
        internal static void baseCalcCenter(ref RectangleF _dstRect, ref RectangleF _srcRect)
        {
            RectangleF src;
            RectangleF dst = _dstRect;
            src = _srcRect;

            float offsetX = (_dstRect.Width - src.Width) / 2;
            float offsetY = (_dstRect.Height - src.Height) / 2;

            if (offsetX < 0)
            {
                src.X -= offsetX;
                src.Width = dst.Width;
            }
            else if (offsetX > 0)
            {
                dst.X += offsetX;
                dst.Width = src.Width;
            }

            if (offsetY < 0)
            {
                src.Y -= offsetY;
                src.Height = dst.Height;
            }
            else if (offsetY > 0)
            {
                dst.Y += offsetY;
                dst.Height = src.Height;
            }

            _srcRect = src;
            _dstRect = dst;
        }

        internal static void baseCalcScale(ref Rectangle _dstRect, ref Rectangle _srcRect)
        {
            Rectangle src;
            Rectangle dst = _dstRect;
            src = _srcRect;

            // The larger of the two shrink ratios is used so the image fits both axes and keeps
            // its aspect. A source of 400x200 in 200x200 gives ratios 2 and 1, so the destination
            // becomes 200x100 and moves down by 50. The source is left unchanged.
            float ratio = (float)src.Width / (float)dst.Width;
            float heightRatio = (float)src.Height / (float)dst.Height;
            if (ratio < heightRatio)
            {
                ratio = heightRatio;
            }
            dst.Width = (int)((float)src.Width / ratio);
            dst.Height = (int)((float)src.Height / ratio);

            dst.X += (_dstRect.Width - dst.Width) / 2;
            dst.Y += (_dstRect.Height - dst.Height) / 2;
            _dstRect = dst;
        }

        internal static void baseCalcScale(ref RectangleF _dstRect, ref RectangleF _srcRect)
        {
            RectangleF src;
            RectangleF dst = _dstRect;
            src = _srcRect;

            float ratio =  src.Width /  dst.Width;
            float heightRatio =  src.Height /  dst.Height;
            if (ratio < heightRatio)
            {
                ratio = heightRatio;
            }
            dst.Width = src.Width / ratio;
            dst.Height = src.Height / ratio;

            dst.X += (_dstRect.Width - dst.Width) / 2;
            dst.Y += (_dstRect.Height - dst.Height) / 2;
            _dstRect = dst;
        }

        /// <summary>
        /// Each axis is trimmed to the smaller size, so StretchBltImage receives equal sizes and
        /// does not scale: source 300x50 with destination 100x80 gives 100x50 for both.
        /// </summary>
        internal static void baseDrawImage(Graphics _g, Image _image, Rectangle _dstRect, Rectangle _srcRect)
        {
            Rectangle src = _srcRect;
            Rectangle dst = _dstRect;

            if (src.Width != dst.Width)
            {
                if (src.Width > dst.Width)
                {
                    src.Width = dst.Width;
                }
                else
                {
                    dst.Width = src.Width;
                }
            }

            if (src.Height != dst.Height)
            {
                if (src.Height > dst.Height)
                {
                    src.Height = dst.Height;
                }
                else
                {
                    dst.Height = src.Height;
                }
            }

            Win32Api.StretchBltImage(_g, dst, _image, src, Win32Api.BitBltRop.SRCCOPY);
        }

        internal static void baseTransForm(Graphics _g, PointF _center, float _rotate)
        {
            // The Transform getter returns a copy, so the rotated matrix must be assigned back;
            // the rotation is added on top of any existing transform.
            Matrix mx = _g.Transform;
            mx.RotateAt(_rotate, _center);
            _g.Transform = mx;
        }

        internal static void baseTransForm(Graphics _g)
        {
            _g.ResetTransform();
        }

        ///<summary>
        ///黏贴Image 对象
        ///</summary>
        ///<remarks>
        ///该方法具备旋转效果
        ///</remarks>
        ///<param name="_g">要绘制的目标_g</param>
        ///<param name="_image">要绘制的图像</param>
        ///<param name="_option">绘制时的选项</param>
        public static void DrawImage(Graphics _g, Image _image, glImageContent _option)
        {
            // The caller's own glImageContent is used as given, so Rotate and DestinationUsePerent
            // set on it take effect.
            if(!(_g != null && _image != null) || _option == null) {}
            else baseDrawImage(_g, _image, _option);
        }

        ///<summary>
        ///转换为灰度图像
        ///</summary>
        public static Image ConvertGray(Image _image)
        {
            // Each conversion casts to Bitmap, so an image of another kind, such as a Metafile,
            // throws InvalidCastException.
            return gdiEffect.ConvertToGray((Bitmap)_image);
        }

        ///<summary>
        ///转换为指定Alpha值的图像
        ///</summary>
        public static Image ConvertAlpha(Image _image, byte _alpha)
        {
            // The byte keeps alpha within 0 to 255 before it is widened to int.
            return gdiEffect.ConvertAlpha((Bitmap)_image, (int)_alpha);
        }

        ///<summary>
        ///将指定颜色转换为透明
        ///</summary>
        public static Image ConvertTransparent(Image _image, int _argb)
        {
            return gdiEffect.ConvertTransparent((Bitmap)_image, _argb);
        }

        ///<summary>
        ///将指定位置的点的颜色转换为透明
        ///</summary>
        public static Image ConvertTransparent(Image _image, int _x, int _y)
        {
            return gdiEffect.ConvertTransparent((Bitmap)_image, _x, _y);
        }

        ///<summary>
        ///绘制路径的阴影：路径按_offset偏移后，以_color和_opacity(0~1)填充
        ///</summary>
        public static void DrawShadow(Graphics _g, GraphicsPath _path, PointF _offset, Color _color, float _opacity)
        {
            // The path is cloned so the caller's path is not moved. Opacity is clamped to 0 to 1
            // and scaled: 0.5 gives alpha 127, 1.4 gives 255 and -1 gives 0, while the colour's
            // RGB is kept.
            using (GraphicsPath path = (GraphicsPath)_path.Clone())
            using (Matrix mx = new Matrix())
            using (SolidBrush brush = new SolidBrush(Color.FromArgb((int)(Math.Max(0f, Math.Min(1f, _opacity)) * 255), _color)))
            {
                mx.Translate(_offset.X, _offset.Y);
                path.Transform(mx);
                _g.FillPath(brush, path);
            }
        }

        ///<summary>
        ///从_index开始在区域内折行书写文字，行高为字体高度乘以_charHeight；_count返回书写的字符数
        ///</summary>
        public static void WriteText(Graphics _g, Font _font, Brush _brush, string _s, int _index, RectangleF _region, float _charHeight, ref int _count)
        {
            // _count is cleared first, so every early return reports zero characters.
            _count = 0;
            if (_g == null || _font == null || _brush == null || string.IsNullOrEmpty(_s) || _index < 0 || _index >= _s.Length) { return; }
            // Line spacing is the font height times _charHeight: 1.5 with a 20-pixel font gives
            // 30.
            float lineHeight = _font.GetHeight(_g) * _charHeight;
            float y = _region.Y;
            int pos = _index;
            // The same format is used to measure and to draw, so the widths used for breaking
            // match what is drawn.
            StringFormat fmt = StringFormat.GenericTypographic;
            while (pos < _s.Length && y + lineHeight <= _region.Bottom)
            {
                int end = pos;
                // A line grows one character at a time while the next one still fits and is not a
                // newline. The first character is always taken, so a line holds at least one even
                // if it is wider than the region, and breaks can fall inside words.
                while (end < _s.Length && _s[end] != '\n'
                    && (end == pos || _g.MeasureString(_s.Substring(pos, end - pos + 1), _font, PointF.Empty, fmt).Width <= _region.Width))
                {
                    end++;
                }
                _g.DrawString(_s.Substring(pos, end - pos), _font, _brush, _region.X, y, fmt);
                // A newline ends the line and is used up without being drawn; a newline at the
                // start of a line gives an empty line.
                if (end < _s.Length && _s[end] == '\n') { end++; }
                pos = end;
                y += lineHeight;
            }
            // The count includes used-up newlines, so "ab\ncd" drawn in full reports 5.
            _count = pos - _index;
        }
    }
}
