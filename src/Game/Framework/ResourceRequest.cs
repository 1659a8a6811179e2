/*
 * ResourceRequest pairs a file path with the key it is stored under and an integer parameter, zero
 * when omitted; one key may cover several files, such as a font image and its .fnt.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;

namespace Game.Framework {
	public struct ResourceRequest{
		public string filename;
		public string index;
		public int param;

		public ResourceRequest(string in_filename,string in_index,int in_param=0){
			filename = in_filename;
			index = in_index;
			param = in_param;
		}
	};

}
