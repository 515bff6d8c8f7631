/*
 * XORs each character of a string with the pass phrase repeated along its length. Because XOR
 * undoes itself, Encrypt and Decrypt run the same loop, and decrypting with the same pass phrase
 * gives back the input.
 */
namespace Sticky.Utils
{
    #region Using Statements
    #endregion

    public static class StringDecrypter
    {
        #region Methods

        /// <summary>
        /// Encrypt the string.
        /// </summary>
        /// <param name="plainText">Text to be encrypted</param>
        /// <param name="passPhrase">Password</param>
        public static string Encrypt( string plainText, string passPhrase ) {
            string passwordForCipher = passPhrase;
            string result = string.Empty;

            for( int i = 0; i < plainText.Length; i++ ) {
                // Character i is paired with pass phrase character i mod its length, so with a
                // three-character pass phrase index 4 uses index 1. 'A' (65) XOR 'B' (66) gives
                // char 3, and 3 XOR 66 gives 65 back; an empty input returns an empty string.
                result += (char)(plainText[ i ] ^ passwordForCipher[ i % passwordForCipher.Length ] ); 
            }

            return result;
        }

        /// <summary>
        /// Decrypt the string.
        /// </summary>
        /// <param name="cipherText">Text to be decrypted</param>
        /// <param name="passPhrase">Password</param>
        public static string Decrypt( string cipherText, string passPhrase ) {
            string passwordForCipher = passPhrase;
            string result = string.Empty;

            for( int i = 0; i < cipherText.Length; i++ ) {
                result += (char)(cipherText[ i ] ^ passwordForCipher[ i % passwordForCipher.Length ] ); 
            }

            return result;
        }
        #endregion
    }
}
