/*
 * Pairs an image with a string key and caches a rectangle at the origin sized to that image,
 * recomputed whenever the image is set, so size queries need no access to the image itself.
 */
using System.Drawing;

namespace telvenia.drawing
{
    public class gdiItem
    {
        private Image m_image = null;
        private System.Drawing.Rectangle m_rect;
        private string m_key = "";
        /// <summary>
        /// A null image gives an empty 0x0 rectangle; a 32x16 image gives (0,0,32,16).
        /// </summary>
        public gdiItem(string _key, Image _image)
        {
            m_image = _image;
            if (m_image != null)
            {
                m_rect = new System.Drawing.Rectangle(0, 0, m_image.Width,
                    m_image.Height);
            }
            else
            {
                m_rect = new System.Drawing.Rectangle(0, 0, 0, 0);
            }
            m_key = _key;
        }

        /// <summary>
        /// Clears only the image reference; m_rect keeps the last size, so ImageRectangle and
        /// ImageSize are unchanged afterwards.
        /// </summary>
        public virtual void Dispose()
        {
            m_image = null;
        }

        public virtual Image Image
        {
            // Recomputes m_rect the same way as the constructor, keeping it in step with the
            // current image.
            set
            {
                m_image = value;
                if (m_image != null)
                {
                    m_rect = new System.Drawing.Rectangle(0, 0, m_image.Width,
                        m_image.Height);
                }
                else
                {
                    m_rect = new System.Drawing.Rectangle(0, 0, 0, 0);
                }
            }
            get
            {
                return m_image;
            }
        }

        public string Key { get { return m_key; } }

        public System.Drawing.Rectangle ImageRectangle { get { return m_rect; } }

        public System.Drawing.Size ImageSize { get { return m_rect.Size; } }
    }
}
