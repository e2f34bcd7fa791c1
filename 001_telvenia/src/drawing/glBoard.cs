using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using telvenia.win32;

namespace telvenia.drawing
{
    /// <summary>
    /// Off-screen drawing surface. It owns a 32-bit ARGB bitmap and its Graphics, or wraps a
    /// caller's Graphics with no bitmap, together with the current pen, brush, font brush, font and
    /// string format used by every draw and write call.
    /// </summary>
    public class glBoard : IDisposable
    {
        #region Variables

        private Graphics m_buffG;
        private Bitmap m_buff;
        private Size m_buffSize;
        private GraphicsUnit m_unit;
        private glBrushCollection m_brushs;
        private glPenCollection m_pens;
        private glFontCollection m_fonts;
        private glTileCollection m_tiles;
        private Brush m_brush; //绘图画刷
        private Brush m_fontBrush; //字体画刷
        private Font m_font;   //当前字体
        private Pen m_pen;     //绘图线条
        private glQuality m_quality; //图像处理质量
        private StringFormat m_strfmt; //字体渲染格式化方式
        /// <summary>
        /// Clip saved by the last Lock(Rectangle), Lock(RectangleF) or Lock(Region) call, so
        /// Unlock(true) can restore it. Only one level is kept, so a second Lock overwrites the
        /// first saved clip.
        /// </summary>
        private Region m_lockregion;

        #endregion

