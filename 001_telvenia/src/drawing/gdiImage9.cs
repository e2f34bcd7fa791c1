/*
 * Holds one image and draws it with a rotation and an offset that both advance by a fixed step on
 * every DrawImage call, so painting it repeatedly animates it. LoadImage stores the image, sets
 * ImageBounds to the image's full size, and sets the offset and angle back to zero. IsAnimation is
 * true when an image is loaded and either step is nonzero. DrawImage places the image at the
 * caller's bounds plus the current offset, rotates it about its own centre and draws it at its own
 * size. It then advances the angle and the offset, wrapping the offset at the edges of those
 * bounds, while ResetImage zeroes both without touching the image.
 */
using System.Drawing;

namespace telvenia.drawing
{
    ///<summary>
    ///可移动旋转图形
    ///</summary>
    public class gdiImage9
    {
         /// <summary>
         /// The loaded image, or null when none is loaded; DrawImage and IsAnimation both test it
         /// for null before doing anything.
         /// </summary>
         Image m_image;
        ///<summary>
        ///获取或设置对象所对应的图像
        ///</summary>
        ///<value>
        ///图像对象
        ///</value>
        public System.Drawing.Image Image
        {
            get { return m_image; }
            // The setter goes through LoadImage, so assigning an image also sets the offset and
            // the angle back to zero.
            set { LoadImage(value); }
        }

        ///<summary>
        ///获取图形的宽度
        ///</summary>
        [System.ComponentModel.Description("获取图形的宽度")]
        [System.ComponentModel.DefaultValue(0)]
        [System.ComponentModel.Browsable(false)]
        public int Width
        {
            get { return m_imageBounds.Width; }
        }

        ///<summary>
        ///获取图形的高度
        ///</summary>
        [System.ComponentModel.Description("获取图形的高度")]
        [System.ComponentModel.DefaultValue(0)]
        [System.ComponentModel.Browsable(false)]
        public int Height
        {
            get { return m_imageBounds.Height; }
        }

        ///<summary>
        ///获取图形的区域描述
        ///</summary>
        [System.ComponentModel.Description("获取图形的区域描述")]
        [System.ComponentModel.DefaultValue(0)]
        [System.ComponentModel.Browsable(false)]
        public Rectangle ImageBounds
        {
            get { return m_imageBounds; }
        }

        /// <summary>
        /// Source rectangle covering the whole image from (0,0); it is Empty when no image is
        /// loaded, so Width and Height read 0.
        /// </summary>
        Rectangle m_imageBounds;

        ///<summary>
        ///表示当前图形是否为空
        ///</summary>
        [System.ComponentModel.Description("表示当前图形是否为空")]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Browsable(false)]
        public bool IsEmpty
        {
            get;
            private set;
        }

        /// <summary>
        /// Angle in degrees applied by DrawImage; after each draw it is advanced by m_rotateStep
        /// and wrapped once by 360.
        /// </summary>
        int m_rotateAngle;

        ///<summary>
        ///运行时旋转的总度数
        ///</summary>
        [System.ComponentModel.Description("运行时旋转的总度数")]
        [System.ComponentModel.DefaultValue(0)]
        [System.ComponentModel.Browsable(false)]
        public int RotateAngle
        {
            get { return m_rotateAngle; }
        }

        /// <summary>
        /// Degrees added to the angle after each DrawImage call; the constructor sets it to 30.
        /// </summary>
        int m_rotateStep;

        ///<summary>
        ///获取或设置运行时旋转的步长
        ///</summary>
        ///<remarks>
        ///步长可设置为负数
        ///</remarks>
        [System.ComponentModel.Description("获取或设置运行时旋转的步长")]
        [System.ComponentModel.DefaultValue(30)]
        [System.ComponentModel.Browsable(false)]
        public int RotateStep 
        {
            get { return m_rotateStep; }
            set { m_rotateStep = value; }
        }

