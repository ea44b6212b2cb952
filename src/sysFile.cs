/*
 * Wraps file access for the game. fwrite writes a byte array to a file under GlobalState.app_dir,
 * and the fread variants load binary TextAsset resources. Every read sets GSYS.res_unload_req_flg,
 * so the asset is unloaded after the next game step. Errors are not thrown: the exception text
 * goes to err_msg and the result reports zero bytes or null.
 */
using Globals;
using System;
using System.IO;
using UnityEngine;

public class sysFile
{
	public static string err_msg;

	/// <summary>
	/// Shared buffer for fread_buff; every call overwrites it and returns this same array.
	/// </summary>
	public static byte[] buff = new byte[614400];

	/// <summary>
	/// A name with no dot gets '.bmp' added.
	/// </summary>
	public static int fwrite(string fname, byte[] buf, int size)
	{
		FileStream fileStream = null;
		int num = 0;
		int num2 = fname.IndexOf(".");
		if (num2 == -1)
		{
			fname += ".bmp";
		}
		try
		{
			// Create truncates, so a longer existing file does not keep its old tail.
			fileStream = new FileStream(GlobalState.app_dir + fname, FileMode.Create, FileAccess.Write);
			fileStream.Write(buf, 0, size);
		}
		catch (Exception ex)
		{
			sysFile.err_msg = ex.ToString();
		}
		finally
		{
			if (fileStream != null)
			{
				fileStream.Close();
				fileStream.Dispose();
			}
		}
		return num;
	}

	public static byte[] fread_buff(string name, out int len)
	{
		FileStream fileStream = null;
		TextAsset textAsset = null;
		// Resource names are used without an extension. A name with no dot is given '.bin' and
		// then everything from the first dot is cut, so 'map01.bin' and 'map01' both load 'map01',
		// and 'a.b.c' loads 'a'.
		int num = name.IndexOf(".");
		if (num == -1)
		{
			name += ".bin";
		}
		num = name.IndexOf(".");
		name = name.Substring(0, num);
		len = 0;
		try
		{
			textAsset = (Resources.Load(name) as TextAsset);
			// A missing resource, or one larger than the 614400-byte buffer, throws here and
			// leaves len at 0.
			Buffer.BlockCopy(textAsset.bytes, 0, sysFile.buff, 0, textAsset.bytes.Length);
			len = textAsset.bytes.Length;
		}
		catch (Exception ex)
		{
			sysFile.err_msg = ex.ToString();
			len = 0;
		}
		finally
		{
			if (fileStream != null)
			{
				fileStream.Close();
				fileStream.Dispose();
				fileStream = null;
			}
			textAsset = null;
		}
		GSYS.res_unload_req_flg = 1;
		return sysFile.buff;
	}

	/// <summary>
	/// Returns a new array holding the whole resource, or null on failure.
	/// </summary>
	public static byte[] fread(string name)
	{
		FileStream fileStream = null;
		BinaryReader binaryReader = null;
		byte[] result = null;
		TextAsset textAsset = null;
		int num = name.IndexOf(".");
		if (num == -1)
		{
			name += ".bin";
		}
		num = name.IndexOf(".");
		name = name.Substring(0, num);
		try
		{
			textAsset = (Resources.Load(name) as TextAsset);
			Stream stream = new MemoryStream(textAsset.bytes);
			binaryReader = new BinaryReader(stream);
			result = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
			stream.Close();
			stream.Dispose();
			stream = null;
		}
		catch (Exception ex)
		{
			sysFile.err_msg = ex.ToString();
		}
		finally
		{
			if (binaryReader != null)
			{
				binaryReader.Close();
				binaryReader = null;
			}
			if (fileStream != null)
			{
				fileStream.Close();
				fileStream.Dispose();
				fileStream = null;
			}
			textAsset = null;
		}
		GSYS.res_unload_req_flg = 1;
		return result;
	}

	/// <summary>
	/// Copies the whole resource into buf from index 0 and returns the byte count. buf must be
	/// large enough to hold it; otherwise the read throws and 0 is returned.
	/// </summary>
	public static int fread(string name, byte[] buf)
	{
		MemoryStream memoryStream = null;
		TextAsset textAsset = null;
		int num = 0;
		int num2 = 0;
		int num3 = name.IndexOf(".");
		if (num3 == -1)
		{
			name += ".bin";
		}
		num3 = name.IndexOf(".");
		name = name.Substring(0, num3);
		try
		{
			textAsset = (Resources.Load(name) as TextAsset);
			int num4 = textAsset.bytes.Length;
			memoryStream = new MemoryStream(textAsset.bytes);
			while (num4 > 0)
			{
				num = memoryStream.Read(buf, num2, num4);
				num2 += num;
				num4 -= num;
			}
		}
		catch (Exception ex)
		{
			num2 = 0;
			sysFile.err_msg = ex.ToString();
		}
		finally
		{
			if (memoryStream != null)
			{
				memoryStream.Close();
				memoryStream.Dispose();
				memoryStream = null;
			}
			textAsset = null;
		}
		GSYS.res_unload_req_flg = 1;
		return num2;
	}

	/// <summary>
	/// Reads at most size bytes into buf starting at st, and returns the end position rather than
	/// the count. With st 100, size 50 and a 30-byte resource, one Read copies 30 bytes and the
	/// result is 130. Failure returns 0.
	/// </summary>
	public static int fread(string name, byte[] buf, int st, int size)
	{
		MemoryStream memoryStream = null;
		TextAsset textAsset = null;
		int num = 0;
		int num2 = st;
		int num3 = name.IndexOf(".");
		if (num3 == -1)
		{
			name += ".bin";
		}
		num3 = name.IndexOf(".");
		name = name.Substring(0, num3);
		try
		{
			textAsset = (Resources.Load(name) as TextAsset);
			int num4 = textAsset.bytes.Length;
			memoryStream = new MemoryStream(textAsset.bytes);
			while (size > 0 && num4 > 0)
			{
				num = memoryStream.Read(buf, num2, size);
				num2 += num;
				num4 -= num;
				size -= num;
			}
		}
		catch (Exception ex)
		{
			num2 = 0;
			sysFile.err_msg = ex.ToString();
		}
		finally
		{
			if (memoryStream != null)
			{
				memoryStream.Close();
				memoryStream.Dispose();
				memoryStream = null;
			}
			textAsset = null;
		}
		GSYS.res_unload_req_flg = 1;
		return num2;
	}
}
