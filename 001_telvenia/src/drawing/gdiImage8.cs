using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using telvenia.io;

namespace telvenia.drawing
{
    ///<summary>
    ///表示8.0版GDI+图形对象
    ///</summary>
    ///<remarks>
    ///该类中包含旋转、透明绘制策略
    ///支持动态图形
    ///支持小于图形原尺寸绘制
    ///支持灰度图形
    ///</remarks>
    public class gdiImage8
    {
        /// <summary>
        /// The option object and the drawing-content object are created once here and reused by
        /// every later load and draw.
        /// </summary>
        public gdiImage8() 
        {
            m_imageOption = new gdiAnimationOption();
            m_drawingOpt = new glImageContent();

            this.Image = null;
            this.m_imageGray = null;
            this.m_usingImage = null;
            this.m_isGray = false;
            // The object starts empty; only LoadImage with a non-null image clears this flag.
            this.IsEmpty = true;
            this.m_imageBounds = Rectangle.Empty;
            this.m_frameCount = 0;
            this.m_frameIndex = 0;
            m_frameDimension = null;
            m_playCompleted = false;
        }

        ///<summary>
        ///释放对象
        ///</summary>
        ///<remarks>
        ///释放所有对象，方便垃圾回收器进行回收
        ///</remarks>
        public void Dispose()
        {
            // Only the references are dropped here. The image is not disposed, so the caller still
            // owns whatever image was handed in.
            if (m_image != null) 
            {
                m_image = null;
                m_frameDimension = null;
            }

            // After Dispose, the Option getter returns null, and PlayCompleted and SelectNextFrame
            // read this field.
            m_imageOption = null;
        }

        Image m_image;
        Image m_imageGray;
        bool m_isGray;
        Image m_usingImage;
        bool m_playCompleted;
        int m_frameCount;
        int m_frameIndex;
        Rectangle m_imageBounds;
        FrameDimension m_frameDimension;

        ///<summary>
        ///获取或设置对象所对应的图像
        ///</summary>
        ///<remarks>
        ///设置图像时将自动查找该图像所支持的帧，重置本属性时将重置帧状态
        ///</remarks>
        ///<value>
        ///图像对象
        ///</value>
        public System.Drawing.Image Image 
        {
            get { return m_image; }
            // Setting the image always goes through the uncropped load, so frame and gray state
            // are rebuilt the same way as LoadImage(image).
            set { LoadImage(value, Rectangle.Empty); } 
        }

        ///<summary>
        ///获取当前图像的宽度
        ///</summary>
        public int Width 
        {
            get { return m_imageBounds.Width; }
        }

        ///<summary>
        ///获取当前图像的高度
        ///</summary>
        public int Height 
        {
            get { return m_imageBounds.Height; }
        }

        ///<summary>
        ///获取当前图像的区域信息
        ///</summary>
        public Rectangle ImageBounds 
        {
            get { return m_imageBounds; }
        }

        ///<summary>
        ///表当前对象处于空对象状态
        ///</summary>
        public bool IsEmpty
        {
            private set;
            get;
        }

        ///<summary>
        ///表示动画绘制到了最后一帧
        ///</summary>
        public bool EndOfFrames
        {
            get 
            {
                // With no frames (m_frameCount 0) this is already true, since 0 + 1 >= 0.
                return m_frameIndex + 1 >= m_frameCount;
            }
        }

        ///<summary>
        ///获取动画的最大帧数
        ///</summary>
        ///<remarks>
        ///帧数有图像的源帧数量决定，如果该图像源不支持动画则该属性一直为0
        ///</remarks>
        public int FrameCount 
        {
            get { return m_frameCount; }
        }

        ///<summary>
        ///获取动画当前所在的帧位置(索引从0开始)
        ///</summary>
        public int FramePosition 
        {
            get { return m_frameIndex; }
        }

        ///<summary>
        ///获取动画的选项
        ///</summary>
        public gdiAnimationOption Option 
        {
            get { return m_imageOption; }
        }

        ///<summary>
        ///获取播放是否完成
        ///</summary>
        public bool PlayCompleted 
        {
            get 
            {
                // A looping animation never reports completion, even if m_playCompleted was set
                // while looping was off.
                if (m_imageOption.IsLoop)
                {
                    return false;
                }
                return m_playCompleted;
            }
        }

