/*
 * Loads an array of result entries (ID, percentage threshold, message) from an XML file chosen by
 * the current language, then looks entries up by ID or by percentage. Load must run before any
 * lookup or DataCount, because m_data stays null until then. A failed lookup returns an empty
 * ResultData rather than null.
 */
using System.IO;
using System.Xml.Serialization;

namespace life_born {
	public class ResultMessageData {
		public class ResultData{
			public int ID;
			public int Condition;
			public string Message;
		};
		ResultData[] m_data;

		public ResultMessageData() {
		}
		// 個数.
		public int DataCount { get { return m_data.Length; } }

		// 取得.
		public ResultData GetData( int id ) {
			int count = m_data.Length;
			for (int i = 0; i < count; i++) {
				if (m_data[i].ID == id) {
					return m_data[i];
				}
			}
			return new ResultData();
		}
		// ％から取得.
		public ResultData GetDataWithCondition( int percentage ) {
			int count = m_data.Length;
			// The scan runs from the end, so the last entry in file order whose Condition is at or
			// below the percentage wins; with conditions 0, 50 and 80, a percentage of 65 returns
			// the 50 entry.
			for (int i = count - 1; i >= 0; i--) {
				if (percentage >= m_data[i].Condition) {
					return m_data[i];
				}
			}
			return new ResultData();
		}
		// クリア.
		public void Clear() {
		}
		// 読み込み.
		public void Load() {
			// 言語ごとの取得.
			string language = LanguageHelper.GetLanguageString();
			// The language string is appended straight to the file name before the extension.
			string path = "/Application/content/data/result_message" + language + ".xml";

			// リソースロード.
			XmlSerializer serializer = new XmlSerializer(typeof(ResultData[]));
			FileStream stream = File.OpenRead(path);
			m_data = serializer.Deserialize(stream) as ResultData[];
			stream.Close();
		}
	}
}
