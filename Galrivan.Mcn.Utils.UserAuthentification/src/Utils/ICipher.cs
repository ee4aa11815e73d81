namespace Galrivan.Mcn.Utils.UserAuthentification.Utils
{
    /// <summary>
    /// Decrypt of the output of Encrypt must give back the input, since the data store depends on
    /// this round trip.
    /// </summary>
    public interface ICipher
   {
       /// <summary>
       /// Encrypt clear data
       /// </summary>
       /// <param name="plainData"></param>
       /// <returns></returns>
      byte[] Encrypt(byte[] plainData);
      /// <summary>
      /// Decrypt to clear data
      /// </summary>
      /// <param name="cryptedData"></param>
      /// <returns></returns>
      byte[] Decrypt(byte[] cryptedData);
   }
}
