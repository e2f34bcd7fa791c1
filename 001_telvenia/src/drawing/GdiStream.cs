namespace telvenia.drawing {
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using telvenia.io;

    [System.ComponentModel.Browsable(false)]
    public class GdiStream : telvenia.io.FileStream {
        public GdiStream()
            : base() {
        }
        /// <summary>
        /// Writes X and then Y; ReadPoint reads them back in that order.
        /// </summary>
        public void Write(Point _value) {
            base.Write(_value.X);
            base.Write(_value.Y);
        }
        public void Write(PointF _value) {
            base.Write(_value.X);
            base.Write(_value.Y);
        }
        public void Write(Size _value) {
            base.Write(_value.Width);
            base.Write(_value.Height);
        }
        public void Write(SizeF _value) {
            base.Write(_value.Width);
            base.Write(_value.Height);
        }
        /// <summary>
        /// Writes X, Y, Width, Height; ReadRectangle expects exactly this order.
        /// </summary>
        public void Write(Rectangle _value) {
            base.Write(_value.X);
            base.Write(_value.Y);
            base.Write(_value.Width);
            base.Write(_value.Height);
        }
        /// <summary>
        /// Writes Left, Top, Right, Bottom, which is the order ReadMargins assigns them in.
        /// </summary>
        public void Write(glMargins _value) {
            base.Write(_value.Left);
            base.Write(_value.Top);
            base.Write(_value.Right);
            base.Write(_value.Bottom);
        }
        public void Write(RectangleF _value) {
            base.Write(_value.X);
            base.Write(_value.Y);
            base.Write(_value.Width);
            base.Write(_value.Height);
        }
        /// <summary>
        /// Stores the color as one ARGB int. ReadColor turns 0 back into Color.Empty, so both
        /// Color.Empty and fully transparent black read back as Empty.
        /// </summary>
        public void Write(Color _value) {
            base.Write(_value.ToArgb());
        }
        /// <summary>
        /// A leading int flag marks null: 0 alone means null, and 1 is followed by the color,
        /// width, start cap, end cap, alignment and dash style. ReadPen checks this flag before
        /// reading anything else.
        /// </summary>
        public void Write(Pen _value) {
            if (_value == null) {
                Write(0);
            } else {
                Write(1);
                Write(_value.Color.ToArgb());
                Write(_value.Width);
                Write((int)_value.StartCap);
                Write((int)_value.EndCap);
                Write((int)_value.Alignment);
                Write((int)_value.DashStyle);
            }
        }
        public void Write(SolidBrush _value) {
            if (_value == null) {
                Write(0);
            } else {
                Write(1);
                Write(_value.Color.ToArgb());
            }
        }
        /// <summary>
        /// Uses the same null flag as Pen, followed by the name, size, style and unit.
        /// </summary>
        public void Write(Font _value) {
            if (_value == null) {
                Write(0);
            } else {
                Write(1);
                Write(_value.Name);
                Write(_value.Size);
                Write((int)_value.Style);
                Write((int)_value.Unit);
            }
        }
        /// <summary>
        /// There is no separate null flag here: the int written first is the PNG byte count, and 0
        /// means null. For a non-null image, the PNG bytes go straight to BaseStream after that
        /// count.
        /// </summary>
        public void Write(Image _value) {
            if (_value == null) {
                Write(0);
            } else {
                MemoryStream _stream = new MemoryStream();
                _value.Save(_stream, ImageFormat.Png);
                Write((int)_stream.Length);
                _stream.WriteTo(BaseStream);
            }
        }
        public Point ReadPoint() {
            return new Point {
                X = ReadInt32(), Y = ReadInt32()
            };
        }
        public PointF ReadPointF() {
            return new PointF {
                X = ReadSingle(), Y = ReadSingle()
            };
        }
        public Size ReadSize() {
            return new Size {
                Width = this.ReadInt32(), Height = this.ReadInt32()
            };
        }
        public SizeF ReadSizeF() {
            return new SizeF {
                Width = this.ReadSingle(), Height = this.ReadSingle()
            };
        }
        public Rectangle ReadRectangle() {
            return new Rectangle {
                X = this.ReadInt32(), Y = this.ReadInt32(), Width = this.ReadInt32(), Height = this.ReadInt32()
            };
        }
        public RectangleF ReadRectangleF() {
            return new RectangleF {
                X = this.ReadSingle(), Y = this.ReadSingle(), Width = this.ReadSingle(), Height = this.ReadSingle()
            };
        }
        public glMargins ReadMargins() {
            // The initializer overwrites all four sides that the constructor set, in the same
            // order that Write(glMargins) stored them.
            return new glMargins(0) {
                Left = this.ReadInt32(), Top = this.ReadInt32(), Right = this.ReadInt32(), Bottom = this.ReadInt32()
            };
        }
        public Color ReadColor() {
            int _color = this.ReadInt32();
            if (_color != 0) {
                return Color.FromArgb(_color);
            }
            return Color.Empty;
        }
        public Pen ReadPen() {
            if (ReadInt32() == 0) {
                return null;
            }
            // The constructor argument is read first, then the initializer assignments run in
            // textual order. This matches the write order: color, width, caps, alignment, dash
            // style.
            return new Pen(Color.FromArgb(ReadInt32())) {
                Width = ReadSingle(), 
                StartCap = (System.Drawing.Drawing2D.LineCap)ReadInt32(), 
                EndCap = (System.Drawing.Drawing2D.LineCap)ReadInt32(), 
                Alignment = (System.Drawing.Drawing2D.PenAlignment)ReadInt32(), 
                DashStyle = (System.Drawing.Drawing2D.DashStyle)ReadInt32()
            };
        }
        public SolidBrush ReadSolidBrush() {
            if (ReadInt32() == 0) {
                return null;
            }
            return new SolidBrush(Color.FromArgb(ReadInt32()));
        }
        public Font ReadFont() {
            if (ReadInt32() == 0) {
                return null;
            }
            // Constructor arguments are evaluated left to right, so they consume name, size, style
            // and unit in the order Write(Font) stored them.
            return new Font(ReadString(), ReadSingle(), (FontStyle)ReadInt32(), (GraphicsUnit)ReadInt32());
        }
        public Image ReadImage() {
            int _length = ReadInt32();
            // A length of 0, or a negative length, yields null, which mirrors Write(Image) writing
            // 0 for null.
            if (_length <= 0) {
                return null;
            }
            // On seekable streams, an oversized length is rejected before any buffer is allocated.
            // For example, with 100 bytes left and a stored length of 500, this throws
            // EndOfStreamException. Streams that cannot seek skip this check.
            if (BaseStream.CanSeek && _length > BaseStream.Length - BaseStream.Position) {
                throw new EndOfStreamException();
            }
            MemoryStream _stream = new MemoryStream(_length);
            _stream.Write(Read(_length), 0, _length);
            // The position is rewound so that Bitmap decodes from the first PNG byte. The stream
            // is left undisposed because a GDI+ Bitmap built from a stream needs that stream for
            // as long as the Bitmap lives.
            _stream.Position = 0;
            return new Bitmap(_stream);
        }
    }
}
