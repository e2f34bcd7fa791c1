/*
 * Applies per-pixel effects to GDI+ bitmaps and copies screen or window content into new bitmaps
 * through GDI. Most image methods first make a 32bppArgb working copy of the source, because the
 * loops below expect BGRA bytes. They then lock its bits, copy them into a managed byte array,
 * edit the channels, copy the bytes back and unlock. ConvertFrosted reads and writes through
 * unsafe pointers instead, and the CopyForm overloads that take a Graphics or a handle BitBlt into
 * a memory DC and turn the result into a Bitmap. The color helpers, and the region and mask
 * builders, share the same channel arithmetic and transparency rules.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace telvenia.drawing
{
    /// <summary>
    /// 表示情感标记的处理函数组。提供一组方法来处理 <see cref="Image"/> 的 <see cref="Bitmap"/> 类表示的主流图片。
    /// <note type="note">此类仅用于 Windows NT 平台，Windows 9X 平台尚未实现该套函数。</note>
    /// <note type="note">透明修改技术转换通道后，图片必须保存为 png 格式。</note>
    /// <note type="warning">此类的所有成员不是和类型安全的，在使用参数的时候必须检查参数是否为 null，Bitmap 的宽或高为负、零或超过一定值，矩形不符合要求等非法的数据。
    /// 非法参数可能产生抛出挂起、引发内存异常等问题。</note>
    /// <note type="warning">此类方法不检查参数或自变量与范围必须符合方法的参考文档规定。</note>
    /// </summary>
    public static class gdiEffect
    {
        #region 颜色处理

        /// <summary>
        /// 在 Alpha 值不变的情况下，改变颜色的亮度级别。
        /// </summary>
        /// <param name="_baseColor">基准颜色</param>
        /// <param name="_lightFactor"><c>0~n</c>亮度系数，为零时表示黑色，为 1.0 时表示基准色。</param>
        /// <returns>根据设置的亮度系数得到的一种颜色。</returns>
        /// <note type="referencetip">可以用于创建带有鼠标悬停、画刷的颜色，可以绘制基准色非 alpha 模式的动态图。</note>
        [System.ComponentModel.Browsable(false), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static Color GetColor(Color _baseColor, float _lightFactor)
        {
            // An alpha factor of 1.0 keeps the base alpha unchanged, so only R, G and B are
            // scaled.
            return GetColor(_baseColor, _lightFactor, 1.0F);
        }
        /// <summary>
        /// 改变颜色的亮度级别和 Alpha 值。
        /// </summary>
        /// <param name="_baseColor">基准颜色</param>
        /// <param name="_lightFactor"><c>0~n</c>亮度系数，为零时表示黑色，为 1.0 时表示基准色。</param>
        /// <param name="_alphaFactor"><c>0~n</c>Alpha系数，为零时表示完全透明，为1.0时表示基准alpha值。</param>
        /// <returns>根据设置的亮度系数和 Alpha 系数得到的一种颜色。</returns>
        [System.ComponentModel.Browsable(false), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static Color GetColor(Color _baseColor, float _lightFactor, float _alphaFactor)
        {
            // Negative factors are raised to zero so that no channel can go below 0. The factors
            // have no upper bound, which is why each product is capped at 255 further down.
            if (_lightFactor < 0) _lightFactor = 0;
            if (_alphaFactor < 0) _alphaFactor = 0;

            int alpha = _baseColor.A, red = _baseColor.R, green = _baseColor.G, blue = _baseColor.B;

            // Each channel is multiplied and then truncated toward zero. For example, base (A128,
            // R200, G100, B50) with light 1.5 and alpha 0.5 gives alpha 64, red 300, green 150 and
            // blue 75, and red is then capped to 255.
            alpha = (int)(alpha * _alphaFactor);
            red = (int)(red * _lightFactor);
            green = (int)(green * _lightFactor);
            blue = (int)(blue * _lightFactor);

            // A factor above 1 can push a channel past 255, and these caps keep every argument
            // inside the 0~255 range that Color.FromArgb accepts.
            if (alpha > 255) alpha = 255;
            if (red > 255) red = 255;
            if (green > 255) green = 255;
            if (blue > 255) blue = 255;



            return Color.FromArgb(alpha, red, green, blue);
        }

        /// <summary>
        /// 把标准的颜色转换为相应的灰度。
        /// </summary>
        /// <param name="_baseColor">要转换的标准颜色。</param>
        /// <returns>根据转换级别得到的一种灰度颜色（Alpha值均为255）。</returns>
        [System.ComponentModel.Browsable(false), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static Color GetGrayColor(Color _baseColor)
        {
            // The weights go to R, G and B in that order and add up to 0.99, so pure white (255,
            // 255, 255) truncates to 252, not 255. GetGrayValue and ConvertToGray use the same
            // weights.
            int gray = (int)(_baseColor.R * 0.29F + _baseColor.G * 0.59F + _baseColor.B * 0.11F);
            // The source alpha is discarded, so even a fully transparent input comes back as an
            // opaque gray. For example, (R100, G150, B200) gives 29 + 88.5 + 22 = 139.5, which
            // truncates to 139.
            return Color.FromArgb(255, gray, gray, gray);
        }

        /// <summary>
        /// 用变换公式得到当前颜色的灰度值。
        /// </summary>
        /// <param name="_baseColor">指定的颜色。</param>
        /// <returns>得到的灰度值。</returns>
        [System.ComponentModel.Browsable(false), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static int GetGrayValue(Color _baseColor)
        {
            // Returns the same truncated weighted sum as GetGrayColor, as a bare int rather than a
            // Color. For example, pure red (255, 0, 0) gives 73.95, which becomes 73.
            return (int)(_baseColor.R * 0.29F + _baseColor.G * 0.59F + _baseColor.B * 0.11F);
        }

        #endregion

        #region 图片处理
        #region 图片透明化处理
        /// <summary>
        /// 将图片整个图片作 Alpha 修改并返回。
        /// </summary>
        /// <param name="_image">需要修改的图片。</param>
        /// <param name="_opacity">整个图片的不透明度，0~255之间。</param>
        /// <returns></returns>
        public static Bitmap ConvertAlpha(Bitmap _image, int _opacity)
        {
            // Maps the 0~255 opacity to 0~1 by dividing by 255.0, so 128 becomes about 0.502.
            // Values outside 0~255 are clamped by the overload it calls.
            return ConvertAlpha(_image, _opacity / (double)255);
        }
        /// <summary>
        /// 将图片整个图片作 Alpha 修改并返回。
        /// </summary>
        /// <param name="_image">需要修改的图片。</param>
        /// <param name="_opacity">整个图片的不透明度，0~1之间。</param>
        /// <returns></returns>
        public static Bitmap ConvertAlpha(Bitmap _image, double _opacity)
        {

            // A null image yields null instead of an exception, and callers have to check for it.
            if (_image == null)
            {
                return null;
            }
            else
            {
                // Clamps the opacity into 0~1 so that each scaled alpha stays within one byte.
                if (_opacity < 0) _opacity = 0;
                else if (_opacity > 1) _opacity = 1;

                int value;
                Bitmap retImage;
                // A 32bppArgb source is duplicated with the Bitmap constructor, and any other
                // format is drawn onto a blank 32bppArgb bitmap. Either way the loop works on
                // retImage, never on _image, and can count on 4 bytes per pixel with alpha at
                // offset 3.
                if (_image.PixelFormat == PixelFormat.Format32bppArgb)
                {
                    retImage = new Bitmap(_image);
                }
                else
                {
                    retImage = new Bitmap(_image.Width, _image.Height, PixelFormat.Format32bppArgb);
                    using (Graphics g = Graphics.FromImage(retImage))
                    {
                        g.DrawImage(_image, 0, 0, _image.Width, _image.Height);
                    }
                }
                Rectangle rect = new Rectangle(0, 0, retImage.Width, retImage.Height);

                // The bitmap stays locked from here until UnlockBits, and the edited bytes must be
                // copied back into Scan0 before that unlock so that they end up in the bitmap.
                BitmapData bmpData = retImage.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                // Stride times Height covers the whole locked buffer. With 32 bits per pixel a row
                // holds exactly Width * 4 bytes, so stepping by 4 from offset 3 reaches the alpha
                // byte of every pixel.
                int bytes = bmpData.Stride * bmpData.Height;
                byte[] rgbValues = new byte[bytes];
                Marshal.Copy(bmpData.Scan0, rgbValues, 0, bytes);

                ///直接操作像素，4 字节的是 BGRA 格式，所以要操作第 4 字节
                for (int counter = 3; counter < bytes; counter += 4)
                {
                    // The existing alpha is scaled, not replaced. Alpha 200 at opacity 0.5 becomes
                    // 100, and pixels that are already transparent stay at 0.
                    value = rgbValues[counter];
                    value = (int)(value * _opacity);
                    rgbValues[counter] = (byte)value;
                }

                Marshal.Copy(rgbValues, 0, bmpData.Scan0, bytes);

                //解锁比特位
                retImage.UnlockBits(bmpData);
                rgbValues = null;
                return retImage;
            }
        }

        /// <summary>
        /// 将图片按照区域作 Alpha 修改并返回。
        /// </summary>
        /// <param name="_image">需要修改的图片。</param>
        /// <param name="_opacity">指定的区域的不透明度，0~255之间。</param>
        /// <param name="_region">要修改的区域矩形。</param>
        /// <returns></returns>
        public static Bitmap ConvertAlpha(Bitmap _image, int _opacity, Rectangle _region)
        {
            // Converts 0~255 to 0~1 the same way the whole-image overload does, so 255 means the
            // region keeps its current alpha.
            return ConvertAlpha(_image, _opacity / (double)255, _region);
        }
        /// <summary>
        /// 将图片按照区域作 Alpha 修改并返回。
        /// </summary>
        /// <param name="_image">需要修改的图片。</param>
        /// <param name="_opacity">指定的区域的不透明度，0~1之间。</param>
        /// <param name="_region">要修改的区域矩形。</param>
        /// <returns></returns>
        public static Bitmap ConvertAlpha(Bitmap _image, double _opacity, Rectangle _region)
        {
            if (_image == null)
            {
                return null;
            }
            else
            {
                if (_opacity < 0) _opacity = 0;
                else if (_opacity > 1) _opacity = 1;

                int value;
                Bitmap retImage;
                if (_image.PixelFormat == PixelFormat.Format32bppArgb)
                {
                    retImage = new Bitmap(_image);
                }
                else
                {
                    retImage = new Bitmap(_image.Width, _image.Height, PixelFormat.Format32bppArgb);
                    using (Graphics g = Graphics.FromImage(retImage))
                    {
                        g.DrawImage(_image, 0, 0, _image.Width, _image.Height);
                    }
                }

                // Only _region is locked, so Scan0 points at the region's top-left pixel while
                // Stride is still the length of a full row. The rectangle must lie inside the
                // bitmap for LockBits to accept it.
                BitmapData bmpData = retImage.LockBits(_region, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                // The array covers Height full strides from the region's origin, but the walk
                // below changes only Width pixels of each row.
                int bytes = bmpData.Stride * bmpData.Height;
                byte[] rgbValues = new byte[bytes];
                Marshal.Copy(bmpData.Scan0, rgbValues, 0, bytes);
                // pos is the offset of the alpha byte of the first pixel in the current row,
                // counter walks along that row, and x and y count pixels and rows inside the
                // region.
                int x = 0, y = 0;
                int pos = 3;
                ///直接操作像素，4 字节的是 BGRA 格式，所以要操作第 4 字节
                int counter = pos;
                while (counter < bytes)
                {
                    value = rgbValues[counter];
                    value = (int)(value * _opacity);
                    rgbValues[counter] = (byte)value;

                    x++;
                    counter += 4;
                    // At the end of a region row the walk jumps a whole stride from that row's
                    // start. For example, with a region width of 3 and a stride of 400, counters
                    // 3, 7 and 11 are processed, and the walk then continues at 403.
                    if (x >= _region.Width)
                    {
                        pos += bmpData.Stride;
                        counter = pos;
                        x = 0;
                        y++;

                        // Stops once Height rows are done, so bytes past the last region row are
                        // never changed.
                        if (y >= _region.Height) break;
                    }
                }

                Marshal.Copy(rgbValues, 0, bmpData.Scan0, bytes);
                retImage.UnlockBits(bmpData);
                rgbValues = null;
                return retImage;
            }
        }

        /// <summary>
        /// 将图片从一个透明度渐变到另一个透明度，使用渐变方式，如果渐变数比图片的尺寸大则可能有些颜色遭到重复处理。
        /// </summary>
        /// <param name="_image">需要修改的图片。</param>
        /// <param name="_beginOpacity">开始的不透明度，0~1之间。</param>
        /// <param name="_endOpacity">结束的不透明度，0~1之间。</param>
        /// <param name="_orient">方向。</param>
        /// <returns></returns>
        public static Bitmap ConvertAlpha(Bitmap _image, double _beginOpacity, double _endOpacity, glOrientation _orient)
        {
            if (_image == null)
            {
                return null;
            }
            else
            {
                if (_beginOpacity < 0) _beginOpacity = 0;
                else if (_beginOpacity > 1) _beginOpacity = 1;

                if (_endOpacity < 0) _endOpacity = 0;
                else if (_endOpacity > 1) _endOpacity = 1;

                int value;
                Bitmap retImage;
                if (_image.PixelFormat == PixelFormat.Format32bppArgb)
                {
                    retImage = new Bitmap(_image);
                }
                else
                {
                    retImage = new Bitmap(_image.Width, _image.Height, PixelFormat.Format32bppArgb);
                    using (Graphics g = Graphics.FromImage(retImage))
                    {
                        g.DrawImage(_image, 0, 0, _image.Width, _image.Height);
                    }
                }

                // The difference may be negative, and in that case the image fades toward lower
                // opacity along the gradient.
                double opacityDifference = _endOpacity - _beginOpacity;

                double[] opacityFactors;

                // The gradient has one step per column when the orientation is Horizontal. Any
                // other orientation uses one step per row.
                if (_orient == glOrientation.Horizontal)
                {
                    value = _image.Width;
                }
                else
                {
                    value = _image.Height;
                }

                opacityFactors = new double[value];

                // Factor i is i / n * difference + begin. With width 4, begin 0 and end 1 the
                // factors are 0, 0.25, 0.5 and 0.75, so the exact end opacity is never reached.
                for (int counter = 0; counter < value; counter++)
                {
                    double factor = counter;
                    factor = (factor / value) * (opacityDifference) + _beginOpacity;
                    opacityFactors[counter] = factor;
                }


                Rectangle rect = new Rectangle(0, 0, retImage.Width, retImage.Height);
                BitmapData bmpData = retImage.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                // value is reused here as the byte count of the locked buffer. Its earlier use as
                // the step count is finished by this point.
                value = bmpData.Stride * bmpData.Height;
                byte[] rgbValues = new byte[value];
                Marshal.Copy(bmpData.Scan0, rgbValues, 0, value);
                int x = 0, y = 0;

                ///直接操作像素，4 字节的是 BGRA 格式，所以要操作第 4 字节
                for (int counter = 3; counter < value; counter += 4)
                {
                    // x is the pixel column and y the row. The orientation chooses which one
                    // indexes the factor table, and that factor scales the pixel's current alpha.
                    if (_orient == glOrientation.Horizontal)
                        rgbValues[counter] = (byte)(opacityFactors[x] * rgbValues[counter]);
                    else
                        rgbValues[counter] = (byte)(opacityFactors[y] * rgbValues[counter]);

                    x++;
                    // A row holds exactly rect.Width pixels at 4 bytes each, so resetting x here
                    // matches the start of the next buffer row.
                    if (x >= rect.Width)
                    {
                        x = 0;
                        y++;
                    }
                }

                Marshal.Copy(rgbValues, 0, bmpData.Scan0, value);
                retImage.UnlockBits(bmpData);
                rgbValues = null;
                return retImage;
            }
        }

        /// <summary>
        /// 将图片转成灰度模式。
        /// </summary>
        /// <param name="_image">需要修改的图片。</param>
        /// <returns></returns>
        public static Bitmap ConvertToGray(Bitmap _image)
        {
            // Light 1 and opacity 1 keep the gray level and the alpha unchanged, which gives a
            // plain grayscale conversion.
            return ConvertToGray(_image, 1, 1);
        }
        /// <summary>
        /// 将图片转成灰度模式。
        /// </summary>
        /// <param name="_image">需要修改的图片。</param>
        /// <param name="_opacity">RGB颜色的不透明度。</param>
        /// <param name="_light">RGB颜色的明亮度。</param>
        /// <returns></returns>
        public static Bitmap ConvertToGray(Bitmap _image, double _opacity, double _light)
        {
            if (_image == null)
            {
                return null;
            }
            else
            {
                // Only a lower bound is applied. Values above 1 brighten the gray or raise the
                // alpha, and both are capped at 255 in the loop.
                if (_opacity < 0) _opacity = 0;
                if (_light < 0) _light = 0;
                Bitmap retImage;
                int pixelSize;
                // A 24bppRgb source is also duplicated directly. The pixelSize set in these
                // branches is replaced after the lock.
                if (_image.PixelFormat == PixelFormat.Format32bppArgb)
                {
                    retImage = new Bitmap(_image);
                    pixelSize = 4;
                }
                else
                {
                    if (_image.PixelFormat == PixelFormat.Format24bppRgb)
                    {
                        retImage = new Bitmap(_image);
                        pixelSize = 3;
                    }
                    else
                    {
                        retImage = new Bitmap(_image.Width, _image.Height, PixelFormat.Format32bppArgb);
                        using (Graphics g = Graphics.FromImage(retImage))
                        {
                            g.DrawImage(_image, 0, 0, _image.Width, _image.Height);
                        }
                        pixelSize = 4;
                    }
                }
                Rectangle rect = new Rectangle(0, 0, retImage.Width, retImage.Height);

                // The lock always asks for 32bppArgb, so the buffer has 4 bytes per pixel even
                // when retImage is 24-bit.
                BitmapData bmpData = retImage.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                int bytes = bmpData.Stride * bmpData.Height;

                // For a 32bpp lock the stride equals Width * 4, so this gives 4; for example,
                // stride 40 and width 10 give 4. That means the alpha branch below runs for every
                // pixel.
                pixelSize = bmpData.Stride / bmpData.Width;

                byte[] rgbValues = new byte[bytes];

                Marshal.Copy(bmpData.Scan0, rgbValues, 0, bytes);

                for (int counter = 0; counter < bytes; counter += pixelSize)
                {
                    // This uses the same weighting as GetGrayValue: byte 2 (red) at 0.29, green
                    // at 0.59 and byte 0 (blue) at 0.11.
                    int value = (int)(rgbValues[counter + 2] * 0.29F + rgbValues[counter + 1] * 0.59 + rgbValues[counter] * 0.11);

                    // Scales the gray by the light factor. For example, gray 139 with light 1.5
                    // becomes 208, and anything above 255 is capped next.
                    value = (int)(value * _light);

                    if (value > 255) value = 255;

                    var grayByte = (byte)value;

                    // Writing the same value into blue, green and red is what makes the pixel
                    // gray.
                    rgbValues[counter] = grayByte;
                    rgbValues[counter + 1] = grayByte;
                    rgbValues[counter + 2] = grayByte;
                    if (pixelSize == 4)
                    {
                        // Scales the pixel's own alpha by _opacity, capped at 255, so an opacity
                        // of 1 leaves it unchanged.
                        value = rgbValues[counter + 3];
                        value = (int)(value * _opacity);
                        if (value > 255) value = 255;
                        rgbValues[counter + 3] = (byte)value;
                    }
                }

                Marshal.Copy(rgbValues, 0, bmpData.Scan0, bytes);

                retImage.UnlockBits(bmpData);
                rgbValues = null;

                return retImage;
            }
        }

        /// <summary>
        /// 把图片中的某个颜色转成透明。
        /// </summary>
        /// <param name="_image">此次的画布。</param>
        /// <param name="_argb">要替换的颜色，仅限该颜色的 RGB 部分。</param>
        /// <returns></returns>
        public static Bitmap ConvertTransparent(Bitmap _image, int _argb)
        {
            if (_image == null)
            {
                return null;
            }
            else
            {
                Bitmap retImage;
                byte blue, green, red;
                // Takes the low byte, shifts right by 8 and repeats to split out blue, green and
                // red. For example, 0x00FF8040 gives blue 0x40, green 0x80 and red 0xFF, and the
                // top byte is never read.
                blue = (byte)(_argb % 0x00000100);
                _argb >>= 8;
                green = (byte)(_argb % 0x00000100);
                _argb >>= 8;
                red = (byte)(_argb % 0x00000100);

                if (_image.PixelFormat == PixelFormat.Format32bppArgb)
                {
                    retImage = new Bitmap(_image);
                }
                else
                {
                    retImage = new Bitmap(_image.Width, _image.Height, PixelFormat.Format32bppArgb);
                    using (Graphics g = Graphics.FromImage(retImage))
                    {
                        g.DrawImage(_image, 0, 0, _image.Width, _image.Height);
                    }
                }

                Rectangle rect = new Rectangle(0, 0, retImage.Width, retImage.Height);

                BitmapData bmpData = retImage.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                int bytes = bmpData.Stride * bmpData.Height;

                byte[] rgbValues = new byte[bytes];

                Marshal.Copy(bmpData.Scan0, rgbValues, 0, bytes);

                // Any pixel whose RGB matches exactly gets alpha 0. Its color bytes are kept, and
                // pixels that differ by even one level are left alone.
                for (int counter = 0; counter < bytes; counter += 4)
                {
                    if (rgbValues[counter] == blue && rgbValues[counter + 1] == green && rgbValues[counter + 2] == red)
                        rgbValues[counter + 3] = 0;

                }

                Marshal.Copy(rgbValues, 0, bmpData.Scan0, bytes);

                retImage.UnlockBits(bmpData);
                rgbValues = null;

                return retImage;
            }
        }

        /// <summary>
        /// 把图片中的某个指定点的颜色转成透明。
        /// </summary>
        /// <param name="_image">此次的画布。</param>
        /// <param name="_x">指定的颜色的横坐标。</param>
        /// <param name="_y">指定的颜色的纵坐标。</param>
        /// <returns></returns>
        public static Bitmap ConvertTransparent(Bitmap _image, int _x, int _y)
        {
            if (_image == null)
            {
                return null;
            }
            else
            {
                Bitmap retImage;
                byte blue, green, red;
                if (_image.PixelFormat == PixelFormat.Format32bppArgb)
                {
                    retImage = new Bitmap(_image);
                }
                else
                {
                    retImage = new Bitmap(_image.Width, _image.Height, PixelFormat.Format32bppArgb);
                    using (Graphics g = Graphics.FromImage(retImage))
                    {
                        g.DrawImage(_image, 0, 0, _image.Width, _image.Height);
                    }
                }

                Rectangle rect = new Rectangle(0, 0, retImage.Width, retImage.Height);

                BitmapData bmpData = retImage.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                int bytes = bmpData.Stride * bmpData.Height;

                byte[] rgbValues = new byte[bytes];

                Marshal.Copy(bmpData.Scan0, rgbValues, 0, bytes);

                // Turns the pixel coordinates into a byte offset in the 32bpp buffer. For example,
                // x 2 and y 1 with stride 40 give 48. The point must lie inside the image for
                // these indexes to be valid.
                int pos = _y * bmpData.Stride + (_x * 4);

                blue = rgbValues[pos];
                green = rgbValues[pos + 1];
                red = rgbValues[pos + 2];

                // Every pixel with the sampled RGB becomes transparent, including the sampled
                // pixel itself, and not just the connected area around the point.
                for (int counter = 0; counter < bytes; counter += 4)
                {
                    if (rgbValues[counter] == blue && rgbValues[counter + 1] == green && rgbValues[counter + 2] == red)
                        rgbValues[counter + 3] = 0;

                }

                Marshal.Copy(rgbValues, 0, bmpData.Scan0, bytes);

                retImage.UnlockBits(bmpData);
                rgbValues = null;

                return retImage;
            }
        }



        #endregion

        #region 图片复制

        /// <summary>
        /// 复制图片的某个区域。
        /// </summary>
        /// <param name="_image">要复制的图片。</param>
        /// <param name="_region">要复制的区域。</param>
        /// <returns></returns>
        public static Bitmap CopyForm(Bitmap _image, Rectangle _region)
        {
            if (_image == null)
            {
                return null;
            }
            else
            {
                // The copy has the region's size and the source's pixel format, so a region that
                // extends past the source leaves those pixels blank in the result.
                Bitmap bitmap = new Bitmap(_region.Width, _region.Height, _image.PixelFormat);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // The source-rectangle overload of DrawImage in pixel units draws the _region
                    // part of the source at (0, 0) of the new bitmap.
                    g.DrawImage(_image, 0, 0, _region, GraphicsUnit.Pixel);
                }
                return bitmap;
            }
        }
        /// <summary>
        /// 复制图形画布中的所有内容。
        /// </summary>
        /// <param name="_g"></param>
        /// <returns></returns>
        public static Bitmap CopyForm(Graphics _g)
        {
            Bitmap bmap;
            // The visible clip bounds are floats truncated to int, so a fractional edge is
            // dropped.
            int w = (int)_g.VisibleClipBounds.Width;
            int h = (int)_g.VisibleClipBounds.Height;

            int hMemoryDC, hBitmap;
            // GetHdc holds the Graphics until ReleaseHdc, so no GDI+ drawing on _g may happen
            // between these two calls.
            int hTarget = _g.GetHdc().ToInt32();
            hBitmap = telvenia.win32.Win32Api.CreateCompatibleBitmap(hTarget, w, h);
            hMemoryDC = telvenia.win32.Win32Api.CreateCompatibleDC(hTarget);
            // hMemoryDC holds the memory DC and hBitmap holds the compatible bitmap that is selected
            // into it. BitBlt then copies the target into that bitmap.
            telvenia.win32.Win32Api.SelectObject(hMemoryDC, hBitmap);
            telvenia.win32.Win32Api.BitBlt(hMemoryDC, 0, 0, w, h, hTarget, 0, 0, (int)telvenia.win32.Win32Api.RasterOperations.SRCCOPY);
            // The device context goes back as soon as BitBlt is done, before any GDI+ work on the
            // copied bitmap.
            _g.ReleaseHdc();

            try
            {
                // If the conversion throws, the method returns null rather than passing the
                // exception on, so callers must check the result.
                bmap = Image.FromHbitmap(new IntPtr(hBitmap));
            }
            catch
            {
                bmap = null;
            }
            // These calls run whether or not the conversion succeeded, so the memory DC and the
            // GDI bitmap are freed on both paths.
            telvenia.win32.Win32Api.DeleteDC(hMemoryDC);
            telvenia.win32.Win32Api.DeleteObject(hBitmap);

            return bmap;
        }
        /// <summary>
        /// 复制图形画布中的指定的矩形区域内容。
        /// </summary>
        /// <param name="_g"></param>
        /// <param name="_rect"></param>
        /// <returns></returns>
        public static Bitmap CopyForm(Graphics _g, Rectangle _rect)
        {
            // Unpacks the rectangle into position and size for the coordinate overload.
            return CopyForm(_g, _rect.X, _rect.Y, _rect.Width, _rect.Height);
        }
        /// <summary>
        /// 复制图形画布中的指定的矩形区域内容。
        /// </summary>
        /// <param name="_g"></param>
        /// <param name="_x"></param>
        /// <param name="_y"></param>
        /// <param name="_width"></param>
        /// <param name="_height"></param>
        /// <returns></returns>
        public static Bitmap CopyForm(Graphics _g, int _x, int _y, int _width, int _height)
        {
            Bitmap bmap;
            int hMemoryDC, hBitmap;
            int hTarget = _g.GetHdc().ToInt32();
            hBitmap = telvenia.win32.Win32Api.CreateCompatibleBitmap(hTarget, _width, _height);
            hMemoryDC = telvenia.win32.Win32Api.CreateCompatibleDC(hTarget);
            telvenia.win32.Win32Api.SelectObject(hMemoryDC, hBitmap);
            // _x and _y give the source position in the target DC. The copy always lands at (0, 0)
            // of a bitmap that is _width by _height pixels.
            telvenia.win32.Win32Api.BitBlt(hMemoryDC, 0, 0, _width, _height, hTarget, _x, _y, (int)telvenia.win32.Win32Api.RasterOperations.SRCCOPY);
            _g.ReleaseHdc();

            try
            {
                bmap = Image.FromHbitmap(new IntPtr(hBitmap));
            }
            catch
            {
                bmap = null;
            }
            telvenia.win32.Win32Api.DeleteDC(hMemoryDC);
            telvenia.win32.Win32Api.DeleteObject(hBitmap);

            return bmap;
        }
        /// <summary>
        /// 按照句柄复制图形画布中内容。
        /// </summary>
        /// <param name="_x"></param>
        /// <param name="_y"></param>
        /// <param name="_width"></param>
        /// <param name="_height"></param>
        /// <param name="_handle"></param>
        /// <returns></returns>
        public static Bitmap CopyForm(IntPtr _handle, int _x, int _y, int _width, int _height)
        {
            Bitmap bmap;
            int hMemoryDC, hBitmap;
            // Gets the window's device context from the handle, and it must be given back with
            // ReleaseDC on the same handle.
            int hTarget = telvenia.win32.Win32Api.GetDC(_handle.ToInt32());
            hBitmap = telvenia.win32.Win32Api.CreateCompatibleBitmap(hTarget, _width, _height);
            hMemoryDC = telvenia.win32.Win32Api.CreateCompatibleDC(hTarget);
            telvenia.win32.Win32Api.SelectObject(hMemoryDC, hBitmap);
            telvenia.win32.Win32Api.BitBlt(hMemoryDC, 0, 0, _width, _height, hTarget, _x, _y, (int)telvenia.win32.Win32Api.RasterOperations.SRCCOPY);

            // The window DC is released right after the copy, before the bitmap is converted.
            telvenia.win32.Win32Api.ReleaseDC(_handle.ToInt32(), hTarget);

            try
            {
                bmap = Image.FromHbitmap(new IntPtr(hBitmap));
            }
            catch
            {
                bmap = null;
            }

            // The memory DC is deleted before the bitmap that is selected into it, and this runs
            // even when the conversion failed.
            telvenia.win32.Win32Api.DeleteDC(hMemoryDC);
            telvenia.win32.Win32Api.DeleteObject(hBitmap);


            return bmap;
        }

        /// <summary>
        /// 按照句柄复制图形画布中内容。
        /// </summary>
        /// <param name="_handle"></param>
        /// <returns></returns>
        public static Bitmap CopyForm(IntPtr _handle)
        {
            Bitmap bmap;
            telvenia.win32.RECTAPI rect;
            int hMemoryDC, hBitmap;
            // The copy covers the window's client area, whose rectangle is read next.
            int hTarget = telvenia.win32.Win32Api.GetDC(_handle.ToInt32());
            rect = new telvenia.win32.RECTAPI();
            telvenia.win32.Win32Api.GetClientRect(_handle.ToInt32(), ref rect);
            // Width is Right minus X and height is Bottom minus Y, and the same values size both
            // the bitmap and the BitBlt.
            hBitmap = telvenia.win32.Win32Api.CreateCompatibleBitmap(hTarget, rect.Right - rect.X, rect.Bottom - rect.Y);
            hMemoryDC = telvenia.win32.Win32Api.CreateCompatibleDC(hTarget);
            telvenia.win32.Win32Api.SelectObject(hMemoryDC, hBitmap);
            telvenia.win32.Win32Api.BitBlt(hMemoryDC, 0, 0, rect.Right - rect.X, rect.Bottom - rect.Y, hTarget, 0, 0, (int)telvenia.win32.Win32Api.RasterOperations.SRCCOPY);

            telvenia.win32.Win32Api.ReleaseDC(_handle.ToInt32(), hTarget);

            try
            {
                bmap = Image.FromHbitmap(new IntPtr(hBitmap));
            }
            catch
            {
                bmap = null;
            }

            telvenia.win32.Win32Api.DeleteDC(hMemoryDC);
            telvenia.win32.Win32Api.DeleteObject(hBitmap);

            return bmap;
        }

        /// <summary>
        /// 按照句柄复制图形画布中内容。
        /// </summary>
        /// <param name="_handle"></param>
        /// <param name="_rect"></param>
        /// <returns></returns>
        public static Bitmap CopyForm(IntPtr _handle, Rectangle _rect)
        {
            // Unpacks the rectangle for the handle-and-coordinates overload.
            return CopyForm(_handle, _rect.X, _rect.Y, _rect.Width, _rect.Height);
        }

        /// <summary>
        /// Makes a GDI bitmap from the image and a memory DC compatible with _dc, and selects the
        /// bitmap into it. Only the DC is returned, so it must be passed to ReleaseDC, which finds
        /// the bitmap again and frees both.
        /// </summary>
        internal static int GetDC(Bitmap _image, int _dc)
        {
            int hBitmap = _image.GetHbitmap().ToInt32();
            int hDC = telvenia.win32.Win32Api.CreateCompatibleDC(_dc);
            telvenia.win32.Win32Api.SelectObject(hDC, hBitmap);


            return hDC;
        }
        internal static void ReleaseDC(int _dc)
        {
            // The GDI bitmap that GetDC selected into the DC (OBJ_BITMAP = 7) is deleted with it.
            int hBitmap = telvenia.win32.Win32Api.GetCurrentObject(_dc, 7);
            // The DC is deleted first so that the bitmap is no longer selected into any DC when
            // DeleteObject runs.
            telvenia.win32.Win32Api.DeleteDC(_dc);
            telvenia.win32.Win32Api.DeleteObject(hBitmap);
        }
        #endregion

        /// <summary>
        /// 将两种或两种以上的颜色进行平均混合。
        /// <note type="warning">最低两种颜色的混合。一般情况下应该使用 <c>Blend</c> 函数。</note>
        /// </summary>
        /// <param name="_colors">颜色数组，不能为 null 或其长度应大于 1。</param>
        /// <returns></returns>
        /// <note type="inheritinfo">调用了此方法的公共方法：ConvertFrosted。</note>
        internal static Color BlendColorInternal(Color[] _colors)
        {
            // Null, empty or single-color arrays return Color.Transparent, so blending needs at
            // least two colors.
            if (_colors != null && _colors.Length > 1)
            {
                // The sums are kept in ulong because channel times alpha reaches 65025 per color,
                // and many colors are added up.
                ulong alpha = 0, red = 0, green = 0, blue = 0;
                for (int counter = 0, length = _colors.Length; counter < length; counter++)
                {
                    // Red, green and blue are weighted by their alpha, so transparent colors add
                    // nothing to the hue but still count toward the average alpha.
                    alpha += _colors[counter].A;
                    red += (ulong)(_colors[counter].A * _colors[counter].R);
                    green += (ulong)(_colors[counter].G * _colors[counter].A);
                    blue += (ulong)(_colors[counter].B * _colors[counter].A);
                }
                // When every color is fully transparent the sum is zero, and returning Transparent
                // here avoids dividing by it.
                if (alpha == 0) return Color.Transparent;

                // Dividing by the alpha sum gives an alpha-weighted mean. For example, (A255,
                // R200) blended with (A0, G200) gives R200 and G0, and the alpha is (255 + 0) / 2
                // = 127.
                red /= alpha;
                green /= alpha;
                blue /= alpha;
                // Alpha is a plain average over all the colors, and it is divided only after it
                // has served as the weight divisor above.
                alpha /= (ulong)_colors.Length;

                return Color.FromArgb((int)alpha, (int)red, (int)green, (int)blue);
            }
            else return Color.Transparent;
        }
        /// <summary>
        /// 将图片按照默认参数转换成磨砂效果。
        /// </summary>
        /// <param name="_image"></param>
        /// <returns></returns>
        public static Bitmap ConvertFrosted(Bitmap _image)
        {
            // Uses minimum radius 1, maximum radius 8 and 4 samples per pixel.
            return ConvertFrosted(_image, 1, 8, 4);
        }

        /// <summary>
        /// 将图片按照指定的参数转换成磨砂效果。
        /// </summary>
        /// <param name="_image"></param>
        /// <param name="_minimumRadius">最小采样半径，必须大于等于 0。如果采样半径为 0，则不透明度较低的像素颜色会被稀释（因为图像为透明），可能导致采样结果为完全透明。</param>
        /// <param name="_maximumRadius">最大采样半径，必须大于等于 _minimumRadius。</param>
        /// <param name="_samples">对采样点之间的颜色进行融合时，使用几个颜色作为参数。融合的颜色越多，图像会越模糊。</param>
        public static unsafe Bitmap ConvertFrosted(Bitmap _image, int _minimumRadius, int _maximumRadius, int _samples)
        {
            if (_image == null) return null;

            // The minimum radius is clamped to 0~4, the maximum to 4~16 and the sample count to
            // 3~16, so the minimum never exceeds the maximum. For example, (0, 2, 20) becomes (0,
            // 4, 16).
            if (_minimumRadius < 0) _minimumRadius = 0;
            if (_minimumRadius > 4) _minimumRadius = 4;
            if (_maximumRadius < 4) _maximumRadius = 4;
            if (_maximumRadius > 16) _maximumRadius = 16;
            if (_samples < 3) _samples = 3;
            if (_samples > 16) _samples = 16;

            // Bytes per pixel come from the format's bit count, which gives 4 for 32-bit and 3 for
            // 24-bit. Formats below 24 bits give less than 3 and return null.
            int pixelSize = Bitmap.GetPixelFormatSize(_image.PixelFormat) / 8;
            // Only formats that carry alpha have a fourth byte read as alpha, both when sampling
            // and when writing.
            bool hasAlpha = Image.IsAlphaPixelFormat(_image.PixelFormat);

            if (pixelSize < 3)
            {
                return null;
            }

            int width = _image.Width;
            int height = _image.Height;
            Bitmap retImage = new Bitmap(width, height, _image.PixelFormat);
            // The source is locked read-only and the new image write-only. Both stay locked until
            // the end of the method.
            BitmapData srcData = _image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, _image.PixelFormat);
            BitmapData dstData = retImage.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, retImage.PixelFormat);
            int offsetBytes = srcData.Stride - srcData.Width * pixelSize;

            // A new Random is made on each call, so two calls on the same image give different
            // grain.
            Random random = new Random();
            Color[] samples = new Color[_samples];

            int radius;
            double angle;
            int srcH;
            int srcW;

            //按照百分比进行颜色融合。

            byte* src = (byte*)srcData.Scan0;

            for (int h = 0; h < height; h++)
            {
                for (int w = 0; w < width; w++)
                {
                    for (int counter = 0; counter < _samples; counter++)
                    {
                        // Next excludes the upper bound, so with the defaults the radius falls
                        // between 1 and 7.
                        radius = random.Next(_minimumRadius, _maximumRadius);
                        // The angle is in radians in [0, 7), which is a little more than a full
                        // turn of about 6.28.
                        angle = random.NextDouble() * 7;
                        // Offsets from the current pixel by the radius along the angle. For
                        // example, h 10, w 10, angle 0 and radius 5 give row 10 and column 15.
                        srcH = (int)(h + Math.Sin(angle) * radius);
                        srcW = (int)(w + Math.Cos(angle) * radius);
                        // Out-of-range samples are clamped to the nearest edge row or column, so
                        // border pixels sample themselves and their edge more often.
                        srcH = srcH < 0 ? 0 : srcH > height - 1 ? height - 1 : srcH;
                        srcW = srcW < 0 ? 0 : srcW > width - 1 ? width - 1 : srcW;

                        // Points at the sampled pixel, whose bytes are in B, G, R and optional A
                        // order.
                        var originalColor = src + (srcH * srcData.Stride + srcW * pixelSize);
                        if (hasAlpha)
                            samples[counter] = Color.FromArgb(originalColor[3], originalColor[2], originalColor[1], *originalColor);
                        else
                            samples[counter] = Color.FromArgb(originalColor[2], originalColor[1], *originalColor);

                    }

                    //将采样到的颜色进行融合。
                    var blendColor = BlendColorInternal(samples);

                    //将融合后的颜色赋给目的位图。
                    var dstPointer = (byte*)dstData.Scan0 + (srcData.Stride * h) + w * pixelSize;
                    // Both bitmaps share width and pixel format, so the source stride also serves
                    // to find the destination row.
                    dstPointer[0] = blendColor.B;
                    dstPointer[1] = blendColor.G;
                    dstPointer[2] = blendColor.R;
                    // Formats without alpha keep whatever lies in their fourth byte, and only
                    // blue, green and red are written.
                    if (hasAlpha)
                        dstPointer[3] = blendColor.A;


                }
            }


            // Both bitmaps are unlocked, and the new image is returned while the source stays as
            // it was.
            _image.UnlockBits(srcData);
            retImage.UnlockBits(dstData);

            return retImage;
        }

        #region 混合颜色

        /// <summary>
        /// 将图片中的旧颜色替换成新颜色返回，如果旧颜色设置为透明则将图片中不透明的区域都替换为新颜色。
        /// </summary>
        /// <param name="_image"></param>
        /// <param name="_oldColor"></param>
        /// <param name="_newColor"></param>
        /// <param name="_reserveAlpha">是否保持原有不透明度。</param>
        /// <returns></returns>
        public static Bitmap Replace(Bitmap _image, Color _oldColor, Color _newColor, bool _reserveAlpha)
        {
            if (_image == null)
            {
                return null;
            }
            else
            {
                Bitmap retImage;
                int pixelSize;
                if (_image.PixelFormat == PixelFormat.Format32bppArgb)
                {
                    retImage = new Bitmap(_image);
                    pixelSize = 4;
                }
                else
                {
                    retImage = new Bitmap(_image.Width, _image.Height, PixelFormat.Format32bppArgb);
                    using (Graphics g = Graphics.FromImage(retImage))
                    {
                        g.DrawImage(_image, 0, 0, _image.Width, _image.Height);
                    }
                    pixelSize = 4;
                }
                Rectangle rect = new Rectangle(0, 0, retImage.Width, retImage.Height);

                BitmapData bmpData = retImage.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                int bytes = bmpData.Stride * bmpData.Height;

                // The lock is always 32bppArgb, so this gives 4 and the alpha byte at offset 3 is
                // always present.
                pixelSize = bmpData.Stride / bmpData.Width;

                byte[] rgbValues = new byte[bytes];

                Marshal.Copy(bmpData.Scan0, rgbValues, 0, bytes);

                ///替换的时候要注意：如果旧颜色的透明度如果设置为了 0 则认为是不匹配透明度
                for (int counter = 0; counter < bytes; counter += pixelSize)
                {
                    // Transparent pixels are skipped entirely, so they are never recolored,
                    // whatever their RGB bytes hold.
                    if (rgbValues[counter + 3] > 0)
                    {
                        // && binds tighter than ||, so a pixel is replaced when the old color has
                        // alpha 0 or when all three of its RGB bytes match. The old color's alpha
                        // is not otherwise compared.
                        if (_oldColor.A == 0 || _oldColor.B == rgbValues[counter] && _oldColor.G == rgbValues[counter + 1] && _oldColor.R == rgbValues[counter + 2])
                        {
                            rgbValues[counter] = _newColor.B;
                            rgbValues[counter + 1] = _newColor.G;
                            rgbValues[counter + 2] = _newColor.R;
                            // When _reserveAlpha is true, each pixel keeps its own alpha and only
                            // its color changes.
                            if (!_reserveAlpha)
                            {
                                rgbValues[counter + 3] = _newColor.A;
                            }
                        }
                    }
                }

                Marshal.Copy(rgbValues, 0, bmpData.Scan0, bytes);

                retImage.UnlockBits(bmpData);
                rgbValues = null;

                return retImage;
            }

        }


        /// <summary>
        /// 将图片中所有不透明的颜色替换成指定颜色返回。
        /// </summary>
        /// <param name="_image"></param>
        /// <param name="_newColor"></param>
        /// <param name="_reserveAlpha">是否保持原有不透明度。</param>
        /// <returns></returns>
        public static Bitmap Replace(Bitmap _image, Color _newColor, bool _reserveAlpha)
        {
            // Color.Transparent has alpha 0, which makes Replace recolor every visible pixel.
            return Replace(_image, Color.Transparent, _newColor, _reserveAlpha);
        }


        /// <summary>
        /// 将图片和某个指定的颜色按照其 Alpha 值作混合。
        /// </summary>
        /// <param name="_image"></param>
        /// <param name="_rgb"></param>
        /// <param name="_alpha"></param>
        /// <returns></returns>
        public static Image Overlap(Bitmap _image, int _rgb, int _alpha)
        {

            /// ox:0x00 0x00 0x00 0x00 值域在 0x00 0x00 0x00 0x00 ~ 0xFF 0xFF 0xFF 0xFF 之间。可以在这个范围内随便变化，可以得到效果在 透明 ~ 色彩之间。

            if (_rgb < 0) _rgb = 0;
            else if (_rgb > 0xFFFFFF) _rgb = 0xFFFFFF;
            // The RGB is clamped to 0~0xFFFFFF and the alpha to 0~255 before they are combined.
            if (_alpha < 0) _alpha = 0;
            else if (_alpha > 0xFF) _alpha = 0xFF;
            // Black or zero alpha returns the very same Bitmap instance, not a copy, so callers
            // can't rely on getting a new object.
            if (_rgb == 0 || _alpha == 0)
            {
                return _image;
            }
            else
            {
                // Moves the alpha into the top byte. For example, alpha 128 and RGB 0x336699 give
                // 0x80336699.
                _alpha <<= 24;
                return Overlap(_image, Color.FromArgb(_alpha + _rgb));
            }
        }

        /// <summary>
        /// 将图片和某个指定的颜色按照其 Alpha 值作混合。
        /// </summary>
        /// <param name="_image"></param>
        /// <param name="_color"></param>
        /// <returns></returns>
        public static Image Overlap(Bitmap _image, Color _color)
        {
            // By default, fully transparent pixels are left unchanged.
            return Overlap(_image, _color, true);
        }

        /// <summary>
        /// 将图片和某个指定的颜色按照其 Alpha 值作混合。
        /// </summary>
        /// <param name="_image"></param>
        /// <param name="_color"></param>
        /// <param name="_ignoreNoAlpha">忽略图片中不透明的颜色的混合。</param>
        /// <returns></returns>
        public static Image Overlap(Bitmap _image, Color _color, bool _ignoreNoAlpha)
        {
            if (_image == null)
            {
                return null;
            }
            else
            {
                Bitmap retImage;
                int pixelSize;
                if (_image.PixelFormat == PixelFormat.Format32bppArgb)
                {
                    retImage = new Bitmap(_image);
                    pixelSize = 4;
                }
                else
                {
                    if (_image.PixelFormat == PixelFormat.Format24bppRgb)
                    {
                        retImage = new Bitmap(_image);
                        pixelSize = 3;
                    }
                    else
                    {
                        retImage = new Bitmap(_image.Width, _image.Height, PixelFormat.Format32bppArgb);
                        using (Graphics graphics = Graphics.FromImage(retImage))
                        {
                            graphics.DrawImage(_image, 0, 0, _image.Width, _image.Height);
                        }
                        pixelSize = 4;
                    }
                }

                Rectangle rect = new Rectangle(0, 0, retImage.Width, retImage.Height);

                BitmapData bmpData = retImage.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                int bytes = bmpData.Stride * bmpData.Height;

                // Because the lock is 32bppArgb this gives 4, so the transparency test below is
                // always reached.
                pixelSize = bmpData.Stride / bmpData.Width;

                byte[] rgbValues = new byte[bytes];

                ///可以把 Alpha 通道的百分比也算进来。
                float alphaFactor = (_color.A / 255.0F);
                float baseFactor = 1 - alphaFactor;
                Marshal.Copy(bmpData.Scan0, rgbValues, 0, bytes);
                int b = 0, g = 0, r = 0;
                for (int counter = 0; counter < bytes; counter += pixelSize)
                {
                    // With _ignoreNoAlpha, pixels with alpha 0 keep their RGB bytes untouched.
                    if (_ignoreNoAlpha && pixelSize == 4 && rgbValues[counter + 3] == 0)
                    {
                        continue;
                    }
                    ///叠加到原颜色通道里。加入或降低对应颜色的 RGB 值。
                    int value = rgbValues[counter];
                    // Moves each channel toward the overlay color by its alpha fraction. For
                    // example, 100 toward 200 at alpha 128 (about 0.502) becomes 100 + 50 = 150.
                    b = (byte)(value + (int)((_color.B - value) * alphaFactor));


                    value = rgbValues[counter + 1];
                    g = (byte)(value + (int)((_color.G - value) * alphaFactor));


                    value = rgbValues[counter + 2];
                    r = (byte)(value + (int)((_color.R - value) * alphaFactor));

                    // The interpolated value already lies between the two channel values, so these
                    // clamps don't change it.
                    if (b < 0) b = 0; else if (b > 255) b = 255;
                    if (g < 0) g = 0; else if (g > 255) g = 255;
                    if (r < 0) r = 0; else if (r > 255) r = 255;

                    rgbValues[counter] = (byte)b;
                    rgbValues[counter + 1] = (byte)g;
                    rgbValues[counter + 2] = (byte)r;

                    ///原 Alpha 通道不做处理。
                }

                Marshal.Copy(rgbValues, 0, bmpData.Scan0, bytes);

                retImage.UnlockBits(bmpData);
                rgbValues = null;

                return retImage;
            }
        }
        #endregion

        #region 区域处理

        /// <summary>
        /// 由图片创建一个蒙板，此蒙板专注于 Alpha 值为非零的位置。
        /// </summary>
        /// <param name="_image">原图片</param>
        /// <param name="_invalidColor">无效的颜色，此颜色的区域将会被过滤掉（不包含 Alpha 项）。</param>
        /// <returns></returns>
        public static Region CreateRegion(Bitmap _image, Color _invalidColor)
        {
            if (_image == null)
            {
                return null;
            }
            else
            {

                ///使用 Union 方法拼接区域，这种方式会特别耗费资源。

                Region maskRegion = new Region();
                // The region starts empty so that only the unions below add area.
                maskRegion.MakeEmpty();


                Bitmap mask;
                BitmapData maskData;
                Rectangle maskRect = new Rectangle(0, 0, _image.Width, _image.Height);

                // Cloning to 32bppArgb lets the loop read 4 BGRA bytes per pixel, and the source
                // itself is never locked.
                mask = _image.Clone(maskRect, PixelFormat.Format32bppArgb);
                maskData = mask.LockBits(maskRect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);


                int bytes = maskData.Stride * maskData.Height;

                byte[] rgbValues = new byte[bytes];


                Marshal.Copy(maskData.Scan0, rgbValues, 0, bytes);

                int counter = 0;
                int invalid = _invalidColor.ToArgb();
                // left holds 0xFFFFFF while no run is open. width counts the pixels of the current
                // run, and top is that run's row.
                int left = 0xFFFFFF, top = left, width = 0;
                int x = 0;
                int y = 0;
                int v = 0;
                for (counter = 0; counter < bytes; counter += 4)
                {
                    bool isInvalid = false;
                    // An invalid color with alpha 0 marks transparent pixels as invalid. Any other
                    // invalid color is compared on all four bytes, alpha included.
                    if (_invalidColor.A == 0)
                    {
                        if (rgbValues[counter + 3] == 0)
                        {
                            isInvalid = true;
                        }
                    }
                    else
                    {
                        // Rebuilds the ARGB int from the B, G, R, A bytes so it can be compared
                        // with ToArgb. For example, bytes FF 00 FF FF give 0xFFFF00FF.
                        int value = rgbValues[counter + 3];
                        value <<= 8;
                        value |= rgbValues[counter + 2];
                        value <<= 8;
                        value |= rgbValues[counter + 1];
                        value <<= 8;
                        value |= rgbValues[counter];

                        if (value == invalid)
                        {
                            isInvalid = true;
                        }
                    }

                    if (!isInvalid)
                    {

                        // A valid pixel with no open run starts a run at this x and y.
                        if (left > 0xFFFFF0)
                        {
                            left = x;
                            width = 0;
                            top = y;
                        }

                        width++;
                    }
                    else
                    {
                        // An invalid pixel closes the open run and adds it to the region as a
                        // rectangle one pixel high.
                        if (left < 0xFFFFFF)
                        {
                            maskRegion.Union(new Rectangle(left, top, width, 1));

                            left = 0xFFFFFF;
                            width = 0;
                        }
                    }

                    ///横坐标增加  1
                    x++;
                    // The end of each row also closes any open run, so a run never carries over
                    // into the next row.
                    if (x >= maskRect.Width)
                    {
                        ///纵坐标增加 1。
                        if (left < 0xFFFFFF)
                        {
                            maskRegion.Union(new Rectangle(left, top, width, 1));

                            left = 0xFFFFFF;
                            width = 0;
                        }
                        x = 0;
                        y++;
                    }
                }
                rgbValues = null;


                // Only the region is returned, and it holds the union of all valid runs.
                mask.UnlockBits(maskData);

                return maskRegion;
            }
        }


        /// <summary>
        /// 创建一个具有指定色彩(除色彩外所有数据都是用 source 填充的)的蒙板，可以指定这个指定的颜色无效，则无指定颜色的色彩区域不会被纳入蒙板里。
        /// </summary>
        /// <param name="_image">图片。</param>
        /// <param name="_maskColor">指定的颜色。</param>
        /// <param name="_invalidColor">无效的颜色，此颜色的区域将会被过滤掉（不包含 Alpha 项）。</param>
        /// <returns></returns>
        public static Bitmap CreateMask(Bitmap _image, Color _maskColor, Color _invalidColor)
        {
            if (_image == null)
            {
                return null;
            }
            else
            {

                Region maskRegion = new Region();
                maskRegion.MakeEmpty();


                // The mask color's channels are cached as bytes for the per-pixel writes.
                byte red = _maskColor.R, blue = _maskColor.B, green = _maskColor.G, alpha = _maskColor.A;

                Bitmap mask;
                BitmapData maskData;
                Rectangle maskRect = new Rectangle(0, 0, _image.Width, _image.Height);

                // Clones to 32bppArgb. That clone is edited in place and is what the method
                // returns.
                mask = _image.Clone(maskRect, PixelFormat.Format32bppArgb);
                maskData = mask.LockBits(maskRect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);


                int bytes = maskData.Stride * maskData.Height;

                byte[] rgbValues = new byte[bytes];

                Marshal.Copy(maskData.Scan0, rgbValues, 0, bytes);

                int counter;
                int invalid = _invalidColor.ToArgb();
                for (counter = 0; counter < bytes; counter += 4)
                {
                    // As in CreateRegion, an invalid color with alpha 0 stands for the transparent
                    // pixels; any other is matched on the whole ARGB value and its pixels are
                    // cleared out of the mask.
                    if (_invalidColor.A != 0 && BitConverter.ToInt32(rgbValues, counter) == invalid)
                    {
                        rgbValues[counter + 3] = 0;
                    }
                    // Transparent pixels stay untouched, and every other visible pixel takes the
                    // mask's RGB.
                    if (rgbValues[counter + 3] > 0)
                    {
                        rgbValues[counter] = blue;
                        rgbValues[counter + 1] = green;
                        rgbValues[counter + 2] = red;

                        // Alpha is capped at the mask's alpha and is never raised. With a mask
                        // alpha of 128, a pixel at 255 becomes 128 while one at 60 stays at 60.
                        if (rgbValues[counter + 3] > alpha)
                        {
                            rgbValues[counter + 3] = alpha;
                        }
                    }
                }
                Marshal.Copy(rgbValues, 0, maskData.Scan0, bytes);

                mask.UnlockBits(maskData);

                rgbValues = null;

                // The returned mask is the clone, so _image is left unchanged.
                return mask;
            }
        }
        #endregion

        #endregion
    }
}
