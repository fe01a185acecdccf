/*
 * A gene wraps one byte; bit positions map to masks by shifting 8 right, so position 0 is 8, 1 is
 * 4, 2 is 2 and 3 is 1. Mutate flips the bit at a position by reading it with IsOn and writing the
 * opposite with SetBit.
 */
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
			int value = byteRepresentation;
			int bit = 8 >> position;
			if (isOn) {
				value |= bit;
			} else {
				bit = ~bit;
				value &= bit;
			}

			byteRepresentation = (byte)value;
		}

		public bool IsOn(int position) {
			int value = byteRepresentation;
			int bit = 8 >> position;
			return (value & bit) > 0;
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
