/*
 * Holds one object type's score, stain colour, collision size and animation lists. It keeps a
 * dictionary form for lookups and a parallel list form that XmlSerializer can write and read.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Sce.PlayStation.Core;

namespace life_born
{
	[Serializable]
	public class ObjectSpecData
	{
		// シリアライズされない
		[XmlIgnore()]
		public Dictionary<AnimType, List<AnimData>> AnimList;

		// スコアポイント,汚れた際の色
		public int Score;
		public Rgba StainColor;

		// シリアライズ用
		public List<KeyAndValue<AnimType, List<AnimData>>> animlist;

		// 当たり判定のサイズ
		public float StgCollSizeX;
		public float StgCollSizeY;

		public ObjectSpecData()
		{
			AnimList = new Dictionary<AnimType, List<AnimData>>();
			animlist = new List<KeyAndValue<AnimType, List<AnimData>>>();
		}

		public String BaseTextureName()
		{
			// Throws if BASE has no entry or if its list is empty.
			return AnimList[AnimType.BASE][0].name;
		}

		public void ConvertDictionaryToList()
		{
			animlist.Clear();
			foreach (KeyValuePair<AnimType, List<AnimData>> keyValuePair in AnimList)
			{
				animlist.Add(new KeyAndValue<AnimType, List<AnimData>>(keyValuePair));
			}
		}


		public void ConvertListToDictionary()
		{
			AnimList.Clear();
			foreach (var keyAndValue in animlist)
			{
				// A key that appears twice in the list makes Add throw, so each AnimType may
				// appear only once.
				AnimList.Add(keyAndValue.Key, keyAndValue.Value);
			}
		}
		
	}// class ObjectSpecData
}
