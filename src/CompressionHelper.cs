/*
 * Static helpers for UTF-8 conversion, GZip compression of strings, objects and files, and deep
 * copying through binary serialization. Object compression writes BinaryFormatter output straight
 * into a GZipStream. String compression first encodes the text as UTF-8, then copies it through
 * the compressor in 4096-byte chunks. Each Compress method pairs with its Decompress counterpart,
 * because the bytes can only be read back in the same format.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using BestHTTP.Decompression.Zlib;

public static class CompressionHelper
{
	/// <summary>
	/// The loop reads until Read returns 0 and writes only the count actually read, so a short
	/// final chunk is copied correctly.
	/// </summary>
	public static void CopyTo(Stream src, Stream dest) 
	{
		byte[] bytes = new byte[4096];
		
		int cnt;
		while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0) 
		{
			dest.Write(bytes, 0, cnt);
		}
	}
	
	public static string BytesToString(byte[] bytes)
	{
	    return System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
	}
	
	public static byte[] StringToBytes(string str)
	{
	    return System.Text.Encoding.UTF8.GetBytes(str);
	}
	
	/// <summary>
	/// The object graph is round-tripped through BinaryFormatter in memory, so every object in it
	/// must be serializable. The caller gets back a new graph typed as object.
	/// </summary>
	public static object DeepCopy(object obj)
	{
	    using(MemoryStream memStream = new MemoryStream())
	    {
	        BinaryFormatter binFormatter = new BinaryFormatter();
	        binFormatter.Serialize(memStream, obj);
	        // The stream is rewound so that Deserialize reads from the start of what was just
	        // written.
	        memStream.Position = 0;
	        return binFormatter.Deserialize(memStream);
	    }
	}

	public static byte[] CompressObject(object obj)
	{
		using (MemoryStream notCompressedStream = new MemoryStream())
		{
			using (GZipStream zipStream = new GZipStream(notCompressedStream, CompressionMode.Compress))
			{
				BinaryFormatter binFormatter = new BinaryFormatter();
				binFormatter.Serialize(zipStream, obj);
			}
			// ToArray runs after the GZipStream is disposed, which flushes the final compressed
			// block into the MemoryStream.
			return notCompressedStream.ToArray();
		}
	}

	public static object DecompressObject(byte[] bytes)
	{
		MemoryStream stream = new MemoryStream(bytes);
		using (GZipStream zipStream = new GZipStream(stream, CompressionMode.Decompress))
		{
			BinaryFormatter binFormatter = new BinaryFormatter();
			return binFormatter.Deserialize(zipStream);
		}
	}
	
	public static byte[] CompressString(string str)
	{
		// This holds the plain UTF-8 bytes of the input, not compressed data.
		byte[] compressed = StringToBytes(str);
		using (MemoryStream notCompressedStream = new MemoryStream(compressed))
		{
			using(MemoryStream compressedStream = new MemoryStream())
			{
				using (GZipStream zipStream = new GZipStream(compressedStream, CompressionMode.Compress))
				{
					CopyTo(notCompressedStream, zipStream);
				}
				return compressedStream.ToArray();
			}
		}
	}

	public static string DecompressString(byte[] bytes)
	{
		using (MemoryStream compressedStream = new MemoryStream(bytes))
		{
			using (MemoryStream notCompressedStream = new MemoryStream())
			{
				using (GZipStream zipStream = new GZipStream(compressedStream, CompressionMode.Decompress))
				{
					CopyTo(zipStream, notCompressedStream);
				}
				// The text is decoded only after the GZipStream is disposed, once all input has
				// been decompressed.
				return BytesToString(notCompressedStream.ToArray());
			}
		}
	}

	/// <summary>
	/// srcFile is GZipped into destFile in 1 MiB chunks and deleted only after all streams close.
	/// The method returns false on any exception, and in that case srcFile is left in place.
	/// </summary>
	public static bool Compress(string srcFile, string destFile)
	{   
	    try
	    {
	        using (Stream source = File.OpenRead(srcFile))
	        {
	            using (FileStream dest = File.Create(destFile))
	            {
	                using (Stream gzip = new GZipStream(dest, CompressionMode.Compress))
	                {
	                    const int size = 1048576;
	                    byte[] buffer = new byte[size];
	                    int count;
	                    while ((count = source.Read(buffer, 0, size)) > 0)
	                        gzip.Write(buffer, 0, count);
	                }
	            }
	        }
	
			File.Delete(srcFile);
	        return true;
	     }
	     catch (Exception)
	     {
	     }
	 	return false;
	}
}
