/*
 * Builds a JSON object's text from string keys and child nodes, quoting each key with
 * LittleJsonLiteral.Quote and taking each node's own text.
 */
using System.Collections.Generic;
using System.Text;

namespace LittleJson {
	public class LittleJsonMap : LittleJsonNode {
		private Dictionary<string, LittleJsonNode> map;
		
		public LittleJsonMap() {
			map = new Dictionary<string, LittleJsonNode>();
		}
		
		public void Add(string key, LittleJsonNode node) {
			// A repeated key replaces its earlier node instead of throwing.
			map[key] = node;
		}
		
		public void Clear() {
			map.Clear();
		}
		
		public string GetJsonText() {
			StringBuilder sb = new StringBuilder();
			sb.Append('{');
			bool first = true;
			
			foreach(KeyValuePair<string, LittleJsonNode> pair in map) {
				// The separator goes only between entries, so two give {"a": 1, "b": 2} and none
				// give {}.
				if (!first) {
					sb.Append(',').Append(' ');
				}
				

				sb.Append(LittleJsonLiteral.Quote(pair.Key)).Append(':').Append(' ');
				sb.Append(pair.Value.GetJsonText());
				
				first = false;
			}
			
			sb.Append('}');
			
			return sb.ToString();
		}
        

    }
}
