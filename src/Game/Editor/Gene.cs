namespace Game.Editor  {
	public class Gene {
		private byte byteRepresentation;

		public Gene(byte byteRepresentation) {
			this.byteRepresentation = byteRepresentation;
		}

		public bool Equals(Gene other) {
			return byteRepresentation == other.byteRepresentation;
		}

		public byte ByteValue {
			get {
				return byteRepresentation;
			}
		}

		public void SetBit(int position, bool isOn) {
			int n = byteRepresentation;
			// Position 0 is bit value 8 and position 3 is bit value 1, and positions above 3 shift
			// the bit out to 0.
			int bit = 8 >> position;
			if (isOn) {
				n |= bit;
			} else {
				bit = ~bit;
				n &= bit;
			}

			byteRepresentation = (byte)n;
		}

		public bool IsOn(int position) {
			int n = byteRepresentation;
			int bit = 8 >> position;
			return (n & bit) > 0;
		}

		public void Mutate(int position) {
			if (IsOn(position)) {
				SetBit(position, false);
			} else {
				SetBit(position, true);
			}
		}
	}
}
