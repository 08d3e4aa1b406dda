/*
 * Offers a deep copy by binary serialization, a freshly seeded random integer, and scaling from
 * 750 by 1334 design coordinates to the screen.
 */
using System;
using System.IO;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

class Spice_Tools
{
	public static T Clone<T>(T RealObject)
	{
		using (Stream objectStream = new MemoryStream())
		{
			//利用 System.Runtime.Serialization序列化与反序列化完成引用对象的复制
			IFormatter formatter = new BinaryFormatter();
			formatter.Serialize(objectStream, RealObject);
			// Rewinds the stream so deserialization reads what was just written.
			objectStream.Seek(0, SeekOrigin.Begin);
			return (T)formatter.Deserialize(objectStream);
		}
	}

	/// <summary>
	/// 根据.net 封装好的类生成随机数
	/// </summary>
	public static int Random(int min, int max)
	{
		byte[] buffer = Guid.NewGuid().ToByteArray();
		int seed = BitConverter.ToInt32(buffer, 0);
		// Next excludes max, so the result lies in [min, max).
		int r = new System.Random(seed).Next(min, max);
		return r;
	}

	//以750*1334分辨率为基准
	public static float TransformToDeviceX (int x){
		// For example, x = 375 on a 1080-wide screen gives 540.
		return (x / 750f) * Screen.width;
	}
	
	public static float TransformToDeviceY (int y){
		return (y / 1334f) * Screen.height;
	}
}