        /// <summary>
        /// Offset added to the X and Y of the bounds passed to DrawImage; only DrawImage, LoadImage
        /// and ResetImage change it.
        /// </summary>
        Point m_moveLocation;

        ///<summary>
        ///获取图形当前所在的位置
        ///</summary>
        [System.ComponentModel.Description("获取图形当前所在的位置")]
        [System.ComponentModel.DefaultValue(typeof(Point), "0,0")]
        [System.ComponentModel.Browsable(false)]
        public Point Location
        {
            get { return m_moveLocation; }
        }

        /// <summary>
        /// Pixels added to the offset after each DrawImage; zero in both axes turns movement off.
        /// </summary>
        Size m_moveStep;

        ///<summary>
        ///获取或设置运行时移动的的步长
        ///</summary>
        ///<remarks>
        ///步长可以设置为负数
        ///</remarks>
        [System.ComponentModel.Description("运行时移动的的步长")]
        [System.ComponentModel.DefaultValue(typeof(Size), "0,0")]
        [System.ComponentModel.Browsable(false)]
        public Size MoveStep
        {
            get { return m_moveStep; }
            set { m_moveStep = value; }
        }

        public gdiImage9() 
        {
            // Assigning null runs LoadImage(null), which clears the image, bounds, offset and
            // angle; the lines after it set the same fields again and give the rotation step its
            // default of 30.
            this.Image = null;
            this.IsEmpty = true;
            this.m_imageBounds = Rectangle.Empty;
            this.m_rotateAngle = 0;
            this.m_rotateStep = 30;
            m_moveLocation = new Point(0, 0);
            m_moveStep = new Size(0, 0);
        }

        public void Dispose() 
        {
            if (m_image != null) 
            {
                m_image = null;
            }
        }

