/*
 * Loads the game's XML configuration into one static GameConfig. The serializer fills the path
 * list and the per-type spec lists. ConvertListToDictionary then rebuilds the lookup dictionaries,
 * fills in any missing object types and builds the path control points. ConvertDictionaryToList
 * must run before writing XML, because the serializer skips the dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

namespace life_born
{
	// XmlSerializerは配列やListがシリアライズできても、
	// Dictionaryはシリアライズできないので中継して変換する

	[Serializable]
	public struct KeyAndValue<TKey, TValue>
	{
		public TKey Key;
		public TValue Value;

		public KeyAndValue(KeyValuePair<TKey, TValue> pair)
		{
			Key = pair.Key;
			Value = pair.Value;
		}
	}


	public class GameConfig
	{
		public List<Path> PathList;

		// XmlSerializerがDictionaryに対応してないので、一旦ToListしてシリアライズ
		[XmlIgnore()]
		public Dictionary<StageObjType, ObjectSpecData> SpecDict;


		public float BloodstainAlphaMin = 0.7f;
		public float BloodstainAlphaMax = 0.9f;
		public float BloodstainAlphaFrq = 3.14f;

		// シリアライズ用
		public List<KeyAndValue<StageObjType, ObjectSpecData>> speclst;

		public GameConfig ()
		{
			PathList = new List<Path>();
			SpecDict = new Dictionary<StageObjType, ObjectSpecData>();
			speclst = new List<KeyAndValue<StageObjType, ObjectSpecData>>();
		}

		public GameConfig (int num)
		{
			PathList = new List<Path>();
			SpecDict = new Dictionary<StageObjType, ObjectSpecData>();
			speclst = new List<KeyAndValue<StageObjType, ObjectSpecData>>();

			// Gives every StageObjType an empty spec, so lookups by type never miss before a file
			// is loaded.
			foreach (StageObjType objType in Enum.GetValues(typeof(StageObjType)))
			{
				SpecDict.Add(objType, new ObjectSpecData());
			}
		}

		public String BaseTextureName(StageObjType objType)
		{
			return SpecDict[objType].BaseTextureName();
		}

		public void ConvertDictionaryToList()
		{
			speclst.Clear();
			foreach (KeyValuePair<StageObjType, ObjectSpecData> keyValuePair in SpecDict)
			{
				// The nested animation dictionary is flattened as well, so the whole spec tree is
				// ready for serialization.
				keyValuePair.Value.ConvertDictionaryToList(); 
				speclst.Add(new KeyAndValue<StageObjType, ObjectSpecData>(keyValuePair));
			}
		}


		public void ConvertListToDictionary()
		{
			SpecDict.Clear();
			foreach (var keyAndValue in speclst)
			{
				// A type listed twice makes Add throw ArgumentException.
				SpecDict.Add(keyAndValue.Key, keyAndValue.Value);
				keyAndValue.Value.ConvertListToDictionary();
			}

			// 足りない場合は補填するように
			foreach (StageObjType objType in Enum.GetValues(typeof(StageObjType)))
			{
				// Types missing from the file get empty specs; BaseTextureName still throws for
				// them, since they have no BASE animation.
				if (! SpecDict.ContainsKey(objType))
				{
					SpecDict.Add(objType, new ObjectSpecData());
				}
			}

			// コントロールポイントの生成
			foreach (Path xmlpath in PathList)
			{
				xmlpath.GenerateControlPoint();
			}
		}


	}// class GameConfig

	public static class GameConfigData
	{
		static GameConfig config = new GameConfig(255);

		public static GameConfig Conf
		{
			get { return config; }
		}

		public static GameConfig LoadConfig(byte[] b)
		{
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(GameConfig));

			using (MemoryStream readMS = new MemoryStream(b))
			{
				using (TextReader reader = new StreamReader(readMS))
				{
					// The new object replaces the shared config, so Conf returns it from then on;
					// if parsing fails, Deserialize throws and the previous config stays in place.
					config = (GameConfig)xmlSerializer.Deserialize(reader);
					config.ConvertListToDictionary();
				}
			}

			return config;
		}

	}// class GameConfigData
}