        #region Initialize / Release

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="_width">Width of graphics board.</param>
        /// <param name="_height">Height of graphics board.</param>
        public glBoard(int _width, int _height)
        {
            // Initialize must run before Build, because Build calls SetGraphicsQuality and the
            // drawing members assume the pen, brush and font already exist.
            this.Initialize();
            this.Build(_width, _height, GraphicsUnit.Pixel, glQuality.Default);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="_size">Size of graphics board.</param>
        public glBoard(Size _size)
        {
            this.Initialize();
            this.Build(_size.Width, _size.Height, GraphicsUnit.Pixel, glQuality.Default);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="_size">Size of graphics board.</param>
        /// <param name="_unit">Measure unit of graphics board.</param>
        /// <param name="_quality">Drawing quality for normal and antialias mode rendering</param>
        public glBoard(Size _size, GraphicsUnit _unit, glQuality _quality)
        {
            this.Initialize();
            this.Build(_size.Width, _size.Height, _unit, _quality);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="_g">Base Graphics object.</param>
        public glBoard(Graphics _g)
        {
            this.Initialize();
            // This form has no backing bitmap. Size stays 0x0, so the Present overloads do nothing
            // and the bitmap-based members (Copy, Clear with a rectangle, DrawPixel, Save) have no
            // buffer to work on.
            this.Build(_g, GraphicsUnit.Pixel, glQuality.Default);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="_g">Base Graphics object.</param>
        /// <param name="_unit">Measure unit of base graphics object. The default is pixel.</param>
        /// <param name="_quality">Drawing quality for normal and antialias mode rendering</param>
        public glBoard(Graphics _g, GraphicsUnit _unit, glQuality _quality)
        {
            this.Initialize();
            this.Build(_g, _unit, _quality);
        }

        /// <summary>
        /// Initialize all glBoard specific variables.
        /// This function does not initialize the base grahpics board.
        /// </summary>
        private void Initialize()
        {
            m_quality = glQuality.Default;
            m_unit = GraphicsUnit.Pixel;
            m_pens = new glPenCollection();
            m_brushs = new glBrushCollection();
            m_fonts = new glFontCollection();
            m_tiles = new glTileCollection();
            m_pen = new Pen(Color.Black, 1f);
            m_brush = new SolidBrush(Color.Black);
            m_fontBrush = new SolidBrush(Color.Black);
            m_font = new Font("宋体", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            // Typographic format with MeasureTrailingSpaces makes trailing blanks count in
            // measured widths, so a width measured here matches the width drawn with the same
            // format.
            m_strfmt = StringFormat.GenericTypographic;
            m_strfmt.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            // Zero size marks "no buffer yet". Build compares against it, so the first Build with
            // any non-zero size always creates the bitmap.
            m_buffSize = new Size(0, 0);
            m_buff = null;
            m_buffG = null;
        }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        public void Dispose()
        {
            // The buffer is released first, then the pooled resources and the current selections.
            // Every field is nulled, so calling Dispose a second time would reach a null
            // collection.
            this.Release();
            m_brushs.Dispose();
            m_brushs = null;
            m_pens.Dispose();
            m_pens = null;
            m_fonts.Dispose();
            m_fonts = null;
            m_tiles.Dispose();
            m_tiles = null;
            m_pen.Dispose();
            m_pen = null;
            m_font.Dispose();
            m_font = null;
            m_brush.Dispose();
            m_brush = null;
            m_fontBrush.Dispose();
            m_fontBrush = null;
            m_strfmt = null;
        }

        #endregion

        #region General properties

        /// <summary>
        /// Gets base bitmap object in graphics board object.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
        public Bitmap BaseBitmap { get { return m_buff; } }

        #endregion

        #region Base Graphics functions

        /// <summary>
        /// Choy the entire graphics board and returns as a Image object.
        /// </summary>
        /// <returns>Image object of base graphics board.</returns>
        public Image Copy()
        {
            // Copies the whole buffer. The result is a new bitmap that the caller owns and must
            // dispose.
            return this.CopyCore(new Rectangle(0, 0, m_buff.Width, m_buff.Height));
        }

        /// <summary>
        /// Choy a part of entire graphics board and returns as a Image object.
        /// </summary>
        /// <param name="_x">Left coordinate of a part of entire graphics board.</param>
        /// <param name="_y">Top coordinate of a part of entire graphics board.</param>
        /// <param name="_width">Width of a part of entire graphics board.</param>
        /// <param name="_height">Height of a part of entire graphics board.</param>
        /// <returns>Image object of base graphics board.</returns>
        public Image Copy(int _x, int _y, int _width, int _height)
        {
            // Only the origin is checked against the buffer. Width and height are passed through
            // as given, so a rectangle may extend past the right or bottom edge.
            if (_x < 0 || _x >= m_buff.Width) return null;
            if (_y < 0 || _y >= m_buff.Height) return null;
            // Zero or negative sizes yield null rather than an empty image.
            if (_width <= 0 || _height <= 0) return null;

            return this.CopyCore(new Rectangle(_x, _y, _width, _height));

        }

        /// <summary>
        /// Choy a part of entire graphics board and returns as a Image object.
        /// </summary>
        /// <param name="_rect">The region of entire graphics board to be obtained.</param>
        /// <returns>Image object of base graphics board.</returns>
        public Image Copy(Rectangle _rect)
        {
            // An all-zero rectangle returns null before the origin and size checks run.
            if (_rect.IsEmpty) return null;
            return this.Copy(_rect.X, _rect.Y, _rect.Width, _rect.Height);
        }

        private Image CopyCore(Rectangle _rect)
        {
            // The copy keeps the buffer's pixel format, so alpha survives. The source rectangle
            // maps 1:1 onto a bitmap of the same size with no scaling.
            Bitmap newBitmap = new Bitmap(_rect.Width, _rect.Height, m_buff.PixelFormat);
            Graphics g = Graphics.FromImage(newBitmap);
            g.DrawImage(m_buff, new Rectangle(0, 0, _rect.Width, _rect.Height),
                _rect,
                GraphicsUnit.Pixel);
            // The temporary Graphics is disposed here. The bitmap is not, because ownership passes
            // to the caller.
            g.Dispose(); g = null;
            return newBitmap;
        }

        /// <summary>
        /// Gets the Graphics object of base graphics board.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
        public Graphics Graphics { get { return m_buffG; } }

        /// <summary>
        /// Gets the size of base graphics board.
        /// </summary>
        public Size Size { get { return m_buffSize; } }

        /// <summary>
        /// Gets or sets the Graphics Unit.
        /// </summary>
        public GraphicsUnit GraphicsUnit
        {
            get { return m_unit; }
            set
            {
                // The unit is also pushed into the font collection, so fonts created there
                // afterwards use the same unit as SelectFont(name, size).
                m_unit = value;
                m_fonts.GraphicsUnit = value;
            }
        }

        /// <summary>
        /// Gets or sets DrawingQuality for normal and antialias mode rendering.
        /// </summary>
        public glQuality GraphicsQuality
        {
            get { return m_quality; }
            set
            {
                // SetGraphicsQuality runs only when the value really changes, which avoids
                // resetting the four Graphics quality properties on every assignment.
                if (m_quality != value)
                {
                    m_quality = value;
                    this.SetGraphicsQuality();
                }
            }
        }

        #endregion

        #region Handling Resources

        /// <summary>
        /// Gets glBrushCollection instance.
        /// </summary>
        public glBrushCollection Brushs { get { return m_brushs; } }

        /// <summary>
        /// Gets glPenCollection instance.
        /// </summary>
        public glPenCollection Pens { get { return m_pens; } }

        /// <summary>
        /// Gets glFontCollection instance.
        /// </summary>
        public glFontCollection Fonts { get { return m_fonts; } }

        /// <summary>
        /// Gets glTileCollection instance.
        /// </summary>
        public glTileCollection Tiles { get { return m_tiles; } }

        /// <summary>
        /// Select writing font with font style and family.
        /// </summary>
        /// <param name="_name">Name of font family.</param>
        /// <param name="_size">Font size.</param>
        public void SelectFont(string _name, float _size)
        {
            // The new Font uses the board's current unit. With the default Pixel unit, a size of
            // 12 means 12 pixels, not 12 points.
            this.SelectFont(new Font(_name, _size, FontStyle.Regular, m_unit));
        }

        /// <summary>
        /// Select writing font with font style and family.
        /// </summary>
        /// <param name="_name">Name of font family.</param>
        /// <param name="_size">Font size.</param>
        /// <param name="_style">Font style.</param>
        public void SelectFont(string _name, float _size, FontStyle _style)
        {
            this.SelectFont(new Font(_name, _size, _style, m_unit));
        }

        /// <summary>
        /// Select writing font from glFontCollection table that glBoard class generates internally. 
        /// Do not dispose returned font.
        /// </summary>
        /// <param name="_key">Key value of registerd font instance in glFontCollection table.</param>
        public void SelectFont(string _key)
        {
            this.SelectFont(m_fonts[_key]);
        }

        /// <summary>
        /// Select writing font with Font instance.
        /// </summary>
        /// <param name="_font">Font instance.</param>
        public void SelectFont(Font _font)
        {
            // A null argument leaves the current font unchanged. The same rule holds for every
            // Select* method that takes an object.
            if (_font == null) { return; }
            if (m_font == null)
            {
                m_font = _font;
                return;
            }
            if (!m_font.Equals(_font))
            {
                m_font = null;
                m_font = _font;
            }
        }

        /// <summary>
        /// Select font drawing brush from glBrushCollection table that glBoard class generates internally. 
        /// Do not dispose returned brush.
        /// </summary>
        /// <param name="_key">Key value of registerd brush in brush collection table.</param>
        public void SelectFontBrush(string _key)
        {
            this.SelectFontBrush(m_brushs[_key]);
        }

        /// <summary>
        /// Select font drawing brush with specified color.
        /// </summary>
        /// <param name="_argb">Color value of drawing brush.</param>
        public void SelectFontBrush(int _argb)
        {
            this.SelectFontBrush(new SolidBrush(Color.FromArgb(_argb)));
        }

        /// <summary>
        /// Select font drawing brush with color.
        /// </summary>
        /// <param name="_color">Color of drawing brush.</param>
        public void SelectFontBrush(Color _color)
        {
            this.SelectFontBrush(new SolidBrush(_color));
        }

        /// <summary>
        /// Select font drawing brush with Brush instance.
        /// </summary>
        /// <param name="_brush">Brush instance.</param>
        public void SelectFontBrush(Brush _brush)
        {
            // A null brush is ignored, and the current font brush stays selected.
            if (_brush == null) { return; }
            if (m_fontBrush == null)
            {
                m_fontBrush = _brush;
                return;
            }
            if (m_fontBrush != null)
            {
                m_fontBrush = null;
                m_fontBrush = _brush;
            }
        }

        /// <summary>
        /// Select drawing brush with specified color.
        /// </summary>
        /// <param name="_argb">Color value of drawing brush.</param>
        public void SelectBrush(int _argb)
        {
            this.SelectBrush(new SolidBrush(Color.FromArgb(_argb)));
        }

        /// <summary>
        /// Select drawing brush with color.
        /// </summary>
        /// <param name="_color">Color of drawing brush.</param>
        public void SelectBrush(Color _color)
        {
            this.SelectBrush(new SolidBrush(_color));
        }

        /// <summary>
        /// Select drawing brush from glBrushCollection table that glBoard class generates internally. 
        /// Do not dispose returned brush.
        /// </summary>
        /// <param name="_key">Key value of registerd brush in brush collection table.</param>
        public void SelectBrush(string _key)
        {
            this.SelectBrush(m_brushs[_key]);
        }

        /// <summary>
        /// Select drawing brush with Brush instance.
        /// </summary>
        /// <param name="_brush">Brush instance.</param>
        public void SelectBrush(Brush _brush)
        {
            // The new brush replaces the current one only when Equals reports a difference.
            // Otherwise the current brush object stays selected.
            if (_brush == null) { return; }
            if (m_brush == null)
            {
                m_brush = _brush;
                return;
            }
            if (!m_brush.Equals(_brush))
            {
                m_brush = null;
                m_brush = _brush;
            }
        }

        /// <summary>
        /// Select drawing pen from glPenCollection table that glBoard class generates internally.
        /// Do not dispose returned pen.
        /// </summary>
        /// <param name="_key">Key value of registerd penn in pen collection table.</param>
        public void SelectPen(string _key)
        {
            this.SelectPen(m_pens[_key]);
        }

        /// <summary>
        /// Select drawing pen with specified color.
        /// The default width is 1.
        /// </summary>
        /// <param name="_argb">Argb value of drawing pen.</param>
        public void SelectPen(int _argb)
        {
            this.SelectPen(new Pen(Color.FromArgb(_argb), 1f));
        }

        /// <summary>
        /// Select drawing Pen with color.
        /// The default width is 1.
        /// </summary>
        /// <param name="_color">Color of drawing pen.</param>
        public void SelectPen(Color _color)
        {
            this.SelectPen(new Pen(_color, 1f));
        }

        /// <summary>
        /// Select drawing pen with argb value and penwidth.
        /// </summary>
        /// <param name="_argb">Argb value of drawing pen.</param>
        /// <param name="_width">Width of drawing pen.</param>
        public void SelectPen(int _argb, int _width)
        {
            this.SelectPen(new Pen(Color.FromArgb(_argb), (float)_width));
        }

        /// <summary>
        /// Select drawing Pen with color and penwidth.
        /// </summary>
        /// <param name="_color">Color of drawing pen.</param>
        /// <param name="_width">Width of drawing pen.</param>
        public void SelectPen(Color _color, int _width)
        {
            this.SelectPen(new Pen(_color, (float)_width));
        }

        /// <summary>
        /// Select drawing Pen with Pen instance.
        /// </summary>
        /// <param name="_pen">Pen object of drawing pen.</param>
        public void SelectPen(Pen _pen)
        {
            // A null pen is ignored. Any other pen always replaces the current one, even if it is
            // equal to it.
            if (_pen == null) { return; }
            if (m_pen == null)
            {
                m_pen = _pen;
                return;
            }
            if (m_pen != null)
            {
                m_pen = null;
                m_pen = _pen;
            }
        }

        /// <summary>
        /// Select drawing color.
        /// Drawing brush and Drawing pen are modified by this function.
        /// </summary>
        /// <param name="_color">Drawing color.</param>
        public void SelectColor(Color _color)
        {
            // Pen, fill brush and font brush are all replaced at once, and the pen width is reset
            // to 1 whatever width was selected before.
            m_brush = new SolidBrush(_color);
            m_fontBrush = new SolidBrush(_color);
            m_pen = new Pen(m_brush, 1f);
        }

        #endregion

        #region Utility

        /// <summary>
        /// Gets a new color that has specified brightness.
        /// </summary>
        /// <param name="_baseColor">Base color to change brightness.</param>
        /// <param name="_lightFactor">Multiply rate of brightness.</param>
        /// <returns>A new color instance that has specified brightness.</returns>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
        public static Color GetColor(Color _baseColor, float _lightFactor)
        {
            // A negative factor is clamped to 0, which gives black with the original alpha. There
            // is no upper limit on the factor. Each channel is clamped to 255 instead.
            if (_lightFactor < 0f)
            {
                _lightFactor = 0f;
            }
            int a = _baseColor.A;
            int r = _baseColor.R;
            int g = _baseColor.G;
            int b = _baseColor.B;

            // The cast to int truncates toward zero. For example, R=200 with a factor of 0.75
            // gives 150, and with a factor of 1.5 gives 300, which is clamped to 255.
            r = (int)(r * _lightFactor);
            g = (int)(g * _lightFactor);
            b = (int)(b * _lightFactor);

            if (r > 255) r = 255;
            if (g > 255) g = 255;
            if (b > 255) b = 255;
            // Alpha is passed through unchanged. Only R, G and B are scaled.
            return Color.FromArgb(a, r, g, b);
        }

        #endregion

        #region Clipping

        /// <summary>
        /// Activate clipping region.
        /// </summary>
        public void Activate()
        {
            // Clears any clip on the buffer Graphics. Unlike Unlock(bool), it does not touch the
            // saved lock region.
            m_buffG.ResetClip();
        }

        /// <summary>
        /// Activate clipping region.
        /// </summary>
        /// <param name="_region">Rectangle region of clipping region.</param>
        public void Activate(Rectangle _region)
        {
            // A new Region is built from the rectangle on each call.
            m_buffG.Clip = new Region(_region);
        }

        /// <summary>
        /// Activate clipping region.
        /// </summary>
        /// <param name="_region">Rectangle region of clipping region.</param>
        public void Activate(RectangleF _region)
        {
            m_buffG.Clip = new Region(_region);
        }

        /// <summary>
        /// Activate clipping region.
        /// </summary>
        /// <param name="_region">Region of clipping region.</param>
        public void Activate(Region _region)
        {
            // The caller's Region is assigned directly. Graphics.Clip stores its own copy, so the
            // caller keeps ownership of _region.
            m_buffG.Clip = _region;
        }

        /// <summary>
        /// Unlock clipping region.
        /// </summary>
        public void Unlock()
        {
            m_buffG.ResetClip();
        }

        /// <summary>
        /// Unlock clipping region and restore the last clipping region.
        /// </summary>
        /// <param name="_restore">Restore the last clipping region.</param>
        public void Unlock(bool _restore)
        {
            // The saved clip is restored only when _restore is true and a clip was saved by Lock.
            // In every other case the clip is fully reset and the saved clip is dropped.
            if (_restore && m_lockregion != null)
            {
                m_buffG.Clip = m_lockregion;
                m_lockregion = null;
            }
            else
            {
                m_lockregion = null;
                m_buffG.ResetClip();
            }
        }

        /// <summary>
        /// Lock the specified clipping region.
        /// </summary>
        /// <param name="_region">Region of clipping region.</param>
        public void Lock(Rectangle _region)
        {
            // The Graphics.Clip getter returns a copy, so the saved region is not affected by the
            // new clip set on the next line.
            m_lockregion = m_buffG.Clip;
            m_buffG.Clip = new Region(_region);
        }

        /// <summary>
        /// Lock the specified clipping region.
        /// </summary>
        /// <param name="_region">Region of clipping region.</param>
        public void Lock(RectangleF _region)
        {
            m_lockregion = m_buffG.Clip;
            m_buffG.Clip = new Region(_region);
        }

        /// <summary>
        /// Lock the specified clipping region by vector path.
        /// </summary>
        /// <param name="_path">Vector path of clipping region.</param>
        public void Lock(GraphicsPath _path)
        {
            // This overload does not save the previous clip, so Unlock(true) afterwards restores
            // whatever an earlier Lock saved, or resets the clip if nothing was saved.
            m_buffG.SetClip(_path);
        }

        /// <summary>
        /// Lock the specified clipping region.
        /// </summary>
        /// <param name="_region">Region of clipping region.</param>
        public void Lock(Region _region)
        {
            m_lockregion = m_buffG.Clip;
            m_buffG.Clip = _region;
        }

        #endregion

        #region Clearing region

        /// <summary>
        /// Clear the graphics board with transparent color.
        /// </summary>
        public void Clear()
        {
            this.Clear(Color.Transparent);
        }

        /// <summary>
        /// Clear the graphics board with specified color.
        /// </summary>
        /// <param name="_color">Color to clear graphics board.</param>
        public void Clear(Color _color)
        {
            // The compositing mode is switched to SourceCopy for the clear and then always set
            // back to SourceOver, so later drawing blends. A mode set earlier by other code is not
            // preserved.
            m_buffG.CompositingMode = CompositingMode.SourceCopy;
            m_buffG.Clear(_color);
            m_buffG.CompositingMode = CompositingMode.SourceOver;
        }

        /// <summary>
        /// Clear the graphics board with transparent color.
        /// </summary>
        public void Clear(Rectangle _region)
        {
            this.Clear(_region, Color.Transparent);
        }

        /// <summary>
        /// Clear the specified graphics board region with specified color.
        /// </summary>
        /// <param name="_region">Region to clear the base graphics board.</param>
        /// <param name="_color">Color to clear the base graphics board.</param>
        public void Clear(Rectangle _region, Color _color)
        {
            // Returns when there is no buffer, such as a never-built board or one built from a
            // caller's Graphics.
            if (m_buff == null && m_buffSize.Width == 0) { return; }
            // A region whose origin lies outside the buffer is ignored entirely. Negative origins
            // are not moved inward.
            if (_region.X < 0 || _region.X >= m_buffSize.Width) { return; }
            if (_region.Y < 0 || _region.Y >= m_buffSize.Height) { return; }

            // Overhang on the right and bottom is trimmed. For example, on a 100-pixel-wide
            // buffer, X=90 with Width=20 becomes Width=10.
            if (_region.Right >= m_buffSize.Width) { _region.Width = m_buffSize.Width - _region.X; }
            if (_region.Bottom >= m_buffSize.Height) { _region.Height = m_buffSize.Height - _region.Y; }

            // Opaque colors are written with FillRectangle. Under SourceOver a fully opaque source
            // replaces the destination, so the result is the same as writing the pixels directly.
            if (_color.A == 255)
            {
                m_buffG.FillRectangle(new SolidBrush(_color), _region);
                return;
            }

            // Translucent or transparent colors must overwrite the pixels rather than blend with
            // them. A fill under SourceOver would mix the new color with the old one, so the bytes
            // are written directly instead.
            BitmapData bmpData = m_buff.LockBits(_region, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            byte[] buff;
            // The locked block covers Height rows of Stride bytes each. Stride can be larger than
            // Width*4 because of row padding, so the copy spans whole strides.
            int len = bmpData.Stride * bmpData.Height;
            buff = new byte[len];
            Marshal.Copy(bmpData.Scan0, buff, 0, len);

            int i;
            int count = 0;
            int rowCount = 0;
            int rowStart;
            rowStart = 0;
            i = rowStart;
            while (i < len)
            {
                // Format32bppArgb stores each pixel in memory as B, G, R, A, so the color is
                // written in that byte order.
                buff[i] = (byte)(_color.B);
                buff[i + 1] = (byte)(_color.G);
                buff[i + 2] = (byte)(_color.R);
                buff[i + 3] = (byte)(_color.A);
                i = i + 4;
                count++;
                // After Width pixels the write position jumps to the start of the next row, rowStart plus
                // Stride, skipping the padding. For example, with Width=3 and Stride=16, bytes 0
                // to 11 are written, then row two starts at byte 16.
                if (count >= _region.Width)
                {
                    rowStart += bmpData.Stride;
                    i = rowStart;
                    count = 0;
                    rowCount++;
                    // The loop ends after Height rows, even when len would allow more bytes.
                    if (rowCount >= _region.Height) { break; }
                }
            }

            // The bytes are copied back before UnlockBits. Without this copy the edits to the
            // managed array would never reach the bitmap.
            Marshal.Copy(buff, 0, bmpData.Scan0, len);
            m_buff.UnlockBits(bmpData);
            buff = null;
        }

        #endregion

        #region Graphics Resource Handling

        /// <summary>
        /// Release base graphics board.
        /// </summary>
        private void Release()
        {
            // Only a board that owns a bitmap disposes its Graphics. A Graphics supplied to
            // Build(Graphics) belongs to the caller, so it is just dropped and not disposed.
            if (m_buff != null)
            {
                m_buff.Dispose();
                m_buff = null;
                m_buffG.Dispose();
                m_buffG = null;
                m_buffSize = new Size(0, 0);
                return;
            }
            m_buffG = null;
            m_buffSize = new Size(0, 0);
        }

        /// <summary>
        /// Build base graphics board with size and environment that glBoard class initialized.
        /// </summary>
        /// <param name="_width">Width of graphics board.</param>
        /// <param name="_height">Height of graphics board.</param>
        public void Build(int _width, int _height)
        {
            // This overload always sets the unit back to Pixel, while keeping the current quality.
            this.Build(_width, _height, GraphicsUnit.Pixel, m_quality);
        }

        /// <summary>
        /// Build base graphics board with size and environment.
        /// </summary>
        /// <param name="_width">Width of graphics board.</param>
        /// <param name="_height">Height of graphics board.</param>
        /// <param name="_unit">Measure unit of graphics board.</param>
        /// <param name="_quality">Image processing quality</param>
        public void Build(int _width, int _height, GraphicsUnit _unit, glQuality _quality)
        {
            // A call with the current size keeps the existing bitmap and its contents and returns
            // early, so _unit and _quality are not applied on that call.
            if (m_buffSize.Width == _width && m_buffSize.Height == _height) { return; }
            // The old bitmap and Graphics are disposed before new ones are created. The old
            // contents are not carried over.
            this.Release();
            m_unit = _unit;
            m_quality = _quality;
            m_buffSize = new Size(_width, _height);
            // The buffer is always 32-bit ARGB. The direct byte writes in Clear(Rectangle, Color)
            // rely on this 4-byte layout.
            m_buff = new Bitmap(_width, _height, PixelFormat.Format32bppArgb);
            m_buffG = Graphics.FromImage(m_buff);
            // Quality is applied to each new Graphics, because a fresh Graphics starts with
            // default rendering settings.
            this.SetGraphicsQuality();
        }

        /// <summary>
        /// Build base graphics board with size and environment that glBoard class initialized.
        /// </summary>
        /// <param name="_size">Size of grahpics board.</param>
        public void Build(Size _size)
        {
            this.Build(_size.Width, _size.Height, GraphicsUnit.Pixel, m_quality);
        }

        /// <summary>
        /// Build base graphics board with size and environment.
        /// </summary>
        /// <param name="_size">Size of graphics board.</param>
        /// <param name="_unit">Measure unit of graphics board.</param>
        /// <param name="_quality">Image processing quality</param>
        public void Build(Size _size, GraphicsUnit _unit, glQuality _quality)
        {
            this.Build(_size.Width, _size.Height, _unit, _quality);
        }

        /// <summary>
        /// Build base graphics board from existing graphics board with environment that glBoard class initialized.
        /// </summary>
        /// <param name="_g">Graphics object of base graphics board.</param>
        public void Build(Graphics _g)
        {
            this.Build(_g, GraphicsUnit.Pixel, glQuality.Default);
        }

        /// <summary>
        /// Build base graphics board from existing graphics board with environment.
        /// </summary>
        /// <param name="_g">Graphics object of base graphics board.</param>
        /// <param name="_unit">Measure unit of base graphics board.</param>
        /// <param name="_quality">Image processing quality</param>
        public void Build(Graphics _g, GraphicsUnit _unit, glQuality _quality)
        {
            // There is no size check here. Any owned bitmap is released and the caller's Graphics
            // becomes the drawing target.
            this.Release();
            m_unit = _unit;
            m_quality = _quality;
            m_buffSize = new Size(0, 0);
            m_buffG = _g;
            this.SetGraphicsQuality();
        }

        /// <summary>
        /// Applies all four rendering settings at once. m_buffG must already exist.
        /// glQuality.Antialias selects the high-quality set, and every other value selects the
        /// defaults.
        /// </summary>
        private void SetGraphicsQuality()
        {
            if (m_quality == glQuality.Antialias)
            {
                m_buffG.CompositingQuality = CompositingQuality.HighQuality;
                m_buffG.SmoothingMode = SmoothingMode.AntiAlias;
                m_buffG.TextRenderingHint = TextRenderingHint.AntiAlias;
                m_buffG.InterpolationMode = InterpolationMode.High;
            }
            else
            {
                m_buffG.CompositingQuality = CompositingQuality.Default;
                m_buffG.SmoothingMode = SmoothingMode.Default;
                m_buffG.TextRenderingHint = TextRenderingHint.SystemDefault;
                m_buffG.InterpolationMode = InterpolationMode.Default;
            }
        }

        #endregion

        #region Graphics Output

        /// <summary>
        /// Clear the graphics board with color.
        /// </summary>
        /// <param name="_argb">Color ARGB value to clear graphics board.</param>
        public void Clear(int _argb)
        {
            // Unlike Clear(Color), this overload does not switch the compositing mode around the
            // clear.
            m_buffG.Clear(Color.FromArgb(_argb));
        }

        /// <summary>
        /// Present the entire picture(base grahpics board) to specified Graphics object.
        /// </summary>
        /// <param name="_g">Graphics object to present.</param>
        public void Present(Graphics _g)
        {
            // A zero size means there is no owned bitmap to draw, as with a board built from a
            // Graphics.
            if (m_buffSize.Width == 0 || m_buffSize.Height == 0) { return; }
            // Draws at the image's own resolution with no explicit size. The Rectangle overloads
            // below map pixels 1:1.
            _g.DrawImage(m_buff, 0, 0);
        }

        /// <summary>
        /// Present the entire picture(base grahpics board) to specified Graphics object.
        /// </summary>
        /// <param name="_g">Graphics object to present.</param>
        /// <param name="_x">Left positoin of graphics object to present.</param>
        /// <param name="_y">Top positoin of graphics object to present.</param>
        public void Present(Graphics _g, int _x, int _y)
        {
            if (m_buffSize.Width == 0 || m_buffSize.Height == 0) { return; }

            Rectangle destRect = new Rectangle(_x, _y, m_buffSize.Width, m_buffSize.Height);
            Rectangle srcRect = new Rectangle(0, 0, m_buffSize.Width, m_buffSize.Height);
            // Source and destination are the same size, so the buffer is copied unscaled to (_x,
            // _y).
            _g.DrawImage(m_buff, destRect, srcRect, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Present the entire picture(base grahpics board) to specified Graphics object.
        /// </summary>
        /// <param name="_g">Graphics object to present.</param>
        /// <param name="_x">Left positoin of graphics object to present.</param>
        /// <param name="_y">Top positoin of graphics object to present.</param>
        /// <param name="_width">Width of graphics object to present.</param>
        /// <param name="_height">Height of graphics object to present.</param>
        public void Present(Graphics _g, int _x, int _y, int _width, int _height)
        {
            if (m_buffSize.Width == 0 || m_buffSize.Height == 0) { return; }
            Rectangle destRect = new Rectangle(_x, _y, _width, _height);
            Rectangle srcRect = new Rectangle(0, 0, m_buffSize.Width, m_buffSize.Height);
            // The whole buffer is stretched or shrunk to fit _width by _height.
            _g.DrawImage(m_buff, destRect, srcRect, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Present the entire picture(base grahpics board) to specified Graphics object.
        /// </summary>
        /// <param name="_g">Graphics object to present.</param>
        /// <param name="_dest">Rectangle of graphics object to present.</param>
        public void Present(Graphics _g, Rectangle _dest)
        {
            if (m_buffSize.Width == 0 || m_buffSize.Height == 0) { return; }
            Rectangle srcRect = new Rectangle(0, 0, m_buffSize.Width, m_buffSize.Height);
            _g.DrawImage(m_buff, _dest, srcRect, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Present the entire picture(base grahpics board) to specified Graphics object.
        /// </summary>
        /// <param name="_g">Graphics object to present.</param>
        /// <param name="_dest">Rectangle of graphics object to present.</param>
        /// <param name="_srcwidth">Width of base graphics board.</param>
        /// <param name="_srcheight">Height of base graphics board.</param>
        public void Present(Graphics _g, Rectangle _dest, int _srcwidth, int _srcheight)
        {
            if (m_buffSize.Width == 0 || m_buffSize.Height == 0) { return; }
            Rectangle srcRect = new Rectangle(0, 0, _srcwidth, _srcheight);
            // The source rectangle always starts at the top-left corner of the buffer. Only its
            // size is taken from the arguments.
            _g.DrawImage(m_buff, _dest, srcRect, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Present the entire picture(base grahpics board) to specified Graphics object.
        /// </summary>
        /// <param name="_g">Graphics object to present.</param>
        /// <param name="_dest">Rectangle of graphics object to present.</param>
        /// <param name="_srcsize">Size of base graphics board.</param>
        public void Present(Graphics _g, Rectangle _dest, Size _srcsize)
        {
            if (m_buffSize.Width == 0 || m_buffSize.Height == 0) { return; }
            Rectangle srcRect = new Rectangle(0, 0, _srcsize.Width, _srcsize.Height);
            _g.DrawImage(m_buff, _dest, srcRect, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Present the entire picture(base grahpics board) to specified Graphics object.
        /// </summary>
        /// <param name="_g">Graphics object to present.</param>
        /// <param name="_dest">Rectangle of graphics object to present.</param>
        public void Present(Graphics _g, Rectangle _dest, Rectangle _src)
        {
            if (m_buffSize.Width == 0 || m_buffSize.Height == 0) { return; }
            _g.DrawImage(m_buff, _dest, _src, GraphicsUnit.Pixel);
        }

        #endregion

        #region Drawing functions

        /// <summary>
        /// Draws a pixel with selected pen.
        /// </summary>
        /// <param name="_x">X coordinate of a pixel.</param>
        /// <param name="_y">Y coordinate of a pixel.</param>
        public void DrawPixel(int _x, int _y)
        {
            // Writes the pen color directly. Clip, transform and blending on the Graphics do not
            // apply to SetPixel.
            m_buff.SetPixel(_x, _y, m_pen.Color);
        }

        /// <summary>
        /// Draws a line connecting the two points specified by coordinate pairs.
        /// </summary>
        /// <param name="_x">X coordinate of the first point.</param>
        /// <param name="_y">Y coordinate of the first point.</param>
        /// <param name="_x2">X coordinate of the second point.</param>
        /// <param name="_y2">Y coordinate of the second point.</param>
        public void DrawLine(int _x, int _y, int _x2, int _y2)
        {
            m_buffG.DrawLine(m_pen, _x, _y, _x2, _y2);
        }

        /// <summary>
        /// Draws a line connecting the two points specified by coordinate pairs.
        /// </summary>
        /// <param name="_x">X coordinate of the first point.</param>
        /// <param name="_y">Y coordinate of the first point.</param>
        /// <param name="_x2">X coordinate of the second point.</param>
        /// <param name="_y2">Y coordinate of the second point.</param>
        public void DrawLine(float _x, float _y, float _x2, float _y2)
        {
            m_buffG.DrawLine(m_pen, _x, _y, _x2, _y2);
        }

        /// <summary>
        /// Draws a line connecting the two specified points.
        /// </summary>
        /// <param name="_pt">A Point structure that represents the first point to connect.</param>
        /// <param name="_pt2">A Point structure that represents the second point to connect.</param>
        public void DrawLine(Point _pt, Point _pt2)
        {
            m_buffG.DrawLine(m_pen, _pt.X, _pt.Y, _pt2.X, _pt2.Y);
        }

        /// <summary>
        /// Draws a line connecting the two specified points.
        /// </summary>
        /// <param name="_pt">A Point structure that represents the first point to connect.</param>
        /// <param name="_pt2">A Point structure that represents the second point to connect.</param>
        public void DrawLine(PointF _pt, PointF _pt2)
        {
            m_buffG.DrawLine(m_pen, _pt.X, _pt.Y, _pt2.X, _pt2.Y);
        }

        /// <summary>
        /// Draws a series of line segments that connect an array of Point structures.
        /// </summary>
        /// <param name="_pts">Array of Point structures.</param>
        public void DrawLines(Point[] _pts)
        {
            // At least two points are needed for one segment. Null or shorter arrays draw nothing.
            if (_pts == null || _pts.Length <= 1) { return; }
            m_buffG.DrawLines(m_pen, _pts);
        }

        /// <summary>
        /// Draws a series of line segments that connect an array of PointF structures.
        /// </summary>
        /// <param name="_pts">Array of PointF structures.</param>
        public void DrawLines(PointF[] _pts)
        {
            if (_pts == null || _pts.Length <= 1) { return; }
            m_buffG.DrawLines(m_pen, _pts);
        }

        /// <summary>
        /// Draws the outline of a rectangle specified by a coordinate pairs, a width, and a height.
        /// </summary>		
        /// <param name="_x">Leftmost pixel position of rectangle.</param>
        /// <param name="_y">Upmost pixel position of rectangle.</param>
        /// <param name="_width">Width of rectangle.</param>
        /// <param name="_height">Height of rectangle.</param>
        public void DrawRectangle(int _x, int _y, int _width, int _height)
        {
            m_buffG.DrawRectangle(m_pen, _x, _y, _width, _height);
        }

        /// <summary>
        /// Draws the outline of a rectangle specified by a coordinate pairs, a width, and a height.
        /// </summary>		
        /// <param name="_x">Leftmost pixel position of rectangle.</param>
        /// <param name="_y">Upmost pixel position of rectangle.</param>
        /// <param name="_width">Width of rectangle.</param>
        /// <param name="_height">Height of rectangle.</param>
        public void DrawRectangle(float _x, float _y, float _width, float _height)
        {
            m_buffG.DrawRectangle(m_pen, _x, _y, _width, _height);
        }

        /// <summary>
        /// Draws the outline of a rectangle specified by a Rectangle structure.
        /// </summary>
        /// <param name="_rect">A Rectangle structure that represents the rectangle to draw.</param>
        public void DrawRectangle(Rectangle _rect)
        {
            m_buffG.DrawRectangle(m_pen, _rect.X, _rect.Y, _rect.Width, _rect.Height);
        }

        /// <summary>
        /// Draws the outline of a rectangle specified by a RectangleF structure.
        /// </summary>
        /// <param name="_rect">A Rectangle structure that represents the rectangle to draw.</param>
        public void DrawRectangle(RectangleF _rect)
        {
            m_buffG.DrawRectangle(m_pen, _rect.X, _rect.Y, _rect.Width, _rect.Height);
        }

        /// <summary>
        /// Draws the outlined rectangles specified by a array of Rectangle structure.
        /// </summary>
        /// <param name="_rects">Array of Rectangle structure to draw.</param>
        public void DrawRectangles(Rectangle[] _rects)
        {
            m_buffG.DrawRectangles(m_pen, _rects);
        }

        /// <summary>
        /// Draws the outlined rectangles specified by a array of RectangleF structure.
        /// </summary>
        /// <param name="_rects">Array of RectangleF structure to draw.</param>
        public void DrawRectangles(RectangleF[] _rects)
        {
            m_buffG.DrawRectangles(m_pen, _rects);
        }

        /// <summary>
        /// Fills the rectangles specified by a coordinate pair, width, and height.
        /// </summary>
        /// <param name="_x">Leftmost pixel position of rectangle.</param>
        /// <param name="_y">Upmost pixel position of rectangle.</param>
        /// <param name="_width">Width of rectangle.</param>
        /// <param name="_height">Height of rectangle.</param>
        public void FillRectangle(int _x, int _y, int _width, int _height)
        {
            m_buffG.FillRectangle(m_brush, _x, _y, _width, _height);
        }

        /// <summary>
        /// Fills the rectangles specified by a coordinate pair, width, and height.
        /// </summary>
        /// <param name="_x">Leftmost pixel position of rectangle.</param>
        /// <param name="_y">Upmost pixel position of rectangle.</param>
        /// <param name="_width">Width of rectangle.</param>
        /// <param name="_height">Height of rectangle.</param>
        public void FillRectangle(float _x, float _y, float _width, float _height)
        {
            m_buffG.FillRectangle(m_brush, _x, _y, _width, _height);
        }

        /// <summary>
        /// Fills the interior of a rectangle specified by a Rectangle structure.
        /// </summary>
        /// <param name="_rect">Region to fill.</param>
        public void FillRectangle(Rectangle _rect)
        {
            m_buffG.FillRectangle(m_brush, _rect.X, _rect.Y, _rect.Width, _rect.Height);
        }

        /// <summary>
        /// Fills the interior of a rectangle specified by a RectangleF structure.
        /// </summary>
        /// <param name="_rect">Region to fill.</param>
        public void FillRectangle(RectangleF _rect)
        {
            m_buffG.FillRectangle(m_brush, _rect.X, _rect.Y, _rect.Width, _rect.Height);
        }

        /// <summary>
        /// Fills the interiors of a series of rectangles specified by array of Rectangle structures.
        /// </summary>
        /// <param name="_rects">Array of rectangles to fill.</param>
        public void FillRectangles(Rectangle[] _rects)
        {
            m_buffG.FillRectangles(m_brush, _rects);
        }

        /// <summary>
        /// Fills the interiors of a series of rectangles specified by array of RectangleF structures.
        /// </summary>
        /// <param name="_rects">Array of rectangles to fill.</param>
        public void FillRectangles(RectangleF[] _rects)
        {
            m_buffG.FillRectangles(m_brush, _rects);
        }

        /// <summary>
        /// Draws the rounded corner rectangle.
        /// </summary>
        /// <param name="_x">X coordinate of the upper-left corner of the rectangle to draw.</param>
        /// <param name="_y">Y coordinate of the upper-left corner of the rectangle to draw.</param>
        /// <param name="_width">Width of the rectangle to draw.</param>
        /// <param name="_height">Height of the rectangle to draw.</param>
        /// <param name="_radius">Radius of the rounded corner.</param>
        public void DrawRoundedRectangle(int _x, int _y, int _width, int _height, int _radius)
        {
            // The arcs take the diameter, because an arc is defined by the square that bounds the
            // full circle. For example, with radius 5 each corner arc sits in a 10x10 square.
            int diameter = _radius * 2;
            int x2 = _x + _width; //Right
            int y2 = _y + _height; //Bottom
            // The edges run clockwise from the top-left corner: a corner arc, then a straight
            // edge, four times. Each straight edge stops _radius short of the corners so it meets
            // the arcs.
            m_buffG.DrawArc(m_pen, _x, _y, diameter, diameter, 180, 90);
            m_buffG.DrawLine(m_pen, _x + _radius, _y, x2 - _radius, _y);
            m_buffG.DrawArc(m_pen, x2 - diameter, _y, diameter, diameter, 270, 90);
            m_buffG.DrawLine(m_pen, x2, _y + _radius, x2, y2 - _radius);
            m_buffG.DrawArc(m_pen, x2 - diameter, y2 - diameter, diameter, diameter, 0, 90);
            m_buffG.DrawLine(m_pen, x2 - _radius, y2, _x + _radius, y2);
            m_buffG.DrawArc(m_pen, _x, y2 - diameter, diameter, diameter, 90, 90);
            m_buffG.DrawLine(m_pen, _x, y2 - _radius, _x, _y + _radius);
        }

        /// <summary>
        /// Draws the rounded corner rectangle.
        /// </summary>
        /// <param name="_rect">The base rectangle to draw.</param>
        /// <param name="_radius">Radius of the rounded corner.</param>
        public void DrawRoundedRectangle(Rectangle _rect, int _radius)
        {
            this.DrawRoundedRectangle(_rect.X, _rect.Y, _rect.Width, _rect.Height, _radius);
        }

        /// <summary>
        /// Draws the filled rounded corner rectangle.
        /// </summary>
        /// <param name="_x">X coordinate of the upper-left corner of the rectangle to draw.</param>
        /// <param name="_y">Y coordinate of the upper-left corner of the rectangle to draw.</param>
        /// <param name="_width">Width of the rectangle to draw.</param>
        /// <param name="_height">Height of the rectangle to draw.</param>
        /// <param name="_radius">Radius of the rounded corner.</param>
        public void FillRoundedRectangle(int _x, int _y, int _width, int _height, int _radius)
        {
            int diameter = _radius * 2;
            int x2 = _x + _width; //Right
            int y2 = _y + _height; //Bottom

            // The same outline as DrawRoundedRectangle is built as a closed path so it can be
            // filled in one call.
            GraphicsPath gp = new GraphicsPath();
            gp.AddArc(_x, _y, diameter, diameter, 180f, 90f);
            gp.AddLine(_x + _radius, _y, x2 - _radius, _y);
            gp.AddArc(x2 - diameter, _y, diameter, diameter, 270f, 90f);
            gp.AddLine(x2, _y + _radius, x2, y2 - _radius);
            gp.AddArc(x2 - diameter, y2 - diameter, diameter, diameter, 0f, 90f);
            gp.AddLine(x2 - _radius, y2, _x + _radius, y2);
            gp.AddArc(_x, y2 - diameter, diameter, diameter, 90f, 90f);
            gp.AddLine(_x, y2 - _radius, _x, _y + _radius);
            // Closing the figure joins the last edge back to the first arc, giving a single
            // fillable shape.
            gp.CloseFigure();

            m_buffG.FillPath(m_brush, gp);
            // The path is disposed right after the fill, because it is not kept anywhere.
            gp.Dispose(); gp = null;
        }

        /// <summary>
        /// Draws the filled rounded corner rectangle.
        /// </summary>
        /// <param name="_rect">The base rectangle to draw.</param>
        /// <param name="_radius">Radius of the rounded corner.</param>
        public void FillRoundedRectangle(Rectangle _rect, int _radius)
        {
            this.FillRoundedRectangle(_rect.X, _rect.Y, _rect.Width, _rect.Height, _radius);
        }

        #region Drawing images functions

        internal void baseDrawImage(Bitmap _image, Rectangle _dstRect, Rectangle _srcRect)
        {
            // Both rectangles are modified as local copies, so the caller's values are never
            // changed.
            Rectangle destRect = _dstRect;
            Rectangle srcRect = _srcRect;

            if (destRect.X < 0)
            {
                destRect.Width += destRect.X;
                srcRect.X -= destRect.X;
                srcRect.Width += destRect.X;
                destRect.X = 0;
            }
            if (destRect.Y < 0)
            {
                destRect.Height += destRect.Y;
                srcRect.Y -= destRect.Y;
                srcRect.Height += destRect.Y;
                destRect.Y = 0;
            }
            // Width and height are each reduced to the smaller of source and destination, so the
            // image is drawn unscaled and cropped rather than stretched.
            if (destRect.Width != srcRect.Width)
            {
                if (destRect.Width < srcRect.Width)
                {
                    srcRect.Width = destRect.Width;
                }
                else
                {
                    destRect.Width = srcRect.Width;
                }
            }

            if (destRect.Height != srcRect.Height)
            {
                if (destRect.Height < srcRect.Height)
                {
                    srcRect.Height = destRect.Height;
                }
                else
                {
                    destRect.Height = srcRect.Height;
                }
            }
            // The rectangles are read in the board's current unit, not always in pixels.
            m_buffG.DrawImage(_image, destRect, srcRect, m_unit);
        }

        internal void baseDrawImage(Bitmap _image, RectangleF _dstRect, RectangleF _srcRect)
        {
            RectangleF destRect = _dstRect;
            RectangleF srcRect = _srcRect;

            if (destRect.X < 0f)
            {
                destRect.Width += destRect.X;
                srcRect.X -= destRect.X;
                srcRect.Width += destRect.X;
                destRect.X = 0f;
            }
            if (destRect.Y < 0f)
            {
                destRect.Height += destRect.Y;
                srcRect.Y -= destRect.Y;
                srcRect.Height += destRect.Y;
                destRect.Y = 0f;
            }
            if (destRect.Width != srcRect.Width)
            {
                if (destRect.Width < srcRect.Width)
                {
                    srcRect.Width = destRect.Width;
                }
                else
                {
                    destRect.Width = srcRect.Width;
                }
            }

            if (destRect.Height != srcRect.Height)
            {
                if (destRect.Height < srcRect.Height)
                {
                    srcRect.Height = destRect.Height;
                }
                else
                {
                    destRect.Height = srcRect.Height;
                }
            }
            m_buffG.DrawImage(_image, destRect, srcRect, m_unit);
        }

        internal void baseDrawImageFill(Bitmap _image, Rectangle _dstRect, Rectangle _srcRect)
        {
            // A straight stretch: the source rectangle fills the destination with no cropping.
            m_buffG.DrawImage(_image, _dstRect, _srcRect, m_unit);
        }

        internal void baseDrawImageFill(Bitmap _image, RectangleF _dstRect, RectangleF _srcRect)
        {
            m_buffG.DrawImage(_image, _dstRect, _srcRect, m_unit);
        }

        internal void baseDrawImageCenter(Bitmap _image, Rectangle _dstRect, Rectangle _srcRect)
        {
            // An empty or negative-sized destination draws nothing.
            if (_dstRect.Width <= 0 || _dstRect.Height <= 0) { return; }


            Rectangle srcRect;
            Rectangle destRect = _dstRect;
            srcRect = _srcRect;

            // Centers the source inside the destination. For example, a destination width of 100
            // with a source width of 60 gives an offset of 20. With a source width of 140 the
            // offset is -20.
            destRect.X += (_dstRect.Width - srcRect.Width) / 2;
            destRect.Y += (_dstRect.Height - srcRect.Height) / 2;
            if (destRect.X < 0)
            {
                // When the centered image starts left of zero, the overhang becomes the source
                // offset instead. For example, X=-20 reads from source X=20, and the width
                // trimming below then keeps only the visible part.
                srcRect.X = Math.Abs(destRect.X);
                destRect.X = 0;
            }
            if (destRect.Y < 0)
            {
                srcRect.Y = Math.Abs(destRect.Y);
                destRect.Y = 0;
            }
            if (destRect.Width != srcRect.Width)
            {
                if (destRect.Width < srcRect.Width)
                {
                    srcRect.Width = destRect.Width;
                }
                else
                {
                    destRect.Width = srcRect.Width;
                }
            }

            if (destRect.Height != srcRect.Height)
            {
                if (destRect.Height < srcRect.Height)
                {
                    srcRect.Height = destRect.Height;
                }
                else
                {
                    destRect.Height = srcRect.Height;
                }
            }
            m_buffG.DrawImage(_image, destRect, srcRect, m_unit);
        }

        internal void baseDrawImageCenter(Bitmap _image, RectangleF _dstRect, RectangleF _srcRect)
        {
            if (_dstRect.Width <= 0f || _dstRect.Height <= 0f) { return; }

            RectangleF srcRect, destRect;
            destRect = _dstRect;
            srcRect = _srcRect;

            destRect.X += (_dstRect.Width - srcRect.Width) / 2f;
            destRect.Y += (_dstRect.Height - srcRect.Height) / 2f;
            if (destRect.X < 0f)
            {
                srcRect.X = Math.Abs(destRect.X);
                destRect.X = 0f;
            }
            if (destRect.Y < 0f)
            {
                srcRect.Y = Math.Abs(destRect.Y);
                destRect.Y = 0f;
            }
            if (destRect.Width != srcRect.Width)
            {
                if (destRect.Width < srcRect.Width)
                {
                    srcRect.Width = destRect.Width;
                }
                else
                {
                    destRect.Width = srcRect.Width;
                }
            }

            if (destRect.Height != srcRect.Height)
            {
                if (destRect.Height < srcRect.Height)
                {
                    srcRect.Height = destRect.Height;
                }
                else
                {
                    destRect.Height = srcRect.Height;
                }
            }
            m_buffG.DrawImage(_image, destRect, srcRect, m_unit);
        }

        internal void baseDrawImageScale(Bitmap _image, Rectangle _dstRect, Rectangle _srcRect, bool _center)
        {
            // Converts to float rectangles and delegates, so integer and float calls scale the
            // same way.
            RectangleF destRect = new RectangleF((float)_dstRect.X, (float)_dstRect.Y, (float)_dstRect.Width, (float)_dstRect.Height);
            RectangleF srcRect = new RectangleF((float)_srcRect.X, (float)_srcRect.Y, (float)_srcRect.Width, (float)_srcRect.Height);
            this.baseDrawImageScale(_image, destRect, srcRect, _center);
        }

        internal void baseDrawImageScale(Bitmap _image, RectangleF _dstRect, RectangleF _srcRect, bool _center)
        {
            if (_dstRect.Width <= 0f || _dstRect.Height <= 0f) { return; }

            RectangleF srcRect, destRect;
            destRect = _dstRect;
            srcRect = _srcRect;

            float dx, dy;
            // Uses the larger of the two source-to-destination ratios, so the whole source fits
            // inside the destination with its aspect ratio kept. For example, a 200x100 source
            // into a 100x100 destination gives ratios 2 and 1, so the scale is 2 and the result is
            // 100x50.
            dx = srcRect.Width / destRect.Width;
            dy = srcRect.Height / destRect.Height;
            if (dx < dy) { dx = dy; }
            // The scaled size is truncated to whole units.
            destRect.Width = (float)(int)(srcRect.Width / dx);
            destRect.Height = (float)(int)(srcRect.Height / dx);

            if (_center)
            {
                // Centering splits the leftover space evenly. In the 100x50 example the image
                // moves 25 down.
                destRect.X += (_dstRect.Width - destRect.Width) / 2f;
                destRect.Y += (_dstRect.Height - destRect.Height) / 2f;
            }
            m_buffG.DrawImage(_image, destRect, srcRect, m_unit);
        }

        internal void baseDrawImageTile(Bitmap _image, Rectangle _dstRect, Rectangle _srcRect, int _totalX, int _totalY)
        {
            RectangleF destRect = new RectangleF((float)_dstRect.X, (float)_dstRect.Y, (float)_dstRect.Width, (float)_dstRect.Height);
            RectangleF srcRect = new RectangleF((float)_srcRect.X, (float)_srcRect.Y, (float)_srcRect.Width, (float)_srcRect.Height);
            this.baseDrawImageTile(_image, destRect, srcRect, _totalX, _totalY);
        }

        internal void baseDrawImageTile(Bitmap _image, RectangleF _dstRect, RectangleF _srcRect, int _totalX, int _totalY)
        {
            RectangleF srcRect, destRect;
            int tx, ty;
            int i, j;
            // A count of 1 or more is used as given. Otherwise the count is derived to cover the
            // destination. For example, a width of 250 with tiles 100 wide gives ceil(2.5) = 3
            // columns.
            if (_totalX >= 1)
            {
                tx = _totalX;
            }
            else
            {
                tx = (int)Math.Ceiling((double)_dstRect.Width / (double)_srcRect.Width);
            }
            if (_totalY >= 1)
            {
                ty = _totalY;
            }
            else
            {
                ty = (int)Math.Ceiling((double)_dstRect.Height / (double)_srcRect.Height);
            }

            srcRect = _srcRect;
            destRect = new RectangleF(_dstRect.X, _dstRect.Y, _srcRect.Width, _srcRect.Height);
            for (j = 0; j < ty; j++)
            {
                // The last row is shortened to the destination bottom, and the source height
                // shrinks with it, so the tile is cropped rather than squeezed.
                if (destRect.Bottom > _dstRect.Bottom)
                {
                    destRect.Height += (_dstRect.Bottom - destRect.Bottom);
                    srcRect.Height = destRect.Height;
                }
                // Each row starts again at the left edge with a full tile width.
                destRect.X = _dstRect.X;
                destRect.Width = _srcRect.Width;
                srcRect.X = _srcRect.X;
                srcRect.Width = _srcRect.Width;
                for (i = 0; i < tx; i++)
                {
                    // The last column is trimmed to the destination's right edge. In the 250-wide
                    // example the third tile is 50 wide.
                    if (destRect.Right > _dstRect.Right)
                    {
                        destRect.Width += (_dstRect.Right - destRect.Right);
                        srcRect.Width = destRect.Width;
                    }
                    this.m_buffG.DrawImage(_image, destRect, srcRect, m_unit);
                    // The next tile starts at the right edge of the tile just drawn. A fixed count
                    // larger than needed keeps advancing past the edge.
                    destRect.X += destRect.Width;
                }
                destRect.Y += destRect.Height;
            }
        }

        #endregion

        #region Image and shape drawing

        /// <summary>
        /// Draws a image.
        /// </summary>
        /// <param name="_image">The image to be drawn.</param>
        /// <param name="_x">Left coordinate to draw image.</param>
        /// <param name="_y">Top coordinate to draw image.</param>
        public void DrawImage(Image _image, int _x, int _y)
        {
            if (_image == null) { return; }
            gdiRendererApi.DrawImage(m_buffG, _image, _x, _y);
        }

        /// <summary>
        /// Draws a image.
        /// </summary>
        /// <param name="_image">The image to be drawn.</param>
        /// <param name="_destRect">Region where the image is to be drawn.</param>
        public void DrawImage(Image _image, Rectangle _destRect)
        {
            if (_image == null) { return; }
            // Without a source rectangle the whole image is used as the source.
            gdiRendererApi.DrawImage(m_buffG, _image, _destRect, new Rectangle(0, 0, _image.Width, _image.Height));
        }

        /// <summary>
        /// Draws a image.
        /// </summary>
        /// <param name="_image">The image to be drawn.</param>
        /// <param name="_destRect">Region where the image is to be drawn.</param>
        /// <param name="_srcRect">Region of the image.</param>
        public void DrawImage(Image _image, Rectangle _destRect, Rectangle _srcRect)
        {
            if (_image == null) { return; }
            gdiRendererApi.DrawImage(m_buffG, _image, _destRect, _srcRect);
        }

        /// <summary>
        /// Draws a image.
        /// </summary>
        /// <param name="_image">The image to be drawn.</param>
        /// <param name="_destRect">Region where the image is to be drawn.</param>
        /// <param name="_layout">Drawing layout type.</param>
        public void DrawImage(Image _image, Rectangle _destRect, glLayout _layout)
        {
            if (_image == null) { return; }
            gdiRendererApi.DrawImage(m_buffG, _image, _destRect, _layout);
        }

        /// <summary>
        /// Draws a image.
        /// </summary>
        /// <param name="_image">The image to be drawn.</param>
        /// <param name="_destRect">Region where the image is to be drawn.</param>
        /// <param name="_srcRect">Region of the image.</param>
        /// <param name="_layout">Drawing layout type.</param>
        public void DrawImage(Image _image, Rectangle _destRect, Rectangle _srcRect, glLayout _layout)
        {
            if (_image == null) { return; }
            gdiRendererApi.DrawImage(m_buffG, _image, _destRect, _srcRect, _layout);
        }

        /// <summary>
        /// Draws a image.
        /// </summary>
        /// <param name="_image">The image to be drawn.</param>
        /// <param name="_option">Drawing option.</param>
        public void DrawImage(Image _image, glImageContent _option)
        {
            gdiRendererApi.DrawImage(m_buffG, _image, _option);
        }

        /// <summary>
        /// Draws a image with alpha blending calculation.
        /// </summary>
        /// <param name="_image">The image to be drawn.</param>
        /// <param name="_x">Left coordinate to draw image.</param>
        /// <param name="_y">Top coordinate to draw image.</param>
        public void DrawImageAB(Bitmap _image, int _x, int _y)
        {
            int hdcDest = 0;
            int hdcSrc = 0;
            Size size = _image.Size;

            BlendFunction blendFunc = new BlendFunction();
            blendFunc.SourceConstantAlpha = 255;
            blendFunc.AlphaFormat = 1;

            // GetHdc locks the Graphics for GDI use. It must be matched by ReleaseHdc below, and
            // no GDI+ drawing may be done on m_buffG in between.
            hdcDest = (int)m_buffG.GetHdc();

            hdcSrc = gdiEffect.GetDC(_image, hdcDest);

            // The source and destination sizes are both the image size here, so the image is
            // blended unscaled at (_x, _y).
            Win32Api.AlphaBlend(hdcDest, _x, _y, size.Width, size.Height,
                hdcSrc, 0, 0, size.Width, size.Height,
                blendFunc);

            gdiEffect.ReleaseDC(hdcSrc);

            m_buffG.ReleaseHdc();
        }

        /// <summary>
        /// Draws a image with alpha blending calculation.
        /// </summary>
        /// <param name="_image">The image to be drawn.</param>
        /// <param name="_x">Left coordinate to draw image.</param>
        /// <param name="_y">Top coordinate to draw image.</param>
        /// <param name="_width">Width of image.</param>
        /// <param name="_height">Height of image.</param>
        public void DrawImageAB(Bitmap _image, int _x, int _y, int _width, int _height)
        {
            int hdcDest = 0;
            int hdcSrc = 0;
            Size size = _image.Size;

            BlendFunction blendFunc = new BlendFunction();
            blendFunc.SourceConstantAlpha = 255;
            blendFunc.AlphaFormat = 1;

            hdcDest = (int)m_buffG.GetHdc();

            hdcSrc = gdiEffect.GetDC(_image, hdcDest);

            // The whole image is blended into the destination box, scaled to _width by _height.
            Win32Api.AlphaBlend(hdcDest, _x, _y, _width, _height,
                hdcSrc, 0, 0, size.Width, size.Height,
                blendFunc);

            gdiEffect.ReleaseDC(hdcSrc);

            m_buffG.ReleaseHdc();
        }

        /// <summary>
        /// Draws a image with alpha blending calculation.
        /// </summary>
        /// <param name="_image">The image to be drawn.</param>
        /// <param name="_rect">Region where the image is to be drawn.</param>
        public void DrawImageAB(Bitmap _image, Rectangle _rect)
        {
            int hdcDest = 0;
            int hdcSrc = 0;
            Size size = _image.Size;

            BlendFunction blendFunc = new BlendFunction();
            blendFunc.SourceConstantAlpha = 255;
            blendFunc.AlphaFormat = 1;

            hdcDest = (int)m_buffG.GetHdc();

            hdcSrc = gdiEffect.GetDC(_image, hdcDest);

            Win32Api.AlphaBlend(hdcDest, _rect.X, _rect.Y, _rect.Width, _rect.Height,
                hdcSrc, 0, 0, size.Width, size.Height,
                blendFunc);

            gdiEffect.ReleaseDC(hdcSrc);

            m_buffG.ReleaseHdc();
        }

        /// <summary>
        /// Draws a image with alpha blending calculation.
        /// </summary>
        /// <param name="_image">The image to be drawn.</param>
        /// <param name="_destRect">Region where the image is to be drawn.</param>
        /// <param name="_srcRect">Region of the image.</param>
        public void DrawImageAB(Bitmap _image, Rectangle _destRect, Rectangle _srcRect)
        {
            int hdcDest = 0;
            int hdcSrc = 0;
            Size size = _image.Size;

            BlendFunction blendFunc = new BlendFunction();
            blendFunc.SourceConstantAlpha = 255;
            blendFunc.AlphaFormat = 1;

            hdcDest = (int)m_buffG.GetHdc();

            hdcSrc = gdiEffect.GetDC(_image, hdcDest);

            Win32Api.AlphaBlend(hdcDest, _destRect.X, _destRect.Y, _destRect.Width, _destRect.Height,
                hdcSrc, _srcRect.X, _srcRect.Y, _srcRect.Width, _srcRect.Height,
                blendFunc);

            gdiEffect.ReleaseDC(hdcSrc);

            m_buffG.ReleaseHdc();
        }

        /// <summary>
        /// Draws a tile pattern.
        /// </summary>
        /// <param name="_index">The tile pattern index.</param>
        /// <param name="_x">Left coordinate to draw tile.</param>
        /// <param name="_y">Top coordinate to draw tile.</param>
        public void DrawGTile(int _index, int _x, int _y)
        {
            // An index outside the tile collection draws nothing. Every overload draws frame 0 of
            // the tile.
            if (_index < 0 || _index >= m_tiles.Count) { return; }
            m_tiles[_index].DrawTile(0, m_buffG, new Point(_x, _y));
        }

        /// <summary>
        /// Draws a tile pattern.
        /// </summary>
        /// <param name="_index">The tile pattern index.</param>
        /// <param name="_pt">Point structure that represents the drawing point.</param>
        public void DrawGTile(int _index, Point _pt)
        {
            if (_index < 0 || _index >= m_tiles.Count) { return; }
            m_tiles[_index].DrawTile(0, m_buffG, _pt);
        }

        /// <summary>
        /// Draws a tile pattern.
        /// </summary>
        /// <param name="_index">The tile pattern index.</param>
        /// <param name="_region">Region where the tile pattern is to be drawn.</param>
        public void DrawGTile(int _index, Rectangle _region)
        {
            if (_index < 0 || _index >= m_tiles.Count) { return; }
            m_tiles[_index].DrawTile(0, m_buffG, _region);
        }

        /// <summary>
        /// Draws a tile pattern.
        /// </summary>
        /// <param name="_index">The tile pattern index.</param>
        /// <param name="_region">Region where the tile pattern is to be drawn.</param>
        /// <param name="_layout">Drawing layout type.</param>
        public void DrawGTile(int _index, Rectangle _region, glLayout _layout)
        {
            if (_index < 0 || _index >= m_tiles.Count) { return; }
            this.DrawImage(m_tiles[_index].Image, _region, m_tiles[_index].Rectangle, _layout);
        }

        /// <summary>
        /// Draws an ellipse specified by a coordinate pairs, a width, and a height.
        /// </summary>
        /// <param name="_x">X coordinate of ellipse.</param>
        /// <param name="_y">Y coordinate of ellipse.</param>
        /// <param name="_width">Width of ellipse.</param>
        /// <param name="_height">Height of ellipse.</param>
        public void DrawEllipse(int _x, int _y, int _width, int _height)
        {
            m_buffG.DrawEllipse(m_pen, _x, _y, _width, _height);
        }

        /// <summary>
        /// Draws an ellipse specified by a coordinate pairs, a width, and a height.
        /// </summary>
        /// <param name="_x">X coordinate of ellipse.</param>
        /// <param name="_y">Y coordinate of ellipse.</param>
        /// <param name="_width">Width of ellipse.</param>
        /// <param name="_height">Height of ellipse.</param>
        public void DrawEllipse(float _x, float _y, float _width, float _height)
        {
            m_buffG.DrawEllipse(m_pen, _x, _y, _width, _height);
        }

        /// <summary>
        /// Draws an ellipse specified by a bounding Rectangle structure.
        /// </summary>
        /// <param name="_region">Region where ellipse is to be drawn.</param>
        public void DrawEllipse(Rectangle _region)
        {
            m_buffG.DrawEllipse(m_pen, _region.X, _region.Y, _region.Width, _region.Height);
        }

        /// <summary>
        /// Draws an ellipse specified by a bounding RectangleF structure.
        /// </summary>
        /// <param name="_region">Region where ellipse is to be drawn.</param>
        public void DrawEllipse(RectangleF _region)
        {
            m_buffG.DrawEllipse(m_pen, _region.X, _region.Y, _region.Width, _region.Height);
        }

        /// <summary>
        /// Draws an ellipse specified by a coordinate pairs, a width, and a height.
        /// </summary>
        /// <param name="_x">X Coordinate of center of ellipse.</param>
        /// <param name="_y">Y Coordinate of center of ellipse.</param>
        /// <param name="_radius">Radius of ellipse.</param>
        public void DrawEllipse(int _x, int _y, int _radius)
        {
            // Converts a center and radius to a bounding box. For example, center (50,50) with
            // radius 10 gives the box (40,40,20,20).
            Rectangle rect = new Rectangle(0, 0, 0, 0);
            rect.X = _x - _radius;
            rect.Y = _y - _radius;
            rect.Width = _radius * 2;
            rect.Height = _radius * 2;
            m_buffG.DrawEllipse(m_pen, rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// Draws an ellipse specified by a coordinate pairs, a width, and a height.
        /// </summary>
        /// <param name="_x">X Coordinate of center of ellipse.</param>
        /// <param name="_y">Y Coordinate of center of ellipse.</param>
        /// <param name="_radius">Radius of ellipse.</param>
        public void DrawEllipse(float _x, float _y, float _radius)
        {
            RectangleF rect = new RectangleF(0f, 0f, 0f, 0f);
            rect.X = _x - _radius;
            rect.Y = _y - _radius;
            rect.Width = _radius * 2f;
            rect.Height = _radius * 2f;
            m_buffG.DrawEllipse(m_pen, rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// Fills the interior of an ellipse defined by a bounding rectangle specified by a pair of coordinates, a width, and a height.
        /// </summary>
        /// <param name="_x">X Coordinate of ellipse.</param>
        /// <param name="_y">Y Coordinate of ellipse.</param>
        /// <param name="_width">Width of ellipse.</param>
        /// <param name="_height">Height of ellipse.</param>
        public void FillEllipse(int _x, int _y, int _width, int _height)
        {
            m_buffG.FillEllipse(m_brush, _x, _y, _width, _height);
        }

        /// <summary>
        /// Fills the interior of an ellipse defined by a bounding rectangle specified by a pair of coordinates, a width, and a height.
        /// </summary>
        /// <param name="_x">X Coordinate of ellipse.</param>
        /// <param name="_y">Y Coordinate of ellipse.</param>
        /// <param name="_width">Width of ellipse.</param>
        /// <param name="_height">Height of ellipse.</param>
        public void FillEllipse(float _x, float _y, float _width, float _height)
        {
            m_buffG.FillEllipse(m_brush, _x, _y, _width, _height);
        }

        /// <summary>
        /// Fills the interior of an ellipse defined by a bounding rectangle specified by a Rectangle structure.
        /// </summary>
        /// <param name="_region">Region where ellipse is to be drawn.</param>
        public void FillEllipse(Rectangle _region)
        {
            m_buffG.FillEllipse(m_brush, _region.X, _region.Y, _region.Width, _region.Height);
        }

        /// <summary>
        /// Fills the interior of an ellipse defined by a bounding rectangle specified by a RectangleF structure.
        /// </summary>
        /// <param name="_region">Region where ellipse is to be drawn.</param>
        public void FillEllipse(RectangleF _region)
        {
            m_buffG.FillEllipse(m_brush, _region.X, _region.Y, _region.Width, _region.Height);
        }

        /// <summary>
        /// Fills the interior of an ellipse defined by a bounding rectangle specified by a Rectangle structure.
        /// </summary>
        /// <param name="_x">X Coordinate of center ellipse.</param>
        /// <param name="_y">Y Coordinate of center ellipse.</param>
        /// <param name="_radius">Radius of ellipse.</param>
        public void FillEllipse(int _x, int _y, int _radius)
        {
            Rectangle rect = new Rectangle(0, 0, 0, 0);
            rect.X = _x - _radius;
            rect.Y = _y - _radius;
            rect.Width = _radius * 2;
            rect.Height = _radius * 2;
            m_buffG.FillEllipse(m_brush, rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// Fills the interior of an ellipse defined by a bounding rectangle specified by a Rectangle structure.
        /// </summary>
        /// <param name="_x">X Coordinate of the center ellipse.</param>
        /// <param name="_y">Y Coordinate of the center ellipse.</param>
        /// <param name="_radius">Radius of ellipse.</param>
        public void FillEllipse(float _x, float _y, float _radius)
        {
            RectangleF rect = new RectangleF(0f, 0f, 0f, 0f);
            rect.X = _x - _radius;
            rect.Y = _y - _radius;
            rect.Width = _radius * 2f;
            rect.Height = _radius * 2f;
            m_buffG.FillEllipse(m_brush, rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// Draws an arc representing a portion of an ellipse specified by a coordinate pair, a width, and a height.
        /// </summary>
        /// <param name="_x">X Coordinate of upper point of arc ellipse.</param>
        /// <param name="_y">Y Coordinate of upper point of arc ellipse.</param>
        /// <param name="_width">Width of ellipse.</param>
        /// <param name="_height">Height of ellipse.</param>
        /// <param name="_startangle">Angle in degrees measured clockwise from the y-axis to the starting point of the arc.</param>
        /// <param name="_sweepangle">Angle in degrees measured clockwise from the _startAngle parameter to ending point of the arc.</param>
        public void DrawArc(int _x, int _y, int _width, int _height, int _startangle, int _sweepangle)
        {
            m_buffG.DrawArc(m_pen, _x, _y, _width, _height, _startangle, _sweepangle);
        }

        /// <summary>
        /// Draws an arc representing a portion of an ellipse specified by a coordinate pair, a width, and a height.
        /// </summary>
        /// <param name="_x">X Coordinate of upper point of arc ellipse.</param>
        /// <param name="_y">Y Coordinate of upper point of arc ellipse.</param>
        /// <param name="_width">Width of ellipse.</param>
        /// <param name="_height">Height of ellipse.</param>
        /// <param name="_startangle">Angle in degrees measured clockwise from the y-axis to the starting point of the arc.</param>
        /// <param name="_sweepangle">Angle in degrees measured clockwise from the _startAngle parameter to ending point of the arc.</param>
        public void DrawArc(float _x, float _y, float _width, float _height, float _startangle, float _sweepangle)
        {
            m_buffG.DrawArc(m_pen, _x, _y, _width, _height, _startangle, _sweepangle);
        }

        /// <summary>
        /// Draws an arc representing a portion of an ellipse specified by a Rectangle structure.
        /// </summary>
        /// <param name="_region">Region where ellipse is to be drawn.</param>
        /// <param name="_startangle">Angle in degrees measured clockwise from the y-axis to the starting point of the arc.</param>
        /// <param name="_sweepangle">Angle in degrees measured clockwise from the _startAngle parameter to ending point of the arc.</param>
        public void DrawArc(Rectangle _region, int _startangle, int _sweepangle)
        {
            m_buffG.DrawArc(m_pen, _region.X, _region.Y, _region.Width, _region.Height, _startangle, _sweepangle);
        }

        /// <summary>
        /// Draws an arc representing a portion of an ellipse specified by a RectangleF structure.
        /// </summary>
        /// <param name="_region">Region where ellipse is to be drawn.</param>
        /// <param name="_startangle">Angle in degrees measured clockwise from the y-axis to the starting point of the arc.</param>
        /// <param name="_sweepangle">Angle in degrees measured clockwise from the _startAngle parameter to ending point of the arc.</param>
        public void DrawArc(RectangleF _region, float _startangle, float _sweepangle)
        {
            m_buffG.DrawArc(m_pen, _region.X, _region.Y, _region.Width, _region.Height, _startangle, _sweepangle);
        }

        /// <summary>
        /// Draws a pie representing a portion of an ellipse specified by a coordinate pairs, a width, and a height.
        /// </summary>
        /// <param name="_x">X Coordinate of upper point of arc ellipse.</param>
        /// <param name="_y">Y Coordinate of upper point of arc ellipse.</param>
        /// <param name="_width">Width of pie.</param>
        /// <param name="_height">Height of pie.</param>
        /// <param name="_startangle">Angle in degrees measured clockwise from the y-axis to the starting point of the arc.</param>
        /// <param name="_sweepangle">Angle in degrees measured clockwise from the _startAngle parameter to ending point of the pie.</param>
        public void DrawPie(int _x, int _y, int _width, int _height, int _startangle, int _sweepangle)
        {
            m_buffG.DrawPie(m_pen, _x, _y, _width, _height, _startangle, _sweepangle);
        }

        /// <summary>
        /// Draws a pie representing a portion of an ellipse specified by a coordinate pairs, a width, and a height.
        /// </summary>
        /// <param name="_x">X Coordinate of upper point of arc ellipse.</param>
        /// <param name="_y">Y Coordinate of upper point of arc ellipse.</param>
        /// <param name="_width">Width of pie.</param>
        /// <param name="_height">Height of pie.</param>
        /// <param name="_startangle">Angle in degrees measured clockwise from the y-axis to the starting point of the arc.</param>
        /// <param name="_sweepangle">Angle in degrees measured clockwise from the _startAngle parameter to ending point of the pie.</param>
        public void DrawPie(float _x, float _y, float _width, float _height, float _startangle, float _sweepangle)
        {
            m_buffG.DrawPie(m_pen, _x, _y, _width, _height, _startangle, _sweepangle);
        }

        /// <summary>
        /// Draws a pie representing a portion of an ellipse specified by a Rectangle structure.
        /// </summary>
        /// <param name="_region">Region where pie to be drawn.</param>
        /// <param name="_startangle">Angle in degrees measured clockwise from the y-axis to the starting point of the arc.</param>
        /// <param name="_sweepangle">Angle in degrees measured clockwise from the _startAngle parameter to ending point of the pie.</param>
        public void DrawPie(Rectangle _region, int _startangle, int _sweepangle)
        {
            m_buffG.DrawPie(m_pen, _region.X, _region.Y, _region.Width, _region.Height, _startangle, _sweepangle);
        }

        /// <summary>
        /// Draws a pie representing a portion of an ellipse specified by a RectangleF structure.
        /// </summary>
        /// <param name="_region">Region where pie is to be drawn.</param>
        /// <param name="_startangle">Angle in degrees measured clockwise from the y-axis to the starting point of the arc.</param>
        /// <param name="_sweepangle">Angle in degrees measured clockwise from the _startAngle parameter to ending point of the pie.</param>
        public void DrawPie(RectangleF _region, float _startangle, float _sweepangle)
        {
            m_buffG.DrawPie(m_pen, _region.X, _region.Y, _region.Width, _region.Height, _startangle, _sweepangle);
        }

        /// <summary>
        /// Fills the specified pie specified by a coordinate pairs, a width, and a height.
        /// </summary>
        /// <param name="_x">X Coordinate of upper point of pie.</param>
        /// <param name="_y">Y Coordinate of upper point of pie.</param>
        /// <param name="_width">Width of pie.</param>
        /// <param name="_height">Height of pie.</param>
        /// <param name="_startangle">Angle in degrees measured clockwise from the y-axis to the starting point of the arc.</param>
        /// <param name="_sweepangle">Angle in degrees measured clockwise from the _startAngle parameter to ending point of the pie.</param>
        public void FillPie(int _x, int _y, int _width, int _height, int _startangle, int _sweepangle)
        {
            m_buffG.FillPie(m_brush, _x, _y, _width, _height, _startangle, _sweepangle);
        }

        /// <summary>
        /// Fills the specified pie specified by a coordinate pairs, a width, and a height.
        /// </summary>
        /// <param name="_x">X Coordinate of upper point of pie.</param>
        /// <param name="_y">Y Coordinate of upper point of pie.</param>
        /// <param name="_width">Width of pie.</param>
        /// <param name="_height">Height of pie.</param>
        /// <param name="_startangle">Angle in degrees measured clockwise from the y-axis to the starting point of the arc.</param>
        /// <param name="_sweepangle">Angle in degrees measured clockwise from the _startAngle parameter to ending point of the pie.</param>
        public void FillPie(float _x, float _y, float _width, float _height, float _startangle, float _sweepangle)
        {
            m_buffG.FillPie(m_brush, _x, _y, _width, _height, _startangle, _sweepangle);
        }

        /// <summary>
        /// Fills the interior of the specified pie specified by a Rectangle structure.
        /// </summary>
        /// <param name="_region">Region where pie to be drawn.</param>
        /// <param name="_startangle">Angle in degrees measured clockwise from the y-axis to the starting point of the arc.</param>
        /// <param name="_sweepangle">Angle in degrees measured clockwise from the _startAngle parameter to ending point of the pie.</param>
        public void FillPie(Rectangle _region, int _startangle, int _sweepangle)
        {
            m_buffG.FillPie(m_brush, _region.X, _region.Y, _region.Width, _region.Height, _startangle, _sweepangle);
        }

        /// <summary>
        /// Fills the interior of the specified pie specified by a RectangleF structure.
        /// </summary>
        /// <param name="_region">Region where pie to be drawn.</param>
        /// <param name="_startangle">Angle in degrees measured clockwise from the y-axis to the starting point of the arc.</param>
        /// <param name="_sweepangle">Angle in degrees measured clockwise from the _startAngle parameter to ending point of the pie.</param>
        public void FillPie(RectangleF _region, float _startangle, float _sweepangle)
        {
            m_buffG.FillPie(m_brush, _region.X, _region.Y, _region.Width, _region.Height, _startangle, _sweepangle);
        }

        /// <summary>
        /// Draws a polygon defined by an array of Point structures.
        /// </summary>
        /// <param name="_pts">An array of Point structures that represent the vertices of the polygon to be drawn.</param>
        public void DrawPolygon(Point[] _pts)
        {
            // A polygon needs at least three vertices. Shorter or null arrays draw nothing. The
            // same guard protects the fill and curve calls below.
            if (_pts == null || _pts.Length < 3) { return; }
            m_buffG.DrawPolygon(m_pen, _pts);
        }

        /// <summary>
        /// Draws a polygon defined by an array of Point structures.
        /// </summary>
        /// <param name="_pts">An array of Point structures that represent the vertices of the polygon to be drawn.</param>
        public void DrawPolygon(PointF[] _pts)
        {
            if (_pts == null || _pts.Length < 3) { return; }
            m_buffG.DrawPolygon(m_pen, _pts);
        }

        /// <summary>
        /// Fills the interior of a polygon defined by an array of Point structures.
        /// </summary>
        /// <param name="_pts">An array of Point structures that represent the vertices of the polygon to be drawn.</param>
        public void FillPolygon(Point[] _pts)
        {
            if (_pts == null || _pts.Length < 3) { return; }
            m_buffG.FillPolygon(m_brush, _pts);
        }

        /// <summary>
        /// Fills the interior of a polygon defined by an array of Point structures.
        /// </summary>
        /// <param name="_pts">An array of Point structures that represent the vertices of the polygon to be drawn.</param>
        public void FillPolygon(PointF[] _pts)
        {
            if (_pts == null || _pts.Length < 3) { return; }
            m_buffG.FillPolygon(m_brush, _pts);
        }

        /// <summary>
        /// Draws a curve defined by an array of Point structures.
        /// </summary>
        /// <param name="_pts">An array of Point structures that represent the vertices of the curve to be drawn.</param>
        public void DrawCurve(Point[] _pts)
        {
            if (_pts == null || _pts.Length < 3) { return; }
            m_buffG.DrawCurve(m_pen, _pts);
        }

        /// <summary>
        /// Draws a curve defined by an array of PointF structures.
        /// </summary>
        /// <param name="_pts">An array of PointF structures that represent the vertices of the curve to be drawn.</param>
        public void DrawCurve(PointF[] _pts)
        {
            if (_pts == null || _pts.Length < 3) { return; }
            m_buffG.DrawCurve(m_pen, _pts);
        }

        /// <summary>
        /// Draws a curve defined by an array of Point structures.
        /// </summary>
        /// <param name="_pts">An array of Point structures that represent the vertices of the curve to be drawn.</param>
        /// <param name="_tension">Tension of the curve.</param>
        public void DrawCurve(Point[] _pts, float _tension)
        {
            if (_pts == null || _pts.Length < 3) { return; }
            m_buffG.DrawCurve(m_pen, _pts, _tension);
        }

        /// <summary>
        /// Draws a curve defined by an array of PointF structures.
        /// </summary>
        /// <param name="_pts">An array of PointF structures that represent the vertices of the curve to be drawn.</param>
        /// <param name="_tension">Tension of the curve.</param>
        public void DrawCurve(PointF[] _pts, float _tension)
        {
            if (_pts == null || _pts.Length < 3) { return; }
            m_buffG.DrawCurve(m_pen, _pts, _tension);
        }

        /// <summary>
        /// Draws a series of line segments connecting the point referenced by the current Path object to the first point in the subpath.
        /// </summary>
        /// <param name="_path">Path for drawing.</param>
        public void DrawPath(GraphicsPath _path)
        {
            m_buffG.DrawPath(m_pen, _path);
        }

        /// <summary>
        /// Fills the inside of a GraphicsPath object by using current brush.
        /// </summary>
        /// <param name="_path">Path to fill.</param>
        public void FillRegion(GraphicsPath _path)
        {
            m_buffG.FillPath(m_brush, _path);
        }

        /// <summary>
        /// Fills the region object by using current brush.
        /// </summary>
        /// <param name="_region">Region to fill.</param>
        public void FillRegion(Region _region)
        {
            m_buffG.FillRegion(m_brush, _region);
        }

        /// <summary>
        /// Draws a shadow of the specified GraphicsPath.
        /// </summary>
        /// <param name="_path">Path for drawing shadow.</param>
        public void DrawShadow(GraphicsPath _path)
        {
            // Shadow defaults: offset (2,2), black, opacity 0.7.
            gdiRendererApi.DrawShadow(m_buffG, _path, new PointF(2f, 2f), Color.Black, 0.7f);
        }

        /// <summary>
        /// Draws a shadow of the specified GraphicsPath.
        /// </summary>
        /// <param name="_path">Path for drawing shadow.</param>
        /// <param name="_shadowPosition">Shadow position.</param>
        /// <param name="_shadowColor">Color of shadow.</param>
        /// <param name="_opacity">Opacity of shadow.</param>
        public void DrawShadow(GraphicsPath _path, PointF _shadowPosition, Color _shadowColor, float _opacity)
        {
            gdiRendererApi.DrawShadow(m_buffG, _path, _shadowPosition, _shadowColor, _opacity);
        }

        #endregion

        #region Drawing string functions

        /// <summary>
        /// Measures the size of the string by currently selected font.
        /// </summary>
        /// <param name="_s">The string to draw.</param>
        /// <returns>Size of the string.</returns>
        public SizeF MeasureString(string _s)
        {
            SizeF sz;
            // Null or empty text measures as 0x0 and is never sent to GDI+.
            if (String.IsNullOrEmpty(_s))
            {
                sz = new SizeF(0f, 0f);
            }
            else
            {
                // int.MaxValue as the layout width prevents wrapping, so the width is for a single
                // line.
                sz = m_buffG.MeasureString(_s, m_font, int.MaxValue, m_strfmt);
                // The height is replaced by the font's line height, so every measured line has the
                // same height whatever its characters are.
                sz.Height = (float)m_font.Height;
            }
            return sz;
        }

        /// <summary>
        /// Measures the size of the multiline string by currently selected font.
        /// </summary>
        /// <param name="_s">The string to draw.</param>
        /// <returns>Size of the string.</returns>
        public SizeF MeasureMultiLineString(string _s)
        {
            if (String.IsNullOrEmpty(_s)) { return new SizeF(0f, 0f); }
            string[] lines;
            SizeF totalSize = new SizeF(0f, 0f);
            SizeF lineSize;
            // Splits on a real newline and also on the two-character sequence backslash + n, so
            // escaped text from data files breaks lines too.
            lines = _s.Split(new string[] { "\n", "\\n" }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length; i++)
            {
                if (String.IsNullOrEmpty(lines[i]))
                {
                    lineSize = new SizeF(0f, 0f);
                }
                else
                {
                    lineSize = m_buffG.MeasureString(lines[i], m_font, int.MaxValue, m_strfmt);
                }
                if (totalSize.Width < lineSize.Width)
                {
                    totalSize.Width = lineSize.Width;
                }
                // Empty lines still add a full line height, so blank lines take up space in the
                // total.
                totalSize.Height += m_font.Height;
            }
            lines = null;
            return totalSize;
        }

        /// <summary>
        /// Measures the size of the multiline string by currently selected font.
        /// </summary>
        /// <param name="_lines">The array of string.</param>
        /// <returns>Size of the string.</returns>
        public SizeF MeasureMultiLineString(string[] _lines)
        {
            if (_lines == null) { return new SizeF(0f, 0f); }
            SizeF totalSize = new SizeF(0f, 0f);
            SizeF lineSize;
            for (int i = 0; i < _lines.Length; i++)
            {
                if (String.IsNullOrEmpty(_lines[i]))
                {
                    lineSize = new SizeF(0f, 0f);
                }
                else
                {
                    lineSize = m_buffG.MeasureString(_lines[i], m_font, int.MaxValue, m_strfmt);
                }
                if (totalSize.Width < lineSize.Width)
                {
                    totalSize.Width = lineSize.Width;
                }
                totalSize.Height += m_font.Height;
            }
            return totalSize;
        }

        /// <summary>
        /// Measures the size of the multiline string by currently selected font.
        /// </summary>
        /// <param name="_lines">The array of string.</param>
		/// <param name="_rowheight">Row height in scale value of font height.</param>
		/// <returns>Size of the string.</returns>
        public SizeF MeasureMultiLineString(string[] _lines, float _rowheight)
        {
            if (_lines == null) { return new SizeF(0f, 0f); }
            float h = (float)m_font.Height;
            // The row height is scaled from the font height. For example, a 16-pixel font with
            // _rowheight 1.5 gives 24 per line.
            h *= _rowheight;
            SizeF totalSize = new SizeF(0f, 0f);
            SizeF lineSize;
            for (int i = 0; i < _lines.Length; i++)
            {
                if (String.IsNullOrEmpty(_lines[i]))
                {
                    lineSize = new SizeF(0f, 0f);
                }
                else
                {
                    lineSize = m_buffG.MeasureString(_lines[i], m_font, int.MaxValue, m_strfmt);
                }
                if (totalSize.Width < lineSize.Width)
                {
                    totalSize.Width = lineSize.Width;
                }
                totalSize.Height += h;
            }
            return totalSize;
        }

        /// <summary>
        /// Split the string to the number of lines defined whether one line is the length of the string is to end.
        /// </summary>
        /// <param name="_s">String to split.</param>
        /// <param name="_width">Line width.</param>
        /// <returns>Array of the string.</returns>
        public string[] SplitLines(string _s, float _width)
        {
            // Empty input returns one empty line, never an empty array.
            if (String.IsNullOrEmpty(_s)) { return new string[] { string.Empty }; }
            if (_width <= 0f) { _width = 0f; }
            List<string> lines = new List<string>();
            char[] charBuffer = new char[256];
            int charCount;
            float lineWidth = 0f;
            charCount = 0;
            SizeF sz;
            foreach (char ch in _s)
            {
                // Carriage returns are dropped, so "\r\n" breaks a line once.
                if (ch == '\r') { continue; }
                if (ch == '\n')
                {
                    if (charCount == 0)
                    {
                        lines.Add(String.Empty);
                    }
                    else
                    {
                        lines.Add(new string(charBuffer, 0, charCount));
                    }
                    charCount = 0;
                    lineWidth = 0f;
                }
                else
                {
                    // Measuring one character at a time gives per-character widths, so a line can
                    // break between any two characters, not just at spaces.
                    sz = this.MeasureString(ch.ToString());
                    lineWidth += sz.Width;
                    // The character that overflows starts the next line, and its width becomes
                    // that line's running total.
                    if (lineWidth > _width)
                    {
                        if (charCount == 0)
                        {
                            lines.Add(String.Empty);
                        }
                        else
                        {
                            lines.Add(new string(charBuffer, 0, charCount));
                        }
                        charCount = 0;
                        lineWidth = sz.Width;
                    }

                    // The buffer doubles when full, so lines longer than 256 characters are kept
                    // whole.
                    if (charCount >= charBuffer.Length)
                    {
                        char[] newbuff = new char[charCount * 2];
                        Array.Copy(charBuffer, 0, newbuff, 0, charBuffer.Length);
                        charBuffer = newbuff;
                    }
                    charBuffer[charCount] = ch;
                    charCount++;
                }
            }
            // Text after the last break is flushed. A trailing '\n' adds no extra empty line.
            if (charCount >= 1)
            {
                lines.Add(new string(charBuffer, 0, charCount));
            }
            charBuffer = null;
            return lines.ToArray();
        }

        #region Write string functions for single line

        /// <summary>
        /// Write the string.
        /// </summary>
        /// <param name="_s">The string to draw.</param>
        /// <param name="_x">X coordinate of writing string.</param>
        /// <param name="_y">Y coordinate of writing string.</param>
        public void WriteString(string _s, float _x, float _y)
        {
            if (String.IsNullOrEmpty(_s)) { return; }
            // A zero-size layout rectangle means no wrapping and no clipping.
            m_buffG.DrawString(_s, m_font, m_fontBrush, new RectangleF(_x, _y, 0f, 0f), m_strfmt);
        }

        /// <summary>
        /// Write the string.
        /// </summary>
        /// <param name="_s">The string to draw.</param>
        /// <param name="_x">X coordinate of writing string.</param>
        /// <param name="_y">Y coordinate of writing string.</param>
        /// <param name="_width">Line width of writing string.</param>
        /// <param name="_align">Alignment.</param>
        public void WriteString(string _s, float _x, float _y, float _width, glAlignment _align)
        {
            this.WriteString(_s, _x, _y, _width, _align, false);
        }

        /// <summary>
        /// Write the string.
        /// </summary>
        /// <param name="_s">The string to draw.</param>
        /// <param name="_x">X coordinate of writing string.</param>
        /// <param name="_y">Y coordinate of writing string.</param>
        /// <param name="_width">Line width of writing string.</param>
        /// <param name="_align">Alignment.</param>
        /// <param name="_crop">True to crop string.</param>
        public void WriteString(string _s, float _x, float _y, float _width, glAlignment _align, bool _crop)
        {
            if (String.IsNullOrEmpty(_s)) { return; }
            // Cropping clips to the line width with a fixed 999-unit height. Only the horizontal
            // limit really applies.
            if (_crop) { this.Lock(new RectangleF(_x, _y, _width, 999f)); }
            SizeF sz;
            sz = this.MeasureString(_s);
            sz.Height = (float)m_font.Size;
            float x = _x;
            // Right is tested after Center, so if both flags are set, Right wins.
            if ((_align & glAlignment.Center) == glAlignment.Center) { x = _x + (_width - sz.Width) / 2f; }
            if ((_align & glAlignment.Right) == glAlignment.Right) { x = _x + _width - sz.Width; }
            // The huge layout rectangle keeps the text on one line. Any clipping comes only from
            // the Lock above.
            m_buffG.DrawString(_s, m_font, m_fontBrush, new RectangleF(x, _y, 99990f, 99990f), m_strfmt);

            // Unlock() resets the clip fully, so a clip set before this call is not restored.
            if (_crop) { this.Unlock(); }
        }

        /// <summary>
        /// Write the string. 
        /// </summary>
        /// <param name="_s">The string to draw.</param>
        /// <param name="_region">Region where the string is to be drawn.</param>
        public void WriteString(string _s, RectangleF _region)
        {
            this.WriteString(_s, _region, glAlignment.Left, false);
        }

        /// <summary>
        /// Write the string. 
        /// </summary>
        /// <param name="_s">The string to draw.</param>
        /// <param name="_region">Region where the string is to be drawn.</param>
        /// <param name="_align">Alignment.</param>
        public void WriteString(string _s, RectangleF _region, glAlignment _align)
        {
            this.WriteString(_s, _region, _align, false);
        }

        /// <summary>
        /// Write the string. 
        /// </summary>
        /// <param name="_s">The string to draw.</param>
        /// <param name="_region">Region where the string is to be drawn.</param>
        /// <param name="_align">Alignment.</param>
        /// <param name="_crop">True to crop string.</param>
        public void WriteString(string _s, RectangleF _region, glAlignment _align, bool _crop)
        {
            if (String.IsNullOrEmpty(_s)) { return; }
            if (_crop) { this.Lock(_region); }
            SizeF sz;
            sz = this.MeasureString(_s);
            // Vertical alignment uses 80% of the line height as the text height.
            sz.Height *= 0.8f;
            float x, y;
            x = _region.X;
            y = _region.Y;
            // Here Center is tested first and Right only in the else branch, so Center wins when
            // both flags are set. The same order holds for Middle before Bottom.
            if ((_align & glAlignment.Center) == glAlignment.Center)
            {
                x += (_region.Width - sz.Width) / 2f;
            }
            else
            {
                if ((_align & glAlignment.Right) == glAlignment.Right)
                {
                    x = x + _region.Width - sz.Width;
                }
            }

            if ((_align & glAlignment.Middle) == glAlignment.Middle)
            {
                y += (_region.Height - sz.Height) / 2f;
            }
            else
            {
                if ((_align & glAlignment.Bottom) == glAlignment.Bottom)
                {
                    y = y + _region.Height - sz.Height;
                }
            }
            m_buffG.DrawString(_s, m_font, m_fontBrush, new RectangleF(x, y, 0f, 0f), m_strfmt);

            if (_crop) { this.Unlock(); }
        }

        /// <summary>
        /// Write the string vertically.
        /// </summary>
        /// <param name="_s">The string to draw.</param>
        /// <param name="_pt">Start point where the string is to be drawn.</param>
        /// <param name="_rotate">Angle of rotation.</param>
        public void WriteString(string _s, Point _pt, float _rotate)
        {
            if (String.IsNullOrEmpty(_s)) { return; }
            // The Transform getter returns a copy, so the rotation has to be assigned back before
            // it takes effect.
            Matrix mat = m_buffG.Transform;
            // Rotates about the start point, so the text turns around its own top-left corner.
            mat.RotateAt(_rotate, (PointF)_pt);
            m_buffG.Transform = mat;
            m_buffG.DrawString(_s, m_font, m_fontBrush, new RectangleF((float)_pt.X, (float)_pt.Y, 0f, 0f), m_strfmt);
            // The transform is reset to identity, not to the transform that was active before the
            // call.
            m_buffG.ResetTransform();
            mat.Dispose(); mat = null;
        }

        /// <summary>
        /// Write the string vertically.
        /// </summary>
        /// <param name="_s">The string to draw.</param>
        /// <param name="_pt">Start point where the string is to be drawn.</param>
        /// <param name="_rotate">Angle of rotation.</param>
        public void WriteString(string _s, PointF _pt, float _rotate)
        {
            if (String.IsNullOrEmpty(_s)) { return; }
            Matrix mat = m_buffG.Transform;
            mat.RotateAt(_rotate, _pt);
            m_buffG.Transform = mat;
            m_buffG.DrawString(_s, m_font, m_fontBrush, new RectangleF(_pt.X, _pt.Y, 0f, 0f), m_strfmt);
            m_buffG.ResetTransform();
            mat.Dispose(); mat = null;
        }

        #endregion

        #region Write string functions for multi lines string

        /// <summary>
        /// Write the string.
        /// Start point of x, y coordinate is top-left.
        /// Newline string "\n" or "\\n" is taken into account when drawing string.
        /// </summary>
        /// <param name="_s">The multiline string to draw.</param>
        /// <param name="_x">X coordinate of writing string.</param>
        /// <param name="_y">Y coordinate of writing string.</param>
        public void WriteMultiLines(string _s, float _x, float _y)
        {
            if (String.IsNullOrEmpty(_s)) { return; }
            string[] lines = _s.Split(new string[] { "\n", "\\n" }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length; i++)
            {
                if (!String.IsNullOrEmpty(lines[i]))
                {
                    m_buffG.DrawString(lines[i],
                        m_font,
                        m_fontBrush,
                        new RectangleF(_x, _y, 0f, 0f),
                        m_strfmt);
                }
                // The y position advances even for empty lines, so blank lines leave gaps.
                _y += (float)m_font.Height;
            }
            lines = null;
        }

        /// <summary>
        /// Write the string.
        /// Start point of x, y coordinate is top-left.
        /// Newline string "\n" or "\\n" is taken into account when drawing string.
        /// </summary>
        /// <param name="_s">The multiline string to draw.</param>
        /// <param name="_x">X coordinate of writing string.</param>
        /// <param name="_y">Y coordinate of writing string.</param>
        /// <param name="_width">Line width of writing string.</param>
        /// <param name="_align">Alignment.</param>
        public void WriteMultiLines(string _s, float _x, float _y, float _width, glAlignment _align)
        {
            if (String.IsNullOrEmpty(_s)) { return; }
            string[] lines = _s.Split(new string[] { "\n", "\\n" }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length; i++)
            {
                if (!String.IsNullOrEmpty(lines[i]))
                {
                    this.WriteString(lines[i], _x, _y, _width, _align, false);
                }
                _y += (float)m_font.Height;
            }
            lines = null;
        }

        /// <summary>
        /// Write the string.
        /// Start point of x, y coordinate is top-left.
        /// Newline string "\n" or "\\n" is taken into account when drawing string.
        /// </summary>
        /// <param name="_s">The multiline string to draw.</param>
        /// <param name="_x">X coordinate of writing string.</param>
        /// <param name="_y">Y coordinate of writing string.</param>
        /// <param name="_width">Line width of writing string.</param>
        /// <param name="_align">Alignment.</param>
        /// <param name="_crop">True to crop string.</param>
        public void WriteMultiLines(string _s, float _x, float _y, float _width, glAlignment _align, bool _crop)
        {
            if (String.IsNullOrEmpty(_s)) { return; }
            string[] lines;
            lines = _s.Split(new string[] { "\n", "\\n" }, StringSplitOptions.None);
            // The clip is set once around the whole loop. The inner WriteString calls pass false,
            // so they do not replace it.
            if (_crop) { this.Lock(new RectangleF(_x, _y, _width, 999999f)); }
            for (int i = 0; i < lines.Length; i++)
            {
                if (!String.IsNullOrEmpty(lines[i]))
                {
                    this.WriteString(lines[i], _x, _y, _width, _align, false);
                }
                _y += (float)m_font.Height;
            }
            lines = null;
            if (_crop) { this.Unlock(); }
        }

        /// <summary>
        /// Write the string.
        /// Start point of x, y coordinate is top-left.
        /// Newline string "\n" or "\\n" is taken into account when drawing string.
        /// </summary>
        /// <param name="_s">The multiline string to draw.</param>
        /// <param name="_x">X coordinate of writing string.</param>
        /// <param name="_y">Y coordinate of writing string.</param>
        /// <param name="_width">Line width of writing string.</param>
        /// <param name="_rowheight">Row height in scale value of font height.</param>
        /// <param name="_align">Alignment.</param>
        /// <param name="_crop">True to crop string.</param>
        public void WriteMultiLines(string _s, float _x, float _y, float _width, float _rowheight, glAlignment _align, bool _crop)
        {
            if (String.IsNullOrEmpty(_s)) { return; }
            string[] lines;
            float h;
            lines = _s.Split(new string[] { "\n", "\\n" }, StringSplitOptions.None);
            h = (float)m_font.Height;
            // The line pitch is the font height times _rowheight. WriteString itself still
            // measures with the plain font height.
            h *= _rowheight;
            if (_crop) { this.Lock(new RectangleF(_x, _y, _width, 999999f)); }
            for (int i = 0; i < lines.Length; i++)
            {
                if (!String.IsNullOrEmpty(lines[i]))
                {
                    this.WriteString(lines[i], _x, _y, _width, _align, false);
                }
                _y += h;
            }
            lines = null;
            if (_crop) { this.Unlock(); }
        }

        /// <summary>
        /// Write the string. 
        /// Currently, vertical alignment is worked with center alignment fixed.
        /// Newline string "\n" or "\\n" is taken into account when drawing string.
        /// </summary>
        /// <param name="_s">The multiline string to draw.</param>
        /// <param name="_region">Region where the string is to be drawn.</param>
        /// <param name="_align">Alignment.</param>
        /// <param name="_crop">True to crop string.</param>
        public void WriteMultiLines(string _s, RectangleF _region, glAlignment _align, bool _crop)
        {
            if (String.IsNullOrEmpty(_s)) { return; }
            string[] lines;
            SizeF sz;
            lines = _s.Split(new string[] { "\n", "\\n" }, StringSplitOptions.None);

            // The block size is measured first, so the whole text block, not each line, is aligned
            // in the region.
            sz = this.MeasureMultiLineString(lines);
            RectangleF region = _region;
            // The region takes the text block's size, so Center and Right below offset the block
            // as a whole. Each line is then aligned again within the block width.
            region.Size = sz;
            if ((_align & glAlignment.Center) == glAlignment.Center)
            {
                region.X += (_region.Width - sz.Width) / 2f;
            }
            if ((_align & glAlignment.Right) == glAlignment.Right)
            {
                region.X += (_region.Width - sz.Width);
            }

            if ((_align & glAlignment.Middle) == glAlignment.Middle)
            {
                region.Y += (_region.Height - sz.Height) / 2f;
            }

            if ((_align & glAlignment.Bottom) == glAlignment.Bottom)
            {
                region.Y += (_region.Height - sz.Height);
            }

            // Cropping clips to the aligned text block, not to the caller's full region.
            if (_crop) { this.Lock(region); }
            for (int i = 0; i < lines.Length; i++)
            {
                if (!String.IsNullOrEmpty(lines[i]))
                {
                    this.WriteString(lines[i], region.X, region.Y, region.Width, _align);
                }
                region.Y += (float)m_font.Height;
                // Drawing stops once the next line would start at or below the region bottom. Text
                // above the top is not skipped.
                if (region.Y >= _region.Bottom) { break; }

            }
            lines = null;
            if (_crop) { this.Unlock(); }
        }

        /// <summary>
        /// Write the string. 
        /// Currently, vertical alignment is worked with center alignment fixed.
        /// Newline string "\n" or "\\n" is taken into account when drawing string.
        /// </summary>
        /// <param name="_s">The multiline string to draw.</param>
        /// <param name="_region">Region where the string is to be drawn.</param>
        /// <param name="_align">Alignment.</param>
        public void WriteMultiLines(string _s, RectangleF _region, glAlignment _align)
        {
            this.WriteMultiLines(_s, _region, _align, false);
        }

        /// <summary>
        /// Write the string. 
        /// Currently, vertical alignment is worked with center alignment fixed.
        /// Newline string "\n" or "\\n" is taken into account when drawing string.
        /// </summary>
        /// <param name="_s">The multiline string to draw.</param>
        /// <param name="_region">Region where the string is to be drawn.</param>
        /// <param name="_rowheight">Row height in scale value of font height.</param>
        /// <param name="_align">Alignment.</param>
        /// <param name="_crop">True to crop string.</param>
        public void WriteMultiLines(string _s, RectangleF _region, float _rowheight, glAlignment _align, bool _crop)
        {
            if (String.IsNullOrEmpty(_s)) { return; }
            string[] lines;
            SizeF sz;
            float h = (float)m_font.Height;
            h *= _rowheight;

            lines = _s.Split(new string[] { "\n", "\\n" }, StringSplitOptions.None);

            sz = this.MeasureMultiLineString(lines, _rowheight);
            RectangleF region = _region;
            region.Size = sz;
            if ((_align & glAlignment.Center) == glAlignment.Center)
            {
                region.X += (_region.Width - sz.Width) / 2f;
            }
            if ((_align & glAlignment.Right) == glAlignment.Right)
            {
                region.X += (_region.Width - sz.Width);
            }

            if ((_align & glAlignment.Middle) == glAlignment.Middle)
            {
                region.Y += (_region.Height - sz.Height) / 2f;
            }

            if ((_align & glAlignment.Bottom) == glAlignment.Bottom)
            {
                region.Y += (_region.Height - sz.Height);
            }

            if (_crop) { this.Lock(region); }
            for (int i = 0; i < lines.Length; i++)
            {
                if (!String.IsNullOrEmpty(lines[i]))
                {
                    this.WriteString(lines[i], region.X, region.Y, region.Width, _align);
                }
                region.Y += h;
                if (region.Y >= _region.Bottom) { break; }

            }
            lines = null;
            if (_crop) { this.Unlock(); }
        }

        /// <summary>
        /// Writes a long length of string on the window and wraps the line at the end of the window.
        /// </summary>
        /// <param name="_s">The multiline string to draw.</param>
        /// <param name="_region">Region where the string is to be drawn.</param>
        public void WriteText(string _s, RectangleF _region)
        {
            int d = 0;
            // Draws from index 0 at 1.0 times the font height. The character count returned is
            // discarded.
            this.WriteText(_s, _region, 1.0f, d, ref d);
        }

        /// <summary>
        /// Writes a long length of string on the window assigned as region.
        /// The writing string is cut with corret characters that is presented on the window.
        /// </summary>
        /// <param name="_s">The multiline string to draw.</param>
        /// <param name="_region">Region where the string is to be drawn.</param>
        /// <param name="_charheight">Scale rate against the font height.</param>
        /// <param name="_index">The index in the _s where the writing is to start.</param>
        /// <param name="_count">Returns a number of characters on the _s value that is to be presented on the window.</param>
        public void WriteText(string _s, RectangleF _region, float _charheight, int _index, ref int _count)
        {
            gdiRendererApi.WriteText(m_buffG, m_font, m_fontBrush, _s, _index, _region, _charheight, ref _count);
        }

        #endregion

        /// <summary>
        /// Save base graohpics image to file.
        /// </summary>
        /// <param name="_file">File path.</param>
        public void Save(string _file)
        {
            // A board with no owned bitmap has nothing to save.
            if (m_buff == null) { return; }
            try
            {
                // The format is chosen by GDI+ from the image. Any exception is swallowed, so a
                // failed save gives no sign to the caller.
                m_buff.Save(_file);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Save base graohpics image to file.
        /// </summary>
        /// <param name="_file">File path.</param>
        /// <param name="_format">File format.</param>
        public void Save(string _file, glFileFormat _format)
        {
            if (m_buff == null) { return; }
            System.Drawing.Imaging.ImageFormat format;
            switch (_format)
            {
                // Any value other than JPEG or PNG is saved as BMP.
                default:
                    format = ImageFormat.Bmp;
                    break;
                case glFileFormat.JPEG:
                    format = ImageFormat.Jpeg;
                    break;
                case glFileFormat.PNG:
                    format = ImageFormat.Png;
                    break;
            }

            try
            {
                m_buff.Save(_file, format);
            }
            catch
            {
            }
        }

        #endregion 

        #endregion
    }
}
