using System;
using Common.Utils;

namespace Game
{
	using Common.Utils;
	
	public static class ConsumablePurchaseUtils
	{
		private const char SEPARATOR = '|';
		
		/// <summary>
		/// Appends the receipt after a '|' separator, so the encrypted value is tied to that
		/// receipt.
		/// </summary>
		public static string Encrypt(IEncryption encryption, string raw, string receipt)
		{
			string plainData = raw + SEPARATOR + receipt;
			return encryption.Encrypt(plainData);
		}
		
		public static string Decrypt (IEncryption encryption, string encrypted, string receipt)
		{
			string plainData = null;
			if (encryption.TryDecrypt(encrypted, out plainData))
			{
				string[] tokens = plainData.Split(SEPARATOR);
				// A value without a '|' separator would throw an IndexOutOfRangeException here
				// rather than returning null.
				if (!receipt.Equals(tokens[1])) {
					return null; // It means that the two columns in the given record, 
				}						//     to be compatible with others, have wrong data 	
				return tokens[0];
			}
			else
			{
				return null;
			}
		}
	}
}
