/*
 * Reads a comma-separated text file into rows of string cells and gives indexed access with int
 * and float parsing. Empty lines and any line containing the comment marker are skipped whole, so
 * row indexes count only kept lines. Cells stay raw text until a getter parses them.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace life_born
{
	public class CSVReader
	{
		public const string _FILE_EXTENSION = ".csv";
		public const string _COMMENT        = "//";		// CSVファイルのコメント

		private List<List<string>> m_data = new List<List<string>>();

		public CSVReader()
		{
			m_data = new List<List<string>>(10);
		}
		public CSVReader(string fileName)
		{
			m_data = new List<List<string>>(10);
			Load(fileName);
		}
	
		public bool Load(string fileName)
		{

			// Loading replaces earlier data rather than appending to it.
			m_data.Clear();
			
			using StreamReader sr = new StreamReader(fileName);
			int l=0;
			string strLine = "";
			
			while ((strLine = sr.ReadLine()) != null)
			{
				// コメント行は読まない。空行はすっ飛ばす
				if (!ContainsComment(strLine) && strLine != "")
				{
					// , 区切りで分割
					string[] field = strLine.Split(','); 
				
					m_data.Add(new List<string>());
					foreach( string cell in field )
					{
						if (!ContainsComment(cell))
						{
							m_data[l].Add( cell );
						} 
					}	
					
					// l is the index of the row just added, so each line's fields go into its own
					// row.
					l++;
				}
			}
			return true;
		}	
	
		protected bool ContainsComment(string line)
		{
			return line.Contains(_COMMENT);
		}

		public void Clear()
		{
			m_data.Clear();
		}

		public int GetRowCount()
		{
			return m_data.Count;
		}
		public int GetColumnCount(int row)
		{
			// An empty reader returns zero for any row. Otherwise row must be in range.
			if(GetRowCount() == 0 )
			{
				return 0;
			}
			return m_data[row].Count;
		}

		public string GetString(int row, int col)
		{
			return m_data[row][col];
		}
		public int GetInt(int row, int col)
		{
			string str = GetString(row, col);
			// Parsing throws on text that is not a number, such as a blank cell between two
			// commas.
			return int.Parse(str);
		}
		public float GetFloat(int row, int col)
		{
			string str = GetString(row, col);
			return float.Parse(str);
		}
	}
}
