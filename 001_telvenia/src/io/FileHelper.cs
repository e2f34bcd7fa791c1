/*
 * Static helpers for a file header format, for paths, files, folders, text encoding, icons and
 * file dialogs. One group writes and checks a 512-byte header: WriteFileVersion lays out a block
 * at the start of a stream and puts a magic value, a file code and a version at offset 128.
 * ReadFileVersion and OpenFileStream read these fields back and accept a file only when both the
 * magic value and the code match. The path helpers split strings by hand on backslash, dot and
 * colon, and do not use Path. The dialog methods share two static folders, one for open and save
 * dialogs and one for folder dialogs, so each call starts where the last accepted one ended.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Management;
using System.Diagnostics;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using telvenia.win32;

namespace telvenia.io {
    /// <summary>
    /// 文件帮助类
    /// </summary>
    public static class FileHelper {
        // 当前文件夹
        private static string m_currFolder = Application.StartupPath;
        // 选择的最后一个文件夹
        private static string m_selectFolder = null;

        /// <summary>
        /// Returns the folder shared by the open and save dialogs. It starts as the application's
        /// startup folder and becomes the folder of each file the user accepts in one of those
        /// dialogs.
        /// </summary>
        public static string CurrentPath { get { return m_currFolder; } }

        #region 文件版本相关

        /// <summary>
        /// 读文件指定格式的版本号
        /// </summary>
        /// <param name="_file">文件全路径</param>
        /// <param name="_applicationCode">应用程序代码，一般只对唯一程序起作用</param>
        /// <returns>返回版本号，>0表示正常读取；-1表示文件无效；-2表示文件不存在；-3表示文件无法读取；-4表示文件非指定格式</returns>
        public static int ReadFileVersion( string _file, int _applicationCode ) {
            // The codes are those of the stream overload, plus -2 for a missing file. Example: an
            // existing 300-byte file gets -3 from the length check there.
            if ( String.IsNullOrEmpty( _file ) )
                return -1;
            if ( !System.IO.File.Exists( _file ) )
                return -2;
            // This FileStream is not the System.IO.FileStream used further down. It is created
            // empty, opened and read, then closed and disposed before the value is returned, so no
            // handle outlives the call.
            FileStream fs = new FileStream();
            fs.Open( _file );
            int val = ReadFileVersion( fs, _applicationCode );
            fs.Close();
            fs.Dispose(); fs = null;
            return val;
        }

        /// <summary>
        /// 读文件指定格式的版本号
        /// </summary>
        /// <param name="_stream">文件流</param>
        /// <param name="_applicationCode">应用程序代码，一般只对唯一程序起作用</param>
        /// <returns>返回版本号，>0表示正常读取；-1表示文件无效；-3表示文件无法读取；-4表示文件非指定格式</returns>
        public static int ReadFileVersion( FileStream _stream, int _fileCode ) {
            if ( _stream == null ) return -1;
            // A stream under 512 bytes cannot hold the block that WriteFileVersion lays out, so it
            // is reported as unreadable (-3). A null stream gives -1.
            if ( _stream.Length < 512 ) return -3;
            // The caller's position is saved here and put back before returning, so a header check
            // does not move a stream that is being read.
            long pos = _stream.Position;
            // The header fields start at offset 128 and are read in this order: a magic int, then
            // the file code, then the version.
            _stream.Position = 128;
            int magic = _stream.ReadInt32();
            int fileCode = _stream.ReadInt32();
            int version = 0;
            // The version is read only when both the magic value and the caller's code match. A
            // file with the same magic value but a different code gives -4.
            if ( magic == 0x1A1B1A1B && fileCode == _fileCode ) {
                version = _stream.ReadInt32();
            } else {
                version = -4;
            }
            _stream.Position = pos;
            return version;
        }

        /// <summary>
        /// 按指定格式填写文件的版本号，并返回文件流对象
        /// </summary>
        /// <param name="_file">文件全路径</param>
        /// <param name="_applicationCode">应用程序代码，一般只对唯一程序起作用</param>
        /// <param name="_versionCode">版本号</param>
        /// <returns></returns>
        public static FileStream WriteFileVersion( string _file, int _applicationCode, int _versionCode ) {
            // Any existing file at the path is deleted first, so the header is always written into
            // a new, empty file.
            if ( String.IsNullOrEmpty( _file ) ) return null;
            if ( System.IO.File.Exists( _file ) ) {
                System.IO.File.Delete( _file );
            }
            FileStream fs = new FileStream();
            fs.Open( _file, true );
            // The position is moved to the end after the header is written, so the returned stream
            // is ready for body data after the header block. The caller owns the open stream and
            // must close it.
            WriteFileVersion( fs, _applicationCode, _versionCode );
            fs.SeekToEnd();
            return fs;
        }

        /// <summary>
        /// 创建指定格式的文件流，并返回文件流对象
        /// </summary>
        /// <param name="_file">文件全路径</param>
        /// <param name="_fileCode">文件代码，一般用于标示其它特殊的文件格式</param>
        /// <param name="_fileVersion">文件版本</param>
        /// <returns></returns>
        public static FileStream CreateFileStream( string _file, int _fileCode, int _fileVersion ) {
            // Does the same as the path overload of WriteFileVersion: it deletes any old file,
            // writes a fresh header with the given code and version, and returns the open stream
            // at its end.
            if ( String.IsNullOrEmpty( _file ) ) return null;
            if ( System.IO.File.Exists( _file ) ) {
                System.IO.File.Delete( _file );
            }
            FileStream fs = new FileStream();
            fs.Open( _file, true );
            WriteFileVersion( fs, _fileCode, _fileVersion );
            fs.SeekToEnd();
            return fs;
        }

        // 打开指定格式的文件流
        public static FileStream OpenFileStream( string _file, int _fileCode ) {
            // Returns null for an empty path or a missing file, without opening anything.
            if ( String.IsNullOrEmpty( _file ) ) return null;
            if ( !System.IO.File.Exists( _file ) ) return null;
            FileStream fs = new FileStream();
            fs.Open( _file, false );
            // Only a version above zero is accepted. The codes -1, -3 and -4, and a header written
            // with version 0 or less, all close the stream and give null.
            int ver = ReadFileVersion( fs, _fileCode );
            if ( !( ver > 0 ) ) {
                fs.Close();
                fs.Dispose();
                fs = null;
            }
            return fs;
        }

        /// <summary>
        /// 按指定格式写文件的版本号
        /// </summary>
        /// <param name="_stream">文件流</param>
        /// <param name="_applicationCode">应用程序代码，一般只对唯一程序起作用</param>
        /// <param name="_versionCode">文件版本</param>
        public static void WriteFileVersion( FileStream _stream, int _fileCode, int _fileVersion ) {
            // Does nothing for a null stream.
            if ( _stream == null ) return;
            long pos = _stream.Position;
            // A stream shorter than 512 bytes first gets WriteRandom(512) from position 0. This
            // keeps the header fields inside a block of the length ReadFileVersion demands. A
            // longer stream keeps its bytes, and only the header fields are overwritten.
            if ( _stream.Length < 512 ) {
                _stream.Position = 0;
                _stream.WriteRandom( 512 );
            }
            // The field order must match ReadFileVersion: magic value, code, version, each written
            // as an int starting at 128.
            _stream.Position = 128;
            _stream.Write( 0x1A1B1A1B );			// 魔法代码
            _stream.Write( _fileCode );				// 应用程序代码
            _stream.Write( _fileVersion );			// 文件版本
            // The caller's position is restored, so writing the header into a stream that already
            // holds data does not move where the caller writes next.
            _stream.Position = pos;
        }

        #endregion


        #region 文件和文件路径相关

        /// <summary>
        /// 从文件全路径获取文件名
        /// </summary>
        /// <param name="_file">文件全路径</param>
        public static string GetFileName( string _file ) {
            // Keeps the extension.
            return GetFileName( _file, true );
        }

        /// <summary>
        /// 从文件全路径获取文件名
        /// </summary>
        /// <param name="_file">文件全路径</param>
        /// <param name="_containsExt">文件名是否包含扩展名</param>
        public static string GetFileName( string _file, bool _containsExt ) {
            // Scans back from the end to the last backslash, the only character treated as a
            // separator. Example: C:\data\a.b.txt gives a.b.txt.
            if ( string.IsNullOrEmpty( _file ) ) return string.Empty;
            int idx = _file.Length;
            --idx;
            int cnt = 0;
            while ( idx >= 0 ) {
                char c = _file[idx];
                // A backslash as the last character gives an empty name. A string with no
                // backslash is kept whole.
                if ( c == '\\' ) {
                    if ( cnt > 0 ) {
                        _file = _file.Substring( idx + 1 );
                        break;
                    }
                    return string.Empty;
                }
                --idx;
                ++cnt;
            }
            // Without the extension, everything from the first dot on is dropped, not just the
            // last extension. So a.b.txt gives a, and .gitignore gives an empty string.
            if ( !_containsExt ) {
                string[] arr = _file.Split( new char[] { '.' } );
                _file = arr[0];
            }
            return _file;
        }

        /// <summary>
        /// 从文件全路径获取路径名
        /// </summary>
        /// <param name="_file">文件全路径</param>
        public static string GetFilePath( string _file ) {
            if ( string.IsNullOrEmpty( _file ) )
                return string.Empty;
            int idx = _file.LastIndexOf( '\\' );
            if ( !( idx > 0 ) )
                return string.Empty;
            return _file.Substring( 0, idx );
        }

        #endregion


        #region 其它相关文件操作

        /// <summary>
        /// 获取文件版本号
        /// </summary>
        /// <param name="_file">文件全路径</param>
        public static string GetFileVersion( string _file ) {
            // Gives an empty string for an empty path or a missing file. Otherwise it gives
            // FileVersion from the file's version resource, or an empty string when there is none.
            if ( string.IsNullOrEmpty( _file ) ) {
                return string.Empty;
            }
            if ( !System.IO.File.Exists( _file ) ) {
                return string.Empty;
            }
            return FileVersionInfo.GetVersionInfo( _file )?.FileVersion ?? "";
        }

        /// <summary>
        /// 获取指定文件大小
        /// </summary>
        /// <param name="file">文件全路径</param>
        public static long GetFileSize( string _file ) {
            // An empty path gives -1 but a missing file gives 0, so this value alone cannot tell a
            // missing file from an empty one.
            if ( string.IsNullOrEmpty( _file ) )
                return -1;
            if ( !System.IO.File.Exists( _file ) )
                return 0;
            return new System.IO.FileInfo( _file ).Length;
        }

        /// <summary>
        /// 获取文件大小描述，单位可能是B,K,M,G或T
        /// </summary>
        /// <param name="fileSize">文件大小</param>
        public static string GetFileSizeStr( long _value ) {
            // Zero and negative sizes both show as "0 B". Each unit step divides by 1024 and keeps
            // up to two decimals. Example: 1536 gives "1.5 K". The step after M is labelled G, and
            // anything of 1024 or more in that unit is shown in T.
            if ( !( _value > 0 ) ) return "0 B";
            if ( _value < 1024 ) return _value.ToString() + " B";
            // The size becomes a double so that fractions survive the divisions below.
            double num = _value;
            num /= 1024.0;
            if ( num < 1024 ) {
                return num.ToString( "0.##" ) + " K";
            } else {
                num /= 1024.0;
                if ( num < 1024 ) {
                    return num.ToString( "0.##" ) + " M";
                } else {
                    num /= 1024.0;
                    if ( num < 1024 ) {
                        return num.ToString( "0.##" ) + " G";
                    } else {
                        num /= 1024.0;
                        return num.ToString( "0.##" ) + " T";
                    }
                }
            }
        }

        /// <summary>
        /// 从文件全路径取扩展名，返回值包含'.'符号
        /// </summary>
        /// <param name="_file">文件全路径</param>
        public static string GetFileExt( string _file ) {
            // Includes the dot.
            return GetFileExt( _file, true );
        }

        /// <summary>
        /// 从文件全路径取扩展名
        /// </summary>
        /// <param name="_file">文件全路径</param>
        /// <param name="_containsDot">是否包含'.'符号</param>
        public static string GetFileExt( string _file, bool _containsDot ) {
            // Scans back from the end to the last dot. Example: a.tar.gz gives .gz, or gz without
            // the dot; cnt is 2 there, the number of characters after the dot.
            if ( string.IsNullOrEmpty( _file ) ) {
                return string.Empty;
            }
            int idx = _file.Length;
            --idx;
            int cnt = 0;
            while ( idx >= 0 ) {
                char c = _file[idx];
                // A dot as the last character gives an empty string, and so does a name with no
                // dot.
                if ( c == '.' ) {
                    if ( cnt > 0 ) {
                        if ( _containsDot ) {
                            // Substring(idx, cnt + 1) takes the dot plus the cnt characters after
                            // it. The other branch starts at idx + 1 and takes cnt characters,
                            // leaving the dot out.
                            return _file.Substring( idx, cnt + 1 );
                        } else {
                            return _file.Substring( idx + 1, cnt );
                        }
                    } else {
                        return string.Empty;
                    }
                }
                --idx;
                ++cnt;
            }
            return string.Empty;
        }

        // 取文件全路径中的根节点
        public static string GetRootPath( string _file ) {
            // Takes everything up to the first colon, plus one backslash if it comes right after.
            // C:\data\a.txt gives C:\, C:a.txt gives C:, and a string with no colon gives an empty
            // string.
            if ( string.IsNullOrEmpty( _file ) ) return string.Empty;
            int idx;
            int size = _file.Length;
            for ( idx = 0; idx < size; ++idx ) {
                char c = _file[idx];
                if ( c == ':' ) {
                    ++idx;
                    if ( idx < size && _file[idx] == '\\' ) ++idx;
                    return _file.Substring( 0, idx );
                }
            }
            return string.Empty;
        }

        // 取文件后续文件名，后续名称，中间插入数字来区分，比如：xxx_?.yy，
        // _extName:当生成文件名为有扩展名的文件名时，使用此扩展名替换原文件的扩展名
        public static string GetFileNextName( string _file ) {
            // Keeps the file's own extension.
            return GetFileNextName( _file, string.Empty );

        }

        /// <summary>
        /// Puts a counter after the base name and returns the first such path that does not exist
        /// yet. Example: for D:\out\report.txt it tries D:\out\report_1.txt, then report_2.txt, and
        /// so on.
        /// </summary>
        public static string GetFileNextName( string _file, string _extName ) {
            if ( string.IsNullOrEmpty( _file ) ) {
                return string.Empty;
            }
            // The new extension is given without a dot; the dot is added here.
            if ( !string.IsNullOrEmpty( _extName ) ) {
                _extName = "." + _extName;
            }
            string path = GetFilePath( _file );
            // The base name stops at the first dot, so a.b.txt gives a_1.txt, not a.b_1.txt.
            string name = GetFileName( _file, false );
            string ext = GetFileExt( _file );
            try {
                // Tries counters 1 to 65534. If all of them exist, or building or checking a name
                // throws, an empty string is returned.
                for ( int i = 1; i < 0xffff; ++i ) {
                    if ( string.IsNullOrEmpty( _extName ) ) {
                        _file = string.Format( "{0}\\{1}_{2}{3}", path, name, i, ext );
                    } else {
                        _file = string.Format( "{0}\\{1}_{2}{3}", path, name, i, _extName );
                    }
                    if ( !System.IO.File.Exists( _file ) ) {
                        return _file;
                    }
                }
                return string.Empty;
            } catch ( Exception ) {
                return string.Empty;
            }
        }

        // 判断字符串是否是个根路径
        public static bool IsRootPath( string _path ) {
            if ( string.IsNullOrEmpty( _path ) ) return false;
            int idx;
            int size = _path.Length;
            for ( idx = 0; idx < size; ++idx ) {
                char c = _path[idx];
                if ( c == ':' ) {
                    ++idx;
                    if ( idx < size && _path[idx] == '\\' ) ++idx;
                    return true;
                }
            }
            return false;
        }

        #endregion


        #region 读取文本文件相关

        // 从文件中读取文件编码页代码，可能的编码页代码为 UNICODE, UTF-8, 缺省的编码页代码
        public static int ReadFileEncodingPageCode( string _file ) {
            // Opens the file with FileMode.Open for reading, so a missing file raises an exception
            // to the caller. The stream is closed once the page code is read.
            System.IO.FileStream fs = new System.IO.FileStream( _file, System.IO.FileMode.Open, System.IO.FileAccess.Read );
            int val = ReadFileEncodingPageCode( fs );
            fs.Close();
            fs = null;
            return val;
        }

        public static System.Text.Encoding ReadFileEncoding( string _file ) {
            // A file shorter than three bytes gives page code 0, which goes to GetEncoding
            // unchanged here; OpenTextFile replaces 0 with the GB2312 page.
            int pageCode = ReadFileEncodingPageCode( _file );
            return System.Text.Encoding.GetEncoding( pageCode );
        }

        // 读取文件编码页代码
        public static int ReadFileEncodingPageCode( System.IO.Stream _stream ) {
            byte[] bs;
            // Streams under three bytes give 0, because the longest mark checked is three bytes
            // long. Only the first four bytes are read.
            int size = (int)_stream.Length;
            if ( size < 3 ) {
                return 0;
            }
            if ( size > 4 ) {
                size = 4;
            }
            bs = new byte[4];
            // Reads from the start and leaves the position at 0, not where it was, so a reader
            // built on the stream afterwards starts at the byte-order mark.
            _stream.Position = 0;
            _stream.Read( bs, 0, size );
            _stream.Position = 0;
            // FF FE is the UTF-16 little-endian byte-order mark and EF BB BF the UTF-8 one. Any
            // other start, including no mark at all, falls back to the GB2312 page.
            if ( bs[0] == 0xff && bs[1] == 0xfe ) {
                return (int)telvenia.util.CodePage.UNICODE;// unicode
            } else if ( bs[0] == 0xef && bs[1] == 0xbb && bs[2] == 0xbf ) {
                return (int)telvenia.util.CodePage.UTF8;// utf-8
            } else {
                return (int)telvenia.util.CodePage.GB2312;// default window encoding page code.
            }
        }

        #endregion


        #region 读文件，写文件

        // 读取文件全部数据
        public static byte[] ReadFile( string _file ) {
            // Reads the whole file into one array. Exceptions from opening the file reach the
            // caller.
            System.IO.FileStream fs = new System.IO.FileStream( _file, System.IO.FileMode.Open, System.IO.FileAccess.Read );
            byte[] val = ReadFile( fs, 0, 0 );
            fs.Close();
            fs = null;
            return val;
        }
        // 读取文件指定位置指定大小的数据
        // _position 要读取的位置，_readBytes 要读取的字节数，如果<1 表示读取到文件末尾
        public static byte[] ReadFile( string _file, int _position, int _readBytes ) {
            // The same rules as the stream overload apply, and exceptions from opening the file
            // reach the caller.
            System.IO.FileStream fs = new System.IO.FileStream( _file, System.IO.FileMode.Open, System.IO.FileAccess.Read );
            byte[] val = ReadFile( fs, _position, _readBytes );
            fs.Close();
            fs = null;
            return val;
        }

        // 读取流中指定位置指定大小的数据，读取后恢复流的位置
        public static byte[] ReadFile( System.IO.Stream _stream, int _position, int _readBytes ) {
            // Returns null for a null or unreadable stream, and when the start lies at or past the
            // end. A negative start is treated as 0.
            if ( _stream == null || !_stream.CanRead ) return null;
            int pos = _position;
            if ( pos < 0 ) pos = 0;
            if ( !( pos < _stream.Length ) ) return null;
            // size is the rest of the stream after the start, cut to _readBytes only when that
            // lies between 1 and the rest. Example: a 100-byte stream with start 10 gives 90 bytes
            // for _readBytes 0 or 200, and 20 bytes for _readBytes 20.
            int size = (int)_stream.Length - pos;
            if ( _readBytes >= 1 && _readBytes < size ) {
                size = _readBytes;
            }
            // The caller's position is saved and restored, so reading a slice does not disturb
            // sequential reading of the same stream.
            long oldPos = _stream.Position;
            byte[] bs = new byte[size];
            _stream.Position = pos;
            _stream.Read( bs, 0, size );
            _stream.Position = oldPos;
            return bs;
        }

        // 打开一个文件流
        /// <summary>
        /// 打开一个文件流
        /// </summary>
        /// <param name="_file">文件全路径</param>
        /// <param name="_mode">文件流模式 FileMode</param>
        /// <param name="_access">文件存取模式 FileAccess</param>
        /// <param name="_share">文件共享方式 FileShare</param>
        /// <returns>文件流对象 FileSteam</returns>
        public static System.IO.FileStream OpenFile( string _file, System.IO.FileMode _mode, System.IO.FileAccess _access, System.IO.FileShare _share ) {
            // Returns null for an empty path and for any exception, including one from the
            // FileStream constructor.
            if ( string.IsNullOrEmpty( _file ) ) return null;
            try {
                // The folder of the full path is created when missing, so a file in a new folder
                // can be opened with a creating FileMode in one call.
                string path = System.IO.Path.GetDirectoryName( System.IO.Path.GetFullPath( _file ) );
                if ( !System.IO.Directory.Exists( path ) ) {
                    System.IO.Directory.CreateDirectory( path );
                    if ( !System.IO.Directory.Exists( path ) ) {
                        return null;
                    }
                }
                // The stream is opened with the access asked for.
                return new System.IO.FileStream( _file, _mode, _access, _share );
            } catch ( Exception ) {
                return null;
            }
        }

        // 打开文本文件，使用适当的编码格式
        public static System.IO.StreamReader OpenTextFile( string _file ) {
            if ( string.IsNullOrEmpty( _file ) ) return null;
            if ( !System.IO.File.Exists( _file ) ) return null;
            System.IO.Stream stream;
            try {
                // FileShare.ReadWrite lets the file be read while another process keeps it open
                // for writing.
                stream = new System.IO.FileStream( _file, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite );
            } catch ( Exception ) {
                return null;
            }
            // The encoding comes from the byte-order mark, and the stream is left at position 0
            // for the reader.
            int pageCode = ReadFileEncodingPageCode( stream );
            // Page code 0 comes from files under three bytes; they are read with the GB2312 page.
            if ( pageCode == 0 ) pageCode = (int)telvenia.util.CodePage.GB2312;
            System.Text.Encoding encoding = System.Text.Encoding.GetEncoding( pageCode );
            // The returned reader wraps the stream. The caller closes the reader, which also
            // closes the file.
            System.IO.StreamReader sread = new System.IO.StreamReader( stream, encoding );
            encoding = null;
            return sread;
        }

        // 读取全部文本文件
        public static string ReadTextFile( string _file ) {
            // A file that cannot be opened gives an empty string, the same as an empty file.
            System.IO.StreamReader sread = OpenTextFile( _file );
            if ( sread == null ) return string.Empty;
            string all = sread.ReadToEnd();
            sread.Close();
            sread = null;
            return all;
        }

        #endregion


        #region 删除文件，文件夹

        // 删除_pattern匹配的文件，支持通配符 DeleteFiles( _file, "*.exe" )
        // _path: 为要删除文件的文件夹，可以是绝对路径，也可是相对路径，或是只是通配符表达式比如: *\*.* 表示当前路径下所有的文件
        public static bool DeleteFiles( string _path, string _pattern, System.IO.SearchOption _option ) {
            if ( string.IsNullOrEmpty( _path ) ) return false;
            // An empty pattern or "*.*" deletes every file in the folder, and with AllDirectories
            // in its subfolders too; the folders themselves are kept.
            if ( string.IsNullOrEmpty( _pattern ) || _pattern == "*.*" ) {
                return DeleteAllFileCore( _path, _option );
            }
            string[] files = GetFiles( _path, _pattern, _option );
            files = System.IO.Directory.GetFiles( _path, _pattern, _option );
            // Stops at the first file that cannot be deleted and returns false; files already
            // deleted stay deleted. No matching files also gives false, while the empty-pattern
            // branch gives true for a folder with no files.
            bool b = false;
            foreach ( var f in files ) {
                b = DeleteFileCore( f );
                if ( !b ) break;
            }
            return b;
        }

        /// <summary>
        /// Deletes each file found with the given search option. An exception from listing or
        /// deleting, such as a missing folder, stops the loop and gives false.
        /// </summary>
        private static bool DeleteAllFileCore( string _path, System.IO.SearchOption _option ) {
            try {
                foreach ( var f in System.IO.Directory.GetFiles( _path, "*", _option ) ) {
                    System.IO.File.Delete( f );
                }
                return true;
            } catch ( Exception ) {
                return false;
            }
        }

        /// <summary>
        /// Works only on the direct subfolders of _path, deleting each with all its contents. With
        /// _deleteEmptyFolder true, only subfolders with no files and no subfolders are deleted.
        /// The loop stops at the first failed delete. The result is false when nothing was deleted,
        /// and listing errors reach the caller.
        /// </summary>
        public static bool DeleteFolders( string _path, bool _deleteEmptyFolder ) {
            if ( string.IsNullOrEmpty( _path ) ) return false;
            string[] ds = System.IO.Directory.GetDirectories( _path, "*.*", System.IO.SearchOption.TopDirectoryOnly );
            bool b = false;
            foreach ( var d in ds ) {
                if ( !_deleteEmptyFolder || IsEmptyFolder( d ) ) {
                    b = DeleteFolderCore( d, true );
                    if ( !b ) break;
                }
            }
            return b;
        }

        /// <summary>
        /// Any exception from File.Delete becomes false.
        /// </summary>
        private static bool DeleteFileCore( string _file ) {
            try {
                System.IO.File.Delete( _file );
                return true;
            } catch ( Exception ) {
                return false;
            }
        }

        /// <summary>
        /// With _recursive true the folder is deleted with everything in it. Any exception becomes
        /// false.
        /// </summary>
        private static bool DeleteFolderCore( string _folder, bool _recursive ) {
            try {
                System.IO.Directory.Delete( _folder, _recursive );
                return true;
            } catch ( Exception ) {
                return false;
            }
        }

        // 创建文件夹，已存在时直接返回 true
        public static bool CreateFolder( string _folder ) {
            // Directory.CreateDirectory also creates missing parent folders. Any exception, such
            // as from an invalid path or denied access, gives false.
            if ( string.IsNullOrEmpty( _folder ) ) return false;
            try {
                if ( System.IO.Directory.Exists( _folder ) ) {
                    return true;
                }
                System.IO.Directory.CreateDirectory( _folder );
                return true;
            } catch ( Exception ) {
                return false;
            }
        }

        #endregion


        #region 其它文件夹，文件操作

        // 取指定文件夹下的所有文件，并以数组形式返回
        // _folder 支持完全的文件名，文件夹名，通配符
        // 比如: _file="Result\\*.txt" 表示返回当前目录下 Result 文件夹下的所有文件
        public static string[] GetFiles( string _folder ) {
            // Lists only the files directly in the folder; *.* skips the suffix filter, so every
            // name is kept.
            List<string> list = new List<string>();
            GetAllFileInternal( _folder, "*.*", System.IO.SearchOption.TopDirectoryOnly, list );
            return list.ToArray();
        }

        /// <summary>
        /// An empty pattern means all files. Other patterns are lists of suffixes, not real
        /// wildcards; see GetAllFileInternal.
        /// </summary>
        public static string[] GetFiles( string _folder, string _pattern, System.IO.SearchOption _option ) {
            List<string> list = new List<string>();
            if ( string.IsNullOrEmpty( _pattern ) ) _pattern = "*.*";
            GetAllFileInternal( _folder, _pattern, _option, list );
            return list.ToArray();
        }

        // 取指定文件夹下的所有文件
        // _rootFolder 指定要搜索的文件夹，_pattern 匹配模式，如果=""或=null则包含所有文件
        internal static void GetAllFileInternal( string _rootFolder, string _pattern, System.IO.SearchOption _option, List<string> _items ) {
            // Exceptions are swallowed in each folder, so a missing or unreadable folder adds
            // nothing while its sibling folders are still searched. The caller never sees an
            // error.
            try {
                // 取出符合条件的当前文件夹下的文件
                string[] fs = System.IO.Directory.GetFiles( _rootFolder, "*.*", System.IO.SearchOption.TopDirectoryOnly );
                if ( fs != null && fs.Length >= 1 ) {
                    if ( string.IsNullOrEmpty( _pattern ) || _pattern == "*.*" ) {
                        _items.AddRange( fs );
                    } else {
                        // Stars are removed and the rest is split on ';' or '|'. Example:
                        // *.txt;*.log becomes .txt and .log, and each file whose name ends with
                        // either, ignoring case, is added. A file matching two suffixes, such as
                        // .gz and .tar.gz, is added twice.
                        _pattern = _pattern.Replace( "*", "" );
                        string[] suffixes = _pattern.Split( new char[] { ';', '|' }, StringSplitOptions.RemoveEmptyEntries );
                        foreach ( var suffix in suffixes ) {
                            var matches = fs.Where( _file => _file.EndsWith( suffix, StringComparison.CurrentCultureIgnoreCase ) );
                            _items.AddRange( matches );
                            matches = null;
                        }
                    }
                }
                if ( _option == System.IO.SearchOption.TopDirectoryOnly ) {
                    return;
                }
                // 取出下级文件夹里的文件
                fs = System.IO.Directory.GetDirectories( _rootFolder );
                foreach ( var f in fs ) {
                    // The stripped pattern is passed down; removing stars again gives the same
                    // suffixes in each subfolder.
                    GetAllFileInternal( f, _pattern, _option, _items );
                }
            } catch ( Exception ) { }
        }

        // 取指定路径下的所有文件夹
        // _folder 支持完全的文件名，文件夹名和通配符
        public static string[] GetFolders( string _folder ) {
            List<string> list = new List<string>();
            GetAllFolderInternal( _folder, "*.*", System.IO.SearchOption.TopDirectoryOnly, list );
            return list.ToArray();
        }

        /// <summary>
        /// An empty pattern means all folders.
        /// </summary>
        public static string[] GetFolders( string _folder, string _pattern, System.IO.SearchOption _option ) {
            List<string> list = new List<string>();
            if ( string.IsNullOrEmpty( _pattern ) ) _pattern = "*.*";
            GetAllFolderInternal( _folder, _pattern, _option, list );
            return list.ToArray();
        }

        // 取指定文件夹的所有子文件夹
        // _folder 指定要搜索的文件，_pattern 匹配模式，如果=""或=null则包含所有文件夹
        internal static void GetAllFolderInternal( string _rootFolder, string _pattern, System.IO.SearchOption _option, List<string> _items ) {
            try {
                // Here the pattern goes to Directory.GetDirectories as a real wildcard. Errors are
                // swallowed per folder, as in GetAllFileInternal.
                string[] fs = System.IO.Directory.GetDirectories( _rootFolder, _pattern );
                if ( fs != null && fs.Length >= 1 ) {
                    _items.AddRange( fs );
                }
                if ( _option == System.IO.SearchOption.TopDirectoryOnly ) {
                    return;
                }
                // The search goes into every subfolder, matching or not, so a matching folder is
                // found even under a parent that does not match. Each folder's matches come before
                // those found below it.
                fs = System.IO.Directory.GetDirectories( _rootFolder, "*.*" );
                foreach ( var f in fs ) {
                    GetAllFolderInternal( f, _pattern, _option, _items );
                }
            } catch ( Exception ) { }
        }

        #endregion


        #region 杂项

        // 文件夹是否为空，即：没有文件，也没有子文件夹
        public static bool IsEmptyFolder( string _path ) {
            // A folder counts as empty only when both the file listing and the subfolder listing
            // are empty.
            string[] fs = System.IO.Directory.GetFiles( _path, "*.*", System.IO.SearchOption.TopDirectoryOnly );
            // A missing folder makes Directory.GetFiles throw, so the caller gets an exception
            // instead of a result.
            if ( fs != null && fs.Length != 0 ) {
                return false;
            }
            fs = System.IO.Directory.GetDirectories( _path, "*.*", System.IO.SearchOption.TopDirectoryOnly );
            if ( fs == null || fs.Length == 0 ) {
                return true;
            }
            return false;
        }

        // 获取文件的缺省图标
        public static System.Drawing.Icon GetFileDefaultIcon( string _file ) {
            // Returns null for an empty path or a missing file.
            if ( string.IsNullOrEmpty( _file ) ) return null;
            if ( !System.IO.File.Exists( _file ) ) return null;
            // A ';' is added so the lookup matches whole list entries: .exe; is found but .ex; is
            // not. The match is case-sensitive, so .EXE takes the associated-icon branch. A file
            // with no extension becomes ";", which is found and goes to Win32Api.GetFileIcon.
            string ext = GetFileExt( _file ) + ";";
            System.Drawing.Icon icon;
            string exts = ".exe;.dll;.lib;";
            if ( exts.IndexOf( ext ) >= 0 ) {
                icon = Win32Api.GetFileIcon( _file, 0, 0 );
            } else {
                // Icon.ExtractAssociatedIcon gives the icon the shell associates with the file.
                icon = System.Drawing.Icon.ExtractAssociatedIcon( _file );
            }
            return icon;
        }

        // 获取文件的图标
        public static System.Drawing.Icon GetFileIcon( string _file ) {
            // Passes index 0 and kind 0.
            return Win32Api.GetFileIcon( _file, 0, 0 );
        }
        // 获取文件的图标
        public static System.Drawing.Icon GetFileIcon( string _file, int _iconIndex ) {
            return Win32Api.GetFileIcon( _file, _iconIndex, 0 );
        }
        // 获取文件的图标
        public static System.Drawing.Icon GetFileIcon( string _file, int _iconIndex, int _iconKind ) {
            return Win32Api.GetFileIcon( _file, _iconIndex, _iconKind );
        }

        // 读取图片文件，图片文件可能由于其它流程正在操作，导致无法读取
        public static System.Drawing.Image LoadImage( string _file ) {
            if ( string.IsNullOrEmpty( _file ) ) return null;
            if ( !System.IO.File.Exists( _file ) ) return null;
            try {
                // The whole file is read into memory first, so the file is not held open while the
                // image is in use. The MemoryStream is not disposed, because Image.FromStream
                // needs its stream for the life of the image.
                byte[] bs = System.IO.File.ReadAllBytes( _file );
                // Files under 16 bytes give null, and so does any read or decode error.
                if ( bs.Length < 16 ) {
                    return null;
                }
                System.IO.MemoryStream ms = new System.IO.MemoryStream( bs );
                return System.Drawing.Image.FromStream( ms );
            } catch ( Exception ) {
                return null;
            }
        }

        #endregion


        #region 常用文件对话框

        // 弹出文件保存对话框
        [Obsolete( "Method is deprecated, plaease use the not belrimex.io.FileHelper.ShowSaveFileDialog(string _filter,string _initFolder,string _initFile)" )]
        public static string ShowSaveFileDialog( string _filter ) {
            System.Windows.Forms.SaveFileDialog sd;
            string file = null;
            sd = new System.Windows.Forms.SaveFileDialog();
            // Starts in the shared folder. On OK it remembers the folder of the chosen file for
            // later open and save dialogs.
            sd.InitialDirectory = m_currFolder;
            // With OverwritePrompt off, the user is not warned about an existing file, so the
            // caller must handle one.
            sd.OverwritePrompt = false;
            if ( string.IsNullOrEmpty( _filter ) ) {
                sd.Filter = "所有文件(*.*)|*.*";
            } else {
                sd.Filter = _filter;
            }
            // AddExtension adds the filter's extension when the typed name has none. Cancel gives
            // null.
            sd.AddExtension = true;
            if ( sd.ShowDialog() == System.Windows.Forms.DialogResult.OK ) {
                file = sd.FileName;
                m_currFolder = GetFilePath( file );
            }
            sd.Dispose();
            sd = null;
            return file;
        }

        /// <summary>
        /// 创建文件保存文件对话框，并弹出
        /// </summary>
        /// <param name="_filter"></param>
        /// <param name="_initFolder"></param>
        /// <param name="_initFile"></param>
        /// <returns></returns>
        public static string ShowSaveFileDialog( string _filter, string _initFolder, string _initFile ) {
            System.Windows.Forms.SaveFileDialog sd;
            string file = null;
            sd = new System.Windows.Forms.SaveFileDialog();
            sd.OverwritePrompt = false;
            // An empty _initFolder falls back to the shared folder. The chosen folder is
            // remembered either way.
            if ( string.IsNullOrEmpty( _initFolder ) ) {
                sd.InitialDirectory = m_currFolder;
            } else {
                sd.InitialDirectory = _initFolder;
            }
            if ( !string.IsNullOrEmpty( _initFile ) ) {
                sd.FileName = _initFile;
            }
            if ( string.IsNullOrEmpty( _filter ) ) {
                sd.Filter = "所有文件(*.*)|*.*";
            } else {
                sd.Filter = _filter;
            }
            sd.AddExtension = true;
            if ( sd.ShowDialog() == System.Windows.Forms.DialogResult.OK ) {
                file = sd.FileName;
                m_currFolder = GetFilePath( file );
            }
            sd.Dispose();
            sd = null;
            return file;
        }

        // 弹出文件打开对话框
        [Obsolete( "Method is deprecated, plaease use the not belrimex.io.FileHelper.ShowOpenFileDialog(string _filter,string _initfolder,string _defaultfile)" )]
        public static string ShowOpenFileDialog( string _filter ) {
            System.Windows.Forms.OpenFileDialog od;
            string file = null;
            od = new System.Windows.Forms.OpenFileDialog();
            // On OK the shared folder becomes that of the opened file.
            od.InitialDirectory = m_currFolder;
            if ( string.IsNullOrEmpty( _filter ) ) {
                od.Filter = "所有文件(*.*)|*.*";
            } else {
                od.Filter = _filter;
            }
            // CheckFileExists makes the dialog accept only existing files.
            od.CheckFileExists = true;
            od.Multiselect = false;
            if ( od.ShowDialog() == System.Windows.Forms.DialogResult.OK ) {
                file = od.FileName;
                m_currFolder = GetFilePath( file );
            }
            od.Dispose();
            od = null;
            return file;
        }

        // 弹出文件打开对话框
        public static string ShowOpenFileDialog( string _filter, string _initFolder, string _defaultFile ) {
            System.Windows.Forms.OpenFileDialog od;
            string file = null;
            od = new System.Windows.Forms.OpenFileDialog();
            if ( string.IsNullOrEmpty( _initFolder ) ) {
                // An empty _initFolder falls back to the shared folder, and _defaultFile is preset
                // only when given.
                od.InitialDirectory = m_currFolder;
            } else {
                od.InitialDirectory = _initFolder;
            }
            if ( !string.IsNullOrEmpty( _defaultFile ) ) {
                od.FileName = _defaultFile;
            }
            if ( string.IsNullOrEmpty( _filter ) ) {
                od.Filter = "所有文件(*.*)|*.*";
            } else {
                od.Filter = _filter;
            }
            od.CheckFileExists = true;
            od.Multiselect = false;
            if ( od.ShowDialog() == System.Windows.Forms.DialogResult.OK ) {
                file = od.FileName;
                m_currFolder = GetFilePath( file );
            }
            od.Dispose();
            od = null;
            return file;
        }

        // 弹出文件打开对话框
        public static string[] ShowOpenFileDialog( string _filter, string _initFolder, string _defaultFile, bool _multiSelect ) {
            System.Windows.Forms.OpenFileDialog od;
            string[] file = null;
            od = new System.Windows.Forms.OpenFileDialog();
            if ( string.IsNullOrEmpty( _initFolder ) ) {
                // Same start rules as the single-file overload, with multi-selection set by the
                // caller.
                od.InitialDirectory = m_currFolder;
            } else {
                od.InitialDirectory = _initFolder;
            }
            if ( !string.IsNullOrEmpty( _defaultFile ) ) {
                od.FileName = _defaultFile;
            }
            if ( string.IsNullOrEmpty( _filter ) ) {
                od.Filter = "所有文件(*.*)|*.*";
            } else {
                od.Filter = _filter;
            }
            od.CheckFileExists = true;
            od.Multiselect = _multiSelect;
            if ( od.ShowDialog() == System.Windows.Forms.DialogResult.OK ) {
                file = od.FileNames;
                // On OK the shared folder becomes that of the first selected file. Cancel gives
                // null, not an empty array.
                m_currFolder = GetFilePath( file[0] );
            }
            od.Dispose();
            od = null;
            return file;
        }

        // 弹出文件夹选择对话框
        [Obsolete( "Method is deprecated, plaease use the not belrimex.io.FileHelper.ShowFolderDialog(string _description,bool _allowNewFolder,string _selectedFolder )" )]
        public static string ShowFolderDialog() {
            System.Windows.Forms.FolderBrowserDialog fd;
            string folder = null;
            fd = new System.Windows.Forms.FolderBrowserDialog();
            // Starts at the last folder chosen in a folder dialog, which is null until the first
            // OK. This value is kept apart from the file dialogs' folder.
            fd.SelectedPath = m_selectFolder;
            if ( fd.ShowDialog() == System.Windows.Forms.DialogResult.OK ) {
                folder = fd.SelectedPath;
                m_selectFolder = folder;
            }
            fd.Dispose();
            fd = null;
            return folder;
        }

        // 弹出文件夹选择对话框
        public static string ShowFolderDialog( string _description, bool _allowNewFolder, string _selectedFolder ) {
            System.Windows.Forms.FolderBrowserDialog fd;
            string folder = null;
            fd = new System.Windows.Forms.FolderBrowserDialog();
            fd.Description = _description;
            // The start folder is used only when it exists. The remembered folder is not read
            // here, but it is still updated on OK for the older overload.
            if ( !string.IsNullOrEmpty( _selectedFolder ) ) {
                if ( System.IO.Directory.Exists( _selectedFolder ) ) {
                    fd.SelectedPath = _selectedFolder;
                }
            }
            fd.ShowNewFolderButton = _allowNewFolder;
            if ( fd.ShowDialog() == System.Windows.Forms.DialogResult.OK ) {
                folder = fd.SelectedPath;
                m_selectFolder = folder;
            }
            fd.Dispose();
            fd = null;
            return folder;
        }

        #endregion


        // 获取驱动器的路径
        public static string GetDriver( System.IO.DriveType _type ) {
            // Returns the root of the first logical drive with the given type, in the order
            // GetLogicalDrives lists them; null when none matches.
            string[] drives = System.IO.Directory.GetLogicalDrives();
            System.IO.DriveInfo drive;
            foreach ( var d in drives ) {
                drive = new System.IO.DriveInfo( d );
                if ( drive.DriveType == _type ) {
                    return d;
                }
            }
            return null;
        }

        // 取应用程序的工作文件夹路径
        public static string GetWorkPath() {
            // With an empty application name, the fallback folder is My Documents itself.
            return GetWorkPath( false, "" );
        }
        // 取应用程序的工作文件夹路径
        public static string GetWorkPath( bool _useMyDocuments, string _applicationName ) {
            // Starts at the application's folder and goes up one level when that folder is named
            // bin, ignoring case: D:\App\bin gives D:\App.
            string path = Application.StartupPath;
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo( path );
            if ( string.Compare( di.Name, "bin", true ) == 0 ) {
                path = di.Parent.FullName;
            }
            di = null;
            // If the current user has no Full Control of that folder, a folder named after the
            // application under My Documents is used instead and is created when missing.
            if ( IsFullControl( path ) ) {
                return path;
            }
            // 取我的文档文件夹
            path = Environment.GetFolderPath( Environment.SpecialFolder.Personal );
            // Example: with application name App, the fallback is the App folder inside My
            // Documents. An empty name leaves a trailing backslash.
            path = path + "\\" + _applicationName;
            if ( !System.IO.Directory.Exists( path ) ) {
                // Exceptions from CreateDirectory, such as for denied access, reach the caller.
                System.IO.Directory.CreateDirectory( path );
            }
            return path;
        }

        // 文件夹是否有可写权限
        public static bool IsFullControl( string _path ) {
            // GetAccessControl throws for a missing folder or an ACL that cannot be read, and the
            // exception reaches the caller.
            DirectoryInfo di = new DirectoryInfo( _path );
            DirectorySecurity ds = di.GetAccessControl( AccessControlSections.Access );
            // Both explicit and inherited rules are read, in their order in the list, and only those
            // for the current user or one of the user's groups count. A deny rule that takes away
            // any Full Control bit gives false; an allow rule with every Full Control bit gives true.
            WindowsIdentity user = WindowsIdentity.GetCurrent();
            // Rules are requested as SecurityIdentifier so they compare directly with the user's
            // SID and with the SIDs in user.Groups.
            AuthorizationRuleCollection rules = ds.GetAccessRules( true, true, typeof( SecurityIdentifier ) );
            foreach ( FileSystemAccessRule rule in rules ) {
                if ( !rule.IdentityReference.Equals( user.User ) && !user.Groups.Contains( rule.IdentityReference ) ) {
                    continue;
                }
                // The first deciding rule wins, so a deny rule listed after a full-control allow
                // rule is never reached. A rule that does neither, such as an allow for reading
                // only, is skipped.
                if ( rule.AccessControlType == AccessControlType.Deny ) {
                    if ( ( rule.FileSystemRights & FileSystemRights.FullControl ) != 0 ) {
                        return false;
                    }
                } else if ( ( rule.FileSystemRights & FileSystemRights.FullControl ) == FileSystemRights.FullControl ) {
                    return true;
                }
            }
            // With no deciding rule for the user the result is false, and GetWorkPath then falls
            // back to My Documents.
            return false;
        }

        // 清除 IE 临时缓存文件
        public static void ClearIECache() {
            // The command is typed into a hidden cmd.exe through its redirected input rather than
            // started as a process of its own. The argument is passed as written.
            string cmd = @"RunDll32.exe InetCpl.cpl,ClearMyTracksByProcess 8";
            Process p = new Process();
            //设置启动信息
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.UseShellExecute = false;//执行命令前要写这 一行
            p.StartInfo.RedirectStandardInput = true; //重定向输入，我们写一个命令后，cmd自己要读取 
            // Output and error are redirected but never read.
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            // The method returns right after writing exit. It neither waits for cmd.exe nor
            // disposes the Process.
            p.StartInfo.CreateNoWindow = true;
            //启动并执行命令
            p.Start();
            //获取CMD对我们输入并执行命令的写 ，是在cmd启动后我们能获得的写
            p.StandardInput.WriteLine( cmd );
            //执行完成退出dos
            p.StandardInput.WriteLine( "exit" );
        }
    }
}
