/*
 * Passes every string and byte-array encrypt or decrypt call straight to one
 * DataProtectionApiCrypter created with the instance, adding no behaviour of its own.
 */
using Utilities.ProtectedData;

namespace Utilities.MacOS

{
    class OSCredentialCrypter : IOSCredentialCrypter
    {
		readonly DataProtectionApiCrypter Crypter;

		public OSCredentialCrypter()
		{
			Crypter = new DataProtectionApiCrypter();
		}

		public string decrypt(string pString)
		{
			return Crypter.decrypt(pString);
		}

		public byte[] decrypt(byte[] cipherData)
		{
			return Crypter.decrypt(cipherData);
		}

		public string encrypt(string pString)
		{
			return Crypter.encrypt(pString);
		}

		public byte[] encrypt(byte[] clearData)
		{
			return Crypter.encrypt(clearData);
		}
	}
}
