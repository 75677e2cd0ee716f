/*
 * Reads objects of a given type from XML text assets, found either by a Resources path or in a
 * bundle, through one helper that logs any failure and yields null; it also joins a relative path
 * onto the persistent data folder.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml.Serialization;

public static class XMLManager
{
	public static object LoadDataByInternalPath(string path, Type type)
	{
		TextAsset asset = Resources.Load<TextAsset>(path);
		if (asset == null)
			return null;

		return Deserialize(asset.bytes, type);
	}

	// The bundle's text assets are tried in turn; the first that reads as the type wins.
	public static object LoadDataByAssetBundle(AssetBundle bundle, Type type)
	{
		object data = null;
		foreach (TextAsset asset in bundle.LoadAllAssets<TextAsset>())
		{
			data = Deserialize(asset.bytes, type);
			if (data != null)
				break;
		}

		bundle.Unload(false);
		return data;
	}

	public static string PathForExternalFile(string path)
	{
		return Path.Combine(Application.persistentDataPath, path);
	}

	/// <summary>
	/// Any failure, such as malformed XML or a type the serializer rejects, is logged and becomes
	/// null. A null result can therefore also mean the asset was missing.
	/// </summary>
	static object Deserialize(byte[] bytes, Type type)
	{
		try
		{
			using (MemoryStream stream = new MemoryStream(bytes))
				return new XmlSerializer(type).Deserialize(stream);
		}
		catch (Exception e)
		{
			Debug.Log("XMLManager Load Error : " + e.Message);
			return null;
		}
	}
}
