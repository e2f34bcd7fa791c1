/*
 * Compresses and decompresses a single in-memory buffer with GZipStream; GZip calls it once per
 * packet of up to 8 MiB. Both methods report the result size through _outDataCount, which is 0 for
 * null input and for failures.
 */
using System;
using System.Security;
using System.IO;
using System.IO.Compression;

namespace telvenia.compression
{
    internal static class GZipInternal
    {
        internal static void CompressInternal(byte[] _inData, int _inDataCount, ref byte[] _outData, ref int _outDataCount) {
            _outDataCount = 0;

            // 验证输入参数.
            if(_inData == null) return;
            if(_inDataCount == 0) return;

            // 验证输出参数.
            if(_outData == null) return;

            // 缓存大小.
            if(_inDataCount > _inData.Length) _inDataCount = _inData.Length;

            // 压缩.
            MemoryStream ms = new MemoryStream();
            // leaveOpen is true so ms can still be read after the GZipStream is closed; closing it
            // writes the final gzip block and trailer.
            GZipStream compressedzipStream = new GZipStream(ms, CompressionMode.Compress, true);
            compressedzipStream.Write(_inData, 0, _inDataCount);
            // 关闭压缩流.
            compressedzipStream.Close();
            compressedzipStream.Dispose();
            compressedzipStream = null;

            _outDataCount = (int)ms.Length;
            byte[] data = ms.ToArray();
            ms.Dispose();
            ms = null;

            // When the gzip output is not smaller, _outData is left untouched and the count is set
            // to the input length; GZip takes that as the signal to store the raw bytes.
            if(_outDataCount < _inDataCount) {
                Array.Copy(data, 0, _outData, 0, _outDataCount);
            }
            else {
                _outDataCount = _inDataCount;
            }
            // 释放
            data = null;
        }

        /// <summary>
        /// Fills _outData until the gzip stream ends or the buffer is full; any output beyond
        /// _outData.Length is never read.
        /// </summary>
        internal static void DecompressInternal(byte[] _inData, int _inDataCount, ref byte[] _outData, ref int _outDataCount) {
            _outDataCount = 0;
            // 验证输入参数.
            if(_inData == null) return;
            // 验证输出参数.
            if(_outData == null) return;
            // 缓存大小.
            if(_inDataCount > _inData.Length) _inDataCount = _inData.Length;
            
            MemoryStream sourceStream = new MemoryStream(_inData, 0, _inDataCount, false);
            
            // 压缩流.
            GZipStream compressedzipStream = new GZipStream(sourceStream, CompressionMode.Decompress);
            // 解压缩.
            int blockSize = 16384;
            int decompressedCount = 0;
			int readCount = 1;
			while(readCount > 0) {
				try {
					// Reads at most 16384 bytes per call and never past the end of _outData.
					readCount = compressedzipStream.Read(_outData, decompressedCount, Math.Min(blockSize, _outData.Length - decompressedCount));
					decompressedCount += readCount;
					if(decompressedCount >= _outData.Length) break;
				}
				catch(Exception err) {
                    Console.WriteLine(err.Message);
					_outDataCount = 0;
					decompressedCount = 0;
					break;
				}
			}
			_outDataCount = decompressedCount;
            // 释放
			compressedzipStream.Close();
			compressedzipStream.Dispose();
			compressedzipStream = null;
			sourceStream.Dispose();
			sourceStream = null;
        }


    }
}