        ///<summary>
        ///表示当前对象是否动态图形
        ///</summary>
        ///<remarks>
        ///有旋转或者移动步长的图形可被认为是动态图形
        ///</remarks>
        [System.ComponentModel.Description("表示当前对象是否动态图形")]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Browsable(false)]
        public bool IsAnimation
        {
            get 
            {
                // Without an image the object is never animated, whatever the steps hold.
                if (m_image == null)
                {
                    return false;
                }
                else if (m_rotateStep != 0)
                {
                    return true;
                }
                else if (m_moveStep.Width != 0 || m_moveStep.Height != 0)
                {
                    return true;
                }
                return false;
            }
        }

        ///<summary>
        ///加载一个图像
        ///</summary>
        ///<remarks>
        ///直接从文件中加载一个图像
        ///</remarks>
        ///<param name="_file">要加载的图像文件名</param>
        public void LoadImage(string _file)
        {
            // A null or empty name loads nothing and leaves the current image in place.
            if (string.IsNullOrEmpty(_file)) { }
            else 
            {
                try
                {
                    // A missing file returns here and keeps the current image, and any read or
                    // decode failure is swallowed by the catch below with the same result.
                    if (!System.IO.File.Exists(_file))
                    {
                        return;
                    }
                    // The whole file is read into memory and decoded from a MemoryStream, so the
                    // image does not keep the file open.
                    byte[] fileBytes = System.IO.File.ReadAllBytes(_file);
                    System.IO.MemoryStream ms = new System.IO.MemoryStream(fileBytes);
                    LoadImage(System.Drawing.Image.FromStream(ms));
                }
                catch { }
            }
        }

        ///<summary>
        ///加载一个图像
        ///</summary>
        ///<remarks>
        ///直接从图像对象中加载一个图像
        ///</remarks>
        ///<param name="_image">要加载的图像，本参数可以为空</param>
        public void LoadImage(System.Drawing.Image _image) 
        {
            // The old state is cleared before the null check, so passing null leaves the object
            // empty.
            m_image = null;
            this.m_imageBounds = Rectangle.Empty;
            m_moveLocation = new Point(0, 0);
            m_rotateAngle = 0;
            this.IsEmpty = true;

            if (_image == null) 
            {
            }
            else 
            {
                this.IsEmpty = false;
                this.m_imageBounds = new Rectangle(0, 0, _image.Width, _image.Height);
                this.m_image = _image;
                this.m_imageBounds = new Rectangle(0, 0, m_image.Width, m_image.Height);
            }
        }

        /// <summary>
        /// Restarts the animation from angle 0 and offset (0,0); the image and both step values are
        /// kept.
        /// </summary>
        public void ResetImage() 
        {
            m_rotateAngle = 0;
            m_moveLocation = new Point();
        }

        ///<summary>
        ///绘制图像
        ///</summary>
        ///<remarks>
        ///绘制图像包括旋转和移动效果
        ///当需要连续动态播放时，请使用OnPaint事件进行连续绘制即可
        ///</remarks>
        public void DrawImage(Graphics _g, Rectangle _bounds) 
        {
            if (Image == null || _g == null ) return;

            // The image is drawn at its own size, so _bounds supplies only the origin here, plus
            // the limits used for wrapping below.
            Rectangle rect = _bounds;
            rect.X += m_moveLocation.X;
            rect.Y += m_moveLocation.Y;
            rect.Size = this.ImageBounds.Size;

            if (m_rotateAngle != 0) 
            {
                // Integer division: an image 51 wide at X 10 has its centre at X 35.
                int centerX = rect.X + rect.Width / 2;
                int centerY = rect.Y + rect.Height / 2;
                // 矩阵转换，先将单位中心移动到中心，旋转后再移动回来
                _g.TranslateTransform(centerX, centerY);
                _g.RotateTransform(m_rotateAngle);
                _g.TranslateTransform(-centerX, -centerY);
            }

            // Source and destination are the same size, so the image is drawn without scaling.
            _g.DrawImage(m_image, rect, m_imageBounds, GraphicsUnit.Pixel);

            if (m_rotateAngle != 0)
            {
                // ResetTransform clears the whole transform of _g, including any the caller set
                // before this call, not just the rotation added above.
                _g.ResetTransform();
            }

            // The angle advances after drawing, so each call draws the current angle first. With a
            // step of 30, 340 becomes 370 and wraps to 10; with a step of -30, 10 becomes -20 and
            // wraps to 340. Only values above 360 wrap, so exactly 360 is kept.
            if (m_rotateStep != 0)
            {
                m_rotateAngle += m_rotateStep;
                if (m_rotateAngle > 360)
                {
                    m_rotateAngle -= 360;
                }
                else if (m_rotateAngle < 0)
                {
                    m_rotateAngle += 360;
                }
            }
            if (m_moveStep.Width != 0 || m_moveStep.Height != 0)
            {
                m_moveLocation.X += m_moveStep.Width;
                m_moveLocation.Y += m_moveStep.Height;

                // With a width of 200, an image of 50 and a step of 10, X of 210 is moved back to
                // 160. A negative step mirrors this at the near edge: with -10, X of -60 becomes -10.
                if (m_moveLocation.X > _bounds.Width)
                {
                    m_moveLocation.X = _bounds.Width - this.Width + m_moveStep.Width;
                }
                else if (m_moveLocation.X < -this.Width)
                {
                    m_moveLocation.X = m_moveStep.Width;
                }
                // Y wraps the same way using the height: with a height of 100, an image 40 high
                // and a step of 15, Y of 105 becomes 75.
                if (m_moveLocation.Y > _bounds.Height)
                {
                    m_moveLocation.Y = _bounds.Height - this.Height + m_moveStep.Height;
                }
                else if (m_moveLocation.Y < -this.Height)
                {
                    // Once the image has moved wholly past the near edge, it restarts one step in
                    // from the origin.
                    m_moveLocation.Y = m_moveStep.Height;
                }
            }
        }
    }
}
