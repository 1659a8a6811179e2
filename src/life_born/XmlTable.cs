/*
 * Generic table that deserializes an array of T from an XML file with XmlSerializer. GetData gives
 * bounds-checked access and Clear releases the data. Callers use the "NONE" constant as the marker
 * for an absent text field.
 */
using System.IO;
using Sce.PlayStation.Core;
using System.Xml.Serialization;
using Game.Framework;
namespace life_born
{
	public class XmlTable<T> where 	 T: class, new()
		{
		public const string _FILE_EXTENSION = ".xml";
		public const string _EMPTY_STRING = "NONE";

		protected T[] m_data;

		public XmlTable()
		{
			m_data = null;
		}

		//=== プロパティ ===
		public int Size{
			// Valid only between Load and Clear, because m_data is null at other times.
			get{ return m_data.Length; }
		}

		public virtual void Load( string filepath, string extention = XmlTable<T>._FILE_EXTENSION)
		{
			var xml = new XmlSerializer( typeof( T[]));
			var file = File.OpenRead( filepath +extention);
			// Yields null if the XML root does not deserialize to a T array.
			m_data = xml.Deserialize( file) as T[];
			file.Close(); 
		}

		public T GetData( int index){
			if( m_data == null)
				return null;

			int size = m_data.Length;
			// A negative or too-large index returns null instead of throwing.
			if( index < 0 || index >= size) return null;

			return m_data[index];
		}


		// データクリア処理
		public void Clear()
		{
			int size = m_data.Length;
			for( int i=0; i<size; i++)
			{
				m_data[i] = null;
			}
			m_data = null;
		}



	}
}
