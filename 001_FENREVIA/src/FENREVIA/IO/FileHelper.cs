/*
 * Provides static file helpers in two groups: strings stored encrypted with Windows DPAPI at
 * machine scope and wrapped in Base64 and UTF-16, and whole files compressed or decompressed with
 * GZip. Failures come back as false or null instead of exceptions, except the protection step of
 * SafeWriteStringToBin, which runs before its try block. Each decompression reader reads the whole
 * file into a byte array, wraps it in a MemoryStream, and copies a GZipStream over it into a
 * second MemoryStream. DecompressBytesFileToStringArray builds on DecompressBytesFileToByteArray,
 * the only method that picks the Android content reader from the global device setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using Microsoft.Xna.Framework;

using FENREVIA.Device;

namespace FENREVIA.IO
{
    public static class FileHelper
    {
        #region Safe File IO

        /// <summary>
        /// Reverses SafeWriteStringToBin. The file bytes are read as UTF-16 text, that text is
        /// Base64-decoded, DPAPI-unprotected with no extra entropy, and the result is read as
        /// UTF-16 again. Returns false for a missing file or for any failure along that chain, such
        /// as text that is not Base64 or data protected on another machine.
        /// </summary>
        public static bool SafeReadBinFileToString(string pathFilename, out string data)
        {
            // Assigned first so the out parameter is set on every return path, including the
            // failures.
            data = "";

            if (!File.Exists(pathFilename)) return false;

            try
            {
                var enc = File.ReadAllBytes(pathFilename);
                data = Encoding.Unicode.GetString(ProtectedData.Unprotect(Convert.FromBase64String(Encoding.Unicode.GetString(enc)), null, DataProtectionScope.LocalMachine));
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// LocalMachine scope lets any account on the same machine unprotect the data, but no other
        /// machine can. Only the file write is inside the try, so an exception from the encoding or
        /// protection step reaches the caller instead of becoming false. File.WriteAllBytes
        /// replaces any existing file.
        /// </summary>
        public static bool SafeWriteStringToBin(string pathFilename, string data)
        {
            string base64Encrypted = Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(data), null, DataProtectionScope.LocalMachine));
            byte[] unicodeEncoded = Encoding.Unicode.GetBytes(base64Encrypted);

            try
            {
                File.WriteAllBytes(pathFilename, unicodeEncoded);
            }
            catch
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Compressed Files

        /// <summary>
        /// Reads sourceFile whole, GZip-compresses it in memory at Optimal level and writes the
        /// result to targetCompressedBytesFile, which File.Create overwrites if present. Returns
        /// false on any exception.
        /// </summary>
        public static bool SaveFileToCompressedBytesFile(string sourceFile, string targetCompressedBytesFile)
        {
            try
            {
                FileStream f = File.OpenRead(sourceFile);
                Byte[] b = new Byte[f.Length];
                f.Read(b, 0, b.Length);
                f.Close();
                f.Dispose();
                f = null;


                MemoryStream mStm = new MemoryStream();
                GZipStream gZip = new GZipStream(mStm, CompressionLevel.Optimal);

                gZip.Write(b, 0, b.Length);
                // The GZipStream must be closed before mStm is read, because closing flushes the
                // final compressed block and the GZip footer. Closing it also closes mStm, but
                // MemoryStream.ToArray still works on a closed stream.
                gZip.Close();
                gZip.Dispose();
                gZip = null;

                Byte[] target = mStm.ToArray();
                mStm.Close();
                mStm.Dispose();
                mStm = null;

                using (Stream s2 = File.Create(targetCompressedBytesFile))
                {
                    s2.Write(target, 0, target.Length);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the decompressed contents of a GZip file, or null if reading or decompressing
        /// fails. On Android the path is opened through TitleContainer, so it names packaged title
        /// content; on other platforms it is an ordinary file path.
        /// </summary>
        public static byte[] DecompressBytesFileToByteArray(string compressedBytesFile)
        {
            byte[] data = null;
            byte[] temp = null;

            if (ZGLOBAL._DeviceSetting.devicePlatform == DevicePlatform.Android)   // "Android"
            {
                try
                {
                    using (Stream s2 = TitleContainer.OpenStream(compressedBytesFile))
                    {
                        temp = new Byte[s2.Length];
                        s2.Read(temp, 0, (int)s2.Length);
                    }
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                try
                {
                    FileStream f = File.OpenRead(compressedBytesFile);
                    temp = new Byte[f.Length];
                    f.Read(temp, 0, temp.Length);
                    f.Close();
                    f.Dispose();
                    f = null;
                }
                catch
                {
                    return null;
                }
            }

            try
            {
                // The output goes into a growable MemoryStream because the uncompressed size is
                // not known in advance.
                MemoryStream mStm = new MemoryStream(temp);
                MemoryStream mStm2 = new MemoryStream();

                using (GZipStream gZip = new GZipStream(mStm, CompressionMode.Decompress))
                {
                    gZip.CopyTo(mStm2);
                }

                data = mStm2.ToArray();
                mStm.Close();
                mStm.Dispose();
                mStm = null;
                mStm2.Close();
                mStm2.Dispose();
                mStm2 = null;
            }
            catch
            {
                return null;
            }

            temp = null;


            return data;
        }

        /// <summary>
        /// Decodes the same way as DecompressBytesFileToByteArray, but always reads through
        /// File.OpenRead with no Android branch. It returns the MemoryStream itself, rewound to
        /// position 0 so it can be read at once; the caller owns and disposes it. Returns null on
        /// failure.
        /// </summary>
        public static MemoryStream DecompressBytesFileToStream(string compressedBytesFile)
        {
            MemoryStream mStm2 = new MemoryStream();

            try
            {
                FileStream f = File.OpenRead(compressedBytesFile);
                Byte[] b = new Byte[f.Length];
                f.Read(b, 0, b.Length);
                f.Close();
                f.Dispose();
                f = null;

                MemoryStream mStm = new MemoryStream(b);
                GZipStream gZip = new GZipStream(mStm, CompressionMode.Decompress);

                gZip.CopyTo(mStm2);
                mStm2.Flush();
                mStm2.Position = 0;

                gZip.Close();
                gZip.Dispose();
                gZip = null;
                mStm.Close();
                mStm.Dispose();
                mStm = null;
            }
            catch
            {
                return null;
            }

            return mStm2;
        }

        /// <summary>
        /// Decodes the decompressed bytes as UTF-8 and splits only on CRLF, keeping empty entries.
        /// Example: "a\r\nb\r\n" gives three entries, "a", "b" and an empty last one, while text
        /// using bare LF comes back as a single entry. Returns null if decompression fails.
        /// </summary>
        public static string[] DecompressBytesFileToStringArray(string compressedBytesFile)
        {
            byte[] data = DecompressBytesFileToByteArray(compressedBytesFile);

            if (data == null) return null;

            string[] s = { "\r\n" };
            string[] d = null;

            try
            {
                d = Encoding.UTF8.GetString(data).Split(s, StringSplitOptions.None);
            }
            catch
            {
                s = null;
                return null;
            }

            s = null;

            return d;
        }

        #endregion
    }
}
