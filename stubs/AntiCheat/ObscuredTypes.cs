// Small working replacement for Anti-Cheat Toolkit's obscured types: each value is stored XOR-masked with its own key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes {
    /// <summary>
    /// The value is only unmasked here and never checked for tampering, while Anti-Cheat Toolkit's
    /// obscured types can report a changed value to its cheating detector.
    /// </summary>
    public struct ObscuredInt {
        private readonly int key;
        private readonly int masked;

        private ObscuredInt(int value) {
            key = Random.Shared.Next();
            masked = value ^ key;
        }

        private int Value { get { return masked ^ key; } }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt o) { return o.Value; }

        public override string ToString() { return Value.ToString(); }
        public override bool Equals(object obj) { return obj is ObscuredInt o && o.Value == Value; }
        public override int GetHashCode() { return Value.GetHashCode(); }
    }

    public struct ObscuredFloat {
        private readonly int key;
        private readonly int masked;

        private ObscuredFloat(float value) {
            key = Random.Shared.Next();
            masked = BitConverter.SingleToInt32Bits(value) ^ key;
        }

        private float Value { get { return BitConverter.Int32BitsToSingle(masked ^ key); } }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat o) { return o.Value; }

        public override string ToString() { return Value.ToString(); }
        public override bool Equals(object obj) { return obj is ObscuredFloat o && o.Value.Equals(Value); }
        public override int GetHashCode() { return Value.GetHashCode(); }
    }

    public sealed class ObscuredString {
        private readonly char key;
        private readonly char[] masked;

        private ObscuredString(string value) {
            key = (char)Random.Shared.Next(1, char.MaxValue);
            masked = value.ToCharArray();
            for (int i = 0; i < masked.Length; i++) {
                masked[i] ^= key;
            }
        }

        private string Value {
            get {
                char[] plain = new char[masked.Length];
                for (int i = 0; i < plain.Length; i++) {
                    plain[i] = (char)(masked[i] ^ key);
                }
                return new string(plain);
            }
        }

        public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
        public static implicit operator string(ObscuredString o) { return o == null ? null : o.Value; }

        public override string ToString() { return Value; }
        public override bool Equals(object obj) { return obj is ObscuredString o && o.Value == Value; }
        public override int GetHashCode() { return Value.GetHashCode(); }
    }
}
