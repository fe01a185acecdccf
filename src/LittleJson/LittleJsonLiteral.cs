using System.Globalization;
using System.Text;

namespace LittleJson {
    public class LittleJsonLiteral : LittleJsonNode {
		private string jsonValue;
		
		public LittleJsonLiteral (string text) {
			// The text goes between quotes, with what JSON asks escaped.
			jsonValue = Quote(text);
		}

        public LittleJsonLiteral(int intValue)
        {
            jsonValue = intValue.ToString(CultureInfo.InvariantCulture);
        }

        public LittleJsonLiteral(float floatValue)
        {
            jsonValue = floatValue.ToString(CultureInfo.InvariantCulture);
        }
		public string GetJsonText() {
			return jsonValue;
		}

		/// <summary>
		/// The text as a JSON string: quotes and backslashes take a backslash, control characters
		/// their \u form, e.g. a"b becomes "a\"b".
		/// </summary>
		internal static string Quote(string text) {
			StringBuilder sb = new StringBuilder().Append('"');
			foreach (char c in text ?? "") {
				if (c == '"' || c == '\\') {
					sb.Append('\\').Append(c);
				} else if (c < ' ') {
					sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
				} else {
					sb.Append(c);
				}
			}
			return sb.Append('"').ToString();
		}

	}
}
