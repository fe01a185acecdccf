namespace LittleJson {
    public class LittleJsonLiteral : LittleJsonNode {
		private string jsonValue;
		
		public LittleJsonLiteral (string text) {
			// The text goes between quotes exactly as given; nothing inside it is changed.
			jsonValue = '"' +  text + '"';
		}

        public LittleJsonLiteral(int intValue)
        {
            jsonValue = intValue.ToString();
        }

        public LittleJsonLiteral(float floatValue)
        {
            jsonValue = floatValue.ToString();
        }
		public string GetJsonText() {
			return jsonValue;
		}

	}
}
