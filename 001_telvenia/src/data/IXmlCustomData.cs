/*
 * Keeps a string-keyed store of typed values (numbers, dates, byte arrays, System.Drawing objects,
 * IPAddress and IPEndPoint) and saves it either as XML or as a binary file whose value texts pass
 * through EncipherV2. Loading turns each entry's text and type name into a typed object through
 * ReadValueCore and the Put…Core parsers. Saving turns each object back into a type name and text
 * through GetValueCore and the Get…Core formatters, so both sides must agree on every text format.
 * m_file and m_fileExt record the path and format of the last load or save, and Save reuses them.
 * Typed getters return a default when a key is absent or holds another type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Windows.Forms;
using telvenia.io;
using telvenia.security;


namespace telvenia.data
{
	/// <summary>
	/// 自用的数据处理器类。
	/// </summary>
	public class IXmlCustomData
	{
		/// <summary>
		/// Entries keyed by name. Add keeps the first value stored for a key, so neither a later
		/// Add nor a duplicate key in a loaded file replaces it. Dispose sets this field to null.
		/// </summary>
		private Dictionary<string, object> m_items;
        /// <summary>
        /// Path of the last load or save, which Save and SaveFile write back to. It stays null
        /// until a load or save is given a non-empty path.
        /// </summary>
        private string m_file;
        /// <summary>
        /// Format that Save uses: 0 for XML and 1 for the binary file. Each load or save with a
        /// non-empty path sets it, so a store loaded from XML and then written with SaveFile will
        /// save as binary on the next Save.
        /// </summary>
        private int m_fileExt;

		/// <summary>
		/// 构造函数。
		/// </summary>
		public IXmlCustomData() : this( string.Empty, true )
		{
		}

		/// <summary>
		/// Loads _file immediately, as XML when _useXml is true and as the binary file otherwise. A
		/// path to a missing file leaves the store empty but records the path, so a later Save
		/// creates the file.
		/// </summary>
		public IXmlCustomData( string _file, bool _useXml )
		{
			m_items = new Dictionary<string, object>();
            if (_useXml)
            {
                LoadXml(_file);
                // The format is also set here because, for an empty path, the loader returns
                // before it sets the format.
                m_fileExt = 0;
            }
            else
            {
                LoadFile(_file);
                m_fileExt = 1;
            }
		}

		/// <summary>
		/// Clears and releases the dictionary. Every other member reads m_items, so the object must
		/// not be used after this call.
		/// </summary>
		public void Dispose()
		{
			if( m_items != null )
			{
				m_items.Clear();
				m_items = null; 
			}
		}

		/// <summary>
		/// Empties the store but keeps m_file and m_fileExt, so a following Save writes an empty
		/// store in the last format.
		/// </summary>
		public void RemoveAll()
		{
			m_items.Clear();
		}

		/// <summary>
		/// A null or empty key, or a key already present, is ignored without error. An existing
		/// value is never overwritten.
		/// </summary>
		public void Add( string _key, object _value )
		{
			if( string.IsNullOrEmpty( _key ) )
			{
			}
			else if( m_items.ContainsKey( _key ) == false )
			{
				m_items.Add( _key, _value );
			}
		}

		public bool ContainsKey( string _key )
		{
			// Null and empty keys report false here instead of reaching the dictionary, which
			// throws on a null key.
			if( string.IsNullOrEmpty( _key ) )
			{
				return false;
			}

			return m_items.ContainsKey( _key );
		}

		/// <summary>
		/// Read-only. An absent key gives null, the same as GetValue.
		/// </summary>
		public object this[ string _key ]
		{
			get
			{
				if( ContainsKey( _key ) )
				{
					return m_items[ _key ];
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Common lookup used by every typed getter. It returns null for a null, empty or absent
		/// key.
		/// </summary>
		public object GetValue( string _key )
		{
			if( string.IsNullOrEmpty( _key ) )
			{
				return null;
			}
			else if( m_items.ContainsKey( _key ) )
			{
				return m_items[ _key ];
			}
			else
			{
				return null;
			}
		}
        #region get/set
        //get/set类型读取------------------------------
        public string GetString( string _key )
		{
			// Works for any stored type: an int 42 gives "42". A missing key gives an empty
			// string, never null.
			object obj = GetValue( _key );
            return obj?.ToString() ?? "";
            }

		/// <summary>
		/// This getter and every typed getter below match the exact stored type with is and do no
		/// conversion. For example, a value loaded as System.Int32 and read through GetInt64 gives
		/// 0, because a boxed int is not a long. A missing key and a type mismatch both give the
		/// default.
		/// </summary>
		public bool GetBoolean( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is bool )
			{
				return (bool)obj;
			}
			else
			{
				return false;
			}
		}

		public byte GetByte( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is byte )
			{
				return (byte)obj;
			}
			else
			{
				return 0;
			}
		}

		public short GetInt16( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is short )
			{
				return (short)obj;
			}
			else
			{
				return 0;
			}
		}

		public ushort GetUInt16( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is ushort )
			{
				return (ushort)obj;
			}
			else
			{
				return 0;
			}
		}

		public int GetInt32( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is Int32 )
			{
				return (Int32)obj;
			}
			else
			{
				return 0;
			}
		}

		public uint GetUInt32( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is UInt32 )
			{
				return (UInt32)obj;
			}
			else
			{
				return 0;
			}
		}

		public long GetInt64( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is Int64 )
			{
				return (Int64)obj;
			}
			else
			{
				return 0;
			}
		}

		public ulong GetUInt64( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is ulong )
			{
				return (ulong)obj;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// DateTime.MinValue is returned for a missing entry or one that is not a date.
		/// </summary>
		public DateTime GetDateTime( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is DateTime )
			{
				return (DateTime)obj;
			}
			else
			{
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Returns the stored array itself, so changing its contents changes what the next save
		/// writes.
		/// </summary>
		public byte[] GetBytes( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is byte[] )
			{
				return (byte[])obj;
			}
			else
			{
				return null;
			}
		}

		public float GetSingle( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is float )
			{
				return (float)obj;
			}
			else
			{
				return 0;
			}
		}

		public double GetDouble( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is double )
			{
				return (double)obj;
			}
			else
			{
				return 0;
			}
		}

		public decimal GetDecimal( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is decimal )
			{
				return (decimal)obj;
			}
			else
			{
				return decimal.Zero;
			}
		}

		public System.Drawing.Point GetPoint( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is System.Drawing.Point )
			{
				return (System.Drawing.Point)obj;
			}
			else
			{
				return Point.Empty;
			}
		}

		public System.Drawing.PointF GetPointF( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is System.Drawing.PointF )
			{
				return (System.Drawing.PointF)obj;
			}
			else
			{
				return PointF.Empty;
			}
		}

		public System.Drawing.Size GetSize( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is Size )
			{
				return (Size)obj;
			}
			else
			{
				return Size.Empty;
			}
		}

		public System.Drawing.SizeF GetSizeF( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is SizeF )
			{
				return (SizeF)obj;
			}
			else
			{
				return SizeF.Empty;
			}
		}

		public System.Drawing.Rectangle GetRect( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is Rectangle )
			{
				return (Rectangle)obj;
			}
			else
			{
				return Rectangle.Empty;
			}
		}

		public System.Drawing.RectangleF GetRectF( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is RectangleF )
			{
				return (RectangleF)obj;
			}
			else
			{
				return RectangleF.Empty;
			}
		}

		public System.Drawing.Color GetColor( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is Color )
			{
				return (Color)obj;
			}
			else
			{
				return Color.Empty;
			}
		}

		/// <summary>
		/// Returns the stored Pen instance, so the caller and the store share the same object.
		/// </summary>
		public System.Drawing.Pen GetPen( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is Pen )
			{
				return (Pen)obj;
			}
			else
			{
				return null;
			}
		}

		public System.Drawing.Font GetFont( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is Font )
			{
				return (Font)obj;
			}
			else
			{
				return null;
			}
		}
        
		public System.Drawing.SolidBrush GetSolidBrush( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is SolidBrush )
			{
				return (SolidBrush)obj;
			}
			else
			{
				return null;
			}
		}
        
		public IPAddress GetIP( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is IPAddress )
			{
				return (IPAddress)obj;
			}
			else
			{
				return null;
			}
		}

		public IPEndPoint GetIPEnd( string _key )
		{
			object obj = GetValue( _key );
			if( obj != null && obj is IPEndPoint )
			{
				return (IPEndPoint)obj;
			}
			else
			{
				return null;
			}
		}
        #endregion

        //读取XML文件
        protected void LoadXml( string _file )
		{
			// Replaces the current entries with those read from _file. See LoadXmlCore for the
			// empty-path and missing-file cases.
			LoadXmlCore( _file, this );
		}

		/// <summary>
		/// An empty path returns before anything changes. Otherwise the entries are cleared and the
		/// path and XML format are recorded before the existence check, so a missing file gives an
		/// empty store bound to that path.
		/// </summary>
		private void LoadXmlCore( string _file, object _target )
		{
			if( string.IsNullOrEmpty( _file ) )
			{
				return;
			}

			m_items.Clear();
			m_file = _file;
            m_fileExt = 0;
			if( System.IO.File.Exists( _file ) == false )
			{
				return;
			}

			// Each item of the loaded document becomes one entry. ReadXmlNode parses its key, text
			// and type attribute.
			IXmlData data = new IXmlData();
			data.Load( m_file );
			for( int i = 0; i < data.Items.Count; i ++ )
			{
				ReadXmlNode( data.Items[ i ] );
			}
			data.Dispose();
			data = null;
		}

		private void ReadXmlNode( IXmlNode _node )
		{
			// A node without a type attribute gets an empty type name, and ReadValueCore then
			// stores its text as a plain string.
			string type = _node.Attributes["type"]?.Text ?? "";

			ReadValueCore( _node.Key, _node.Text, type );
		}

		/// <summary>
		/// Used by both the XML loader and the binary loader. _typeName is compared with
		/// Type.FullName, the same string GetValueCore writes; for example, "System.Int32" selects
		/// PutInt32Core. Any name not listed here, including "System.String" and any type saved
		/// through the ToString fallback, keeps its text as a string. Such a value reads back as a
		/// string, and its typed getter returns the default.
		/// </summary>
		private void ReadValueCore( string _key, string _value, string _typeName )
		{
			if( _typeName == typeof( DateTime ).FullName )
			{
				PutDateCore( _key, _value );
			}
			else if( _typeName == typeof( byte ).FullName )
			{
				PutByteCore( _key, _value );
			}
			else if( _typeName == typeof( bool ).FullName )
			{
				PutBooleanCore( _key, _value );
			}
			else if( _typeName == typeof( byte[] ).FullName )
			{
				PutBytesCore( _key, _value );
			}
			else if( _typeName == typeof( short ).FullName )
			{
				PutInt16Core( _key, _value );
			}
			else if( _typeName == typeof( ushort ).FullName )
			{
				PutUInt16Core( _key, _value );
			}
			else if( _typeName == typeof( int ).FullName )
			{
				PutInt32Core( _key, _value );
			}
			else if( _typeName == typeof( uint ).FullName )
			{
				PutUInt32Core( _key, _value );
			}
			else if( _typeName == typeof( long ).FullName )
			{
				PutInt64Core( _key, _value );
			}
			else if( _typeName == typeof( ulong ).FullName )
			{
				PutUInt64Core( _key, _value );
			}
			else if( _typeName == typeof( float ).FullName )
			{
				PutSingleCore( _key, _value );
			}
			else if( _typeName == typeof( double ).FullName )
			{
				PutDoubleCore( _key, _value );
			}
			else if( _typeName == typeof( decimal ).FullName )
			{
				PutDecimalCore( _key, _value );
			}
			else if( _typeName == typeof( Point ).FullName )
			{
				PutPointCore( _key, _value );
			}
			else if( _typeName == typeof( PointF ).FullName )
			{
				PutPointFCore( _key, _value );
			}
			else if( _typeName == typeof( Size ).FullName )
			{
				PutSizeCore( _key, _value );
			}
			else if( _typeName == typeof( SizeF ).FullName )
			{
				PutSizeFCore( _key, _value );
			}
			else if( _typeName == typeof( Rectangle ).FullName )
			{
				PutRectCore( _key, _value );
			}
			else if( _typeName == typeof( RectangleF ).FullName )
			{
				PutRectFCore( _key, _value );
			}
			else if( _typeName == typeof( Font ).FullName )
			{
				PutFontCore( _key, _value );
			}
			else if( _typeName == typeof( Color ).FullName )
			{
				PutColorCore( _key, _value );
			}
			else if( _typeName == typeof( SolidBrush ).FullName )
			{
				PutSolidBrushCore( _key, _value );
			}
			else if( _typeName == typeof( Pen ).FullName )
			{
				PutPenCore( _key, _value );
			}
			else if( _typeName == typeof( IPAddress ).FullName )
			{
				PutIPCore( _key, _value );
			}
			else if( _typeName == typeof( IPEndPoint ).FullName )
			{
				PutIPEndCore( _key, _value );
			}
			else
			{
				//默认加入字符串类型
				Add( _key, _value );
			}
		}

		/// <summary>
		/// Every Put…Core parser swallows parse exceptions, so a bad value leaves its key absent.
		/// This one reads, with the current culture, the yyyy-MM-dd HH:mm:ss text that GetDateCore
		/// writes.
		/// </summary>
		private void PutDateCore( string _key, string _value )
		{
			try
			{
				Add( _key, Convert.ToDateTime( _value ) );
			}
			catch
			{
			}
		}

		/// <summary>
		/// Convert.ToBoolean accepts only True or False, in any letter case, which matches
		/// bool.ToString. The text "1" fails, and the key stays absent.
		/// </summary>
		private void PutBooleanCore( string _key, string _value )
		{
			try
			{
				Add( _key, Convert.ToBoolean( _value ) );
			}
			catch
			{
			}
		}

		/// <summary>
		/// Out-of-range text is dropped. For example, "300" typed System.Byte overflows
		/// Convert.ToByte, so GetByte later returns 0.
		/// </summary>
		private void PutByteCore( string _key, string _value )
		{
			try
			{
				Add( _key, Convert.ToByte( _value ) );
			}
			catch
			{
			}
		}

		/// <summary>
		/// Reads the text that GetByteArrayCore writes through util.Bits.GetHexString, converting
		/// it back with util.Bits.GetHex.
		/// </summary>
		private void PutBytesCore( string _key, string _value )
		{
			try
			{
				Add( _key, util.Bits.GetHex( _value ) );
			}
			catch
			{
			}
		}

		private void PutInt16Core( string _key, string _value )
		{
			try
			{
				Add( _key, Convert.ToInt16( _value ) );
			}
			catch
			{
			}
		}

		private void PutUInt16Core( string _key, string _value )
		{
			try
			{
				Add( _key, Convert.ToUInt16( _value ) );
			}
			catch
			{
			}
		}

		private void PutInt32Core( string _key, string _value )
		{
			try
			{
				Add( _key, Convert.ToInt32( _value ) );
			}
			catch
			{
			}
		}

		private void PutUInt32Core( string _key, string _value )
		{
			try
			{
				Add( _key, Convert.ToUInt32( _value ) );
			}
			catch
			{
			}
		}

		private void PutInt64Core( string _key, string _value )
		{
			try
			{
				Add( _key, Convert.ToInt64( _value ) );
			}
			catch
			{
			}
		}

		private void PutUInt64Core( string _key, string _value )
		{
			try
			{
				Add( _key, Convert.ToUInt64( _value ) );
			}
			catch
			{
			}
		}

		private void PutSingleCore( string _key, string _value )
		{
			try
			{
				Add( _key, Convert.ToSingle( _value ) );
			}
			catch
			{
			}
		}

		private void PutDoubleCore( string _key, string _value )
		{
			try
			{
				Add( _key, Convert.ToDouble( _value ) );
			}
			catch
			{
			}
		}

		private void PutDecimalCore( string _key, string _value )
		{
			try
			{
				Add( _key, Convert.ToDecimal( _value ) );
			}
			catch
			{
			}
		}

		private void PutDateTimeCore( string _key, string _value )
		{
			try
			{
				Add( _key, Convert.ToDateTime( _value ) );
			}
			catch
			{
			}
		}

		/// <summary>
		/// Accepts "#" followed by hex digits, as GetColorCore writes, or a decimal ARGB int. Hex
		/// text is parsed as a 32-bit two's-complement value: "#ff0000ff" gives -16776961, which
		/// Color.FromArgb splits into alpha 255, red 0, green 0 and blue 255.
		/// </summary>
		private void PutColorCore( string _key, string _value )
		{
			try
			{
				Int32 argb;
				if( _value.StartsWith( "#" ) )
				{
					argb = Convert.ToInt32( _value.Substring( 1 ), 16 );
				}
				else
				{
					argb = Convert.ToInt32( _value );
				}

				Add( _key, Color.FromArgb( argb ) );
			}
			catch
			{
			}
		}

		/// <summary>
		/// Uses the same color text as PutColorCore and creates a new brush on each load.
		/// </summary>
		private void PutSolidBrushCore( string _key, string _value )
		{
			try
			{
				Int32 argb;
				if( _value.StartsWith( "#" ) )
				{
					argb = Convert.ToInt32( _value.Substring( 1 ), 16 );
				}
				else
				{
					argb = Convert.ToInt32( _value );
				}

				Add( _key, new SolidBrush( Color.FromArgb( argb ) ) );
			}
			catch
			{
			}
		}

		private void PutPenCore( string _key, string _value )
		{
			try
			{
				// Exactly two comma-separated parts are needed, "#aarrggbb,width". The width uses
				// a decimal point in any culture, so it never adds a part.
				string[] parts = _value.Split( new char[] { ',' } );
				if( parts == null || parts.Length != 2 )
				{
					return;
				}

				Color color;
				float width;

				Int32 argb;
				if( parts[ 0 ].StartsWith( "#" ) )
				{
					parts[ 0 ] = parts[ 0 ].Substring( 1 );
					argb = Convert.ToInt32( parts[ 0 ], 16 );
				}
				else
				{
					argb = Convert.ToInt32( parts[ 0 ] );
				}
				color = Color.FromArgb( argb );

				// Width text such as "1.5" is read with the invariant culture, matching
				// GetPenCore.
				width = Convert.ToSingle( parts[ 1 ], CultureInfo.InvariantCulture );

				Add( _key, new Pen( new SolidBrush( color ), width ) );
			}
			catch
			{
			}
		}

		/// <summary>
		/// Expects name,size,style,unit, as GetFontCore writes, for example "Arial,9.75,1,3". Style
		/// and unit are cast to FontStyle and GraphicsUnit. Parts after the fourth are ignored, and
		/// fewer than four parts add nothing.
		/// </summary>
		private void PutFontCore( string _key, string _value )
		{
			try
			{
				string[] parts = _value.Split( new char[] { ',' } );
				if( parts == null || parts.Length < 4 )
				{
					return;
				}

				string name;
				float size;
				int style;
				int unit;

				name = parts[ 0 ];
				// Only the size is read with the invariant culture. Style and unit are plain
				// integers.
				size = Convert.ToSingle( parts[ 1 ], CultureInfo.InvariantCulture );
				style = Convert.ToInt32( parts[ 2 ] );
				unit = Convert.ToInt32( parts[ 3 ] );

				Add( _key, new Font( name, size, (FontStyle)style, (GraphicsUnit)unit ) );
			}
			catch
			{
			}
		}

		/// <summary>
		/// Reads integer "x,y". Parts after the second are ignored, and fewer than two parts add
		/// nothing.
		/// </summary>
		private void PutPointCore( string _key, string _value )
		{
			try
			{
				string[] parts = _value.Split( new char[] { ',' } );
				if( parts == null || parts.Length < 2 )
				{
					return;
				}

				int x;
				int y;

				x = Convert.ToInt32( parts[ 0 ] );
				y = Convert.ToInt32( parts[ 1 ] );

				Add( _key, new Point( x, y ) );
			}
			catch
			{
			}
		}

		/// <summary>
		/// Both coordinates are read with the invariant culture, matching GetPointFCore; for
		/// example, "1.5,-2" gives the point (1.5, -2).
		/// </summary>
		private void PutPointFCore( string _key, string _value )
		{
			try
			{
				string[] parts = _value.Split( new char[] { ',' } );
				if( parts == null || parts.Length < 2 )
				{
					return;
				}

				float x;
				float y;

				x = Convert.ToSingle( parts[ 0 ], CultureInfo.InvariantCulture );
				y = Convert.ToSingle( parts[ 1 ], CultureInfo.InvariantCulture );

				Add( _key, new PointF( x, y ) );
			}
			catch
			{
			}
		}

		private void PutSizeFCore( string _key, string _value )
		{
			try
			{
				string[] parts = _value.Split( new char[] { ',' } );
				if( parts == null || parts.Length < 2 )
				{
					return;
				}

				float width;
				float height;

				width = Convert.ToSingle( parts[ 0 ], CultureInfo.InvariantCulture );
				height = Convert.ToSingle( parts[ 1 ], CultureInfo.InvariantCulture );

				Add( _key, new SizeF( width, height ) );
			}
			catch
			{
			}
		}

		private void PutSizeCore( string _key, string _value )
		{
			try
			{
				string[] parts = _value.Split( new char[] { ',' } );
				if( parts == null || parts.Length < 2 )
				{
					return;
				}

				int width;
				int height;

				width = Convert.ToInt32( parts[ 0 ] );
				height = Convert.ToInt32( parts[ 1 ] );

				Add( _key, new Size( width, height ) );
			}
			catch
			{
			}
		}

		/// <summary>
		/// Reads integer "x,y,width,height" in the order GetRectCore writes it. Fewer than four
		/// parts add nothing.
		/// </summary>
		private void PutRectCore( string _key, string _value )
		{
			try
			{
				string[] parts = _value.Split( new char[] { ',' } );
				if( parts == null || parts.Length < 4 )
				{
					return;
				}

				int x;
				int y;
				int width;
				int height;

				x = Convert.ToInt32( parts[ 0 ] );
				y = Convert.ToInt32( parts[ 1 ] );
				width = Convert.ToInt32( parts[ 2 ] );
				height = Convert.ToInt32( parts[ 3 ] );

				Add( _key, new Rectangle( x, y, width, height ) );
			}
			catch
			{
			}
		}

		private void PutRectFCore( string _key, string _value )
		{
			try
			{
				string[] parts = _value.Split( new char[] { ',' } );
				if( parts == null || parts.Length < 4 )
				{
					return;
				}

				float x;
				float y;
				float width;
				float height;

				x = Convert.ToSingle( parts[ 0 ], CultureInfo.InvariantCulture );
				y = Convert.ToSingle( parts[ 1 ], CultureInfo.InvariantCulture );
				width = Convert.ToSingle( parts[ 2 ], CultureInfo.InvariantCulture );
				height = Convert.ToSingle( parts[ 3 ], CultureInfo.InvariantCulture );

				Add( _key, new RectangleF( x, y, width, height ) );
			}
			catch
			{
			}
		}

		/// <summary>
		/// IPAddress.Parse reads the text GetIPCore writes. Unparsable text leaves the key absent.
		/// </summary>
		private void PutIPCore( string _key, string _value )
		{
			try
			{
				Add( _key, IPAddress.Parse( _value ) );
			}
			catch
			{
			}
		}

		private void PutIPEndCore( string _key, string _value )
		{
			try
			{
				// Splits text of the form address:port. The first part is parsed as the address
				// and the second as the port, and any further parts are ignored.
				string[] parts = _value.Split( new char[] { ':' } );
				if( parts == null || parts.Length < 2 )
				{
					return;
				}

				IPAddress address = IPAddress.Parse( parts[ 0 ] );
				int port = Convert.ToInt32( parts[ 1 ] );

				Add( _key, new IPEndPoint( address, port ) );
			}
			catch
			{
			}
		}


		/// <summary>
		/// 保存文件。
		/// </summary>
		public void Save()
		{
			// Writes to the path and format of the last load or save. If neither has been given a
			// non-empty path yet, m_file is null and the chosen writer returns without writing.
			if( m_fileExt == 0 )
			{
				SaveXmlCore( m_file );
			}
			else
			{
				SaveFileCore( m_file );
			}
		}

		/// <summary>
		/// 保存XML文件。
		/// </summary>
		public void SaveXml( string _file )
		{
			// Writes to _file and makes that file, in XML format, the target of later Save calls.
			SaveXmlCore( _file );
		}

		/// <summary>
		/// Any existing file is deleted first. Then one child node per entry is added under a root
		/// whose text is "Data".
		/// </summary>
		private void SaveXmlCore( string _file )
		{
			if (string.IsNullOrEmpty(_file))
			{
				return;
			}

			m_file = _file;
            m_fileExt = 0;
			if (System.IO.File.Exists(_file))
			{
				System.IO.File.Delete(_file);
			}

			IXmlData data = new IXmlData();
			data.Text = "Data";
			foreach( KeyValuePair<string, object> item in m_items )
			{
				WriteXml( item.Key, item.Value, data );
			}
			data.SaveToFile( m_file );
			data.Dispose();
			data = null;
		}

		private void WriteXml( string _key, object _value, IXmlNode _node )
		{
			// Each entry becomes a child node that carries the key, the formatted value as its
			// text, and a type attribute holding the full type name that ReadXmlNode reads back.
			IXmlVal val = GetValueCore( _value );

			IXmlNode nd = _node.Items.Add( _key, val.Value );
			nd.AddAttrib( "type", val.ValueType );
		}

		/// <summary>
		/// Maps a value to its full type name and text form. Types with their own format are tested
		/// first; any other type, such as int or string, uses GetType().FullName and ToString,
		/// which the scalar parsers in ReadValueCore read back. A null value gives a default
		/// IXmlVal.
		/// </summary>
		private IXmlVal GetValueCore( object _value )
		{
			if( _value == null )
			{
				return new IXmlVal();
			}

			Type valueType;
			string value;

			if( _value is DateTime )
			{
				valueType = typeof( DateTime );
				value = GetDateCore( _value );
			}
			else if( _value is Point )
			{
				valueType = typeof( Point );
				value = GetPointCore( _value );
			}
			else if( _value is PointF )
			{
				valueType = typeof( PointF );
				value = GetPointFCore( _value );
			}
			else if( _value is Size )
			{
				valueType = typeof( Size );
				value = GetSizeCore( _value );
			}
			else if( _value is SizeF )
			{
				valueType = typeof( SizeF );
				value = GetSizeFCore( _value );
			}
			else if( _value is Rectangle )
			{
				valueType = typeof( Rectangle );
				value = GetRectCore( _value );
			}
			else if( _value is RectangleF )
			{
				valueType = typeof( RectangleF );
				value = GetRectFCore( _value );
			}
			else if( _value is Font )
			{
				valueType = typeof( Font );
				value = GetFontCore( _value );
			}
			else if( _value is Color )
			{
				valueType = typeof( Color );
				value = GetColorCore( _value );
			}
			else if( _value is Pen )
			{
				valueType = typeof( Pen );
				value = GetPenCore( _value );
			}
			else if( _value is SolidBrush )
			{
				valueType = typeof( SolidBrush );
				value = GetSolidBrushCore( _value );
			}
			else if( _value is IPAddress )
			{
				valueType = typeof( IPAddress );
				value = GetIPCore( _value );
			}
			else if( _value is IPEndPoint )
			{
				valueType = typeof( IPEndPoint );
				value = GetIPEndCore( _value );
			}
			else if( _value is byte[] )
			{
				valueType = typeof( byte[] );
				value = GetByteArrayCore( _value );
			}
			else
			{
				valueType = _value.GetType();
				value = _value.ToString();
			}
			return new IXmlVal() { ValueType = valueType.FullName, Value = value };
		}


		/// <summary>
		/// Keeps whole seconds only: 12:30:45.678 is saved as 12:30:45, so the milliseconds are
		/// lost on reload.
		/// </summary>
		private string GetDateCore( object _obj )
		{
			return ((DateTime)_obj).ToString( "yyyy-MM-dd HH:mm:ss" );
		}
        
		private string GetByteArrayCore( object _obj )
		{
			// Produces the text form of the array that PutBytesCore reads back.
			return util.Bits.GetHexString( (byte[])_obj );
		}

		private string GetPointCore( object _obj )
		{
			Point point = (Point)_obj;
			// The float forms below are formatted with the invariant culture, so a decimal comma
			// never clashes with the comma between the fields.
			return String.Format( "{0},{1}", point.X, point.Y );
		}

		private string GetPointFCore( object _obj )
		{
			PointF point = (PointF)_obj;
			return String.Format( CultureInfo.InvariantCulture, "{0},{1}", point.X, point.Y );
		}

		private string GetSizeCore( object _obj )
		{
			Size size = (Size)_obj;
			return String.Format( "{0},{1}", size.Width, size.Height );
		}

		private string GetSizeFCore( object _obj )
		{
			SizeF size = (SizeF)_obj;
			return String.Format( CultureInfo.InvariantCulture, "{0},{1}", size.Width, size.Height );
		}

		private string GetRectCore( object _obj )
		{
			Rectangle rect = (Rectangle)_obj;
			return String.Format( "{0},{1},{2},{3}", rect.X, rect.Y,
				rect.Width, rect.Height );
		}

		private string GetRectFCore( object _obj )
		{
			RectangleF rect = (RectangleF)_obj;
			return String.Format( CultureInfo.InvariantCulture, "{0},{1},{2},{3}", rect.X, rect.Y,
				rect.Width, rect.Height );
		}

		private string GetColorCore( object _obj )
		{
			Color color = (Color)_obj;
			// x8 prints the ARGB int as eight hex digits, using two's complement for negative
			// values, so colors with alpha above 127 also round-trip through PutColorCore.
			return "#" + color.ToArgb().ToString( "x8" );
		}

		private string GetPenCore( object _obj )
		{
			Pen pen = (Pen)_obj;
			// Only the color and width are kept, so other pen settings are not saved. The "#.##"
			// format rounds the width to two decimals: 1.256 is written as "1.26".
			return "#" + pen.Color.ToArgb().ToString( "x8" )
				+ "," + pen.Width.ToString( "#.##", CultureInfo.InvariantCulture );
		}

		private string GetSolidBrushCore( object _obj )
		{
			SolidBrush brush = (SolidBrush)_obj;
			return "#" + brush.Color.ToArgb().ToString( "x8" );
		}

		private string GetFontCore( object _obj )
		{
			Font font = (Font)_obj;
			// Style and unit are written as their integer values, and the size is written with the
			// invariant culture.
			return String.Format( CultureInfo.InvariantCulture, "{0},{1},{2},{3}", font.Name, font.Size,
				(int)font.Style, (int)font.Unit );
		}

		private string GetIPCore( object _obj )
		{
			IPAddress address = (IPAddress)_obj;
			return address.ToString();
		}

		private string GetIPEndCore( object _obj )
		{
			IPEndPoint endPoint = (IPEndPoint)_obj;
			// IPEndPoint.ToString gives address:port, the form that PutIPEndCore splits on ':'.
			return endPoint.ToString();
		}


		/// <summary>
		/// Binary counterpart of LoadXml. It reads into this instance through LoadFileCore.
		/// </summary>
		protected void LoadFile( string _file )
		{
			LoadFileCore( _file, this );
		}
		
		/// <summary>
		/// Unlike LoadXmlCore, this method does not clear m_items. Existing entries stay, and
		/// because Add keeps the first value, they win over keys of the same name in the file. A
		/// missing file still records the path and the binary format.
		/// </summary>
		protected void LoadFileCore( string _file, object _target )
		{
			if( _target == null || string.IsNullOrEmpty( _file ) )
			{
				return;
			}

			m_file = _file;
            m_fileExt = 1;

			// Reads back what SaveFileCore writes; a missing file or one of another code adds
			// nothing.
			FileStream stream = new FileStream();
			// Entries are read only when the file opens and its header carries
			// FileCode.OPTIONSTREAM with version 1, as SaveFileCore writes.
			if( stream.Open( _file, false ) && stream.ReadFileVersion( FileCode.OPTIONSTREAM ) == 1 )
			{
				// The entry count sits at offset 512, the same position where SaveFileCore writes
				// it.
				stream.Position = 512;
				int count = stream.ReadInt32();
				for( int i = 0; i < count; i ++ )
				{
					string key = stream.ReadString();
					string type = stream.ReadString();
					// Each entry holds the key, the type name and then the value string. The value
					// string passes through util.Bits.GetHex and EncipherV2.Decrypt before it is
					// parsed like an XML node's text.
					ReadValueCore( key, EncipherV2.Decrypt( util.Bits.GetHex( stream.ReadString() ) ), type );
				}
			}
			stream.Close();
			stream.Dispose();
			stream = null;
		}

		/// <summary>
		/// 保存文件。
		/// </summary>
		public void SaveFile()
		{
			// Always writes binary to m_file. With no path recorded yet, it writes nothing.
			SaveFileCore( m_file );
		}

		/// <summary>
		/// Deletes any existing file, writes the version header, then writes the entry count at
		/// offset 512, followed by each entry. It also makes the binary format the target of later
		/// Save calls.
		/// </summary>
		private void SaveFileCore( string _file )
		{
			if (string.IsNullOrEmpty(_file))
			{
				return;
			}

			m_file = _file;
            m_fileExt = 1;
			if (System.IO.File.Exists(_file))
			{
				System.IO.File.Delete(_file);
			}

			FileStream stream = new FileStream();
			stream.Open( _file, true );
			stream.WriteFileVersion( FileCode.OPTIONSTREAM, 1 );
			stream.Position = 512;
			stream.Write( m_items.Count );
			foreach( KeyValuePair<string, object> item in m_items )
			{
				WriteStream( item.Key, item.Value, stream );
			}
			stream.Close();
			stream.Dispose();
			stream = null;
		}

		private void WriteStream( string _key, object _value, FileStream _stream )
		{
			// Formats the value as for XML, then encrypts only the value text with
			// EncipherV2.EncryptStr; the key and type name are written unchanged. The write order
			// of key, type and value must match the reads in LoadFileCore.
			IXmlVal val = GetValueCore( _value );

			val.Value = EncipherV2.EncryptStr( val.Value, 4, 8, true );

			_stream.Write( _key );
			_stream.Write( val.ValueType );
			_stream.Write( val.Value );
		}
	}
}