        ///<summary>
        ///将当前图像恢复到未转换为灰度的图像
        ///</summary>
        public void Restore() 
        {
            m_usingImage = m_image;
            m_isGray = false;
            // The gray copy follows frame changes only in gray mode, so it is dropped here and the
            // next ConvertToGray builds it again from the current frame.
            if (m_imageGray != null)
            {
                m_imageGray.Dispose();
                m_imageGray = null;
            }
        }

        ///<summary>
        ///转换为灰度图像
        ///</summary>
        public void ConvertToGray() 
        {
            // The gray copy is built only when none is cached. LoadImage and Restore clear the
            // cache first, so a new image or frame is converted again.
            if (m_imageGray == null && m_image != null) 
            {
                // The cast requires the loaded image to be a Bitmap.
                m_imageGray = gdiEffect.ConvertToGray((Bitmap)m_image);
                m_usingImage = m_imageGray; 
                m_isGray = true;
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
            LoadImage(FileHelper.LoadImage(_file), Rectangle.Empty);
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
            LoadImage(_image, Rectangle.Empty);
        }

        ///<summary>
        ///加载一个图像
        ///</summary>
        ///<param name="_image">要加载的图像，本参数可以为空</param>
        ///<param name="_bounds">要从图像截取的区域,如果给定为空则不截取</param>
        public void LoadImage(System.Drawing.Image _image, Rectangle _bounds)
        {
            // All state is cleared before the null check, so loading null leaves the object empty
            // rather than keeping the old picture.
            m_image = null;
            if (m_imageGray != null)
            {
                // The gray copy was made by this class, so it is disposed here; the source image
                // is only released as a reference.
                m_imageGray.Dispose();
                m_imageGray = null;
            }
            m_imageBounds = Rectangle.Empty;
            m_frameCount = 0;
            m_frameIndex = 0;
            m_frameDimension = null;
            m_usingImage = null;
            this.IsEmpty = true;

            if (_image == null)
            {
            }
            else
            {
                this.IsEmpty = false;
                // No crop happens when the bounds have zero width or height, or when they cover
                // exactly the whole image at 0,0. Any other bounds go to the copy branch.
                if (_bounds.Width == 0 || _bounds.Height == 0 || (_bounds.X == 0 && _bounds.Y == 0 && _bounds.Width == _image.Width && _bounds.Height == _image.Height))
                {
                    this.m_imageBounds = new Rectangle(0, 0, _image.Width, _image.Height);
                    this.m_image = _image;
                    this.m_frameCount = 0;
                    this.m_frameIndex = 0;
                    this.m_imageBounds = Rectangle.Empty;
                    // Frame data is read only from the first frame dimension and only for
                    // uncropped images. A cropped copy keeps m_frameCount at 0.
                    Guid[] guids = m_image.FrameDimensionsList;
                    if (guids != null && guids.Length >= 1)
                    {
                        m_frameDimension = new FrameDimension(guids[0]);
                        m_frameCount = m_image.GetFrameCount(m_frameDimension);
                        m_frameIndex = 0;
                    }
                }
                else
                {
                    // The cropped copy is built from a Bitmap cast, so the source must be a Bitmap
                    // for cropping to work.
                    m_image = gdiEffect.CopyForm((Bitmap)_image, _bounds);
                }
                // Bounds come from the final image, so after a crop Width and Height give the
                // cropped size.
                this.m_imageBounds = new Rectangle(0, 0, m_image.Width, m_image.Height);
                // m_isGray survives the reload, so an object in gray mode stays gray for each new
                // image.
                if (m_isGray) 
                {
                    this.ConvertToGray();
                }
                else
                {
                    this.Restore();
                }
            }
        }

        ///<summary>
        ///根据帧索引选择当前帧
        ///</summary>
        ///<param name="_frameIndex">要选择的帧的索引(从0开始)</param>
        public void SelectFrame(int _frameIndex) 
        {
            // Requests for the current index are ignored, and so are indexes outside
            // 0..m_frameCount-1; no exception is raised.
            if (IsEmpty || _frameIndex == m_frameIndex)
            {
            }
            else if(_frameIndex >= 0 && _frameIndex < m_frameCount )
            {
                // The frame is selected on m_image; the gray and alpha copies hold one frame, so
                // the image in use is derived again from the new frame.
                this.m_image.SelectActiveFrame(m_frameDimension, _frameIndex);
                m_frameIndex = _frameIndex;
                if (m_usingImage != m_image && m_usingImage != m_imageGray)
                {
                    // The faded copy in use was made here and is replaced below.
                    m_usingImage.Dispose();
                }
                m_usingImage = m_image;
                if (m_isGray)
                {
                    m_imageGray.Dispose();
                    m_imageGray = gdiEffect.ConvertToGray((Bitmap)m_image);
                    m_usingImage = m_imageGray;
                }
                if (m_imageOption.Opacity < 255)
                {
                    m_usingImage = gdiEffect.ConvertAlpha((Bitmap)m_usingImage, (int)m_imageOption.Opacity);
                }
            }
        }

        ///<summary>
        ///从当前位置选择选择下一帧
        ///</summary>
        public void SelectNextFrame()
        {
            SelectNextFrame(Rectangle.Empty);
        }

        ///<summary>
        ///从当前位置选择选择下一帧
        ///</summary>
        ///<param name="_bounds">设置播放时的变化区域</param>
        public void SelectNextFrame(Rectangle _bounds)
        {
            // Once a non-looping play has finished, further calls do nothing until
            // SelectFirstFrame resets the flag.
            if (!m_imageOption.IsLoop) 
            {
                if (m_playCompleted)
                {
                    return;
                }
            }
            int idx = m_frameIndex + 1;
            if (idx >= m_frameCount)
            {
                if (m_imageOption.IsLoop)
                {
                    idx = 0;
                }
                else 
                {
                    // A non-looping play stops on the last frame. For example, with 5 frames,
                    // index 4 is held and completion is flagged.
                    idx = m_frameCount - 1;
                    m_playCompleted = true;
                }
            }
            SelectFrame(idx);
            // Opacity is compared as an integer before and after stepping, so a new image is built
            // only when the whole-number value changes. The value read before NextFrame is the one
            // applied.
            int previousOpacity = (int)m_imageOption.Opacity;
            this.m_imageOption.NextFrame(_bounds);
            if (previousOpacity != (int)m_imageOption.Opacity) 
            {
                System.Drawing.Image img = m_image;
                if (m_isGray) 
                {
                    // The fade is made from the gray copy of the current frame, or it would show
                    // colour.
                    img = m_imageGray;
                }
                img = gdiEffect.ConvertAlpha((Bitmap)img, previousOpacity);
                if (m_usingImage != m_image && m_usingImage != m_imageGray)
                {
                    m_usingImage.Dispose();
                }
                m_usingImage = img;
            }
        }

        ///<summary>
        ///选择第一帧
        ///</summary>
        public void SelectFirstFrame()
        {
            SelectFrame(0);
            // Clearing the flag lets a non-looping animation play again from the start.
            m_playCompleted = false;
        }

        ///<summary>
        ///绘制图像
        ///</summary>
        ///<remarks>
        ///使用布局进行绘制图像
        ///</remarks>
        ///<param name="_g">要绘制的附属的绘图环境</param>
        ///<param name="_dest">绘制的目标区域</param>
        ///<param name="_layout">图像布局</param>
        public void DrawImage(Graphics _g, Rectangle _dest, glLayout _layout)
        {
            // -1 is outside every frame range, so the frame currently selected is drawn.
            this.DrawImage(_g, _dest, _layout, -1);
        }

        ///<summary>
        ///绘制图像
        ///</summary>
        ///<remarks>
        ///使用布局进行绘制图像
        ///</remarks>
        ///<param name="_g">要绘制的附属的绘图环境</param>
        ///<param name="_destinationBounds">绘制的目标区域</param>
        ///<param name="_layout">图像布局</param>
        ///<param name="_framePosition">帧的索引</param>
        public void DrawImage(Graphics _g, Rectangle _destinationBounds, glLayout _layout, int _framePosition) 
        {
            if (m_usingImage == null || _g == null ) return;
            // A valid, different index changes the frame before drawing, as SelectFrame does.
            this.SelectFrame(_framePosition);
            m_drawingOpt.Destination = _destinationBounds;
            // The source always spans the whole current image, using the bounds stored at load
            // time.
            m_drawingOpt.Source = new RectangleF(0, 0, this.Width, this.Height );
            m_drawingOpt.Rotate = m_imageOption.RotationDegrees;
            m_drawingOpt.Layout = _layout;

            gdiRendererApi.DrawImage(_g, m_usingImage, m_drawingOpt);
        }

        gdiAnimationOption m_imageOption;
        glImageContent m_drawingOpt;
    }
}
